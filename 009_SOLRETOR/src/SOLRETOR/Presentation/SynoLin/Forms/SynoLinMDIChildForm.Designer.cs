namespace SOLRETOR.Presentation.SynoLin.Forms
{
  partial class SynoLinMDIChildForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SynoLinMDIChildForm));
      this.mappingTreeItemIconsList = new System.Windows.Forms.ImageList(this.components);
      this.imagePanel = new System.Windows.Forms.Panel();
      this.expressionRulesImageList = new System.Windows.Forms.ImageList(this.components);
      this.tabsLayersControl = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.tableLayoutPanelForDocks = new System.Windows.Forms.TableLayoutPanel();
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.validationStatusStripLabel = new System.Windows.Forms.ToolStripStatusLabel();
      this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.panel6 = new System.Windows.Forms.Panel();
      this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
      this.tabsLayersControl.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.tableLayoutPanelForDocks.SuspendLayout();
      this.statusStrip1.SuspendLayout();
      this.tableLayoutPanel.SuspendLayout();
      this.panel6.SuspendLayout();
      this.SuspendLayout();
      // 
      // mappingTreeItemIconsList
      // 
      this.mappingTreeItemIconsList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mappingTreeItemIconsList.ImageStream")));
      this.mappingTreeItemIconsList.TransparentColor = System.Drawing.Color.Transparent;
      this.mappingTreeItemIconsList.Images.SetKeyName(0, "root.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(1, "empty_obligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(2, "empty_nonobligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(3, "field_non_obligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(4, "constant_non_obligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(5, "expression_non_obligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(6, "unary_active.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(7, "unary_inactive.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(8, "unary_group_active.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(9, "unary_group_inactive.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(10, "field_obligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(11, "constant_obligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(12, "expression_obligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(13, "field_is_belong_to_parent.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(14, "calc_field_non_obligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(15, "calc_field_obligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(16, "lookUp_rule_non_obligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(17, "lookUp_rule_obligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(18, "restricted_parent_nonobligatory.png");
      this.mappingTreeItemIconsList.Images.SetKeyName(19, "restricted_parent_obligatory.png");
      // 
      // imagePanel
      // 
      this.imagePanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("imagePanel.BackgroundImage")));
      this.imagePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.imagePanel.Dock = System.Windows.Forms.DockStyle.Right;
      this.imagePanel.Location = new System.Drawing.Point(927, 3);
      this.imagePanel.Name = "imagePanel";
      this.imagePanel.Size = new System.Drawing.Size(78, 49);
      this.imagePanel.TabIndex = 2;
      // 
      // expressionRulesImageList
      // 
      this.expressionRulesImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("expressionRulesImageList.ImageStream")));
      this.expressionRulesImageList.TransparentColor = System.Drawing.Color.Transparent;
      this.expressionRulesImageList.Images.SetKeyName(0, "operation_and.png");
      this.expressionRulesImageList.Images.SetKeyName(1, "operation_or.png");
      // 
      // tabsLayersControl
      // 
      this.tabsLayersControl.Controls.Add(this.tabPage1);
      this.tabsLayersControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tabsLayersControl.Location = new System.Drawing.Point(0, 0);
      this.tabsLayersControl.Name = "tabsLayersControl";
      this.tabsLayersControl.SelectedIndex = 0;
      this.tabsLayersControl.Size = new System.Drawing.Size(1002, 724);
      this.tabsLayersControl.TabIndex = 6;

      // 
      // tabPage1
      // 
      this.tabPage1.Controls.Add(this.tableLayoutPanelForDocks);
      this.tabPage1.Location = new System.Drawing.Point(4, 22);
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
      this.tabPage1.Size = new System.Drawing.Size(994, 698);
      this.tabPage1.TabIndex = 0;
      this.tabPage1.Text = "tabPage1";
      // 
      // tableLayoutPanelForDocks
      // 
      this.tableLayoutPanelForDocks.ColumnCount = 1;
      this.tableLayoutPanelForDocks.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanelForDocks.Controls.Add(this.statusStrip1, 0, 1);
      this.tableLayoutPanelForDocks.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanelForDocks.Location = new System.Drawing.Point(3, 3);
      this.tableLayoutPanelForDocks.Name = "tableLayoutPanelForDocks";
      this.tableLayoutPanelForDocks.RowCount = 2;
      this.tableLayoutPanelForDocks.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanelForDocks.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
      this.tableLayoutPanelForDocks.Size = new System.Drawing.Size(988, 692);
      this.tableLayoutPanelForDocks.TabIndex = 8;
      // 
      // statusStrip1
      // 
      this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel,
            this.validationStatusStripLabel});
      this.statusStrip1.Location = new System.Drawing.Point(0, 670);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.Size = new System.Drawing.Size(988, 22);
      this.statusStrip1.TabIndex = 5;
      this.statusStrip1.Text = "statusStrip2";
      // 
      // validationStatusStripLabel
      // 
      this.validationStatusStripLabel.DoubleClickEnabled = true;
      this.validationStatusStripLabel.Name = "validationStatusStripLabel";
      this.validationStatusStripLabel.Padding = new System.Windows.Forms.Padding(30, 0, 0, 0);
      this.validationStatusStripLabel.Size = new System.Drawing.Size(100, 17);
      this.validationStatusStripLabel.Text = "Validation OK";
      this.validationStatusStripLabel.DoubleClick += new System.EventHandler(this.validationStatusStripLabel_DoubleClick);
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.AutoSize = true;
      this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tableLayoutPanel.ColumnCount = 1;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.Controls.Add(this.panel6, 0, 0);
      this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 1;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tableLayoutPanel.Size = new System.Drawing.Size(1008, 730);
      this.tableLayoutPanel.TabIndex = 7;
      // 
      // panel6
      // 
      this.panel6.AutoSize = true;
      this.panel6.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panel6.Controls.Add(this.tabsLayersControl);
      this.panel6.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel6.Location = new System.Drawing.Point(3, 3);
      this.panel6.Name = "panel6";
      this.panel6.Size = new System.Drawing.Size(1002, 724);
      this.panel6.TabIndex = 3;
      // 
      // toolStripStatusLabel
      // 
      this.toolStripStatusLabel.Name = "toolStripStatusLabel";
      this.toolStripStatusLabel.Size = new System.Drawing.Size(0, 17);
      // 
      // SynoLinMDIChildForm
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.ClientSize = new System.Drawing.Size(1008, 730);
      this.Controls.Add(this.tableLayoutPanel);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "SynoLinMDIChildForm";
      this.Text = "MainForm";
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RSRMapperMDIChildForm_FormClosing);
      this.Load += new System.EventHandler(this.MDIChildForm_Load);
      this.tabsLayersControl.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.tableLayoutPanelForDocks.ResumeLayout(false);
      this.tableLayoutPanelForDocks.PerformLayout();
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.panel6.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    private System.Windows.Forms.ImageList mappingTreeItemIconsList;
    private System.Windows.Forms.Panel imagePanel;
    private System.Windows.Forms.ImageList expressionRulesImageList;
    private System.Windows.Forms.TabControl tabsLayersControl;
    private System.Windows.Forms.TabPage tabPage1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    private System.Windows.Forms.Panel panel6;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanelForDocks;
    private System.Windows.Forms.StatusStrip statusStrip1;
    private System.Windows.Forms.ToolStripStatusLabel validationStatusStripLabel;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
  }
}
