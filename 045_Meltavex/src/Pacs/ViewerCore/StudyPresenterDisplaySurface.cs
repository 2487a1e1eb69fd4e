namespace Meltavex.Pacs.ViewerCore
{
    using System;
    using System.Windows.Forms;
    using Meltavex.Pacs.HangingProtocol;
    using Meltavex.Pacs.PacsViewer;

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

        /// <summary>
        /// An image box laid out on the surface hands its wheel turns to the viewer's tool manager,
        /// which acts on them by the wheel preferences, until it is taken off again.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            ImageBoxControl box = e.Control as ImageBoxControl;
            if (box != null)
                App.Instance.MainForm.ToolManager.RegisterImageBoxControlForMouseWheel(box);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            ImageBoxControl box = e.Control as ImageBoxControl;
            if (box != null)
                App.Instance.MainForm.ToolManager.UnregisterImageBoxControlForMouseWheel(box);
        }

        #endregion
    }
}
