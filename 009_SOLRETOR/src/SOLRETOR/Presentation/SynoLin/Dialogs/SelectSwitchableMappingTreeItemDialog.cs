using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.Business.StateLayers;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Edit the mapping of a switchable (unary or restricted) tree item: the mapping dialog with an
    /// Active box that switches the item on or off.
    /// </summary>
    public class SelectSwitchableMappingTreeItemDialog : SelectMappingTreeItemDialog
    {
        private CheckBox activeCheckBox;

        public SelectSwitchableMappingTreeItemDialog(StateLayer stateLayer, MappingTreeItemsRow selectedRow)
            : base(stateLayer, selectedRow)
        {
            // Between OK and Cancel; placed from OK, whose position the form's scaling has set.
            Control okButton = this.groupBox1.Controls["okButton"];
            this.activeCheckBox = new CheckBox();
            this.activeCheckBox.AutoSize = true;
            this.activeCheckBox.Location = new Point(okButton.Right + 20, okButton.Top + 3);
            this.activeCheckBox.Name = "activeCheckBox";
            this.activeCheckBox.Text = "Active";
            this.activeCheckBox.Checked = !selectedRow.IsIsActiveNull() && selectedRow.IsActive;
            this.groupBox1.Controls.Add(this.activeCheckBox);
        }

        /// <summary>
        /// Whether the item is to be written (switched on) after OK.
        /// </summary>
        public bool IsElementActivated
        {
            get { return this.activeCheckBox.Checked; }
        }
    }
}
