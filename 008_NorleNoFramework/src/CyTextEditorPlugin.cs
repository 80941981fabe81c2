/*
 * A built-in plug-in. When the framework calls Init, it registers the text editor factory and four
 * File > New templates (C, header, assembly and text files); its other lifecycle calls do nothing.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// The framework's own plug-in that registers the source file editor and its File > New
    /// templates.
    /// </summary>
    [Guid("3F7E2B90-6C1D-4A85-B2E4-91D0C5A7E318")]
    public class CyTextEditorPlugin : ICyPlugin
    {
        /// <summary>
        /// Holds the same value as the class's Guid attribute.
        /// </summary>
        private static readonly Guid m_guid = new Guid("{3F7E2B90-6C1D-4A85-B2E4-91D0C5A7E318}");

        public CyTextEditorPlugin()
        {
            // The version comes from the assembly that holds this class.
            PluginInfo = new CyPluginInfo(typeof(CyTextEditorPlugin), m_guid, CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                                          "Source Editor", "Northwind Microsystems", "Text and C/Assembly Source Editor Plugin");
        }

        public CyPluginInfo PluginInfo { get; private set; }

        public void Init(NorleNoFramework framework)
        {
            // The factory is registered before the templates that create files for it.
            framework.RegisterEditorFactory(new CyTextEditorFactory(framework));
            framework.RegisterFileListViewItem(new CyTextFileTemplate("C File", "main.c", "A C source file"));
            framework.RegisterFileListViewItem(new CyTextFileTemplate("Header File", "header.h", "A C header file"));
            framework.RegisterFileListViewItem(new CyTextFileTemplate("Assembly File", "startup.s", "An assembly source file"));
            framework.RegisterFileListViewItem(new CyTextFileTemplate("Text File", "readme.txt", "A plain text file"));
        }

        public void PostPluginsLoadedInit()
        {
        }

        public CyClosingResult Closing()
        {
            // Never holds up closing.
            return CyClosingResult.Ok;
        }

        public void Closed()
        {
        }
    }
}
