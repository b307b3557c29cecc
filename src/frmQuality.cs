using System.Windows.Forms;

namespace VideoGrabber
{
    public class frmQuality : Form
    {
    }
}
