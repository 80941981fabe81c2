using System;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// The find and replace commands: the Edit > Find and Replace menu, View > Find Results, the
    /// Find Replace toolbar and the Find and Replace options page.
    /// </summary>
    public class CyFindReplaceMgr : IDisposable
    {
        private static readonly CyCommandID m_menuId = CyCommandID.ObtainID("Edit", "Find and Replace");
        private static readonly CyCommandID m_quickFindId = CyCommandID.ObtainID("Edit", "Quick Find");
        private static readonly CyCommandID m_quickReplaceId = CyCommandID.ObtainID("Edit", "Quick Replace");
        private static readonly CyCommandID m_findInFilesId = CyCommandID.ObtainID("Edit", "Find in Files");
        private static readonly CyCommandID m_findResultsId = CyCommandID.ObtainID("View", "Find Results");
        private readonly NorleNoFramework m_framework;

        public CyFindReplaceMgr(NorleNoFramework framework)
        {
            m_framework = framework;
            framework.RegisterOptionsPage(f => new CyOptionsTreeNode("Find and Replace",
                new CyFindReplaceUserOptions(CyApp.AquireSettings<CyFindReplaceSettings>()), CyHelpTopics.OptionsFindAndReplace));
        }

        public BarCommandLink CreateFindReplaceMenu()
        {
            CyButtonCommand quickFind = CyButtonCommand.Obtain(m_framework, m_quickFindId, "&Quick Find");
            quickFind.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Control));
            CyButtonCommand quickReplace = CyButtonCommand.Obtain(m_framework, m_quickReplaceId, "Quick &Replace");
            quickReplace.KeyboardShortcuts.Add(new BarKeyboardShortcut((string)null, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.H | System.Windows.Forms.Keys.Control));
            CyPopupButtonCommand menu = CyPopupButtonCommand.Obtain(m_framework, m_menuId, "&Find and Replace");
            BarPopupButtonLink link = new BarPopupButtonLink(menu);
            link.BeginAGroup = true;
            link.CommandLinks.AddRange(new BarCommandLink[] {
                quickFind.CreateCommandLink(),
                quickReplace.CreateCommandLink(),
                CyButtonCommand.Obtain(m_framework, m_findInFilesId, "Find &in Files").CreateCommandLink() });
            return link;
        }

        public BarCommandLink CreateFindResultsMenu()
        {
            return CyButtonCommand.Obtain(m_framework, m_findResultsId, "Find &Results").CreateCommandLink();
        }

        public void CreateToolbar()
        {
            CyDockableToolBar toolbar = new CyDockableToolBar(m_framework, NorleNoFramework.FindReplaceToolbarID, 1);
            toolbar.CommandLinks.Add(m_framework.GetCommand(m_quickFindId).CreateCommandLink());
            toolbar.DefaultCommandLinks.AddRange(toolbar.CommandLinks.CloneToArray());
        }

        public void Dispose()
        {
        }
    }
}
