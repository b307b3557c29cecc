namespace VideoGrabber
{
    /// <summary>
    /// The state a Button3State (or a TabButton3State's close button) is drawn in.
    /// </summary>
    public enum eButtonState
    {
        Normal,
        Hover,
        Down,
        Disabled
    }
}
