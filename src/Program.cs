namespace VideoGrabber
{
    public static class Program
    {
    }
}
