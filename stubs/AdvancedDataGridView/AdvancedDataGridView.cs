// Stands in for Zuby.ADGV.AdvancedDataGridView (ADGV, not served by any registry). The editor uses
// only the DataGridView members of it, so the stand-in is a plain DataGridView under ADGV's name.
using System.Windows.Forms;

namespace Zuby.ADGV
{
    public class AdvancedDataGridView : DataGridView
    {
    }
}
