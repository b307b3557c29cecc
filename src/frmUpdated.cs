using System.Windows.Forms;

namespace VideoGrabber
{
    public class frmUpdated : Form
    {
    }
}
