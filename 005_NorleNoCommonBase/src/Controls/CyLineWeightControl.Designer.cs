namespace NorleNo.Common.Base.Controls
{
	partial class CyLineWeightControl
	{
		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// CyLineWeightControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "CyLineWeightControl";
			this.Size = new System.Drawing.Size(133, 106);
			this.ResumeLayout(false);
		}
	}
}
