namespace VideoGrabber
{
    public class BorderSettings
    {
    }
}
