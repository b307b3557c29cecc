namespace VideoGrabber
{
    public class cJson
    {
    }
}
