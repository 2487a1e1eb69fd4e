namespace Meltavex.Pacs.ViewerCore
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// The surface a study presenter lays its image box controls out on.
    /// </summary>
    internal class StudyPresenterDisplaySurface : UserControl
    {
        #region Events

        /// <summary>
        /// Raised when a docked window beside the surface (the series chooser) changes its docking;
        /// the sender is that window.
        /// </summary>
        public event EventHandler DockingChanged;

        #endregion

        #region Methods

        /// <summary>
        /// Raises <see cref="DockingChanged"/> with the window whose docking changed as sender.
        /// </summary>
        public void OnDockingChanged(object sender)
        {
            EventHandler handler = DockingChanged;
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }

        #endregion
    }
}
