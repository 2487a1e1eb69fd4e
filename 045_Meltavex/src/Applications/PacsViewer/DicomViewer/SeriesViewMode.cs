namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// The main view provides access to several widgets/controlled though a tabbed 
    /// interface on the left hand side of the main window. This enumeration shared
    /// among all existing studies to sync the current view selected.
    /// </summary>
    public enum SeriesViewMode
    {
        /// <summary>
        /// Unknown marks a mode that has not been chosen yet.
        /// </summary>
        Unknown,
        /// <summary>
        /// One value is shared by every open study, so switching the tab changes the mode for all
        /// of them.
        /// </summary>
        Tiled,
        Cine,
        MPR,
        ImageFusion,
        ECG,
        Doc
    }
}
