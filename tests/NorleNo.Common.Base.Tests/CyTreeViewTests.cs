/*
 * Tests the tree view: finding nodes by text, sorting, editing a label through the editor of the
 * embedded table, and saving and restoring expansion and selection through XML. MakeTree builds
 * the same two-level tree each time, with both levels out of order so that sorting has something
 * to change.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.Common.Base.Controls;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    [Collection("WinForms")]
    public class CyTreeViewTests
    {
        private static CyTreeView MakeTree()
        {
            CyTreeView tree = new CyTreeView { Dock = DockStyle.Fill };
            // The tree is probes, holding kitprog, followed by chips, holding psoc5 and then
            // psoc4.
            CyTreeNode chips = new CyTreeNode("chips");
            chips.Nodes.Add("psoc5");
            chips.Nodes.Add("psoc4");
            tree.Nodes.Add("probes");
            tree.Nodes.Add(chips);
            tree.Nodes[0].Nodes.Add("kitprog");
            return tree;
        }

        [Fact]
        public void TreeFindsSortsAndEditsLabels()
        {
            using (Form form = new Form())
            {
                CyTreeView tree = MakeTree();
                form.Controls.Add(tree);
                form.Show();
                Application.DoEvents();

                CyTreeNode psoc4 = tree.Find("psoc4").Single();
                // FullPath joins node texts from the root down with a backslash.
                Assert.Equal("chips\\psoc4", psoc4.FullPath);
                Assert.Empty(tree.Find("nothing"));

                tree.Sorted = true;
                // Sorted is set before Sort is called, and the asserts below show both levels get
                // ordered.
                tree.Sort();
                Assert.Equal(new[] { "chips", "probes" }, tree.Nodes.Select(n => n.Text));
                Assert.Equal(new[] { "psoc4", "psoc5" }, tree.Nodes[0].Nodes.Select(n => n.Text));
                Assert.Equal("chips", tree.TopNode.Text);

                // The user types a label and presses Enter; a handler may send the edit back.
                string reported = null;
                tree.AfterLabelEdit += (s, e) =>
                {
                    reported = e.Label;
                    // An empty label asks to keep editing, so the first Enter leaves psoc4
                    // unchanged. A non-empty label is committed.
                    e.LabelEditResult = e.Label.Length == 0 ? CyNodeLabelEditResult.CancelAndResumeEditing : CyNodeLabelEditResult.Commit;
                };
                psoc4.LabelEdit = true;
                psoc4.BeginEdit();
                // The label editor belongs to the table view nested inside the tree, so it is
                // reached through that table's editing control.
                TextBox box = form.Controls.OfType<CyTreeView>().Single().Controls.OfType<CyTableViewBase>().Single().EditingControl.EditingControl as TextBox;
                box.Text = "";
                // The same key message is sent twice, and only the box text differs between the
                // two sends.
                Message m = Message.Create(box.Handle, 0x100, (System.IntPtr)Keys.Return, System.IntPtr.Zero);
                box.PreProcessMessage(ref m);
                Assert.Equal("psoc4", psoc4.Text);
                box.Text = "psoc6";
                box.PreProcessMessage(ref m);
                Assert.Equal("psoc6", reported);
                Assert.Equal("psoc6", psoc4.Text);
            }
        }

        [Fact]
        public void TreeStateRoundTripsThroughXml()
        {
            CyTreeView tree = MakeTree();
            tree.Nodes[1].Expand();
            tree.SelectedNode = tree.Nodes[1].Nodes[0];

            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                ((IXmlSerializable)tree.SaveState()).WriteXml(writer);
            }
            CyTreeViewState state = new CyTreeViewState();
            using (XmlReader reader = XmlReader.Create(new StringReader(xml.ToString())))
            {
                ((IXmlSerializable)state).ReadXml(reader);
            }

            // The tree is changed after saving, so RestoreState has to expand chips again,
            // collapse probes and select psoc5.
            tree.Nodes[1].Collapse();
            tree.Nodes[0].Expand();
            tree.SelectedNode = null;
            tree.RestoreState(state);
            Assert.True(tree.Nodes[1].IsExpanded);
            Assert.False(tree.Nodes[0].IsExpanded);
            Assert.Equal("chips\\psoc5", tree.SelectedNode.FullPath);
        }
    }
}
