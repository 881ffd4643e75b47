using System.ComponentModel;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    partial class MappingTreeInfoIconColorDialog
    {
        private IContainer components = null;

   

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingTreeInfoIconColorDialog));
            this.iconAndColorInfoTreeVeiw = new System.Windows.Forms.TreeView();
            this.btnClose = new System.Windows.Forms.Button();
            this.infoIconList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // iconAndColorInfoTreeVeiw
            // 
            this.iconAndColorInfoTreeVeiw.Location = new System.Drawing.Point(12, 12);
            this.iconAndColorInfoTreeVeiw.Name = "iconAndColorInfoTreeVeiw";
            this.iconAndColorInfoTreeVeiw.Size = new System.Drawing.Size(702, 289);
            this.iconAndColorInfoTreeVeiw.TabIndex = 0;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(324, 307);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // infoIconList
            // 
            this.infoIconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("infoIconList.ImageStream")));
            this.infoIconList.TransparentColor = System.Drawing.Color.Transparent;
            this.infoIconList.Images.SetKeyName(0, "root.png");
            this.infoIconList.Images.SetKeyName(1, "empty_obligatory.png");
            this.infoIconList.Images.SetKeyName(2, "empty_nonobligatory.png");
            this.infoIconList.Images.SetKeyName(3, "field_non_obligatory.png");
            this.infoIconList.Images.SetKeyName(4, "constant_non_obligatory.png");
            this.infoIconList.Images.SetKeyName(5, "expression_non_obligatory.png");
            this.infoIconList.Images.SetKeyName(6, "unary_active.png");
            this.infoIconList.Images.SetKeyName(7, "unary_inactive.png");
            this.infoIconList.Images.SetKeyName(8, "unary_group_active.png");
            this.infoIconList.Images.SetKeyName(9, "unary_group_inactive.png");
            this.infoIconList.Images.SetKeyName(10, "field_obligatory.png");
            this.infoIconList.Images.SetKeyName(11, "constant_obligatory.png");
            this.infoIconList.Images.SetKeyName(12, "expression_obligatory.png");
            this.infoIconList.Images.SetKeyName(13, "field_is_belong_to_parent.png");
            this.infoIconList.Images.SetKeyName(14, "calc_field_non_obligatory.png");
            this.infoIconList.Images.SetKeyName(15, "calc_field_obligatory.png");
            this.infoIconList.Images.SetKeyName(16, "lookUp_rule_non_obligatory.png");
            this.infoIconList.Images.SetKeyName(17, "lookUp_rule_obligatory.png");
            this.infoIconList.Images.SetKeyName(18, "restricted_parent_nonobligatory.png");
            this.infoIconList.Images.SetKeyName(19, "restricted_parent_obligatory.png");
            // 
            // MappingTreeInfoIconColorDialog
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(726, 339);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.iconAndColorInfoTreeVeiw);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(742, 378);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(742, 378);
            this.Name = "MappingTreeInfoIconColorDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Color and Icon Definition for Mapping Tree items";
            this.Load += new System.EventHandler(this.MappingTreeInfoColorDialog_Load);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.TreeView iconAndColorInfoTreeVeiw;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ImageList infoIconList;
    }
}
