// Placeholders (this folder): the classes the editor's built code names whose real code a later
// issue writes or brings into the build: [editor-run] EditorRun.cs,
// [editor-rest] EditorRest.cs. Each placeholder has only the members the built code calls and does
// nothing; a screen shows empty and answers Cancel. The issue that brings in or writes a class
// deletes its placeholder here.
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace SOLRETOR.Presentation.SynoLin.Pending
{
    /// <summary>Base of the placeholder dialogs: an empty window that says what it stands for.</summary>
    public class PendingDialog : Form
    {
        public PendingDialog()
        {
            this.Text = GetType().Name + " (not in this build yet)";
        }
    }

    /// <summary>Base of the placeholder dock contents: an empty pane that says what it stands for.</summary>
    public class PendingDockContent : DockContent
    {
        public PendingDockContent()
        {
            this.Text = GetType().Name + " (not in this build yet)";
        }
    }
}
