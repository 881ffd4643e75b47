using System.Windows.Forms;
using SOLRETOR.Presentation.SynoLin.Controls.XmlEditor;
using SOLRETOR.Presentation.SynoLin.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>
    /// Results: the results file the translator wrote (its first lines, as the project window
    /// reads them), in the XML editor, or as plain text in the text editor above it until that is
    /// hidden.
    /// </summary>
    public class ResultsFileDockContent : DockContent
    {
        private XmlEditor xmlEditor;
        private TextBox textEditor;

        public ResultsFileDockContent(SynoLinMDIChildForm childForm)
        {
            InitializeComponent();
        }

        public string XmlEditorText
        {
            set { this.xmlEditor.XmlText = value; }
        }

        public string TextBoxText
        {
            set { this.textEditor.Text = value; }
        }

        /// <summary>
        /// Leaves the XML editor showing.
        /// </summary>
        public void HideTextEditor()
        {
            this.textEditor.Visible = false;
        }

        /// <summary>
        /// A click in the mapping tree brings the results back to their first line.
        /// </summary>
        public void OnTreeMappingSelectionChanged()
        {
            this.xmlEditor.ScrollToTop();
        }

        private void InitializeComponent()
        {
            this.xmlEditor = new XmlEditor();
            this.textEditor = new TextBox();
            this.SuspendLayout();
            // 
            // xmlEditor
            // 
            this.xmlEditor.Dock = DockStyle.Fill;
            this.xmlEditor.Name = "xmlEditor";
            // 
            // textEditor
            // 
            this.textEditor.Dock = DockStyle.Fill;
            this.textEditor.Multiline = true;
            this.textEditor.Name = "textEditor";
            this.textEditor.ReadOnly = true;
            this.textEditor.ScrollBars = ScrollBars.Both;
            this.textEditor.WordWrap = false;
            // 
            // ResultsFileDockContent
            // 
            this.ClientSize = new System.Drawing.Size(600, 250);
            this.Controls.Add(this.textEditor);
            this.Controls.Add(this.xmlEditor);
            this.Name = "ResultsFileDockContent";
            this.Text = "Results";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
