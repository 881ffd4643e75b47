// Stand-in for the commercial QLM activation control (QlmControls), which no package registry
// serves. Only the members SOLRETOR's LicenseActivationForm sets and reads. As the licence server's
// stand-in it never activates anything: the key entered goes to the QlmLicenseLib stand-in, which
// refuses it, the refusal is shown and QlmIsLicenseValid stays false. Nothing is sent anywhere.
using System;
using System.Drawing;
using System.Windows.Forms;
using QlmLicenseLib;

namespace QlmControls
{
    /// <summary>
    /// Base of the QLM controls: only the licence type the form names.
    /// </summary>
    public class QlmBaseControl : UserControl
    {
        public enum LicenseType
        {
            None
        }
    }

    /// <summary>
    /// The product and key settings the form hands the control; QlmIsLicenseValid says whether the
    /// last activation gave a valid licence.
    /// </summary>
    public class QlmBaseControlProperties
    {
        public string EQlmEncryptionKey { get; set; }
        public string EQlmGUID { get; set; }
        public string EQlmProductID { get; set; }
        public string EQlmWebCommunicationEncryptionKey { get; set; }
        public string QlmComputerID { get; set; }
        public string QlmEncryptionKey { get; set; }
        public string QlmEvaluationLicenseKey { get; set; }
        public bool QlmEvaluationPerUser { get; set; }
        public bool QlmFavorMachineLevelLicenseKey { get; set; }
        public bool QlmFormatLicenseKey { get; set; }
        public int QlmFormatLicenseKeyGroupSize { get; set; }
        public string QlmGUID { get; set; }
        public ELicenseStatus QlmLicenseStatus { get; set; }
        public QlmBaseControl.LicenseType QlmLicenseType { get; set; }
        public int QlmMajorVersion { get; set; }
        public int QlmMinorVersion { get; set; }
        public int QlmProductID { get; set; }
        public string QlmProductName { get; set; }
        public string QlmPublicKey { get; set; }
        public EStoreKeysTo QlmStoreKeysLocation { get; set; }
        public EStoreKeysOptions QlmStoreKeysOptions { get; set; }
        public bool QlmValidateCertificate { get; set; }
        public string QlmVersion { get; set; }
        public string QlmWebCommunicationEncryptionKey { get; set; }
        public string QlmWebServiceUrl { get; set; }

        public bool QlmIsLicenseValid { get; internal set; }
    }

    /// <summary>
    /// A licence key box with Activate and Close. Close raises QlmClose.
    /// </summary>
    public class QlmWebBasicActivationControl : QlmBaseControl
    {
        public delegate void QlmCloseHandler();

        public event QlmCloseHandler QlmClose;

        private readonly Panel headerPanel = new Panel();
        private readonly PictureBox logoPictureBox = new PictureBox();
        private readonly Label logoLabel = new Label();
        private readonly Label keyLabel = new Label();
        private readonly TextBox keyTextBox = new TextBox();
        private readonly Button activateButton = new Button();
        private readonly Label statusLabel = new Label();
        private readonly Button closeButton = new Button();

        public QlmWebBasicActivationControl()
        {
            QlmLicenseProperties = new QlmBaseControlProperties();
            // The size the anchors below are laid out for.
            Size = new Size(528, 410);

            headerPanel.Dock = DockStyle.Top;
            headerPanel.Height = 64;
            logoPictureBox.Location = new Point(12, 8);
            logoPictureBox.Size = new Size(78, 49);
            logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            logoLabel.Location = new Point(100, 20);
            logoLabel.AutoSize = true;
            logoLabel.BackColor = Color.Transparent;
            headerPanel.Controls.Add(logoPictureBox);
            headerPanel.Controls.Add(logoLabel);

            keyLabel.Text = "License key:";
            keyLabel.Location = new Point(12, 88);
            keyLabel.AutoSize = true;
            keyTextBox.Location = new Point(12, 108);
            keyTextBox.Width = 400;
            keyTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            activateButton.Text = "Activate";
            activateButton.Location = new Point(420, 106);
            activateButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            activateButton.Click += activateButton_Click;
            statusLabel.Location = new Point(12, 144);
            statusLabel.Size = new Size(483, 120);
            statusLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            closeButton.Text = "Close";
            closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            closeButton.Click += (sender, e) => QlmClose?.Invoke();

            Controls.Add(headerPanel);
            Controls.Add(keyLabel);
            Controls.Add(keyTextBox);
            Controls.Add(activateButton);
            Controls.Add(statusLabel);
            Controls.Add(closeButton);
        }

