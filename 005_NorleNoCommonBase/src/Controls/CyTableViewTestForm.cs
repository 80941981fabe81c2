/*
 * Builds a demo form around a multi-row-selection table with six columns and a fixed cell layout
 * per row: combo box, text, combo box, check box, button and image. It adds one spanning row, 20
 * top-level rows, 5 children under the spanning row and 5 grandchildren under its first child, all
 * built by CreateRow. Two bottom buttons change the table at run time: one switches the
 * placeholder-row creator on and off, the other hides visible rows one click at a time.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base.Controls;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    // Example Form for using the Tree View
    public class CyTableViewTestForm : Form
    {
        private CyTableView<CyTableViewMultiRowSelector> table;

        public CyTableViewTestForm()
            : base()
        {
            this.MinimumSize = new Size(5, 5);

            // Passed to every AddRow call; false leaves all generated rows editable.
            bool ReadOnly = false;

            table = new CyTableView<CyTableViewMultiRowSelector>();
            table.RowSizeMode = CyTableViewSizeMode.Fixed;
            // This image becomes index 0, which the spanning row and every CreateRow row use
            // through ImageIndex = 0.
            table.Images.AddImage(MiroVikResources.ErrorXImage);
            table.DefaultCellStyle.ShowDisabledOnReadonly = true;
            table.ShowCellErrors = true;
            table.ShowRowErrors = true;
            table.AllowUserToDeleteRows = true;
            table.CellEditMode = CyTableViewEditMode.OnEnter;
            
            ContextMenuStrip tableMenu = new ContextMenuStrip();
            tableMenu.Items.Add(new ToolStripButton("Table"));
            table.ContextMenuStrip = tableMenu;

            ContextMenuStrip columnMenu = new ContextMenuStrip();
            columnMenu.Items.Add(new ToolStripButton("Column"));

            CyTableViewColumn c1 = new CyTableViewColumn(100);
            c1.Resizable = true;
            c1.HeaderCell.Text = "Combo Column";
            c1.SizeMode = CyTableViewSizeMode.Fixed;
            c1.ContextMenuStrip = columnMenu;
            table.Columns.Add(c1);

            CyTableViewColumn c2 = new CyTableViewColumn(100);
            c2.Resizable = true;
            c2.HeaderCell.Text = "Text Column";
            c2.SizeMode = CyTableViewSizeMode.Fixed;
            // Only the text column and the second combo column get fill weights, 25 and 75.
            c2.FillWeight = 25;
            c2.ContextMenuStrip = columnMenu;
            table.Columns.Add(c2);

            CyTableViewColumn c3 = new CyTableViewColumn(100);
            c3.Resizable = true;
            c3.HeaderCell.Text = "Combo Column";
            c3.SizeMode = CyTableViewSizeMode.Fixed;
            c3.FillWeight = 75;
            c3.ContextMenuStrip = columnMenu;
            table.Columns.Add(c3);

            CyTableViewColumn c4 = new CyTableViewColumn(100);
            c4.Resizable = true;
            c4.HeaderCell.Text = "Check Column";
            c4.SizeMode = CyTableViewSizeMode.Fixed;
            c4.ContextMenuStrip = columnMenu;
            table.Columns.Add(c4);

            CyTableViewColumn c5 = new CyTableViewColumn(100);
            c5.Resizable = true;
            c5.HeaderCell.Text = "Button Column";
            c5.SizeMode = CyTableViewSizeMode.Fixed;
            c5.ContextMenuStrip = columnMenu;
            table.Columns.Add(c5);

            CyTableViewColumn c6 = new CyTableViewColumn(100);
            c6.Resizable = true;
            c6.HeaderCell.Text = "Image Column";
            c6.SizeMode = CyTableViewSizeMode.Fixed;
            c6.ContextMenuStrip = columnMenu;
            table.Columns.Add(c6);

            table.ColumnHeadersVisible = true;
            table.RowHeadersVisible = true;
            // The placeholder creator is bound to the parameterless CreateRow, so user-added rows
            // start with empty values.
            table.UserAddRowPlaceHolderCreator = new CyTableViewBase.CyPlaceholderRowCreatorDelegate(CreateRow);

            CyTableViewRow spanningRow = new CyTableViewRow();
            spanningRow.ShowCheckBox = true;
            spanningRow.ImageIndex = 0;
            // This is the spanning row's only cell. It is constructed with true, whereas every
            // cell in CreateRow is constructed with false.
            CyTableViewTextCell spanningCell = new CyTableViewTextCell(true);
            spanningCell.CellStyle = new CyTableViewStyle();
            spanningCell.CellStyle.BackColor = Color.LightBlue;
            spanningCell.Text = "Spanning Row";
            spanningRow.Cells.Add(spanningCell);
            table.Rows.Add(spanningRow);

            for (int i = 0; i < 20; ++i)
            {
                this.AddRow(table.Rows, ReadOnly);
            }

            for (int i = 0; i < 5; ++i)
            {
                // Rows[0] is the spanning row added above, so these five rows become its children.
                this.AddRow(table.Rows[0].Rows, ReadOnly);
            }
            
            // Targets the combo cell of the spanning row's first child and replaces the "error"
            // text that CreateRow set on it.
            table.Rows[0].Rows[0].Cells[0].ErrorText = "This is where the error text will be displayed.";
            for (int i = 0; i < 5; ++i)
            {
                // Adds a third nesting level under that first child.
                this.AddRow(table.Rows[0].Rows[0].Rows, ReadOnly);
            }
            

            // WinForms lays out docked controls in reverse order of addition. The buttons added
            // later therefore claim the bottom edge first, and the table fills the remaining
            // space.
            table.Dock = DockStyle.Fill;

            table.ShowRootLine = false;
            this.Controls.Add(table);

            Button toggleAllowRowAddButton = new Button();
            toggleAllowRowAddButton.Text = "Toggle Allow User to Add Rows";
            toggleAllowRowAddButton.Dock = DockStyle.Bottom;
            toggleAllowRowAddButton.Click += new EventHandler(toggleAllowUserAddRowsButton_Click);
            this.Controls.Add(toggleAllowRowAddButton);

            Button hideColumnButton = new Button();
            hideColumnButton.Text = "Hide Column";
            hideColumnButton.Dock = DockStyle.Bottom;
            hideColumnButton.Click += new EventHandler(hideColumnButton_Click);
            this.Controls.Add(hideColumnButton);
        }

        void hideColumnButton_Click(object sender, EventArgs e)
        {
            bool foundOne = false;
            // The loop breaks after the first row the query returns, so each click hides exactly
            // one row.
            foreach (CyTableViewRow row in table.GetAllRows(CyTableViewState.Visible, CyTableViewState.None))
            {
                row.Visible = false;
                foundOne = true;
                break;
            }
            // Once the query returns no rows, the first top-level row is made visible again.
            if (!foundOne)
            {
                table.Rows[0].Visible = true;
            }
        }

        void toggleAllowUserAddRowsButton_Click(object sender, EventArgs e)
        {
            // Switches between having no creator and one bound to the parameterless CreateRow.
            if (table.UserAddRowPlaceHolderCreator == null)
            {
                table.UserAddRowPlaceHolderCreator = new CyTableViewBase.CyPlaceholderRowCreatorDelegate(CreateRow);
            }
            else
            {
                table.UserAddRowPlaceHolderCreator = null;
            }
        }

        private void AddRow(CyTableViewRowCollection parent, bool isReadonly)
        {
            // Every row added here has its check cell set to true and shows the row-edit image;
            // read-only state and row error text are applied after creation.
            CyTableViewRow row = CreateRow("Cell Contents", "It's a damn poor mind indead that can't think of atleast two ways to spell every word.", true, "button", MiroVikResources.RowEditImage);
            row.Readonly = isReadonly;
            row.ErrorText = "This is where the error text will be displayed.";

            parent.Add(row);
        }
        
        private CyTableViewRow CreateRow()
        {
            // A placeholder row uses empty strings, an unchecked check cell and no image.
            return CreateRow(string.Empty, string.Empty, false, string.Empty, null);
        }

        private CyTableViewRow CreateRow(string comboValue, string textValue, bool checkBoxValue, string buttonText, Image imageValue)
        {
            CyTableViewRow tmp = new CyTableViewRow();
            tmp.ShowCheckBox = true;
            // The row's own checkbox always starts unchecked; checkBoxValue goes only to the check
            // cell.
            tmp.Checked = false;
            tmp.ImageIndex = 0;
            tmp.ContextMenuStrip = new ContextMenuStrip();
            tmp.ContextMenuStrip.Items.Add(new ToolStripButton("Row"));

            CyTableViewComboBoxCell<string> comboCell1 = new CyTableViewComboBoxCell<string>(false);
            comboCell1.Items.AddRange(new string[] { "goat", "apple", "Cell Contents", "cat" });
            // The same comboValue goes to both combo cells, but only this cell's item list
            // contains the value that AddRow passes.
            comboCell1.SelectedItem = comboValue;
            comboCell1.DisplayStyle = CyTableViewComboBoxDisplayStyle.ComboBox;
            comboCell1.DropDownStyle = ComboBoxStyle.DropDown;
            comboCell1.ErrorText = "error";
            // Cells are added in the same order as columns c1 to c6, so each cell lines up under
            // its column.
            tmp.Cells.Add(comboCell1);
            comboCell1.ContextMenuStrip = new ContextMenuStrip();
            comboCell1.ContextMenuStrip.Items.Add(new ToolStripButton("Cell"));

            CyTableViewTextCell textCell = new CyTableViewTextCell(false);
            textCell.Text = textValue;
            tmp.Cells.Add(textCell);

            CyTableViewComboBoxCell<string> comboCell2 = new CyTableViewComboBoxCell<string>(false);
            comboCell2.Items.AddRange(new string[] { "goat", "apple", "Timmy", "cat" });
            comboCell2.SelectedItem = comboValue;
            comboCell2.DisplayStyle = CyTableViewComboBoxDisplayStyle.Nothing;
            comboCell2.DropDownStyle = ComboBoxStyle.DropDownList;
            tmp.Cells.Add(comboCell2);

            CyTableViewCheckBoxCell checkBoxCell = new CyTableViewCheckBoxCell(false);
            checkBoxCell.Checked = checkBoxValue;
            tmp.Cells.Add(checkBoxCell);

            CyTableViewButtonCell buttonCell = new CyTableViewButtonCell(false);
            buttonCell.Text = buttonText;
            tmp.Cells.Add(buttonCell);

            CyTableViewImageCell imageCell = new CyTableViewImageCell(false);
            imageCell.Image = imageValue;
            imageCell.DrawMode = CyTableViewImageCell.CyDrawMode.Zoom;
            tmp.Cells.Add(imageCell);

            return tmp;
        }
    }
}
