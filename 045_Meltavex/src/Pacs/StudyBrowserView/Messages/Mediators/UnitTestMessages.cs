namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    /// <summary>
    /// The unit test messages.
    /// </summary>
    public enum UnitTestMessages
    {
        /// <summary>
        /// The request completed.
        /// </summary>
        RequestCompleted
    }
}
