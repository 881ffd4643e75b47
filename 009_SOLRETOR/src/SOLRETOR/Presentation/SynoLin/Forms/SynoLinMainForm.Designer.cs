namespace SOLRETOR.Presentation.SynoLin.Forms
{
    partial class SynoLinMainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SynoLinMainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.updateProjectVersionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.solretorProjectVersionsLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.recentFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.saveProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveProjectAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.changeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.copyMappingRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteMappingRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportMappingRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importMappingRuleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fillMappingRuleByDefaultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.projectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.processToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.validateMappingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateTranslatorFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.launchGeneratorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.synchronizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.previewInputDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configuratuionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recalculateCountsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshDataSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cascadeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tileHolisontalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tileVerticalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licenseActivationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.documentationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.releaseNotesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.internetReferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveProjectDialog = new System.Windows.Forms.SaveFileDialog();
            this.loadProjectDialog = new System.Windows.Forms.OpenFileDialog();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.newProjectStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.openProjectStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveProjectStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.undoStripButton = new System.Windows.Forms.ToolStripButton();
            this.redoStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.previewStripButton = new System.Windows.Forms.ToolStripButton();
            this.processStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.validateStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.projectToolStripMenuItem,
            this.configuratuionToolStripMenuItem,
            this.windowToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.MdiWindowListItem = this.windowToolStripMenuItem;
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1008, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.openProjectToolStripMenuItem,
            this.toolStripSeparator1,
            this.updateProjectVersionToolStripMenuItem,
            this.solretorProjectVersionsLogToolStripMenuItem,
            this.toolStripSeparator9,
            this.recentFilesToolStripMenuItem,
            this.toolStripSeparator10,
            this.saveProjectToolStripMenuItem,
            this.saveProjectAsToolStripMenuItem,
            this.closeToolStripMenuItem,
            this.toolStripMenuItem2,
            this.changeToolStripMenuItem,
            this.toolStripSeparator5,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.new_project;
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.newToolStripMenuItem.Size = new System.Drawing.Size(218, 22);
            this.newToolStripMenuItem.Text = "New SOLRETOR Project...";
            this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
            // 
            // openProjectToolStripMenuItem
            // 
            this.openProjectToolStripMenuItem.Image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.open_project;
            this.openProjectToolStripMenuItem.Name = "openProjectToolStripMenuItem";
            this.openProjectToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.openProjectToolStripMenuItem.Size = new System.Drawing.Size(218, 22);
            this.openProjectToolStripMenuItem.Text = "Open SOLRETOR Project...";
            this.openProjectToolStripMenuItem.Click += new System.EventHandler(this.openProjectToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(215, 6);
            // 
            // updateProjectVersionToolStripMenuItem
            // 
            this.updateProjectVersionToolStripMenuItem.Enabled = false;
            this.updateProjectVersionToolStripMenuItem.Name = "updateProjectVersionToolStripMenuItem";
            this.updateProjectVersionToolStripMenuItem.Size = new System.Drawing.Size(218, 22);
            this.updateProjectVersionToolStripMenuItem.Text = "Update SOLRETOR Project Version";
            this.updateProjectVersionToolStripMenuItem.Click += new System.EventHandler(this.updateProjectVersionToolStripMenuItem_Click);
            // 
            // solretorProjectVersionsLogToolStripMenuItem
            // 
            this.solretorProjectVersionsLogToolStripMenuItem.Enabled = false;
            this.solretorProjectVersionsLogToolStripMenuItem.Name = "solretorProjectVersionsLogToolStripMenuItem";
            this.solretorProjectVersionsLogToolStripMenuItem.Size = new System.Drawing.Size(218, 22);
            this.solretorProjectVersionsLogToolStripMenuItem.Text = "SOLRETOR Project Versions Log";
            this.solretorProjectVersionsLogToolStripMenuItem.Click += new System.EventHandler(this.solreTorProjectVersionsLogToolStripMenuItem_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(215, 6);
            // 
            // recentFilesToolStripMenuItem
            // 
            this.recentFilesToolStripMenuItem.Name = "recentFilesToolStripMenuItem";
            this.recentFilesToolStripMenuItem.Size = new System.Drawing.Size(218, 22);
            this.recentFilesToolStripMenuItem.Text = "Recent Files";
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(215, 6);
            // 
            // saveProjectToolStripMenuItem
            // 
            this.saveProjectToolStripMenuItem.Enabled = false;
            this.saveProjectToolStripMenuItem.Image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.save_project;
            this.saveProjectToolStripMenuItem.Name = "saveProjectToolStripMenuItem";
            this.saveProjectToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.saveProjectToolStripMenuItem.Size = new System.Drawing.Size(218, 22);
            this.saveProjectToolStripMenuItem.Text = "Save SOLRETOR Project...";
            this.saveProjectToolStripMenuItem.Click += new System.EventHandler(this.saveProjectToolStripMenuItem_Click);
            // 
            // saveProjectAsToolStripMenuItem
            // 
            this.saveProjectAsToolStripMenuItem.Enabled = false;
            this.saveProjectAsToolStripMenuItem.Name = "saveProjectAsToolStripMenuItem";
            this.saveProjectAsToolStripMenuItem.Size = new System.Drawing.Size(218, 22);
            this.saveProjectAsToolStripMenuItem.Text = "Save SOLRETOR Project As...";
            this.saveProjectAsToolStripMenuItem.Click += new System.EventHandler(this.saveProjectAsToolStripMenuItem_Click);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Enabled = false;
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(218, 22);
            this.closeToolStripMenuItem.Text = "Close SOLRETOR Project";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(215, 6);
            // 
            // changeToolStripMenuItem
            // 
            this.changeToolStripMenuItem.Enabled = false;
            this.changeToolStripMenuItem.Name = "changeToolStripMenuItem";
            this.changeToolStripMenuItem.Size = new System.Drawing.Size(218, 22);
            this.changeToolStripMenuItem.Text = "Change Source Data File";
            this.changeToolStripMenuItem.Click += new System.EventHandler(this.changeToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(215, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(218, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.toolStripSeparator11,
            this.copyMappingRuleToolStripMenuItem,
            this.pasteMappingRuleToolStripMenuItem,
            this.exportMappingRuleToolStripMenuItem,
            this.importMappingRuleToolStripMenuItem,
            this.toolStripSeparator8,
            this.fillMappingRuleByDefaultsToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "Edit";
            this.editToolStripMenuItem.DropDownOpening += new System.EventHandler(this.editToolStripMenuItem_DropDownOpening);
            // 
            // undoToolStripMenuItem
            // 
            this.undoToolStripMenuItem.Image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.undo;
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.undoToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.undoToolStripMenuItem.Text = "Undo";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            // 
            // redoToolStripMenuItem
            // 
            this.redoToolStripMenuItem.Image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.redo;
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            this.redoToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.redoToolStripMenuItem.Text = "Redo";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(235, 6);
            // 
            // copyMappingRuleToolStripMenuItem
            // 
            this.copyMappingRuleToolStripMenuItem.Name = "copyMappingRuleToolStripMenuItem";
            this.copyMappingRuleToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.copyMappingRuleToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.copyMappingRuleToolStripMenuItem.Text = "Copy Mapping Rule";
            this.copyMappingRuleToolStripMenuItem.Click += new System.EventHandler(this.copyMappingRuleToolStripMenuItem_Click);
            // 
            // pasteMappingRuleToolStripMenuItem
            // 
            this.pasteMappingRuleToolStripMenuItem.Name = "pasteMappingRuleToolStripMenuItem";
            this.pasteMappingRuleToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.pasteMappingRuleToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.pasteMappingRuleToolStripMenuItem.Text = "Paste Mapping Rule";
            this.pasteMappingRuleToolStripMenuItem.Click += new System.EventHandler(this.pasteMappingRuleToolStripMenuItem_Click);
            // 
            // exportMappingRuleToolStripMenuItem
            // 
            this.exportMappingRuleToolStripMenuItem.Name = "exportMappingRuleToolStripMenuItem";
            this.exportMappingRuleToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.exportMappingRuleToolStripMenuItem.Text = "Export Mapping Rule";
            this.exportMappingRuleToolStripMenuItem.Click += new System.EventHandler(this.exportMappingRuleToolStripMenuItem_Click);
            // 
            // importMappingRuleToolStripMenuItem
            // 
            this.importMappingRuleToolStripMenuItem.Name = "importMappingRuleToolStripMenuItem";
            this.importMappingRuleToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.importMappingRuleToolStripMenuItem.Text = "Import Mapping Rule";
            this.importMappingRuleToolStripMenuItem.Click += new System.EventHandler(this.importMappingRuleToolStripMenuItem_Click);
            // 
            // fillMappingRuleByDefaultsToolStripMenuItem
            // 
            this.fillMappingRuleByDefaultsToolStripMenuItem.Name = "fillMappingRuleByDefaultsToolStripMenuItem";
            this.fillMappingRuleByDefaultsToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
            this.fillMappingRuleByDefaultsToolStripMenuItem.Text = "Fill Mapping Rule with Defaults";
            this.fillMappingRuleByDefaultsToolStripMenuItem.Click += new System.EventHandler(this.fillMappingRuleByDefaultsToolStripMenuItem_Click);
            // 
            // projectToolStripMenuItem
            // 
            this.projectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.processToolStripMenuItem,
            this.toolStripSeparator6,
            this.validateMappingToolStripMenuItem,
            this.generateTranslatorFileToolStripMenuItem,
            this.launchGeneratorToolStripMenuItem,
            this.toolStripSeparator7,
            this.synchronizeToolStripMenuItem,
            this.previewInputDataToolStripMenuItem});
            this.projectToolStripMenuItem.Name = "projectToolStripMenuItem";
            this.projectToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
            this.projectToolStripMenuItem.Text = "Run";
            // 
            // processToolStripMenuItem
            // 
            this.processToolStripMenuItem.Enabled = false;
            this.processToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("processToolStripMenuItem.Image")));
            this.processToolStripMenuItem.Name = "processToolStripMenuItem";
            this.processToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.processToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.processToolStripMenuItem.Text = "Run";
            this.processToolStripMenuItem.Click += new System.EventHandler(this.processToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(194, 6);
            // 
            // validateMappingToolStripMenuItem
            // 
            this.validateMappingToolStripMenuItem.Enabled = false;
            this.validateMappingToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("validateMappingToolStripMenuItem.Image")));
            this.validateMappingToolStripMenuItem.Name = "validateMappingToolStripMenuItem";
            this.validateMappingToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.validateMappingToolStripMenuItem.Text = "Validate Mapping Rules";
            this.validateMappingToolStripMenuItem.Click += new System.EventHandler(this.validateMappingToolStripMenuItem_Click);
            // 
            // generateTranslatorFileToolStripMenuItem
            // 
            this.generateTranslatorFileToolStripMenuItem.Enabled = false;
            this.generateTranslatorFileToolStripMenuItem.Name = "generateTranslatorFileToolStripMenuItem";
            this.generateTranslatorFileToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.generateTranslatorFileToolStripMenuItem.Text = "Generate Map File";
            this.generateTranslatorFileToolStripMenuItem.Click += new System.EventHandler(this.generateTranslatorFileToolStripMenuItem_Click);
            // 
            // launchGeneratorToolStripMenuItem
            // 
            this.launchGeneratorToolStripMenuItem.Enabled = false;
            this.launchGeneratorToolStripMenuItem.Name = "launchGeneratorToolStripMenuItem";
            this.launchGeneratorToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.launchGeneratorToolStripMenuItem.Text = "Translate Source Data";
            this.launchGeneratorToolStripMenuItem.Click += new System.EventHandler(this.launchGeneratorToolStripMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(194, 6);
            // 
            // synchronizeToolStripMenuItem
            // 
            this.synchronizeToolStripMenuItem.Enabled = false;
            this.synchronizeToolStripMenuItem.Name = "synchronizeToolStripMenuItem";
            this.synchronizeToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.synchronizeToolStripMenuItem.Text = "Synchronize...";
            this.synchronizeToolStripMenuItem.Click += new System.EventHandler(this.synchronizeToolStripMenuItem_Click);
            // 
            // previewInputDataToolStripMenuItem
            // 
            this.previewInputDataToolStripMenuItem.Enabled = false;
            this.previewInputDataToolStripMenuItem.Image = global::SOLRETOR.Presentation.SynoLin.Properties.Resources.preview_input_data;
            this.previewInputDataToolStripMenuItem.Name = "previewInputDataToolStripMenuItem";
            this.previewInputDataToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.previewInputDataToolStripMenuItem.Text = "View Source Data";
            this.previewInputDataToolStripMenuItem.Click += new System.EventHandler(this.previewInputDataToolStripMenuItem_Click);
            // 
            // configuratuionToolStripMenuItem
            // 
            this.configuratuionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.recalculateCountsToolStripMenuItem,
            this.refreshDataSourceToolStripMenuItem,
            this.toolStripMenuItem3,
            this.optionsToolStripMenuItem});
            this.configuratuionToolStripMenuItem.Name = "configuratuionToolStripMenuItem";
            this.configuratuionToolStripMenuItem.Size = new System.Drawing.Size(47, 20);
            this.configuratuionToolStripMenuItem.Text = "Tools";
            // 
            // recalculateCountsToolStripMenuItem
            // 
            this.recalculateCountsToolStripMenuItem.Enabled = false;
            this.recalculateCountsToolStripMenuItem.Name = "recalculateCountsToolStripMenuItem";
            this.recalculateCountsToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.recalculateCountsToolStripMenuItem.Text = "Recalculate Counts";
            this.recalculateCountsToolStripMenuItem.Click += new System.EventHandler(this.recalculateCountsToolStripMenuItem_Click);
            // 
            // refreshDataSourceToolStripMenuItem
            // 
            this.refreshDataSourceToolStripMenuItem.Enabled = false;
            this.refreshDataSourceToolStripMenuItem.Name = "refreshDataSourceToolStripMenuItem";
            this.refreshDataSourceToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.refreshDataSourceToolStripMenuItem.Text = "Refresh Data Source";
            this.refreshDataSourceToolStripMenuItem.Click += new System.EventHandler(this.refreshDataSourceToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(176, 6);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.optionsToolStripMenuItem.Text = "Options...";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            // 
            // windowToolStripMenuItem
            // 
            this.windowToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cascadeToolStripMenuItem,
            this.tileHolisontalToolStripMenuItem,
            this.tileVerticalToolStripMenuItem});
            this.windowToolStripMenuItem.Name = "windowToolStripMenuItem";
            this.windowToolStripMenuItem.Size = new System.Drawing.Size(63, 20);
            this.windowToolStripMenuItem.Text = "Window";
            // 
            // cascadeToolStripMenuItem
            // 
            this.cascadeToolStripMenuItem.Name = "cascadeToolStripMenuItem";
            this.cascadeToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.cascadeToolStripMenuItem.Text = "Cascade";
            this.cascadeToolStripMenuItem.Click += new System.EventHandler(this.cascadeToolStripMenuItem_Click);
            // 
            // tileHolisontalToolStripMenuItem
            // 
            this.tileHolisontalToolStripMenuItem.Name = "tileHolisontalToolStripMenuItem";
            this.tileHolisontalToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.tileHolisontalToolStripMenuItem.Text = "Tile Horizontal";
            this.tileHolisontalToolStripMenuItem.Click += new System.EventHandler(this.tileHolisontalToolStripMenuItem_Click);
            // 
            // tileVerticalToolStripMenuItem
            // 
            this.tileVerticalToolStripMenuItem.Name = "tileVerticalToolStripMenuItem";
            this.tileVerticalToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            this.tileVerticalToolStripMenuItem.Text = "Tile Vertical";
            this.tileVerticalToolStripMenuItem.Click += new System.EventHandler(this.tileVerticalToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.licenseActivationToolStripMenuItem,
            this.toolStripMenuItem1,
            this.documentationToolStripMenuItem,
            this.releaseNotesToolStripMenuItem,
            this.internetReferencesToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // licenseActivationToolStripMenuItem
            // 
            this.licenseActivationToolStripMenuItem.Name = "licenseActivationToolStripMenuItem";
            this.licenseActivationToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.licenseActivationToolStripMenuItem.Text = "License Activation...";
            this.licenseActivationToolStripMenuItem.Click += new System.EventHandler(this.licenseActivationToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(172, 6);
            // 
            // documentationToolStripMenuItem
            // 
            this.documentationToolStripMenuItem.Name = "documentationToolStripMenuItem";
            this.documentationToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.documentationToolStripMenuItem.Text = "Documentation";
            // 
            // releaseNotesToolStripMenuItem
            // 
            this.releaseNotesToolStripMenuItem.Name = "releaseNotesToolStripMenuItem";
            this.releaseNotesToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.releaseNotesToolStripMenuItem.Text = "Release Notes";
            // 
            // internetReferencesToolStripMenuItem
            // 
            this.internetReferencesToolStripMenuItem.Name = "internetReferencesToolStripMenuItem";
            this.internetReferencesToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            this.internetReferencesToolStripMenuItem.Text = "Internet References";
            // 
            // saveProjectDialog
            // 
            this.saveProjectDialog.DefaultExt = "solretor4";
            this.saveProjectDialog.Filter = "RSR Mapping RML4 Projects|*.solretor4|All Files|*.*";
            // 
            // loadProjectDialog
            // 
            this.loadProjectDialog.Filter = "RSR Mapping RML4 Projects|*.solretor4|RSR Mapping Projects|*.rsproj;*.solretor|All Files|*.*";
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newProjectStripButton1,
            this.openProjectStripButton,
            this.saveProjectStripButton,
            this.toolStripSeparator2,
            this.undoStripButton,
            this.redoStripButton,
            this.toolStripSeparator3,
            this.previewStripButton,
            this.processStripButton,
            this.toolStripSeparator4,
            this.validateStripButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.toolStrip1.Size = new System.Drawing.Size(1008, 25);
            this.toolStrip1.TabIndex = 3;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // newProjectStripButton1
            // 
            this.newProjectStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.newProjectStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("newProjectStripButton1.Image")));
            this.newProjectStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.newProjectStripButton1.Name = "newProjectStripButton1";
            this.newProjectStripButton1.Size = new System.Drawing.Size(23, 22);
            this.newProjectStripButton1.Text = "toolStripButton1";
            this.newProjectStripButton1.ToolTipText = "New SOLRETOR Project";
            this.newProjectStripButton1.Click += new System.EventHandler(this.newProjectStripButton1_Click);
            // 
            // openProjectStripButton
            // 
            this.openProjectStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openProjectStripButton.Image = ((System.Drawing.Image)(resources.GetObject("openProjectStripButton.Image")));
            this.openProjectStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openProjectStripButton.Name = "openProjectStripButton";
            this.openProjectStripButton.Size = new System.Drawing.Size(23, 22);
            this.openProjectStripButton.Text = "Open SOLRETOR Project";
            this.openProjectStripButton.Click += new System.EventHandler(this.openProjectStripButton_Click);
            // 
            // saveProjectStripButton
            // 
            this.saveProjectStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveProjectStripButton.Enabled = false;
            this.saveProjectStripButton.Image = ((System.Drawing.Image)(resources.GetObject("saveProjectStripButton.Image")));
            this.saveProjectStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveProjectStripButton.Name = "saveProjectStripButton";
            this.saveProjectStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveProjectStripButton.Text = "Save SOLRETOR Project";
            this.saveProjectStripButton.Click += new System.EventHandler(this.saveProjectStripButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // undoStripButton
            // 
            this.undoStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.undoStripButton.Image = ((System.Drawing.Image)(resources.GetObject("undoStripButton.Image")));
            this.undoStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.undoStripButton.Name = "undoStripButton";
            this.undoStripButton.Size = new System.Drawing.Size(23, 22);
            this.undoStripButton.Text = "Undo";
            this.undoStripButton.Click += new System.EventHandler(this.undoStripButton1_Click);
            // 
            // redoStripButton
            // 
            this.redoStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.redoStripButton.Image = ((System.Drawing.Image)(resources.GetObject("redoStripButton.Image")));
            this.redoStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.redoStripButton.Name = "redoStripButton";
            this.redoStripButton.Size = new System.Drawing.Size(23, 22);
            this.redoStripButton.Text = "Redo";
            this.redoStripButton.Click += new System.EventHandler(this.redoStripButton_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // previewStripButton
            // 
            this.previewStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.previewStripButton.Enabled = false;
            this.previewStripButton.Image = ((System.Drawing.Image)(resources.GetObject("previewStripButton.Image")));
            this.previewStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.previewStripButton.Name = "previewStripButton";
            this.previewStripButton.Size = new System.Drawing.Size(23, 22);
            this.previewStripButton.Text = "View Source Data";
            this.previewStripButton.Click += new System.EventHandler(this.previewStripButton4_Click);
            // 
            // processStripButton
            // 
            this.processStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.processStripButton.Enabled = false;
            this.processStripButton.Image = ((System.Drawing.Image)(resources.GetObject("processStripButton.Image")));
            this.processStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.processStripButton.Name = "processStripButton";
            this.processStripButton.Size = new System.Drawing.Size(23, 22);
            this.processStripButton.Text = "Run";
            this.processStripButton.Click += new System.EventHandler(this.processStripButton3_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // validateStripButton
            // 
            this.validateStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.validateStripButton.Enabled = false;
            this.validateStripButton.Image = ((System.Drawing.Image)(resources.GetObject("validateStripButton.Image")));
            this.validateStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.validateStripButton.Name = "validateStripButton";
            this.validateStripButton.Size = new System.Drawing.Size(23, 22);
            this.validateStripButton.Text = "Validate Mapping Rules";
            this.validateStripButton.Click += new System.EventHandler(this.validateStripButton1_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(235, 6);
            // 
            // SynoLinMainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(1008, 730);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Name = "SynoLinMainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TalsaVel Map Editor RML4";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.MdiChildActivate += new System.EventHandler(this.MainForm_MdiChildActivate);
            this.Shown += new System.EventHandler(this.SynoLinMainForm_Shown);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.SynoLinMainForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.SynoLinMainForm_DragEnter);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem windowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cascadeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tileHolisontalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tileVerticalToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveProjectDialog;
        private System.Windows.Forms.OpenFileDialog loadProjectDialog;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem projectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateTranslatorFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem launchGeneratorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem processToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem previewInputDataToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton newProjectStripButton1;
        private System.Windows.Forms.ToolStripButton openProjectStripButton;
        private System.Windows.Forms.ToolStripButton saveProjectStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStripButton undoStripButton;
        private System.Windows.Forms.ToolStripButton redoStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton processStripButton;
        private System.Windows.Forms.ToolStripButton previewStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton validateStripButton;
        private System.Windows.Forms.ToolStripMenuItem synchronizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem saveProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveProjectAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem validateMappingToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configuratuionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem licenseActivationToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem copyMappingRuleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteMappingRuleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recentFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem documentationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem releaseNotesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recalculateCountsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem refreshDataSourceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem internetReferencesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportMappingRuleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importMappingRuleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updateProjectVersionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem solretorProjectVersionsLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem fillMappingRuleByDefaultsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
    }
}
