namespace VideoGrabber
{
    public enum eButtonState
    {
        Normal,
        Hover,
        Down,
        Disabled
    }
}
