using System.Drawing;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// A kind of source file listed by File > New > File: an empty file of the template's name.
    /// </summary>
    public class CyTextFileTemplate : ICyListViewItem
    {
        public CyTextFileTemplate(string caption, string nameTemplate, string description)
        {
            IconCaption = caption;
            NameTemplate = nameTemplate;
            Description = description;
        }

        public Icon DisplayIcon
        {
            get { return null; }
        }

        public string IconCaption { get; private set; }
        public string NameTemplate { get; private set; }

        /// <summary>
        /// Null: the new file starts empty.
        /// </summary>
        public string FileTemplate
        {
            get { return null; }
        }

        public string Description { get; private set; }

        public string Group
        {
            get { return "Source"; }
        }
    }
}
