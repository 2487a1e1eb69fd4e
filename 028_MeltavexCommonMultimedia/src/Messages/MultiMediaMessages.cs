namespace Meltavex.Common.Multimedia.Messages
{
    /// <summary>
    /// Messages carried by MultiMediaMediator.
    /// </summary>
    public enum MultiMediaMessages
    {
        /// <summary>
        /// The dictation text size was changed; the payload is the new size as a boxed int.
        /// </summary>
        FontSizeChanged
    }
}
