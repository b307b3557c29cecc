namespace VideoGrabber
{
    public enum ServiceState
    {
    }

    public class cServiceController
    {
    }
}
