using System.Drawing;

namespace VideoGrabber
{
    /// <summary>
    /// An extra image (an icon) that a Button3State draws at its own size over its background,
    /// at ImageLeft/ImageTop. ImageDown and ImageDisabled, when set, replace ImageNormal in those
    /// states.
    /// </summary>
    public class ImageSettings
    {
        public Image ImageNormal { get; set; }
        public Image ImageDown { get; set; }
        public Image ImageDisabled { get; set; }
        public int ImageTop { get; set; }
        public int ImageLeft { get; set; }
    }
}
