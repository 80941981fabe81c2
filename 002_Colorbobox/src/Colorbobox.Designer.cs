namespace Colorbobox
{
    partial class Colorbobox
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
             this.panel_ColorBarCtrl = new System.Windows.Forms.Panel();
            this.btn_outPut = new System.Windows.Forms.Button();
            this.btn_save = new System.Windows.Forms.Button();
            this.btn_delsingle = new System.Windows.Forms.Button();
            this.btn_add = new System.Windows.Forms.Button();
            this.pic_show = new System.Windows.Forms.PictureBox();
            this.pic_ColorBar = new System.Windows.Forms.PictureBox();
            this.panel_ColorBarCtrl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic_show)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_ColorBar)).BeginInit();
            this.SuspendLayout();
            // 
            // panel_ColorBarCtrl
            // 
            this.panel_ColorBarCtrl.Controls.Add(this.btn_outPut);
            this.panel_ColorBarCtrl.Controls.Add(this.btn_save);
            this.panel_ColorBarCtrl.Controls.Add(this.btn_delsingle);
            this.panel_ColorBarCtrl.Controls.Add(this.btn_add);
            this.panel_ColorBarCtrl.Controls.Add(this.pic_show);
            this.panel_ColorBarCtrl.Controls.Add(this.pic_ColorBar);
            this.panel_ColorBarCtrl.Location = new System.Drawing.Point(0, 0);
            this.panel_ColorBarCtrl.Name = "panel_ColorBarCtrl";
            this.panel_ColorBarCtrl.Size = new System.Drawing.Size(278, 31);
            this.panel_ColorBarCtrl.TabIndex = 0;
            // 
            // btn_outPut
            // 
            this.btn_outPut.Location = new System.Drawing.Point(215, 7);
            this.btn_outPut.Name = "btn_outPut";
            this.btn_outPut.Size = new System.Drawing.Size(17, 18);
            this.btn_outPut.TabIndex = 7;
            this.btn_outPut.Text = "o";
            this.btn_outPut.UseVisualStyleBackColor = true;
            this.btn_outPut.Click += new System.EventHandler(this.btn_outPut_Click);
            // 
            // btn_save
            // 
            this.btn_save.Location = new System.Drawing.Point(177, 7);
            this.btn_save.Margin = new System.Windows.Forms.Padding(0);
            this.btn_save.Name = "btn_save";
            this.btn_save.Size = new System.Drawing.Size(17, 18);
            this.btn_save.TabIndex = 6;
            this.btn_save.Text = "s";
            this.btn_save.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.btn_save.UseVisualStyleBackColor = true;
            this.btn_save.Click += new System.EventHandler(this.button5_Click);
            // 
            // btn_delsingle
            // 
            this.btn_delsingle.Location = new System.Drawing.Point(253, 7);
            this.btn_delsingle.Name = "btn_delsingle";
            this.btn_delsingle.Size = new System.Drawing.Size(17, 18);
            this.btn_delsingle.TabIndex = 5;
            this.btn_delsingle.Text = "-";
            this.btn_delsingle.UseVisualStyleBackColor = true;
            this.btn_delsingle.Click += new System.EventHandler(this.button4_Click);
            // 
            // btn_add
            // 
            this.btn_add.Location = new System.Drawing.Point(234, 7);
            this.btn_add.Name = "btn_add";
            this.btn_add.Size = new System.Drawing.Size(17, 18);
            this.btn_add.TabIndex = 2;
            this.btn_add.Text = "+";
            this.btn_add.UseVisualStyleBackColor = true;
            this.btn_add.Click += new System.EventHandler(this.button1_Click);
            // 
            // pic_show
            // 
            this.pic_show.BackColor = System.Drawing.Color.LightSlateGray;
            this.pic_show.Location = new System.Drawing.Point(196, 7);
            this.pic_show.Name = "pic_show";
            this.pic_show.Size = new System.Drawing.Size(17, 18);
            this.pic_show.TabIndex = 1;
            this.pic_show.TabStop = false;
            this.pic_show.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // pic_ColorBar
            // 
            this.pic_ColorBar.BackColor = System.Drawing.Color.DimGray;
            this.pic_ColorBar.Location = new System.Drawing.Point(6, 7);
            this.pic_ColorBar.Name = "pic_ColorBar";
            this.pic_ColorBar.Size = new System.Drawing.Size(170, 15);
            this.pic_ColorBar.TabIndex = 0;
            this.pic_ColorBar.TabStop = false;
            // 
            // Colorbobox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(30)))), ((int)(((byte)(31)))));
            this.Controls.Add(this.panel_ColorBarCtrl);
            this.Name = "Colorbobox";
            this.Size = new System.Drawing.Size(300, 31);
            this.Load += new System.EventHandler(Colorbobox_Load);
            this.panel_ColorBarCtrl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic_show)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_ColorBar)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel_ColorBarCtrl;
        private System.Windows.Forms.PictureBox pic_ColorBar;
        private System.Windows.Forms.PictureBox pic_show;
        private System.Windows.Forms.Button btn_add;
        private System.Windows.Forms.Button btn_delsingle;
        private System.Windows.Forms.Button btn_save;
        private System.Windows.Forms.Button btn_outPut;
    }

}
