/*
 * Chooses an editor factory for a file by its extension, trying factories in the order they were
 * added and falling back to DefaultEditor. The find and replace helpers use the same choice.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Framework
{
    /// <summary>
    /// The registered editor factories; a file goes to the factory that handles its extension,
    /// else to the default editor.
    /// </summary>
    public class CyEditorFactoryMaster : IEnumerable<ICyEditorFactory>
    {
        private readonly List<ICyEditorFactory> m_factories = new List<ICyEditorFactory>();
        private readonly NorleNoFramework m_framework;

        public CyEditorFactoryMaster(NorleNoFramework framework)
        {
            m_framework = framework;
        }

        public ICyEditorFactory DefaultEditor { get; set; }

        public void Add(ICyEditorFactory factory)
        {
            m_factories.Add(factory);
        }

        public ICyEditorFactory GetFactory(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            // Extensions such as *.txt lose the leading * to give .txt and are matched against
            // Path.GetExtension ignoring case, so a.TXT matches. An entry of * becomes empty and
            // matches only names without an extension. With no match and no DefaultEditor, the
            // result is null.
            return m_factories.FirstOrDefault(f => f.Extensions.Any(e => string.Equals(e.TrimStart('*'), extension, System.StringComparison.OrdinalIgnoreCase))) ?? DefaultEditor;
        }

        public bool IsSearchable(string fileName)
        {
            ICyEditorFactory factory = GetFactory(fileName);
            return factory != null && factory.SupportsFindReplace;
        }

        public ICyFindReplaceDoc CreateFindReplaceProxy(string fileName)
        {
            // Null when no factory applies or when the chosen one does not support find and
            // replace.
            return IsSearchable(fileName) ? GetFactory(fileName).CreateFindReplaceProxyDoc(fileName) : null;
        }

        public IEnumerator<ICyEditorFactory> GetEnumerator()
        {
            return m_factories.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
