namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes
{
    /// <summary>
    /// With no access modifier this interface is internal, so only types in this assembly can
    /// implement it.
    /// </summary>
    interface IDirectedCall
    {
        /// <summary>
        /// Gets a value indicating whether direct call or not.
        /// </summary>
        bool UseDirectCall
        {
            get;
        }

        /// <summary>
        /// Execute the direct call.
        /// </summary>
        void Execute();
    }
}
