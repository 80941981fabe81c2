namespace NorleNo.Common.Transport
{
    partial class CyDeviceConfigurationOptions
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyDeviceConfigurationOptions));
            this.m_lstDevices = new System.Windows.Forms.ListView();
            this.m_colName = new System.Windows.Forms.ColumnHeader();
            this.m_lblName = new System.Windows.Forms.Label();
            this.m_txtName = new System.Windows.Forms.TextBox();
            this.m_lblId = new System.Windows.Forms.Label();
            this.m_txtId = new NorleNo.Common.Base.Controls.CyNumberTextBox();
            this.m_chkSwd = new System.Windows.Forms.CheckBox();
            this.m_chkJtag = new System.Windows.Forms.CheckBox();
            this.m_lblIrSize = new System.Windows.Forms.Label();
            this.m_txtIrSize = new NorleNo.Common.Base.Controls.CyNumberTextBox();
            this.m_pnlEditDevice = new System.Windows.Forms.Panel();
            this.m_btnSave = new NorleNo.Common.Base.Controls.CyButton();
            this.m_btnCancel = new NorleNo.Common.Base.Controls.CyButton();
            this.m_btnEdit = new NorleNo.Common.Base.Controls.CyButton();
            this.m_btnRemove = new NorleNo.Common.Base.Controls.CyButton();
            this.m_btnAdd = new NorleNo.Common.Base.Controls.CyButton();
            this.m_pnlEditDevice.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_lstDevices
            // 
            resources.ApplyResources(this.m_lstDevices, "m_lstDevices");
            this.m_lstDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_colName});
            this.m_lstDevices.FullRowSelect = true;
            this.m_lstDevices.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.m_lstDevices.Name = "m_lstDevices";
            this.m_lstDevices.UseCompatibleStateImageBehavior = false;
            this.m_lstDevices.View = System.Windows.Forms.View.Details;
            this.m_lstDevices.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.m_lstDevices_MouseDoubleClick);
            this.m_lstDevices.SelectedIndexChanged += new System.EventHandler(this.m_lstDevices_SelectedIndexChanged);
            // 
            // m_colName
            // 
            resources.ApplyResources(this.m_colName, "m_colName");
            // 
            // m_lblName
            // 
            resources.ApplyResources(this.m_lblName, "m_lblName");
            this.m_lblName.Name = "m_lblName";
            // 
            // m_txtName
            // 
            resources.ApplyResources(this.m_txtName, "m_txtName");
            this.m_txtName.Name = "m_txtName";
            // 
            // m_lblId
            // 
            resources.ApplyResources(this.m_lblId, "m_lblId");
            this.m_lblId.Name = "m_lblId";
            // 
            // m_txtId
            // 
            resources.ApplyResources(this.m_txtId, "m_txtId");
            this.m_txtId.MaxValue = double.MaxValue;
            this.m_txtId.MinValue = double.MinValue;
            this.m_txtId.Name = "m_txtId";
            this.m_txtId.RequireInteger = true;
            // 
            // m_chkSwd
            // 
            resources.ApplyResources(this.m_chkSwd, "m_chkSwd");
            this.m_chkSwd.Name = "m_chkSwd";
            this.m_chkSwd.UseVisualStyleBackColor = true;
            // 
            // m_chkJtag
            // 
            resources.ApplyResources(this.m_chkJtag, "m_chkJtag");
            this.m_chkJtag.Name = "m_chkJtag";
            this.m_chkJtag.UseVisualStyleBackColor = true;
            this.m_chkJtag.CheckedChanged += new System.EventHandler(this.m_chkJtag_CheckedChanged);
            // 
            // m_lblIrSize
            // 
            resources.ApplyResources(this.m_lblIrSize, "m_lblIrSize");
            this.m_lblIrSize.Name = "m_lblIrSize";
            // 
            // m_txtIrSize
            // 
            resources.ApplyResources(this.m_txtIrSize, "m_txtIrSize");
            this.m_txtIrSize.MaxValue = double.MaxValue;
            this.m_txtIrSize.MinValue = double.MinValue;
            this.m_txtIrSize.Name = "m_txtIrSize";
            this.m_txtIrSize.RequireInteger = true;
            // 
            // m_pnlEditDevice
            // 
            resources.ApplyResources(this.m_pnlEditDevice, "m_pnlEditDevice");
            this.m_pnlEditDevice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_pnlEditDevice.Controls.Add(this.m_lblName);
            this.m_pnlEditDevice.Controls.Add(this.m_lblIrSize);
            this.m_pnlEditDevice.Controls.Add(this.m_txtName);
            this.m_pnlEditDevice.Controls.Add(this.m_txtIrSize);
            this.m_pnlEditDevice.Controls.Add(this.m_btnSave);
            this.m_pnlEditDevice.Controls.Add(this.m_lblId);
            this.m_pnlEditDevice.Controls.Add(this.m_btnCancel);
            this.m_pnlEditDevice.Controls.Add(this.m_txtId);
            this.m_pnlEditDevice.Controls.Add(this.m_chkJtag);
            this.m_pnlEditDevice.Controls.Add(this.m_chkSwd);
            this.m_pnlEditDevice.Name = "m_pnlEditDevice";
            // 
            // m_btnSave
            // 
            resources.ApplyResources(this.m_btnSave, "m_btnSave");
            this.m_btnSave.Name = "m_btnSave";
            this.m_btnSave.UseVisualStyleBackColor = true;
            this.m_btnSave.Click += new System.EventHandler(this.m_btnSave_Click);
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_btnEdit
            // 
            resources.ApplyResources(this.m_btnEdit, "m_btnEdit");
            this.m_btnEdit.Name = "m_btnEdit";
            this.m_btnEdit.UseVisualStyleBackColor = true;
            this.m_btnEdit.Click += new System.EventHandler(this.m_btnEdit_Click);
            // 
            // m_btnRemove
            // 
            resources.ApplyResources(this.m_btnRemove, "m_btnRemove");
            this.m_btnRemove.Name = "m_btnRemove";
            this.m_btnRemove.UseVisualStyleBackColor = true;
            this.m_btnRemove.Click += new System.EventHandler(this.m_btnRemove_Click);
            // 
            // m_btnAdd
            // 
            resources.ApplyResources(this.m_btnAdd, "m_btnAdd");
            this.m_btnAdd.Name = "m_btnAdd";
            this.m_btnAdd.UseVisualStyleBackColor = true;
            this.m_btnAdd.Click += new System.EventHandler(this.m_btnAdd_Click);
            // 
            // CyDeviceConfigurationOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_pnlEditDevice);
            this.Controls.Add(this.m_btnEdit);
            this.Controls.Add(this.m_btnRemove);
            this.Controls.Add(this.m_btnAdd);
            this.Controls.Add(this.m_lstDevices);
            this.MinimumSize = new System.Drawing.Size(285, 222);
            this.Name = "CyDeviceConfigurationOptions";
            this.m_pnlEditDevice.ResumeLayout(false);
            this.m_pnlEditDevice.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView m_lstDevices;
        private NorleNo.Common.Base.Controls.CyButton m_btnAdd;
        private NorleNo.Common.Base.Controls.CyButton m_btnRemove;
        private NorleNo.Common.Base.Controls.CyButton m_btnEdit;
        private System.Windows.Forms.CheckBox m_chkSwd;
        private System.Windows.Forms.CheckBox m_chkJtag;
        private NorleNo.Common.Base.Controls.CyButton m_btnSave;
        private NorleNo.Common.Base.Controls.CyButton m_btnCancel;
        private System.Windows.Forms.Panel m_pnlEditDevice;
        private System.Windows.Forms.Label m_lblIrSize;
        private NorleNo.Common.Base.Controls.CyNumberTextBox m_txtIrSize;
        private System.Windows.Forms.Label m_lblName;
        private System.Windows.Forms.TextBox m_txtName;
        private System.Windows.Forms.Label m_lblId;
        private NorleNo.Common.Base.Controls.CyNumberTextBox m_txtId;
        private System.Windows.Forms.ColumnHeader m_colName;
    }
}