        public QlmBaseControlProperties QlmLicenseProperties { get; set; }

        public string QlmActivationKey
        {
            get { return keyTextBox.Text; }
            set { keyTextBox.Text = value; }
        }

        public bool QlmCloseButtonVisible
        {
            get { return closeButton.Visible; }
            set { closeButton.Visible = value; }
        }

        public string QlmComputerID { get; set; }
        public string QlmComputerKey { get; set; }
        public string QlmEncryptionKey { get; set; }
        public string QlmEvaluationHaveKeyRadioButtonText { get; set; }
        public string QlmEvaluationLicenseKey { get; set; }
        public bool QlmEvaluationPerUser { get; set; }
        public bool QlmEvaluationTrialChecked { get; set; }
        public string QlmEvaluationTrialHelpText { get; set; }
        public string QlmEvaluationTrialRadioButtonText { get; set; }
        public bool QlmEvaluationVisible { get; set; }
        public bool QlmFavorMachineLevelLicenseKey { get; set; }

        public Color QlmFormBackColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public Color QlmFormBackColor2 { get; set; }
        public string QlmGUID { get; set; }

        public Color QlmHeaderBackColor
        {
            get { return headerPanel.BackColor; }
            set { headerPanel.BackColor = value; }
        }

        public Color QlmHeaderBackColor2 { get; set; }
        public LicenseType QlmLicenseType { get; set; }

        public Font QlmLogoFont
        {
            get { return logoLabel.Font; }
            set { logoLabel.Font = value; }
        }

        public Image QlmLogoImage
        {
            get { return logoPictureBox.Image; }
            set { logoPictureBox.Image = value; }
        }

        public string QlmLogoText
        {
            get { return logoLabel.Text; }
            set { logoLabel.Text = value; }
        }

        public int QlmMajorVersion { get; set; }
        public int QlmMinorVersion { get; set; }
        public int QlmProductID { get; set; }
        public string QlmProductName { get; set; }
        public bool QlmProxyButtonVisible { get; set; }
        public string QlmPublicKey { get; set; }
        public EStoreKeysTo QlmStoreKeysLocation { get; set; }
        public EStoreKeysOptions QlmStoreKeysOptions { get; set; }
        public bool QlmValidateCertificate { get; set; }
        public string QlmVersion { get; set; }
        public string QlmWebCommunicationEncryptionKey { get; set; }
        public string QlmWebServiceUrl { get; set; }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            closeButton.Location = new Point(ClientSize.Width - closeButton.Width - 12, ClientSize.Height - closeButton.Height - 12);
        }

        /// <summary>
        /// Validates and activates the key the way QLM does, through the QlmLicenseLib stand-in,
        /// which refuses every key; the refusal is shown and the licence stays invalid.
        /// </summary>
        private void activateButton_Click(object sender, EventArgs e)
        {
            string computerID = string.IsNullOrEmpty(QlmComputerID) ? Environment.MachineName : QlmComputerID;
            QlmLicense license = new QlmLicense();
            license.StoreKeysLocation = QlmStoreKeysLocation;
            license.DefineProduct(QlmProductID, QlmProductName, QlmMajorVersion, QlmMinorVersion, QlmEncryptionKey, QlmGUID);
            license.PublicKey = QlmPublicKey;
            license.CommunicationEncryptionKey = QlmWebCommunicationEncryptionKey;
            license.DefaultWebServiceUrl = QlmWebServiceUrl;

            string message = license.ValidateLicenseEx(QlmActivationKey, computerID);
            QlmLicenseProperties.QlmLicenseStatus = license.GetStatus();
            // The QlmLicense stub's GetStatus always gives eInvalidLicense, so valid is always
            // false and IsLicenseKeyActivated and StoreKeys are never reached. The status label
            // then shows the stub's fixed ValidateLicenseEx refusal for every key, and nothing
            // contacts the server at QlmWebServiceUrl.
            bool valid = (QlmLicenseProperties.QlmLicenseStatus & ELicenseStatus.eValidLicense) != 0
                && license.IsLicenseKeyActivated(QlmWebServiceUrl, QlmActivationKey, computerID, ref message);
            if (valid)
            {
                license.StoreKeys(QlmActivationKey, QlmComputerKey);
            }

            QlmLicenseProperties.QlmIsLicenseValid = valid;
            statusLabel.Text = valid ? "The license key was activated." : "The license key was not activated: " + message;
        }
    }
}
