using System.Windows.Forms;

namespace VideoGrabber
{
    public class frmModalBackground : Form
    {
    }
}
