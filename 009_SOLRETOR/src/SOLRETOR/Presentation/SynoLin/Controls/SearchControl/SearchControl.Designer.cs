namespace SOLRETOR.Presentation.SynoLin.Controls.SearchControl
{
    partial class SearchControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.textboxSearchTagName = new System.Windows.Forms.TextBox();
            this.btnSearchForTag = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // textboxSearchTagName
            // 
            this.textboxSearchTagName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textboxSearchTagName.Location = new System.Drawing.Point(3, 3);
            this.textboxSearchTagName.Name = "textboxSearchTagName";
            this.textboxSearchTagName.Size = new System.Drawing.Size(230, 20);
            this.textboxSearchTagName.TabIndex = 30;
            this.toolTip1.SetToolTip(this.textboxSearchTagName, "Find");
            this.textboxSearchTagName.TextChanged += new System.EventHandler(this.textboxSearchTagName_TextChanged);
            this.textboxSearchTagName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textboxSearchTagName_KeyDown);
            // 
            // btnSearchForTag
            // 
            this.btnSearchForTag.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSearchForTag.Image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.start_search;
            this.btnSearchForTag.Location = new System.Drawing.Point(236, 0);
            this.btnSearchForTag.Margin = new System.Windows.Forms.Padding(0);
            this.btnSearchForTag.Name = "btnSearchForTag";
            this.btnSearchForTag.Size = new System.Drawing.Size(24, 24);
            this.btnSearchForTag.TabIndex = 28;
            this.toolTip1.SetToolTip(this.btnSearchForTag, "Find");
            this.btnSearchForTag.UseVisualStyleBackColor = true;
            this.btnSearchForTag.Click += new System.EventHandler(this.btnSearchForTag_Click);
            // 
            // SearchControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textboxSearchTagName);
            this.Controls.Add(this.btnSearchForTag);
            this.Name = "SearchControl";
            this.Size = new System.Drawing.Size(260, 27);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox textboxSearchTagName;
        private System.Windows.Forms.Button btnSearchForTag;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
