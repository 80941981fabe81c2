/*
 * Drives the custom CyTableView grid inside shown forms, sending key messages through
 * PreProcessMessage and hit tests as the mouse would, to check selection, keyboard moves through
 * nested rows, in-place editing of text, check and number cells, sorting, deletion and header
 * visibility. Other tests check that the tri-state variant passes check marks between parent and
 * child rows, that the bundled test form lays out its sample grid, and that a grid filled inside a
 * page that already has a handle, before any form shows it, still lays out and scrolls once shown
 * and resized. The class sits in the "WinForms" xUnit collection, so it does not run in parallel
 * with other tests of that collection.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    [Collection("WinForms")]
    public class CyTableViewTests
    {
        /// <summary>
        /// Posts the key as a message whose wParam is the key code and hands it to
        /// PreProcessMessage, whose result is true when the key was handled there; reading c.Handle
        /// creates the window handle if there is none yet.
        /// </summary>
        private static bool Key(Control c, Keys key)
        {
            Message m = Message.Create(c.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
            return c.PreProcessMessage(ref m);
        }

        /// <summary>
        /// Each row has four cells at fixed indexes: 0 the text name, 1 a check box, 2 a combo with
        /// SWD selected, and 3 a number cell holding 5; the tests address cells by these indexes.
        /// </summary>
        private static CyTableViewRow Row(string name, bool on)
        {
            CyTableViewRow row = new CyTableViewRow();
            row.Cells.Add(new CyTableViewTextCell(false, name));
            row.Cells.Add(new CyTableViewCheckBoxCell(false, on));
            CyTableViewComboBoxCell<string> combo = new CyTableViewComboBoxCell<string>(false);
            combo.Items.AddRange(new[] { "SWD", "JTAG" });
            combo.SelectedItem = "SWD";
            row.Cells.Add(combo);
            row.Cells.Add(new CyTableViewNumericUpDownCell(false, 5));
            return row;
        }

        [Fact]
        public void GridSelectsNavigatesEditsSortsCollapsesAndDeletes()
        {
            using (Form form = new Form { Width = 500, Height = 300 })
            {
                // With CyTableViewRowSelector as the type argument, Selection.SelectedItem is a
                // whole row, as the click check below expects.
                CyTableView<CyTableViewRowSelector> table = new CyTableView<CyTableViewRowSelector> { Dock = DockStyle.Fill };
                // The flags combine, so both Enter and F2 start editing; the test uses Enter.
                table.CellEditMode = CyTableViewEditMode.OnEnter | CyTableViewEditMode.OnF2;
                table.AllowUserToDeleteRows = true;
                table.Columns.Add(new CyTableViewColumn(120));
                table.Columns.Add(new CyTableViewColumn(60));
                table.Columns.Add(new CyTableViewColumn(80));
                table.Columns.Add(new CyTableViewColumn(60));
                // Rows go in unsorted, b10 before a and b2, so the sort below has to reorder them.
                table.Rows.Add(Row("b10", false));
                table.Rows.Add(Row("a", true));
                table.Rows.Add(Row("b2", false));
                // A child under the first row gives it something to expand and collapse for the
                // Down and Left keys below.
                table.Rows[0].Rows.Add(Row("child", false));
                form.Controls.Add(table);
                form.Show();
                // Showing the form and pumping messages lays the grid out, so the cell bounds used
                // for hit testing are set.
                Application.DoEvents();
                table.Focus();

                // A click on a cell makes it current and selects its row.
                CyTableViewCell first = table.Rows[0].Cells[0];
                // The point is 40 by 3 pixels in from the cell's top-left corner, well inside its
                // 120-pixel column.
                CyTableViewBase.CyHitTestInfo hit = table.HitTest(first.ClientBounds().Location + new System.Drawing.Size(40, 3), CyTableViewBase.CyHitTestSource.Mouse);
                Assert.Same(first, hit.Cell);
                table.CurrentCell = hit.Cell;
                Assert.Same(table.Rows[0], table.Selection.SelectedItem);

                // Down goes into the child row, and Left on an expanded row collapses it.
                Assert.True(Key(table, Keys.Down));
                // The first row is expanded, so Down from it goes to its child before the next
                // top-level row.
                Assert.Equal("child", ((CyTableViewTextCell)table.CurrentCell).Text);
                table.CurrentCell = first;
                Assert.True(Key(table, Keys.Left));
                // Once the child is hidden, the next Down skips it and lands on Rows[1].
                Assert.False(table.Rows[0].Rows[0].Displayed);
                Assert.True(Key(table, Keys.Down));
                Assert.Same(table.Rows[1], table.CurrentCell.OwningRow);

                // Enter edits in place; Enter in the editor commits, Escape cancels.
                Assert.True(Key(table, Keys.Return));
                Assert.True(table.IsCurrentCellInEditMode);
                // The grid's EditingControl wraps the editor; its own EditingControl is the hosted
                // TextBox.
                TextBox box = (TextBox)table.EditingControl.EditingControl;
                box.Text = "aa";
                // Enter goes to the editor's TextBox, not to the grid, and commits aa into the
                // cell.
                Assert.True(Key(box, Keys.Return));
                Assert.False(table.IsCurrentCellInEditMode);
                Assert.Equal("aa", table.Rows[1].Cells[0].Value);
                // BeginEdit starts editing from code, without a key.
                Assert.True(table.BeginEdit(true));
                ((TextBox)table.EditingControl.EditingControl).Text = "zz";
                // Escape throws away zz, so the committed value stays aa.
                Assert.True(Key(table.EditingControl.EditingControl, Keys.Escape));
                Assert.Equal("aa", table.Rows[1].Cells[0].Value);

                // The first Enter puts a check cell in edit mode, the next one toggles it.
                table.CurrentCell = table.Rows[1].Cells[1];
                Assert.True(Key(table, Keys.Return));
                Assert.True(Key(table, Keys.Return));
                // Rows[1] was built checked (name a, true); the one toggle leaves it unchecked.
                Assert.False(((CyTableViewCheckBoxCell)table.Rows[1].Cells[1]).Checked);

                // A number cell whose limits were never set edits its value.
                table.CurrentCell = table.Rows[1].Cells[3];
                Assert.True(table.BeginEdit(true));
                // The 5 comes from the cell's constructor; NumericUpDown.Value is a decimal, hence
                // 5m.
                Assert.Equal(5m, ((NumericUpDown)table.EditingControl.EditingControl).Value);
                // Escape leaves the number cell as it was.
                Assert.True(Key(table.EditingControl.EditingControl, Keys.Escape));

                table.Sort(table.Columns[0], CyTableViewSortDirection.Ascending);
                // The expected order puts b2 before b10, so the sort compares digit runs by value,
                // not character by character; the child row does not appear among the top-level
                // names.
                Assert.Equal(new[] { "aa", "b2", "b10" }, table.Rows.Select(r => (string)r.Cells[0].Value));

                // Delete removes the selected row and moves the current cell on.
                table.CurrentCell = table.Rows[1].Cells[0];
                // Delete removes a row only because AllowUserToDeleteRows was set; the middle row
                // b2 goes and the current cell moves to a remaining row.
                Assert.True(Key(table, Keys.Delete));
                Assert.Equal(new[] { "aa", "b10" }, table.Rows.Select(r => (string)r.Cells[0].Value));
                Assert.NotNull(table.CurrentCell);

                // Row headers follow their own setting, not the column headers'.
                table.ColumnHeadersVisible = false;
                Application.DoEvents();
                // Hiding the column headers must leave each row's header cell displayed.
                Assert.True(table.Rows[0].HeaderCell.Displayed);
            }
        }

        [Fact]
        public void TriStateTableRollsChecksUpAndDown()
        {
            // The grid is never put on a form; the check propagation works on rows alone.
            CyTriStateTableView<CyTableViewRowSelector> table = new CyTriStateTableView<CyTableViewRowSelector>();
            table.Columns.Add(new CyTableViewColumn(100));
            CyTableViewRow parent = Row("p", false);
            table.Rows.Add(parent);
            parent.Rows.Add(Row("c1", false));
            parent.Rows.Add(Row("c2", false));

            // One of two children checked leaves the parent indeterminate.
            parent.Rows[0].Checked = true;
            Assert.True(parent.CheckStateIndeterminate);
            parent.Rows[1].Checked = true;
            // With every child checked, the parent turns checked and no longer indeterminate.
            Assert.True(parent.Checked && !parent.CheckStateIndeterminate);
            parent.Checked = false;
            // Unchecking the parent clears each child.
            Assert.False(parent.Rows[0].Checked || parent.Rows[1].Checked);
        }

        [Fact]
        public void TestFormShowsItsGrid()
        {
            using (CyTableViewTestForm form = new CyTableViewTestForm())
            {
                form.Show();
                Application.DoEvents();
                // Single fails unless the form holds exactly one grid among its direct children.
                CyTableViewBase table = form.Controls.OfType<CyTableViewBase>().Single();
                Assert.True(table.Visible && table.Width > 0);
                CyTableViewCell first = table.FirstDisplayedCell;
                Assert.Equal("Spanning Row", ((CyTableViewTextCell)first).Text);
                // 21 rows, two nested levels, and the add-row placeholder at the end.
                Assert.Equal(22, table.Rows.Count);
                Assert.True(table.Rows[table.Rows.Count - 1].IsPlaceholder);
                Assert.Equal(5, table.Rows[0].Rows.Count);
                System.Drawing.Point p = first.ClientBounds().Location + new System.Drawing.Size(300, 5);
                // A point 300 pixels across still hits the first cell, so the spanning row's first
                // cell reaches over the columns after it.
                Assert.Same(first, table.HitTest(p, CyTableViewBase.CyHitTestSource.Mouse).Cell);
            }
        }

        /// <summary>
        /// A page that makes its handle in its constructor, as the BLE options page does.
        /// </summary>
        private class Page : UserControl
        {
            public readonly Panel Devices = new Panel { Location = new System.Drawing.Point(7, 120), Size = new System.Drawing.Size(186, 74) };

            public Page()
            {
                Size = new System.Drawing.Size(200, 216);
                Controls.Add(Devices);
                // The page gets its window handle here, before it is placed on any form.
                CreateHandle();
            }
        }

        [Fact]
        public void GridFilledBeforeItIsSizedSurvives()
        {
            using (Form form = new Form { Width = 400, Height = 300 })
            {
                Page page = new Page();
                CyTableView<CyTableViewRowSelector> table = new CyTableView<CyTableViewRowSelector> { Dock = DockStyle.Fill };
                table.RowHeadersVisible = false;
                table.ColumnHeadersVisible = false;
                // One column with no width that fills the space left, with row and column headers
                // hidden.
                table.Columns.Add(new CyTableViewColumn { SizeMode = CyTableViewSizeMode.Fill });
                page.Devices.Controls.Add(table);
                // The 20 rows go in while layout is suspended, with the grid inside the page's
                // panel but no form showing it yet.
                table.SuspendLayout();
                for (int i = 0; i < 20; i++)
                {
                    table.Rows.Add(Row("device " + i, false));
                }
                table.ResumeLayout();
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();

                Assert.False(table.IsDisposed);
                // Twenty rows do not fit in a 74-pixel-high panel, so the vertical scroll bar must
                // show, starting at the first row.
                Assert.True(table.VerticalScrollVisible);
                Assert.Same(table.Rows[0], table.FirstDisplayedCell.OwningRow);
                // The panel shrinks to 10 by 5, a row is added while it is that small, and the
                // size is then restored; the scroll bar must be there again afterwards.
                page.Devices.Size = new System.Drawing.Size(10, 5);
                Application.DoEvents();
                table.Rows.Add(Row("late", false));
                page.Devices.Size = new System.Drawing.Size(186, 74);
                Application.DoEvents();
                Assert.True(table.VerticalScrollVisible);
            }
        }
    }
}
