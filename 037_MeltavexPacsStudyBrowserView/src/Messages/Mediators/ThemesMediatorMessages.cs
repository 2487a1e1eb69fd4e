namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators 
{
    /// <summary>
    /// ColorThemeChanged is 0, the default, and SizeChanged is 1.
    /// </summary>
    public enum ThemesMediatorMessages
    {
        ColorThemeChanged,
        SizeChanged,
        // The host's names for messages of this view (the members they equal) and the host's own messages.
        FontSizeChanged = SizeChanged
    }
}
