/*
 * Builds nine weight buttons, from 6 down to 0.25, and sizes the control to the sum of their
 * heights; a click checks only that button, stores its weight as Value and closes the drop-down
 * when an editor service is set.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace NorleNo.Common.Base.Controls
{
	public partial class CyLineWeightControl : UserControl
	{
		private float m_value = 0;

		public IWindowsFormsEditorService EditorService { get; set; }

		public float Value
		{
			get { return m_value; }
			set
			{
				m_value = value;
				UpdateButtonsCheckedState();
			}
		}

		private void UpdateButtonsCheckedState()
		{
			foreach (CyLineWeightButton button in this.Controls)
			{
				// Exact float comparison, so a Value such as 2, which matches no listed weight,
				// leaves every button unchecked.
				button.Checked = Value == button.Weight;
			}
		}

		public CyLineWeightControl()
		{
			InitializeComponent();

			float[] sizes = new float[]{6F, 4.5F, 3F, 2.25F, 1.5F, 1F, 0.75F, 0.5F, 0.25F};
			int totalheight = 0;
			foreach (float size in sizes)
			{
				CyLineWeightButton button = new CyLineWeightButton(size);
				button.Click += new EventHandler(button_Click);

				this.Controls.Add(button);
				totalheight += button.Height;
			}
			// Replaces the designer's height of 106 so every button fits.
			this.Height = totalheight;
		}

		private void button_Click(object sender, EventArgs e)
		{
			foreach (CyLineWeightButton button in this.Controls)
			{
				button.Checked = button.Equals(sender);
			}
			Value = ((CyLineWeightButton)sender).Weight;

			if (EditorService != null)
			{
				EditorService.CloseDropDown();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (CyLineWeightButton button in this.Controls)
				{
					button.Click -= new EventHandler(button_Click);
				}
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
