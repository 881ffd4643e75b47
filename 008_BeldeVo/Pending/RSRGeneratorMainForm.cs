// Placeholder for src/RSRGeneratorMainForm.cs, the translator window, which [editor-run] brings into
// the build (with LaunchCommandAsProcess and EventArgsForCommand, which exist nowhere yet). Only the
// members the editor calls; it shows an empty window. [editor-run] deletes this file.
using System.Windows.Forms;
using SOLRETOR.Business;

namespace BeldeVo
{
    public class RSRGeneratorMainForm : Form
    {
        public RSRGeneratorMainForm(RSTranslatorController controller, RSTranslatorLayerManager layerManager)
        {
            this.Text = "RSRGeneratorMainForm (not in this build yet)";
        }

        public bool IsTranslating { get; }

        public void Init(RSTranslatorController controller, RSTranslatorLayerManager layerManager) { }
    }
}
