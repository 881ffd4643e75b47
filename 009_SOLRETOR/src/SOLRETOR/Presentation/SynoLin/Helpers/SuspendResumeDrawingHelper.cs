using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>
    /// Holds a control's layout while many of its rows are rewritten, and repaints it once at the
    /// end. Calls pair up: every SuspendDrawing needs its ResumeDrawing.
    /// </summary>
    public static class SuspendResumeDrawingHelper
    {
        public static void SuspendDrawing(Control control)
        {
            control.SuspendLayout();
        }

        public static void ResumeDrawing(Control control)
        {
            control.ResumeLayout();
            control.Refresh();
        }
    }
}
