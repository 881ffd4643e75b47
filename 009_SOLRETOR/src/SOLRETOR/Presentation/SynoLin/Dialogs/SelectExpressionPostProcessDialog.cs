/*
 * Provides a dialog for editing one expression post-process rule by reusing the filter-type dialog
 * and hiding every part of it except the expression box. The constructor applies designer sizes,
 * rebuilds the layout, and then loads any existing rule into the controls. This order matters
 * because the True/False radio buttons that BindData sets are created during layout. When the
 * dialog closes with OK, the caller reads the result from GetPostProcessRule. That method returns
 * a freshly built rule, or null if Remove was pressed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Business;
using SOLRETOR.Business.Helpers;


namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    public class SelectExpressionPostProcessDialog : SelectFilterTypeDialog
    {
        // ---------------------------------- ATTRIBUTES -----------------------------------
        #region Attributes

         
        private ExpressionPostProcessRule postProcessRule;

        private Label descriptionLabel;

        private RSTranslatorLayerManager layerManager;

        /// <summary>
        /// Input dataset column shown in the description label. When it is null, the label reads
        /// "None".
        /// </summary>
        private int? mappedColumnID;
        /// <summary>
        /// Set only by the Remove button. It makes GetPostProcessRule return null even though the
        /// dialog result is OK.
        /// </summary>
        private bool ruleRemoved = false;
        private Label label3;
        private RadioButton rBtnFalse;
        private RadioButton rBtnTrue;
        /// <summary>
        /// Passed through unchanged as the WorkingNode of the returned rule.
        /// </summary>
        private string xsltPath;
        /// <summary>
        /// Starts true and is written only by the two radio button CheckedChanged handlers.
        /// GetPostProcessRule maps it to SumValue when true and SumExcluded when false.
        /// </summary>
        private bool retValueTrue = true;

        #endregion        


        // ------------------------------- CONSTRUCTS ---------------------------------

        #region Constructors

        public SelectExpressionPostProcessDialog(RSTranslatorLayerManager layerManager, ExpressionPostProcessRule postProcessRule, string xsltPath, int? mappedColumnID)
            : base(layerManager)
        {
            this.postProcessRule = postProcessRule;
            this.mappedColumnID = mappedColumnID;
            this.layerManager = layerManager;
            this.xsltPath = xsltPath;

            // The designer's sizes and positions, which ConstructUI reads.
            InitializeComponent();

            // Must run before BindData, because BindData checks rBtnTrue and rBtnFalse, which
            // exist only after ConstructUI calls InitializeExpressionRButtons.
            ConstructUI();

            BindData();
        }

        public ExpressionPostProcessRule GetPostProcessRule()
        {
            // Remove and OK both close with DialogResult.OK, so a null result here is the only way
            // a caller can tell that the rule should be deleted.
            if (ruleRemoved)
                return null;

            // A new rule is built on every call, and postProcessRule itself is never modified. Its
            // type is always Expression, and its expression is the raw text box content, which may
            // be empty.
            ExpressionPostProcessRule postProcess = new ExpressionPostProcessRule
            {
                RuleType = PostProcessRuleType.Expression,
                Expression = textExpression.Text,
                WorkingNode = xsltPath,
                ExpressionResult = retValueTrue ? PostProcessExpressionRuleResult.SumValue : PostProcessExpressionRuleResult.SumExcluded
            };                        
            
            return postProcess;
        }

        #endregion


        // -------------------- Dialog controls virtual functions -----------------------

        #region OKButtonProcessing

        protected override void OKButtonProcessing()
        {
            // The expression text is not validated, and OK always closes the dialog.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion


        // ------------------- Data binding and visual presentation ---------------------

        #region PopulateControls

        protected override void BindData()
        {
            this.FilterType = PositionDataFilterMappingType.Expression;
            
            // Fills the column list the base dialog uses, even though the column controls are
            // hidden here.
            this.FillColumnNames();
            
            // Selects True first, so a new rule, or one with a null postProcessRule, defaults to
            // SumValue.
            this.SetResultUIButtons(PostProcessExpressionRuleResult.SumValue); // default Settting

            if (postProcessRule != null)
            {
                SetResultUIButtons(postProcessRule.ExpressionResult);
            }
            // An existing rule with a null or empty expression leaves the text box as the base
            // dialog set it.
            if (postProcessRule != null && !String.IsNullOrEmpty(postProcessRule.Expression))
            {
                this.textExpression.Text = postProcessRule.Expression;
            }            
        }

        /// <summary>
        /// Checks True for SumValue and False for SumExcluded. Any other value leaves both buttons
        /// unchecked.
        /// </summary>
        protected void SetResultUIButtons(PostProcessExpressionRuleResult value)
        {
            rBtnTrue.Checked = value == PostProcessExpressionRuleResult.SumValue;
            rBtnFalse.Checked = value == PostProcessExpressionRuleResult.SumExcluded;
        }

        /// <summary>
        /// Left empty so the base dialog cannot push a column filter value into this
        /// expression-only dialog.
        /// </summary>
        protected override void SetSelectedFilterValue(string filterValue, bool needSelect)
        { }

        #endregion       


        private void ConstructUI()
        {
            this.Text = "Edit PostProcess Expression";

            //Remove columnData selection
            this.checkAddQuotes.Enabled = false;
            this.checkAddQuotes.Visible = false;

            this.groupBox4.Visible = false;
            this.groupBox3.Visible = false;
            this.groupBox2.Visible = false;

            this.rbColumnData.Visible = false;
            this.comboColumnData.Visible = false;

            this.btnMultiple.Visible = false;

            this.rbConstant.Visible = false;
            this.textConstant.Visible = false;
            this.rbExpression.Visible = false;
            // Besides being hidden, rbExpression is taken out of groupBox1, so it is no longer a
            // child of the group box.
            this.groupBox1.Controls.Remove(this.rbExpression);

            descriptionLabel = new Label();
            descriptionLabel.Width = 200;
            // The label takes the spot of the source column combo box, placing it at the top of
            // the form.
            descriptionLabel.Location = comboFilterSourceColumn.Location;

            if (mappedColumnID.HasValue)
            {
                RSTranslatorControllerStateDO.InputDatasetColumnsRow inputColumn = layerManager.ActiveLayer.GetInputDatasetColumn(mappedColumnID.Value);

                // A column with no stored type is reported as "String". For example, a column
                // "Amount" whose type is set shows "Mapped source column: Amount (<converted type
                // name>)".
                string inputColumnType = inputColumn.IsColumnTypeNull() ? typeof(String).Name : OleDBTypeConversionHelper.GetSupportedTypeName(inputColumn.ColumnType);
                descriptionLabel.Text = String.Format("Mapped source column: {0} ({1}) ",
                                                       inputColumn.ColumnName,
                                                       inputColumnType);                
            }
            else
            {
                descriptionLabel.Text = String.Format("Mapped source column: None ");
            }

            this.Controls.Add(descriptionLabel);
            // Moves the expression group into the hidden groupBox4's position, pushed down by two
            // label heights so it sits clear of the description label.
            this.groupBox1.Location = new Point(this.groupBox4.Location.X, this.groupBox4.Location.Y + 2 * descriptionLabel.Height);
            this.groupBox1.Text = "Expression value:";
            this.groupBox1.Height = this.sourceFieldsDataGrid.Height;
            this.textExpression.Location = new Point(this.textExpression.Location.X, descriptionLabel.Height);
            // For example, a group box 200 pixels high gives a 170-pixel text box, which leaves
            // room underneath for the True/False row.
            this.textExpression.Height = (int)(groupBox1.Height * 0.85);

            Button removeButton = new Button();
            // Remove goes left of OK's original position (the designer's OK sits too close to
            // Cancel for both to fit there), and OK moves next to Cancel.
            removeButton.Location = new Point(okButton.Location.X - okButton.Width - 15, okButton.Location.Y);
            removeButton.Text = "Remove";
            removeButton.Click += RemoveButton_Click;
            this.Controls.Add(removeButton);

            this.okButton.Location = new Point(this.cancelButton.Location.X - this.okButton.Width - 5, this.cancelButton.Location.Y);

            InitializeExpressionRButtons();
        }

        private void InitializeExpressionRButtons()
        {
            this.rBtnTrue = new RadioButton();
            this.rBtnFalse = new RadioButton();
            this.label3 = new Label();
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.rBtnFalse);
            this.groupBox1.Controls.Add(this.rBtnTrue);
            // SetChildIndex 0 brings each control to the front of the group box's z-order. label3
            // ends up frontmost because it is set last.
            this.groupBox1.Controls.SetChildIndex(this.rBtnTrue, 0);
            this.groupBox1.Controls.SetChildIndex(this.rBtnFalse, 0);
            this.groupBox1.Controls.SetChildIndex(this.label3, 0);
            
            // 
            // rBtnTrue
            // 
            this.rBtnTrue.AutoSize = true;
            // All three new controls share the same Y, five pixels below the bottom of the resized
            // text box. Because of this, they must be created after textExpression has its final
            // location and height.
            this.rBtnTrue.Location = new System.Drawing.Point(148, this.textExpression.Location.Y + this.textExpression.Size.Height + 5);
            this.rBtnTrue.Name = "rBtnTrue";
            this.rBtnTrue.Size = new System.Drawing.Size(47, 17);
            this.rBtnTrue.TabIndex = 14;
            this.rBtnTrue.TabStop = true;
            this.rBtnTrue.Text = "True";
            this.rBtnTrue.UseVisualStyleBackColor = true;
            // WinForms raises CheckedChanged when a button becomes checked and when it becomes
            // unchecked. This includes the programmatic changes made in SetResultUIButtons.
            this.rBtnTrue.CheckedChanged += new System.EventHandler(this.rBtnTrue_CheckedChanged);
            // 
            // rBtnFalse
            // 
            this.rBtnFalse.AutoSize = true;
            this.rBtnFalse.Location = new System.Drawing.Point(200, this.textExpression.Location.Y + this.textExpression.Size.Height + 5);
            this.rBtnFalse.Name = "rBtnFalse";
            this.rBtnFalse.Size = new System.Drawing.Size(50, 17);
            this.rBtnFalse.TabIndex = 15;
            this.rBtnFalse.TabStop = true;
            this.rBtnFalse.Text = "False";
            this.rBtnFalse.UseVisualStyleBackColor = true;
            this.rBtnFalse.CheckedChanged += new System.EventHandler(this.rBtnFalse_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, this.textExpression.Location.Y + this.textExpression.Size.Height + 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(139, 13);
            this.label3.TabIndex = 16;
            //
            // label3.Text
            //
            this.label3.Text = "Remove tag if expression is:";
        }

        /// <summary>
        /// Overrides positions and sizes from the base dialog. ConstructUI later reads okButton and
        /// cancelButton from these values.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkAddQuotes
            // 
            this.checkAddQuotes.Location = new System.Drawing.Point(5, 213);
            // 
            // groupBox1
            // 
            this.groupBox1.Size = new System.Drawing.Size(334, 246);
            this.groupBox1.Controls.SetChildIndex(this.rbExpression, 0);
            this.groupBox1.Controls.SetChildIndex(this.textConstant, 0);
            this.groupBox1.Controls.SetChildIndex(this.textExpression, 0);
            this.groupBox1.Controls.SetChildIndex(this.rbConstant, 0);
            this.groupBox1.Controls.SetChildIndex(this.comboColumnData, 0);
            this.groupBox1.Controls.SetChildIndex(this.rbColumnData, 0);
            this.groupBox1.Controls.SetChildIndex(this.checkAddQuotes, 0);
            this.groupBox1.Controls.SetChildIndex(this.btnMultiple, 0);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(626, 455);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(536, 455);
            // 
            // SelectExpressionPostProcessDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(706, 488);
            this.Name = "SelectExpressionPostProcessDialog";
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Closes with OK rather than Cancel, so the caller goes on to call GetPostProcessRule and
        /// receives null.
        /// </summary>
        private void RemoveButton_Click(object sender, EventArgs e)
        {
            ruleRemoved = true;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Runs on any change to the True button's Checked state, and sets the flag without reading
        /// Checked.
        /// </summary>
        private void rBtnTrue_CheckedChanged(object sender, EventArgs e)
        {
            retValueTrue = true;
        }

        /// <summary>
        /// Runs on any change to the False button's Checked state. The flag keeps whatever value
        /// the last handler to run assigned.
        /// </summary>
        private void rBtnFalse_CheckedChanged(object sender, EventArgs e)
        {
            retValueTrue = false;
        }
    }
}
