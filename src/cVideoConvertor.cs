using WindowsFormsApplication1;

namespace VideoGrabber
{
    public enum eConversonFormat
    {
        eSame,
        eIphone,
        eAndroid,
        e3gp,
        eAVI,
        ePSP,
        eMP3
    }

    public class cVideoConvertor
    {
    }
}

namespace WindowsFormsApplication1
{
    public enum eProgressState
    {
        eNone,
        eProgress,
        eCompleted,
        eStopped,
        eError
    }

    public class ProgressEventArgs : System.EventArgs
    {
    }
}
