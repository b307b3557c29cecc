using System.Windows.Forms;

namespace VideoGrabber
{
    public class TabButton3State : Button3State
    {
        public class InnerButton
        {
        }
    }
}
