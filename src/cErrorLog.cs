namespace VideoGrabber
{
    public class cErrorLog
    {
    }
}
