using System.Windows.Forms;

namespace VideoGrabber
{
    public class frmAbout : Form
    {
    }
}
