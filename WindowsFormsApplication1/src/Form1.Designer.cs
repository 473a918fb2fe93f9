namespace WindowsFormsApplication1
{
    partial class Form1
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
            this.buttonAlphaNumeric = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.labelMain = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.buttonKana = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonAlphaNumeric
            // 
            this.buttonAlphaNumeric.Location = new System.Drawing.Point(13, 13);
            this.buttonAlphaNumeric.Name = "buttonAlphaNumeric";
            this.buttonAlphaNumeric.Size = new System.Drawing.Size(75, 23);
            this.buttonAlphaNumeric.TabIndex = 0;
            this.buttonAlphaNumeric.Text = "英数字開始";
            this.buttonAlphaNumeric.UseVisualStyleBackColor = true;
            this.buttonAlphaNumeric.Click += new System.EventHandler(this.buttonAlphaNumeric_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Enabled = false;
            this.buttonSave.Location = new System.Drawing.Point(175, 13);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 1;
            this.buttonSave.Text = "保存";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // labelMain
            // 
            this.labelMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelMain.BackColor = System.Drawing.SystemColors.Window;
            this.labelMain.Font = new System.Drawing.Font("メイリオ", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelMain.Location = new System.Drawing.Point(13, 43);
            this.labelMain.Name = "labelMain";
            this.labelMain.Size = new System.Drawing.Size(569, 67);
            this.labelMain.TabIndex = 2;
            this.labelMain.UseMnemonic = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 120);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(594, 22);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // buttonKana
            // 
            this.buttonKana.Location = new System.Drawing.Point(94, 13);
            this.buttonKana.Name = "buttonKana";
            this.buttonKana.Size = new System.Drawing.Size(75, 23);
            this.buttonKana.TabIndex = 4;
            this.buttonKana.Text = "かな開始";
            this.buttonKana.UseVisualStyleBackColor = true;
            this.buttonKana.Click += new System.EventHandler(this.buttonKana_Click);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "キー設定ファイル|*.key|すべてのファイル|*.*";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(594, 142);
            this.Controls.Add(this.buttonKana);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.labelMain);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonAlphaNumeric);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "mtype-KeyConfig";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyUp);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonAlphaNumeric;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Label labelMain;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.Button buttonKana;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    }
}
