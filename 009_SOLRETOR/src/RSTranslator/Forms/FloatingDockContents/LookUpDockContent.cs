/*
 * Lists the active layer's look-up rules in a read-only grid, one row per rule, and rebuilds the
 * grid from the layer whenever the layer manager reports a layer change. The buttons, double-click
 * and the Del key never edit the grid directly. They open a dialog or a confirmation and send the
 * result to the layer. A hidden ID column ties each row to its rule, and selection, editing,
 * removal and dragging all read the rule ID from it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data.Enums;
using SOLRETOR.Presentation.SynoLin.Dialogs;
using SOLRETOR.Presentation.SynoLin.Forms;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>
    /// The Look-Ups dock: the look-up rules of the active layer. Add, Edit (or double-click) and
    /// Remove (or Del) change them; a rule dragged onto a tree item maps the item to it.
    /// </summary>
    public class LookUpDockContent : DataGridDockContentBase
    {
        private TableLayoutPanel tableLayoutPanel;
        private TableLayoutPanel buttonsLayoutPanel;
        private DataGridView lookUpRulesDataGrid;
        /// <summary>
        /// This column is hidden and holds each rule's int ID. GetIDColumnIndex reports its index
        /// to the base.
        /// </summary>
        private DataGridViewTextBoxColumn LookUpRuleIDColumn;
        private DataGridViewTextBoxColumn ColumnNameToAddColumn;
        private DataGridViewTextBoxColumn BindingColumnNameColumn;
        private DataGridViewTextBoxColumn LookUpSourceColumn;
        private DataGridViewTextBoxColumn LookUpKeyColumn;
        private DataGridViewTextBoxColumn LookUpValueColumn;
        private Button addButton;
        private Button editButton;
        private Button removeButton;

        private SynoLinMDIChildForm childForm;
        private RSTranslatorLayerManager layerManager;

        public LookUpDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager)
        {
            InitializeComponent();

            this.childForm = childForm;
            this.layerManager = layerManager;
            // The handler stays attached for the dock's lifetime, and each layer change rebuilds
            // the whole list.
            this.layerManager.LayerChangedEvent += new EventHandler<LayerChangedEventArgs>(LayerManager_LayerChangedEvent);
        }

        public void BindLookUpRules()
        {
            // A full rebuild drops the current selection; SelectLookUpRule can restore one
            // afterwards.
            this.lookUpRulesDataGrid.Rows.Clear();

            foreach (LookUpRulesRow rule in GetActiveStateLayer().GetLookUpRuleRows())
            {
                // Values go in column order: ID, Field Name, Source Field, Look-Up Source, Key,
                // Value.
                this.lookUpRulesDataGrid.Rows.Add(rule.ID, rule.ColumnNameToAdd, rule.DataSourceBindingColumnName,
                    rule.LookUpSource, rule.LookUpKey, rule.LookUpValue);
            }
        }

        public void SelectLookUpRule(LookUpRulesRow lookUpRule)
        {
            foreach (DataGridViewRow row in this.lookUpRulesDataGrid.Rows)
            {
                // Every row is set, so the old selection clears. With rules 3, 5 and 8 and ID 5,
                // only the second row stays selected. The current cell goes to Field Name because
                // the hidden ID cell can't be made current.
                row.Selected = (int)row.Cells[this.LookUpRuleIDColumn.Index].Value == lookUpRule.ID;
                if (row.Selected)
                {
                    this.lookUpRulesDataGrid.CurrentCell = row.Cells[this.ColumnNameToAddColumn.Index];
                }
            }
        }

        public void UpdateMapping()
        {
            BindLookUpRules();
        }

        protected override int GetIDColumnIndex()
        {
            return this.LookUpRuleIDColumn.Index;
        }

        private StateLayer GetActiveStateLayer()
        {
            return this.layerManager.ActiveLayer;
        }

        private int? GetSelectedLookUpRuleID()
        {
            // An empty grid or no selection gives null, and Edit and Remove then do nothing.
            if (this.lookUpRulesDataGrid.SelectedRows.Count == 0)
                return null;

            // MultiSelect is off, so the first selected row is the only one.
            return (int)this.lookUpRulesDataGrid.SelectedRows[0].Cells[this.LookUpRuleIDColumn.Index].Value;
        }

        private void AddLookUpRule()
        {
            // No existing rule is passed for an add.
            LookUpRuleItemDialog dialog = new LookUpRuleItemDialog(GetActiveStateLayer(), null);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The grid follows through the look-up rules change the layer raises.
                GetActiveStateLayer().AddLookUpRule(dialog.LookUpRule);
            }
        }

        private void EditLookUpRule()
        {
            int? ruleID = GetSelectedLookUpRuleID();
            if (ruleID == null)
                return;

            // The dialog starts from the stored rule, and the update uses the ID read before the
            // dialog opened.
            LookUpRuleItemDialog dialog = new LookUpRuleItemDialog(GetActiveStateLayer(), GetActiveStateLayer().GetLookUpRuleByID(ruleID.Value));
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                GetActiveStateLayer().UpdateLookUpRule(ruleID.Value, dialog.LookUpRule);
            }
        }

        /// <summary>
        /// Items mapped to the rule become constants.
        /// </summary>
        private void RemoveLookUpRule()
        {
            int? ruleID = GetSelectedLookUpRuleID();
            if (ruleID == null)
                return;

            // Any answer but Yes leaves the rule in place.
            if (MessageBox.Show("Are you sure you want to remove this Look-Up rule? The items mapped to it lose their mapping.",
                "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                GetActiveStateLayer().DeleteLookUpRule(ruleID.Value);
            }
        }

        private void LayerManager_LayerChangedEvent(object sender, LayerChangedEventArgs e)
        {
            BindLookUpRules();
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            AddLookUpRule();
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            EditLookUpRule();
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            RemoveLookUpRule();
        }

        private void lookUpRulesDataGrid_DoubleClick(object sender, EventArgs e)
        {
            EditLookUpRule();
        }

        private void lookUpRulesDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                RemoveLookUpRule();
            }
        }

        private void lookUpRulesDataGrid_MouseDown(object sender, MouseEventArgs e)
        {
            // A single left click starts a drag, so a double click still opens the editor.
            if (e.Button == MouseButtons.Left && e.Clicks == 1)
            {
                // The base receives the grid, the mouse event and LookUpRule as the mapping type.
                HandleDragDrop(this.lookUpRulesDataGrid, e, PositionDataTreeItemMappingType.LookUpRule);
            }
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel = new TableLayoutPanel();
            this.buttonsLayoutPanel = new TableLayoutPanel();
            this.lookUpRulesDataGrid = new DataGridView();
            this.LookUpRuleIDColumn = new DataGridViewTextBoxColumn();
            this.ColumnNameToAddColumn = new DataGridViewTextBoxColumn();
            this.BindingColumnNameColumn = new DataGridViewTextBoxColumn();
            this.LookUpSourceColumn = new DataGridViewTextBoxColumn();
            this.LookUpKeyColumn = new DataGridViewTextBoxColumn();
            this.LookUpValueColumn = new DataGridViewTextBoxColumn();
            this.addButton = new Button();
            this.editButton = new Button();
            this.removeButton = new Button();
            this.tableLayoutPanel.SuspendLayout();
            this.buttonsLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpRulesDataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.lookUpRulesDataGrid, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.buttonsLayoutPanel, 0, 1);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 37F));
            // 
            // lookUpRulesDataGrid
            // 
            this.lookUpRulesDataGrid.AllowUserToAddRows = false;
            this.lookUpRulesDataGrid.AllowUserToDeleteRows = false;
            this.lookUpRulesDataGrid.AllowUserToResizeRows = false;
            this.lookUpRulesDataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.lookUpRulesDataGrid.BackgroundColor = SystemColors.ButtonFace;
            this.lookUpRulesDataGrid.Columns.AddRange(new DataGridViewColumn[] {
            this.LookUpRuleIDColumn,
            this.ColumnNameToAddColumn,
            this.BindingColumnNameColumn,
            this.LookUpSourceColumn,
            this.LookUpKeyColumn,
            this.LookUpValueColumn});
            this.lookUpRulesDataGrid.Dock = DockStyle.Fill;
            this.lookUpRulesDataGrid.Margin = new Padding(8, 8, 8, 0);
            this.lookUpRulesDataGrid.MultiSelect = false;
            this.lookUpRulesDataGrid.Name = "lookUpRulesDataGrid";
            this.lookUpRulesDataGrid.ReadOnly = true;
            this.lookUpRulesDataGrid.RowHeadersVisible = false;
            this.lookUpRulesDataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.lookUpRulesDataGrid.DoubleClick += new EventHandler(this.lookUpRulesDataGrid_DoubleClick);
            this.lookUpRulesDataGrid.KeyDown += new KeyEventHandler(this.lookUpRulesDataGrid_KeyDown);
            this.lookUpRulesDataGrid.MouseDown += new MouseEventHandler(this.lookUpRulesDataGrid_MouseDown);
            // 
            // LookUpRuleIDColumn
            // 
            this.LookUpRuleIDColumn.HeaderText = "ID";
            this.LookUpRuleIDColumn.Name = "LookUpRuleIDColumn";
            this.LookUpRuleIDColumn.Visible = false;
            // 
            // ColumnNameToAddColumn
            // 
            this.ColumnNameToAddColumn.HeaderText = "Field Name";
            this.ColumnNameToAddColumn.Name = "ColumnNameToAddColumn";
            // 
            // BindingColumnNameColumn
            // 
            this.BindingColumnNameColumn.HeaderText = "Source Field";
            this.BindingColumnNameColumn.Name = "BindingColumnNameColumn";
            // 
            // LookUpSourceColumn
            // 
            this.LookUpSourceColumn.HeaderText = "Look-Up Source";
            this.LookUpSourceColumn.Name = "LookUpSourceColumn";
            // 
            // LookUpKeyColumn
            // 
            this.LookUpKeyColumn.HeaderText = "Key";
            this.LookUpKeyColumn.Name = "LookUpKeyColumn";
            // 
            // LookUpValueColumn
            // 
            this.LookUpValueColumn.HeaderText = "Value";
            this.LookUpValueColumn.Name = "LookUpValueColumn";
            // 
            // buttonsLayoutPanel
            // 
            this.buttonsLayoutPanel.ColumnCount = 3;
            this.buttonsLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
            this.buttonsLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33334F));
            this.buttonsLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33334F));
            this.buttonsLayoutPanel.Controls.Add(this.addButton, 0, 0);
            this.buttonsLayoutPanel.Controls.Add(this.editButton, 1, 0);
            this.buttonsLayoutPanel.Controls.Add(this.removeButton, 2, 0);
            this.buttonsLayoutPanel.Dock = DockStyle.Fill;
            this.buttonsLayoutPanel.Name = "buttonsLayoutPanel";
            this.buttonsLayoutPanel.RowCount = 1;
            this.buttonsLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            // 
            // addButton
            // 
            this.addButton.Dock = DockStyle.Fill;
            this.addButton.Name = "addButton";
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new EventHandler(this.addButton_Click);
            // 
            // editButton
            // 
            this.editButton.Dock = DockStyle.Fill;
            this.editButton.Name = "editButton";
            this.editButton.Text = "Edit";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new EventHandler(this.editButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.Dock = DockStyle.Fill;
            this.removeButton.Name = "removeButton";
            this.removeButton.Text = "Remove";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new EventHandler(this.removeButton_Click);
            // 
            // LookUpDockContent
            // 
            this.ClientSize = new Size(349, 344);
            this.Controls.Add(this.tableLayoutPanel);
            this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.Name = "LookUpDockContent";
            this.Text = "Look-Ups";
            this.tableLayoutPanel.ResumeLayout(false);
            this.buttonsLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.lookUpRulesDataGrid)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
