using System.Windows.Forms;

namespace VideoGrabber
{
    public class frmVideoList : Form
    {
    }
}
