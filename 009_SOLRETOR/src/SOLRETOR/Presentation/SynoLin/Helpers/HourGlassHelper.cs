using System;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>
    /// Used to change the cursor to the hourglass when in using
    /// </summary>
    public class HourGlassHelper : IDisposable
    {
        private Cursor currentCursor;
        private static Cursor currentStaticCursor;

        /// <summary>
        /// Initializes a new instance of the <see cref="HourGlassHelper"/> class and sets the cursor to the hourglass.
        /// </summary>
        public HourGlassHelper()
        {
            // The cursor is saved before the change, so Dispose puts back whatever was showing.
            // This lets nested using blocks unwind in order.
            currentCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// Sets the statically hour glass cursor.
        /// </summary>
        public static void SetHourGlassCursor()
        {
            // Pairs with RestorePreviousCusrsor. Calls must not nest, because the single static
            // slot keeps only the most recently saved cursor.
            currentStaticCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// Restores the previous cursor.
        /// </summary>
        public static void RestorePreviousCusrsor()
        {
            Cursor.Current = currentStaticCursor;
        }


        public static void SetDefaultCursor()
        {
            Cursor.Current = Cursors.Default;
        }


        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Cursor.Current = currentCursor;
        }
    }
}
