using SOLRETOR.Presentation.SynoLin.Controls.XmlEditor;
using SOLRETOR.Presentation.SynoLin.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace RSTranslator.Forms.FloatingDockContents
{
    /// <summary>
    /// Output File: the map XML of the active mapping rule as the project window generates it
    /// after each change (GenerateMappingInfoToString), coloured.
    /// </summary>
    public class OutputFileDockContent : DockContent
    {
        private XmlEditor xmlEditor;

        public OutputFileDockContent(SynoLinMDIChildForm childForm)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The XML as it was set; the source-data pane filters its preview with it.
        /// </summary>
        public string XmlEditorText
        {
            get { return this.xmlEditor.XmlText; }
            set { this.xmlEditor.XmlText = value; }
        }

        /// <summary>
        /// A click in the mapping tree brings the map back to its first line.
        /// </summary>
        public void OnTreeMappingSelectionChanged()
        {
            this.xmlEditor.ScrollToTop();
        }

        private void InitializeComponent()
        {
            this.xmlEditor = new XmlEditor();
            this.SuspendLayout();
            // 
            // xmlEditor
            // 
            this.xmlEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xmlEditor.Name = "xmlEditor";
            // 
            // OutputFileDockContent
            // 
            this.ClientSize = new System.Drawing.Size(600, 250);
            this.Controls.Add(this.xmlEditor);
            this.Name = "OutputFileDockContent";
            this.Text = "Output File";
            this.ResumeLayout(false);
        }
    }
}
