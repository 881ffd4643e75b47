/*
 * Hosts one docked activation control in a dialog and turns its close event into the dialog
 * result: OK when the control's license properties report a valid license, otherwise Cancel.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QlmLicenseLib;
using QlmControls;

namespace SOLRETOR.Presentation.SynoLin.Forms
{
    public class LicenseActivationForm : Form
    {
        private IContainer components;
        private QlmWebBasicActivationControl qlmWebBasicActivationControl1;

        public LicenseActivationForm()
        {
            InitializeComponent();
        }

        private void qlmWebBasicActivationControl1_QlmClose()
        {
            if (qlmWebBasicActivationControl1.QlmLicenseProperties.QlmIsLicenseValid)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
            Close();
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
        /// The close handler reads validity through the properties object built here and assigned
        /// to QlmLicenseProperties, so replacing that assignment changes what the handler checks.
        /// </summary>
        private void InitializeComponent()
        {
            QlmBaseControlProperties qlmBaseControlProperties1 = new QlmBaseControlProperties();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LicenseActivationForm));
            this.qlmWebBasicActivationControl1 = new QlmWebBasicActivationControl();
            this.SuspendLayout();
            // 
            // qlmWebBasicActivationControl1
            // 
            this.qlmWebBasicActivationControl1.AutoValidate = AutoValidate.EnableAllowFocusChange;
            this.qlmWebBasicActivationControl1.BackColor = Color.FromArgb(205, 228, 255);
            this.qlmWebBasicActivationControl1.Dock = DockStyle.Fill;
            this.qlmWebBasicActivationControl1.Location = new Point(0, 0);
            this.qlmWebBasicActivationControl1.Name = "qlmWebBasicActivationControl1";
            this.qlmWebBasicActivationControl1.QlmActivationKey = "";
            this.qlmWebBasicActivationControl1.QlmCloseButtonVisible = true;
            this.qlmWebBasicActivationControl1.QlmComputerID = "";
            this.qlmWebBasicActivationControl1.QlmComputerKey = "";
            this.qlmWebBasicActivationControl1.QlmEncryptionKey = "";
            this.qlmWebBasicActivationControl1.QlmEvaluationHaveKeyRadioButtonText = "I have a license key";
            this.qlmWebBasicActivationControl1.QlmEvaluationLicenseKey = "";
            this.qlmWebBasicActivationControl1.QlmEvaluationPerUser = true;
            this.qlmWebBasicActivationControl1.QlmEvaluationTrialChecked = false;
            this.qlmWebBasicActivationControl1.QlmEvaluationTrialHelpText = "";
            this.qlmWebBasicActivationControl1.QlmEvaluationTrialRadioButtonText = "I want to evaluate the software";
            this.qlmWebBasicActivationControl1.QlmEvaluationVisible = false;
            this.qlmWebBasicActivationControl1.QlmFavorMachineLevelLicenseKey = false;
            this.qlmWebBasicActivationControl1.QlmFormBackColor = Color.LightGray;
            this.qlmWebBasicActivationControl1.QlmFormBackColor2 = Color.WhiteSmoke;
            this.qlmWebBasicActivationControl1.QlmGUID = "{QLM_PRODUCT_GUID}";
            this.qlmWebBasicActivationControl1.QlmHeaderBackColor = Color.Silver;
            this.qlmWebBasicActivationControl1.QlmHeaderBackColor2 = Color.White;
            qlmBaseControlProperties1.EQlmEncryptionKey = "ENCRYPTED_QLM_ENCRYPTION_KEY";
            qlmBaseControlProperties1.EQlmGUID = "ENCRYPTED_QLM_PRODUCT_GUID";
            qlmBaseControlProperties1.EQlmProductID = "ENCRYPTED_QLM_PRODUCT_ID";
            qlmBaseControlProperties1.EQlmWebCommunicationEncryptionKey = "ENCRYPTED_QLM_WEB_COMMUNICATION_KEY";
            qlmBaseControlProperties1.QlmComputerID = "";
            qlmBaseControlProperties1.QlmEncryptionKey = "";
            qlmBaseControlProperties1.QlmEvaluationLicenseKey = "";
            qlmBaseControlProperties1.QlmEvaluationPerUser = true;
            qlmBaseControlProperties1.QlmFavorMachineLevelLicenseKey = false;
            qlmBaseControlProperties1.QlmFormatLicenseKey = true;
            qlmBaseControlProperties1.QlmFormatLicenseKeyGroupSize = 5;
            qlmBaseControlProperties1.QlmGUID = "{QLM_PRODUCT_GUID}";
            qlmBaseControlProperties1.QlmLicenseStatus = ELicenseStatus.EKeyVersionInvalid;
            qlmBaseControlProperties1.QlmLicenseType = default(QlmBaseControl.LicenseType);
            qlmBaseControlProperties1.QlmMajorVersion = 2;
            qlmBaseControlProperties1.QlmMinorVersion = 7;
            qlmBaseControlProperties1.QlmProductID = 5;
            qlmBaseControlProperties1.QlmProductName = "Contoso Software Tiers 1";
            qlmBaseControlProperties1.QlmPublicKey = "QLM_PUBLIC_KEY";
            qlmBaseControlProperties1.QlmStoreKeysLocation = EStoreKeysTo.ERegistry;
            qlmBaseControlProperties1.QlmStoreKeysOptions = EStoreKeysOptions.EStoreKeysPerUser | EStoreKeysOptions.EStoreKeysPerMachine;
            qlmBaseControlProperties1.QlmValidateCertificate = true;
            qlmBaseControlProperties1.QlmVersion = "5.0.00";
            qlmBaseControlProperties1.QlmWebCommunicationEncryptionKey = "{QLM_WEB_COMMUNICATION_KEY}";
            qlmBaseControlProperties1.QlmWebServiceUrl = "http://licensing.example/qlm/qlmservice.asmx";
            this.qlmWebBasicActivationControl1.QlmLicenseProperties = qlmBaseControlProperties1;
            this.qlmWebBasicActivationControl1.QlmLicenseType = default(QlmBaseControl.LicenseType);
            this.qlmWebBasicActivationControl1.QlmLogoFont = new Font("Calibri", 13F);
            this.qlmWebBasicActivationControl1.QlmLogoImage = ((Image)(resources.GetObject("qlmWebBasicActivationControl1.QlmLogoImage")));
            this.qlmWebBasicActivationControl1.QlmLogoText = "License Activation Form";
            this.qlmWebBasicActivationControl1.QlmMajorVersion = 2;
            this.qlmWebBasicActivationControl1.QlmMinorVersion = 7;
            this.qlmWebBasicActivationControl1.QlmProductID = 5;
            this.qlmWebBasicActivationControl1.QlmProductName = "Contoso Software Tiers 1";
            this.qlmWebBasicActivationControl1.QlmProxyButtonVisible = true;
            this.qlmWebBasicActivationControl1.QlmPublicKey = "QLM_PUBLIC_KEY";
            this.qlmWebBasicActivationControl1.QlmStoreKeysLocation = EStoreKeysTo.ERegistry;
            this.qlmWebBasicActivationControl1.QlmStoreKeysOptions = EStoreKeysOptions.EStoreKeysPerUser | EStoreKeysOptions.EStoreKeysPerMachine;
            this.qlmWebBasicActivationControl1.QlmValidateCertificate = true;
            this.qlmWebBasicActivationControl1.QlmVersion = "5.0.00";
            this.qlmWebBasicActivationControl1.QlmWebCommunicationEncryptionKey = "{QLM_WEB_COMMUNICATION_KEY}";
            this.qlmWebBasicActivationControl1.QlmWebServiceUrl = "http://licensing.example/qlm/qlmservice.asmx";
            this.qlmWebBasicActivationControl1.Size = new Size(528, 410);
            this.qlmWebBasicActivationControl1.TabIndex = 0;
            this.qlmWebBasicActivationControl1.QlmClose += new QlmWebBasicActivationControl.QlmCloseHandler(this.qlmWebBasicActivationControl1_QlmClose);
            // 
            // LicenseActivationForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(528, 410);
            this.Controls.Add(this.qlmWebBasicActivationControl1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LicenseActivationForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Contoso MapEditor License Activation";
            this.ResumeLayout(false);
        }
    }
}
