using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Controls;
using NorleNo.Framework;
using Xunit;

namespace NorleNo.Common.Debugger.Tests
{
    /// <summary>
    /// The debugger's windows and margin indicators as the IDE opens them.
    /// </summary>
    public class ViewsTests
    {
        static ViewsTests()
        {
            // The settings files go to a folder of the tests, not the user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "NorleNo.Common.Debugger.Tests"));
            CyTypeMapper.pvt_MapTypesFromAssembly(typeof(CyBreakpoint).Assembly);
        }

        private static NorleNoFramework Start()
        {
            CyApp app = new CyApp(new string[0]) { IsGraphical = true };
            NorleNoFramework fwk = new NorleNoFramework();
            app.AppForm = fwk.Form;
            NorleNoFramework.MainFramework = fwk;
            fwk.LoadPlugins();
            fwk.StartNewPerspective(NorleNoFramework.DefaultPerspectiveName);
            fwk.Form.Show();
            Application.DoEvents();
            return fwk;
        }

        /// <summary>
        /// The tab group a shown tool window or view sits in.
        /// </summary>
        private static TabControl Tabs(Control control)
        {
            while (!(control is TabControl))
            {
                control = control.Parent;
            }
            return (TabControl)control;
        }

        [Fact]
        public void DebugWindowsOpenDockedWhereTheInterfaceManagerSaysAndStayEmptyWithoutASession()
        {
            using (NorleNoFramework fwk = Start())
            {
                // The windows of the halted target's state stay shut while no session is halted.
                fwk.RaiseCommand(CyCommandID.ObtainID("Debug", "Locals"));
                fwk.RaiseCommand(CyCommandID.ObtainID("Debug", "Registers"));
                DockManager dock = (DockManager)fwk.DockManager;
                Assert.False(dock.ToolWindows.OfType<CyDebugToolWindow<CyLocalsView>>().Single().Active);
                Assert.Empty(dock.ToolWindows.OfType<CyDebugToolWindow<CyRegistersView>>());

                // Watch and memory windows open any time, as tabs beside the Locals window, which
                // docks left of the Output window.
                fwk.RaiseCommand(CyCommandID.ObtainID("WatchMenu", "2"));
                fwk.RaiseCommand(CyCommandID.ObtainID("MemoryMenu", "3"));
                Application.DoEvents();
                CyDebugToolWindow<CyWatchView> watch = dock.ToolWindows.OfType<CyDebugToolWindow<CyWatchView>>().Single();
                CyDebugToolWindow<CyMemoryView> memory = dock.ToolWindows.OfType<CyDebugToolWindow<CyMemoryView>>().Single();
                Assert.Equal(new[] { "Watch 2", "Memory 3" }, new[] { watch.Text, memory.Text });
                Assert.True(watch.Active && memory.Active);
                Assert.Same(Tabs(watch), Tabs(memory));
                Assert.Equal(DockStyle.Left, Tabs(watch).Parent.Dock);

                // Without a session a watch shows no value and the memory rows are empty.
                watch.CoreControl.AddWatch("count");
                Assert.Equal("count", watch.CoreControl.Grid.Rows[0].Cells[0].Value);
                Assert.Null(watch.CoreControl.Grid.Rows[0].Cells[1].Value);
                Assert.True(memory.CoreControl.Grid.Rows.Cast<DataGridViewRow>().All(r => r.Cells.Cast<DataGridViewCell>().All(c => c.Value == null)));
                Assert.True(memory.CoreControl.SetAddress("0x20000000").IsNotOk);
            }
        }

