using System.Windows.Forms;

namespace VideoGrabber
{
    public class frmDownloadComplete : Form
    {
    }
}
