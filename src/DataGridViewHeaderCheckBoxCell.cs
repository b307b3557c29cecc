using System.Windows.Forms;

namespace VideoGrabber
{
    public class DataGridViewHeaderCheckBoxCell : DataGridViewColumnHeaderCell
    {
    }
}
