namespace AtWillControl
{
    partial class Telretia_AtWillControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Telretia_AtWillControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Telretia_AtWillControl";
            this.Size = new System.Drawing.Size(246, 86);
            this.Load += new System.EventHandler(this.Telretia_AtWillControl_Load);
            this.ResumeLayout(false);
        }
    }
}
