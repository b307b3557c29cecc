using System.Windows.Forms;

namespace VideoGrabber
{
    public class frmCredentials : Form
    {
    }
}
