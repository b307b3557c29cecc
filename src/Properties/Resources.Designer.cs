namespace VideoGrabber.Properties
{
    internal class Resources
    {
    }
}
