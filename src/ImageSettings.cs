namespace VideoGrabber
{
    public class ImageSettings
    {
    }
}