        [Fact]
        public void ABreakpointToggledInTheMarginShowsItsMarkAndIsListed()
        {
            using (NorleNoFramework fwk = Start())
            {
                GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
                CyIndicatorManager indicators = plugin.DebugInterfaceMgr.AutoDbgBrkPtMgr;
                CyBreakpointMgrView list = new CyBreakpointMgrView(fwk, plugin.BackendWrapper, indicators, indicators.BrkPtMenu);
                string file = Path.Combine(Path.GetTempPath(), "views-main.c");
                CyMarginDocument doc = new CyMarginDocument(fwk, file);
                doc.ShowDoc(true);
                Application.DoEvents();

                doc.ClickMargin(7, MouseButtons.Left);
                Application.DoEvents();
                CyBreakpointIndicator mark = doc.Indicators.OfType<CyBreakpointIndicator>().Single();
                Assert.Equal(7, mark.LineNumber);
                Assert.NotNull(mark.GetDisplayImage());
                ListViewItem row = list.List.Items.Cast<ListViewItem>().Single();
                Assert.Same(mark.Breakpoint, row.Tag);
                Assert.EndsWith("views-main.c:7", row.Text);
                Assert.True(row.Checked);

                // The box disables it; a second click removes the mark and the row.
                row.Checked = false;
                Assert.False(mark.Breakpoint.Enabled);
                doc.ClickMargin(7, MouseButtons.Left);
                Application.DoEvents();
                Assert.Empty(doc.Indicators);
                Assert.Empty(list.List.Items);
            }
        }
    }

    /// <summary>
    /// A document tab of a file with a margin: keeps the indicators it is given and reports
    /// margin clicks. (The editor stands in its place in the program.)
    /// </summary>
    internal class CyMarginDocument : CyDocumentWindow, ICyMarginIndicatorDocument
    {
        public readonly List<ICyMarginIndicator> Indicators = new List<ICyMarginIndicator>();

        public CyMarginDocument(NorleNoFramework fwk, string path) : base(fwk, path, Path.GetFileName(path)) { CanonicalName = path; }

        public event EventHandler<CyMarginClickedEventArgs> MarginClicked;

        public void ClickMargin(int line, MouseButtons button)
        {
            MarginClicked(this, new CyMarginClickedEventArgs(this, line, button, 1, 0, 0, 0));
        }

        public void AddIndicator(ICyMarginIndicator indicator) { Indicators.Add(indicator); }
        public void RemoveIndicator(ICyMarginIndicator indicator) { Indicators.Remove(indicator); }
        public void Refresh(ICyMarginIndicator indicator) { }
        public IEnumerable<T> GetIndicatorsAt<T>(int line) where T : ICyMarginIndicator { return Indicators.OfType<T>().Where(i => i.LineNumber == line).ToList(); }
        public int CurrentLine { get { return 1; } }
        public string CanonicalName { get; private set; }
        public string ShortName { get { return Text; } }
        public string TabText { get { return Text; } set { Text = value; } }
        public string Mode { get { return null; } }
        public DateTime TimeStamp { get { return DateTime.Now; } }
        public bool IsModified { get { return false; } }
        public bool IsReloadable { get { return false; } }
        public bool IsSaveAsMenuItemCurrentlyValid { get { return false; } }
        public void ShowDoc(bool giveFocus) { Activate(giveFocus); }
        public void CloseDoc() { Close(); }
        public void ReloadFile() { }
        public void Save() { }
        public bool ValidAsRecentFile() { return true; }
        public void SuspendMouseDownHandling() { }
        public void ResumeMouseDownHandling() { }
        public void SetAsFocused() { }
        public void RenameDoc(string newName, bool canonical) { }
        public NorleNo.JalneMex.CyAutoFwkSaveAsInfo GetSaveAsInfo() { return null; }
        public NorleNo.JalneMex.CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName) { return null; }
        public NorleNo.JalneMex.CyAutoErr SaveAs(NorleNo.JalneMex.CyAutoFwkSaveAsInfo info) { return null; }
        public void RestrictionsUpdated(bool clearCache) { }
        public void OpenedInDocMgr() { }
        public NorleNo.JalneMex.ICyAutoFwkDoc CreateAutomationProxy() { return null; }
    }
}
