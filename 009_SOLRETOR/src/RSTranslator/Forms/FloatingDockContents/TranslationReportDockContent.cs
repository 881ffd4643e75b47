using System;
using System.Windows.Forms;
using SOLRETOR.Presentation.SynoLin.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>
    /// Translation Report: the output of the translation the translator window (BeldeVo) runs for
    /// this project, line by line as that window passes it on through the controller state (RTF,
    /// errors red, warnings orange). A new run clears the report and brings this pane to the front.
    /// </summary>
    public class TranslationReportDockContent : DockContent
    {
        private SynoLinMDIChildForm childForm;
        private RichTextBox reportTextBox;

        public TranslationReportDockContent(SynoLinMDIChildForm childForm)
        {
            this.childForm = childForm;

            InitializeComponent();

            this.childForm.Controller.ControllerState.OnTranslationProcessStarted += this.OnTranslationProcessStarted;
            this.childForm.Controller.ControllerState.OnTranslationProcessMessageReceived += this.OnTranslationProcessMessageReceived;
        }

        private void OnTranslationProcessStarted(object sender, EventArgs e)
        {
            this.reportTextBox.Clear();
            this.childForm.ActivateTranslationReportDock();
        }

        /// <summary>
        /// The translator window raises each line from the thread its process output arrives on.
        /// </summary>
        private void OnTranslationProcessMessageReceived(string message)
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<string>(this.OnTranslationProcessMessageReceived), message);
                return;
            }

            this.reportTextBox.SelectionStart = this.reportTextBox.TextLength;
            this.reportTextBox.SelectionLength = 0;
            this.reportTextBox.SelectedRtf = message;
            this.reportTextBox.ScrollToCaret();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.childForm.Controller.ControllerState.OnTranslationProcessStarted -= this.OnTranslationProcessStarted;
                this.childForm.Controller.ControllerState.OnTranslationProcessMessageReceived -= this.OnTranslationProcessMessageReceived;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.reportTextBox = new RichTextBox();
            this.SuspendLayout();
            // 
            // reportTextBox
            // 
            this.reportTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.reportTextBox.Dock = DockStyle.Fill;
            this.reportTextBox.Name = "reportTextBox";
            this.reportTextBox.ReadOnly = true;
            // 
            // TranslationReportDockContent
            // 
            this.ClientSize = new System.Drawing.Size(600, 250);
            this.Controls.Add(this.reportTextBox);
            this.Name = "TranslationReportDockContent";
            this.Text = "Translation Report";
            this.ResumeLayout(false);
        }
    }
}
