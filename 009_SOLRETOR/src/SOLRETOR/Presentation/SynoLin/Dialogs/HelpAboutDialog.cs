/*
 * Shows a fixed-size About box. The product name is set in the layout, and the constructor fills
 * the version and edition lines from the footprint string and the validator's active tier name.
 * Its only button is both accept and cancel, so Enter and Esc both close it with OK.
 */
using System.Drawing;
using System.Windows.Forms;
using SOLRETOR.FeatureManager;

namespace SOLRETOR.Presentation.SynoLin.Dialogs
{
    /// <summary>
    /// Help > About: the editor's version footprint and the licence tier its features run in.
    /// </summary>
    public class HelpAboutDialog : Form
    {
        private Label productLabel;
        private Label versionLabel;
        private Label tierLabel;
        private Button okButton;

        /// <param name="footprint">The version, e.g. "2.9.0 (build 0)".</param>
        /// <param name="featureValidator">Gives the active tier, e.g. "Free" when no licence is valid.</param>
        public HelpAboutDialog(string footprint, FeatureValidator featureValidator)
        {
            // Must run first, because it creates the labels filled in below.
            InitializeComponent();

            this.versionLabel.Text = string.Format("Version {0}", footprint);
            this.tierLabel.Text = string.Format("Edition: {0}", featureValidator.GetActiveFeatureTierName());
        }

        private void InitializeComponent()
        {
            this.productLabel = new Label();
            this.versionLabel = new Label();
            this.tierLabel = new Label();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // productLabel
            // 
            this.productLabel.AutoSize = true;
            this.productLabel.Font = new Font(this.Font, FontStyle.Bold);
            this.productLabel.Location = new Point(12, 15);
            this.productLabel.Name = "productLabel";
            this.productLabel.Text = "TalsaVel Map Editor RML4";
            // 
            // versionLabel
            // 
            this.versionLabel.AutoSize = true;
            this.versionLabel.Location = new Point(12, 45);
            this.versionLabel.Name = "versionLabel";
            // 
            // tierLabel
            // 
            this.tierLabel.AutoSize = true;
            this.tierLabel.Location = new Point(12, 70);
            this.tierLabel.Name = "tierLabel";
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(237, 105);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // HelpAboutDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.okButton;
            this.ClientSize = new Size(324, 140);
            this.Controls.Add(this.productLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.tierLabel);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HelpAboutDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About TalsaVel Map Editor RML4";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
