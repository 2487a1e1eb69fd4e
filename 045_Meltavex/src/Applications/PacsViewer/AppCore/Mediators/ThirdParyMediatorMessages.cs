namespace Meltavex.Applications.PacsViewer.AppCore.Mediators
{
    /// <summary>
    /// Messages raised for third-party integrations through the mediator.
    /// </summary>
    public enum ThirdParyMediatorMessages
    {
        /// <summary>
        /// Sent when a study is switched in the viewer.
        /// </summary>
        OnPacsStudySwitch,
        
        /// <summary>
        /// Sent when the main form is loaded.
        /// </summary>
        OnMainFormReady,
    }
}
