using System.Drawing;

namespace VideoGrabber
{
    /// <summary>
    /// The colour and width of each of the four borders that a Button3State draws for one of its
    /// states. A side is drawn only when its width is above zero and its colour is not Empty.
    /// </summary>
    public class BorderSettings
    {
        public Color TopBorderColor { get; set; } = Color.Empty;
        public int TopBorderWidth { get; set; }
        public Color BottomBorderColor { get; set; } = Color.Empty;
        public int BottomBorderWidth { get; set; }
        public Color LeftBorderColor { get; set; } = Color.Empty;
        public int LeftBorderWidth { get; set; }
        public Color RightBorderColor { get; set; } = Color.Empty;
        public int RightBorderWidth { get; set; }
    }
}
