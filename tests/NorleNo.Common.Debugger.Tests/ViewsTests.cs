using System;
using System.IO;
using System.Linq;
using System.Reflection;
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

        /// <summary>
        /// Starts the framework and its plug-ins as the program does, with the main window shown.
        /// </summary>
        internal static NorleNoFramework Start()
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
                File.WriteAllText(file, string.Join("\n", Enumerable.Range(1, 10).Select(i => "int v" + i + ";")) + "\n");
                CyErr err;
                ICyMarginIndicatorDocument doc = (ICyMarginIndicatorDocument)fwk.DocumentManager.OpenFile(file, out err);
                Application.DoEvents();

                ClickMargin(doc, 7);
                CyBreakpointIndicator mark = doc.GetIndicatorsAt<CyBreakpointIndicator>(7).Single();
                Assert.NotNull(mark.GetDisplayImage());
                ListViewItem row = list.List.Items.Cast<ListViewItem>().Single();
                Assert.Same(mark.Breakpoint, row.Tag);
                Assert.EndsWith("views-main.c:7", row.Text);
                Assert.True(row.Checked);

                // The box disables it; a second click removes the mark and the row.
                row.Checked = false;
                Assert.False(mark.Breakpoint.Enabled);
                ClickMargin(doc, 7);
                Assert.Empty(doc.GetIndicatorsAt<CyBreakpointIndicator>(7));
                Assert.Empty(list.List.Items);
            }
        }

        /// <summary>
        /// Presses the left mouse button in the editor's margin beside the line (from 1).
        /// </summary>
        private static void ClickMargin(ICyMarginIndicatorDocument doc, int line)
        {
            Control document = (Control)doc;
            Control margin = document.Controls.Cast<Control>().Single(c => c.Dock == DockStyle.Left);
            RichTextBox editor = document.Controls.OfType<RichTextBox>().Single();
            int y = editor.GetPositionFromCharIndex(editor.GetFirstCharIndexFromLine(line - 1)).Y + editor.Top - margin.Top + 2;
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(margin, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, y, 0) });
            Application.DoEvents();
        }
    }
}
