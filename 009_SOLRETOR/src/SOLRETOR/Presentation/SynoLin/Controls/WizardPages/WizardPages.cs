/*
 * TabControl used as a page container whose native tab strip takes no room at run time.
 */
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Controls.WizardPages
{
    public class WizardPages : TabControl
    {
        public const int TCM_ADJUSTRECT = 0x1328;

        private System.ComponentModel.IContainer components = null;

        public WizardPages()
        {
            InitializeComponent();
        }

        protected override void WndProc(ref Message m)
        {
            // Returning 1 without calling base leaves the rectangle in the message unadjusted, so
            // pages fill the whole control; in the designer the message is passed on and the
            // control keeps its normal layout.
            if (m.Msg == TCM_ADJUSTRECT && !this.DesignMode)
            {
                m.Result = (System.IntPtr)1;
                return;
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
        }
    }
}
