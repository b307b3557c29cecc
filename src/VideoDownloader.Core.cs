namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        public enum enumWebsite
        {
        }

        public enum enumDownloadState
        {
        }
    }

    public class ProgressChangedEventArgs : System.EventArgs
    {
    }

    public class ThreadStateInfo
    {
    }
}
