/*
 * Shows the result of a mapping validation run in a dialog with two tabs: a filterable grid of
 * errors and warnings, and a text summary of statistics for each layer. The constructor builds the
 * controls, fills the grid from the issue list and writes the statistics text, all using the child
 * form's layer manager. Each grid row carries its issue in its Tag, so Go to or a double-click can
 * move the child form to the tab, position and node behind that issue. The Display Warnings check
 * box rebuilds the grid each time it changes. When translation was requested, Continue closes the
 * dialog and then asks the parent form to generate the mapping file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Business.MappingValidation;
using SOLRETOR.Data.Enums;
using System.Text;
using System.Linq;
using SOLRETOR.Presentation.SynoLin.Properties;

namespace SOLRETOR.Presentation.SynoLin.Forms
{
    public class ValidationResultsForm : Form
    {
        private List<MappingValidationIssue> _issuesList;
        /// <summary>
        /// Replacing the list does not refresh the grid or the statistics; FillGrid has to be
        /// called to show the new issues.
        /// </summary>
        public List<MappingValidationIssue> IssuesList
        {
            get { return _issuesList; }
            set { _issuesList = value; }
        }

        /// <summary>
        /// Setting this raises CheckedChanged when the value changes, which rebuilds the grid with
        /// the new filter.
        /// </summary>
        public bool WarningsEnabled
        {
            get { return cbShowWarnings.Checked; }
            set { cbShowWarnings.Checked = value; }
        }

        /// <summary>
        /// Gives layer names for the grid, the source of the statistics, the target of navigation
        /// and, through its parent form, the mapping file generation.
        /// </summary>
        private SynoLinMDIChildForm _childForm;

        /// <summary>
        /// Both counters are reset and recounted on every grid fill.
        /// </summary>
        private int warningCounter;
        private int errorCounter;
        /// <summary>
        /// Chooses the label of the continue button, whether the separate Close button is shown,
        /// and whether closing starts mapping file generation.
        /// </summary>
        private bool needToTranslate;

        private IContainer components;
        private Panel panel4;
        private Button btnClose;
        private Panel btnClosePanel;
        private Button continueButton;
        private TabControl tabControl;
        private TabPage tabPageValidation;
        private TabPage tabPageInfo;
        private TableLayoutPanel globalPanel;
        private Panel panel1;
        private DataGridView errorDataGrid;
        private DataGridViewImageColumn IconColumn;
        private DataGridViewTextBoxColumn Layer;
        private DataGridViewTextBoxColumn MappingRuleNameColumn;
        private DataGridViewTextBoxColumn PathColumn;
        private DataGridViewTextBoxColumn ErrorColumn;
        private CheckBox cbShowWarnings;
        private Button btnGoto;
        private TextBox errorandWarnongInformationTexBox;
        private TextBox txtInfo;

        public ValidationResultsForm(List<MappingValidationIssue> issueList, SynoLinMDIChildForm childForm, bool needToShowTranslatorWindow)
        {
            needToTranslate = needToShowTranslatorWindow;
            warningCounter = 0;
            errorCounter = 0;
            // Controls must exist, and _childForm must be set, before FillGrid runs, because it
            // adds rows and looks up each issue's layer name.
            InitializeComponent();
            _issuesList = issueList;
            _childForm = childForm;
            FillGrid();
            InitInfoSection();

            if (!needToTranslate)
            {
                continueButton.Text = "Close";
                btnClose.Hide();
            }
            else
            {
                continueButton.Text = "Continue";
                btnClose.Show();
            }
        }

        private void InitInfoSection()
        {
            var columnTypeInt = (int)PositionDataTreeItemMappingType.InputDatasetColumn;
            var layerManager = _childForm.LayerManager;
            var builder = new StringBuilder();
            foreach (var layer in layerManager)
            {
                builder.Append(layer.GetLayerDisplayName() + ":" + Environment.NewLine);
                // Only columns with a positive TreeCounter can count as mapped, but the total
                // below includes every input column.
                var inputColumns = layer.GetInputDatasetColumns().Where(o => o.TreeCounter > 0);

                var totalInputDatasetColumnsCount = layer.GetInputDatasetColumns().Count();
                // The same filtered list of obligatory items is searched once for each candidate
                // column.
                var obligatoryMappingTreeItems = layer.GetMappingTreeItemsForAllPositions()
                    .Where(item => item.IsObligatory && !item.IsUnary && !item.IsRestricted && item.IsUsedForMapping)
                        .ToList();

                var mappedInputColumnsCount = 0;
                foreach (var inputColumn in inputColumns)
                {
                    // A column counts as mapped when at least one obligatory item is of the
                    // input-column mapping type and refers to that column's ID.
                    var count = obligatoryMappingTreeItems.Where(
                        o => o.TreeItemMappingType == columnTypeInt && !o.IsInputDatasetColumnIDNull() &&
                             o.InputDatasetColumnID == inputColumn.ID).Count();
                    if (count > 0)
                    {
                        mappedInputColumnsCount++;
                    }
                }

                var total = totalInputDatasetColumnsCount;

                // With 1 of 8 columns mapped the share is 12.5, which Math.Round rounds to even,
                // giving 12 %; when a layer has no input columns the share is 0 instead of a
                // division by zero.
                builder.AppendFormat("Mapped input columns to obligatory tree items: {0}/{1} ({2} %)", mappedInputColumnsCount, total,
                                    total > 0 ? (int)Math.Round((100.0 * mappedInputColumnsCount) / total) : 0);
                builder.AppendLine();
                builder.AppendFormat("Mapping Rules: {0}", layer.GetPositions().Count.ToString());
                builder.AppendLine();
                builder.AppendFormat("Source Fields: {0}", total);
                builder.AppendLine();
                builder.AppendFormat("Global Filter Expressions: {0}", layer.GetGlobalFilterExpressions().Count());
                builder.AppendLine();
                builder.AppendFormat("Lookup Rules: {0}", layer.GetLookUpRules().Count());
                builder.AppendLine();
                builder.AppendFormat("Calculated Fields: {0}", layer.GetCalculatedFields().Count());
                builder.AppendLine();
                builder.AppendFormat("Global Custom Buckets: {0}", layer.GetCustomBuckets().Count());
                builder.AppendLine();
                builder.Append("----------");
                builder.AppendLine();
                // Issues are matched to the layer by LayerType, so these counts ignore the grid's
                // warning filter.
                var warningsCount = _issuesList
                    .Where(o => o.LayerType == layer.LayerType && o.IssueType == MappingValidationIssueType.Warning).Count();

                builder.AppendFormat("Warnings: {0}", warningsCount);
                builder.AppendLine();

                var errorsCount =
                   _issuesList.Where(o => o.LayerType == layer.LayerType && o.IssueType == MappingValidationIssueType.Error)
                       .Count();

                builder.AppendFormat("Errors: {0}", errorsCount);
                builder.AppendLine();
                builder.AppendLine();
            }
            txtInfo.Text = builder.ToString();
        }

        public void FillGrid()
        {
            ApplyWarningsFilterAndFillGrid(cbShowWarnings.Checked);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnGoto_Click(object sender, EventArgs e)
        {
            UpdateMDIChildFormAccordingToSelection();
        }

        private void errorDataGrid_DoubleClick(object sender, EventArgs e)
        {
            UpdateMDIChildFormAccordingToSelection();
        }

        private void UpdateMDIChildFormAccordingToSelection()
        {
            // Does nothing while the list is empty or no row is selected; with MultiSelect off, at
            // most one row can be selected.
            if (_issuesList != null && (IssuesList.Count > 0) && errorDataGrid.SelectedRows.Count > 0)
            {
                var item = errorDataGrid.SelectedRows[0].Tag as MappingValidationIssue;
                if (item == null) return;
                HandleSelectedValidationIssue(item);
            }
        }

        private void HandleSelectedValidationIssue(MappingValidationIssue issue)
        {
            // The layer tab is selected first so that later focus and selection calls act on that
            // layer's views.
            _childForm.SelectLayerTabByLayerType(issue.LayerType);
            // Bucket issues are not tied to a position, so they skip the position focus below.
            if (issue.IssueSource == MappingValidationIssueSource.GlobalCustomBucketItem)
            {
                _childForm.FocusOnGlobalCustomBucketsItem(issue.GlobalCustomBucketItem);
                return;
            }


            _childForm.FocusTreeViewOnSpecyfiedPositionId(issue.WorkingPositionID);
            // Sources without a case here leave the view at the focused position.
            switch (issue.IssueSource)
            {
                case MappingValidationIssueSource.TreeItem:
                    _childForm.SelectTreeNodeByMappingItem(issue.MappingTreeItem);
                    break;
                case MappingValidationIssueSource.FilterExpression:
                    _childForm.SelectFilterExpressionTreeNode(issue.FilterExpression);
                    break;
                case MappingValidationIssueSource.FilterExpressionItem:
                    _childForm.SelectFilterExpressionItem(issue.FilterExpression, issue.FilterExpressionItem);
                    break;
                case MappingValidationIssueSource.LookUpRule:
                    _childForm.SelectLookUpRule(issue.LookUpRule);
                    break;
                default:
                    break;
            }
        }

        private void continueButton_Click(object sender, EventArgs e)
        {
            // The dialog closes before generation starts, whether or not generation follows.
            Close();
            if (needToTranslate)
            {
                _childForm.GetParentForm().GenerateMappingFile();
            }
        }

        private void cbShowWarnings_CheckedChanged(object sender, EventArgs e)
        {
            ApplyWarningsFilterAndFillGrid(cbShowWarnings.Checked);
        }

        private void ApplyWarningsFilterAndFillGrid(bool displayWarnings)
        {
            // Counters are reset because this runs on every toggle of the check box.
            errorCounter = 0;
            warningCounter = 0;
            errorDataGrid.Rows.Clear();
            foreach (var item in _issuesList)
            {
                var row = new DataGridViewRow();
                // The Tag is what navigation reads back from the selected row.
                row.Tag = item;

                var showIssue = false;

                var iconCell = new DataGridViewImageCell(false);
                iconCell.Value =
                    item.IssueType == MappingValidationIssueType.Error ? Resources.validation_error : Resources.validation_warning;
                (iconCell.Value as System.Drawing.Bitmap).Tag = item.IssueType;

                if (item.IssueType == MappingValidationIssueType.Error)
                {
                    this.errorCounter++;
                    showIssue = true;
                }

                // Warnings are counted even when hidden, so the summary line always shows totals
                // for the whole list, not the visible rows.
                if (item.IssueType == MappingValidationIssueType.Warning)
                {
                    this.warningCounter++;
                    showIssue = displayWarnings;
                }

                // Cells are added in the same order as the grid's columns: icon, layer, rule name,
                // path, error.
                row.Cells.Add(iconCell);

                var layerCell = new DataGridViewTextBoxCell();
                layerCell.Value = _childForm.LayerManager.GetStateLayerByType(item.LayerType).GetLayerDisplayName();
                row.Cells.Add(layerCell);

                var ruleNameCell = new DataGridViewTextBoxCell();
                ruleNameCell.Value = GetRuleNameByValidationIssue(item);
                row.Cells.Add(ruleNameCell);

                var pathCell = new DataGridViewTextBoxCell();
                pathCell.Value = item.PathToIssueItem;
                row.Cells.Add(pathCell);

                DataGridViewCell errorCell = new DataGridViewTextBoxCell();
                errorCell.Value = item.IssueDescription;
                row.Cells.Add(errorCell);

                // A hidden warning's row is still built but never added to the grid.
                if (showIssue)
                {
                    errorDataGrid.Rows.Add(row);
                }
            }
            errorandWarnongInformationTexBox.Text = string.Format("Errors: {0}, Warnings: {1}", errorCounter, warningCounter);
        }

        /// <summary>
        /// Checks run in priority order: bucket items, then lookup rules that have a rule object,
        /// then issues without a position, which count as global filters, and finally the
        /// description of the position found by ID in the issue's layer.
        /// </summary>
        private string GetRuleNameByValidationIssue(MappingValidationIssue item)
        {
            if (item.IssueSource == MappingValidationIssueSource.GlobalCustomBucketItem)
            {
                return "Global Custom Bucket";
            }
            if (item.LookUpRule != null && item.IssueSource == MappingValidationIssueSource.LookUpRule)
            {
                return "Lookup Rule";
            }

            if (!item.WorkingPositionID.HasValue)
            {
                return "Global Filter";
            }

            var pos = _childForm.LayerManager.GetStateLayerByType(item.LayerType).GetPositionByID(item.WorkingPositionID.Value);

            if (pos != null)
            {
                return pos.Description;
            }

            // Returned when the position ID does not resolve in that layer.
            return "UNKNOWN";
        }

        private void errorDataGrid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            // All columns except the icon column use the grid's default comparison.
            if (e.Column.Index != IconColumn.Index)
            {
                e.Handled = false;
                return;
            }

            if (e.CellValue1 is System.Drawing.Bitmap
                && e.CellValue2 is System.Drawing.Bitmap)
            {
                // Orders rows by the numeric value of the issue type stored in each image's Tag,
                // which groups errors and warnings.
                var value1 = (int)((System.Drawing.Bitmap)e.CellValue1).Tag;
                var value2 = (int)((System.Drawing.Bitmap)e.CellValue2).Tag;

                e.SortResult = value1.CompareTo(value2);
                e.Handled = true;
            }
            else
            {
                // If either cell lacks a bitmap, the grid falls back to its default comparison.
                e.Handled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a bottom bar with Close and Continue, and a tab control holding the validation
        /// page (summary box, grid, warnings check box, Go to button in four table rows) and the
        /// read-only statistics page; it also wires the click, sort, double-click and check box
        /// events handled above.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel4 = new Panel();
            this.btnClose = new Button();
            this.btnClosePanel = new Panel();
            this.continueButton = new Button();
            this.tabControl = new TabControl();
            this.tabPageValidation = new TabPage();
            this.globalPanel = new TableLayoutPanel();
            this.btnGoto = new Button();
            this.panel1 = new Panel();
            this.errorDataGrid = new DataGridView();
            this.IconColumn = new DataGridViewImageColumn();
            this.Layer = new DataGridViewTextBoxColumn();
            this.MappingRuleNameColumn = new DataGridViewTextBoxColumn();
            this.PathColumn = new DataGridViewTextBoxColumn();
            this.ErrorColumn = new DataGridViewTextBoxColumn();
            this.errorandWarnongInformationTexBox = new TextBox();
            this.cbShowWarnings = new CheckBox();
            this.tabPageInfo = new TabPage();
            this.txtInfo = new TextBox();
            this.panel4.SuspendLayout();
            this.btnClosePanel.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageValidation.SuspendLayout();
            this.globalPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.errorDataGrid)).BeginInit();
            this.tabPageInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.btnClose);
            this.panel4.Controls.Add(this.btnClosePanel);
            this.panel4.Dock = DockStyle.Bottom;
            this.panel4.Location = new Point(0, 297);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(862, 37);
            this.panel4.TabIndex = 4;
            // 
            // btnClose
            // 
            this.btnClose.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnClose.DialogResult = DialogResult.No;
            this.btnClose.Location = new Point(284, 9);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 15;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // btnClosePanel
            // 
            this.btnClosePanel.Controls.Add(this.continueButton);
            this.btnClosePanel.Dock = DockStyle.Right;
            this.btnClosePanel.Location = new Point(779, 0);
            this.btnClosePanel.Name = "btnClosePanel";
            this.btnClosePanel.Size = new Size(83, 37);
            this.btnClosePanel.TabIndex = 16;
            // 
            // continueButton
            // 
            this.continueButton.Location = new Point(5, 9);
            this.continueButton.Name = "continueButton";
            this.continueButton.Size = new Size(75, 23);
            this.continueButton.TabIndex = 0;
            this.continueButton.Text = "Continue";
            this.continueButton.UseVisualStyleBackColor = true;
            this.continueButton.Click += new EventHandler(this.continueButton_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageValidation);
            this.tabControl.Controls.Add(this.tabPageInfo);
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Location = new Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new Size(862, 297);
            this.tabControl.TabIndex = 5;
            // 
            // tabPageValidation
            // 
            this.tabPageValidation.Controls.Add(this.globalPanel);
            this.tabPageValidation.Location = new Point(4, 22);
            this.tabPageValidation.Name = "tabPageValidation";
            this.tabPageValidation.Padding = new Padding(3);
            this.tabPageValidation.Size = new Size(854, 271);
            this.tabPageValidation.TabIndex = 0;
            this.tabPageValidation.Text = "Validation";
            this.tabPageValidation.UseVisualStyleBackColor = true;
            // 
            // globalPanel
            // 
            this.globalPanel.ColumnCount = 1;
            this.globalPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.globalPanel.Controls.Add(this.btnGoto, 0, 3);
            this.globalPanel.Controls.Add(this.panel1, 0, 1);
            this.globalPanel.Controls.Add(this.errorandWarnongInformationTexBox, 0, 0);
            this.globalPanel.Controls.Add(this.cbShowWarnings, 0, 2);
            this.globalPanel.Dock = DockStyle.Fill;
            this.globalPanel.Location = new Point(3, 3);
            this.globalPanel.Name = "globalPanel";
            this.globalPanel.RowCount = 4;
            this.globalPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.globalPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.globalPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            this.globalPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 29F));
            this.globalPanel.Size = new Size(848, 265);
            this.globalPanel.TabIndex = 1;
            // 
            // btnGoto
            // 
            this.btnGoto.DialogResult = DialogResult.Yes;
            this.btnGoto.Location = new Point(3, 239);
            this.btnGoto.Name = "btnGoto";
            this.btnGoto.Size = new Size(75, 23);
            this.btnGoto.TabIndex = 15;
            this.btnGoto.Text = "Go to";
            this.btnGoto.UseVisualStyleBackColor = true;
            this.btnGoto.Click += new EventHandler(this.btnGoto_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.errorDataGrid);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(3, 28);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(842, 173);
            this.panel1.TabIndex = 0;
            // 
            // errorDataGrid
            // 
            this.errorDataGrid.AllowUserToAddRows = false;
            this.errorDataGrid.AllowUserToDeleteRows = false;
            this.errorDataGrid.AllowUserToResizeRows = false;
            this.errorDataGrid.Columns.AddRange(new DataGridViewColumn[] {
                this.IconColumn,
                this.Layer,
                this.MappingRuleNameColumn,
                this.PathColumn,
                this.ErrorColumn});
            this.errorDataGrid.Dock = DockStyle.Fill;
            this.errorDataGrid.Location = new Point(0, 0);
            this.errorDataGrid.MultiSelect = false;
            this.errorDataGrid.Name = "errorDataGrid";
            this.errorDataGrid.ReadOnly = true;
            this.errorDataGrid.RowHeadersVisible = false;
            this.errorDataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.errorDataGrid.Size = new Size(842, 173);
            this.errorDataGrid.TabIndex = 1;
            this.errorDataGrid.SortCompare += new DataGridViewSortCompareEventHandler(this.errorDataGrid_SortCompare);
            this.errorDataGrid.DoubleClick += new EventHandler(this.errorDataGrid_DoubleClick);
            // 
            // IconColumn
            // 
            this.IconColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.IconColumn.HeaderText = " ";
            this.IconColumn.Name = "IconColumn";
            this.IconColumn.ReadOnly = true;
            this.IconColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            this.IconColumn.Width = 20;
            // 
            // Layer
            // 
            this.Layer.FillWeight = 70F;
            this.Layer.HeaderText = "Tab";
            this.Layer.Name = "Layer";
            this.Layer.ReadOnly = true;
            this.Layer.Width = 70;
            // 
            // MappingRuleNameColumn
            // 
            this.MappingRuleNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.MappingRuleNameColumn.FillWeight = 283.0508F;
            this.MappingRuleNameColumn.HeaderText = "Mapping Rule";
            this.MappingRuleNameColumn.MinimumWidth = 300;
            this.MappingRuleNameColumn.Name = "MappingRuleNameColumn";
            this.MappingRuleNameColumn.ReadOnly = true;
            this.MappingRuleNameColumn.Width = 300;
            // 
            // PathColumn
            // 
            this.PathColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.PathColumn.FillWeight = 8.474579F;
            this.PathColumn.HeaderText = "Path";
            this.PathColumn.MinimumWidth = 100;
            this.PathColumn.Name = "PathColumn";
            this.PathColumn.ReadOnly = true;
            // 
            // ErrorColumn
            // 
            this.ErrorColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.ErrorColumn.FillWeight = 8.474579F;
            this.ErrorColumn.HeaderText = "Error";
            this.ErrorColumn.MinimumWidth = 100;
            this.ErrorColumn.Name = "ErrorColumn";
            this.ErrorColumn.ReadOnly = true;
            // 
            // errorandWarnongInformationTexBox
            // 
            this.errorandWarnongInformationTexBox.Location = new Point(3, 3);
            this.errorandWarnongInformationTexBox.Name = "errorandWarnongInformationTexBox";
            this.errorandWarnongInformationTexBox.ReadOnly = true;
            this.errorandWarnongInformationTexBox.Size = new Size(842, 20);
            this.errorandWarnongInformationTexBox.TabIndex = 1;
            // 
            // cbShowWarnings
            // 
            this.cbShowWarnings.AutoSize = true;
            this.cbShowWarnings.Location = new Point(3, 207);
            this.cbShowWarnings.Name = "cbShowWarnings";
            this.cbShowWarnings.Size = new Size(108, 17);
            this.cbShowWarnings.TabIndex = 2;
            this.cbShowWarnings.Text = "Display Warnings";
            this.cbShowWarnings.UseVisualStyleBackColor = true;
            this.cbShowWarnings.CheckedChanged += new EventHandler(this.cbShowWarnings_CheckedChanged);
            // 
            // tabPageInfo
            // 
            this.tabPageInfo.Controls.Add(this.txtInfo);
            this.tabPageInfo.Location = new Point(4, 22);
            this.tabPageInfo.Name = "tabPageInfo";
            this.tabPageInfo.Padding = new Padding(3);
            this.tabPageInfo.Size = new Size(854, 271);
            this.tabPageInfo.TabIndex = 1;
            this.tabPageInfo.Text = "Project statisctics";
            this.tabPageInfo.UseVisualStyleBackColor = true;
            // 
            // txtInfo
            // 
            this.txtInfo.Location = new Point(8, 6);
            this.txtInfo.Multiline = true;
            this.txtInfo.Name = "txtInfo";
            this.txtInfo.ReadOnly = true;
            this.txtInfo.ScrollBars = ScrollBars.Vertical;
            this.txtInfo.Size = new Size(838, 259);
            this.txtInfo.TabIndex = 1;
            // 
            // ValidationResultsForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(862, 334);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.panel4);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.MinimizeBox = false;
            this.Name = "ValidationResultsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Validation Results";
            this.panel4.ResumeLayout(false);
            this.btnClosePanel.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPageValidation.ResumeLayout(false);
            this.globalPanel.ResumeLayout(false);
            this.globalPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)(this.errorDataGrid)).EndInit();
            this.tabPageInfo.ResumeLayout(false);
            this.tabPageInfo.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
