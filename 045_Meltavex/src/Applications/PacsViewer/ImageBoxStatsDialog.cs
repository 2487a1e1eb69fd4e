/*
 * Debug dialog that, every 200 ms while shown, lists each image box on the light box's display
 * surface with its bounds, spatial position and spatial scale. It closes itself when the light
 * box's study group closes. On close, it stops the timer and removes both event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    internal partial class ImageBoxStatsDialog : Form
    {
        private DicomViewer.LightBox lightBox;

        public ImageBoxStatsDialog(DicomViewer.LightBox lightBox)
        {
            InitializeComponent();
            this.lightBox = lightBox;
            lightBox.StudyGroupClosed += OnStudyClosed;
            
            // Set up the update timer
            RefreshTimer.Interval = 200;
            RefreshTimer.Tick += OnTimerTick;
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Skips the tick while the light box, its adapter or its display surface is missing,
            // so the last text stays shown.
            if (lightBox == null || lightBox.StudyPresenterAdapter == null || lightBox.StudyPresenterAdapter.DisplaySurface == null)
                return;

            // Cast expects every control on the surface to be an ImageBoxControl; it is evaluated
            // lazily by the loop below.
            IEnumerable<Pacs.HangingProtocol.ImageBoxControl> imageBoxes = lightBox.StudyPresenterAdapter.DisplaySurface.Controls.Cast<Pacs.HangingProtocol.ImageBoxControl>();

            StringBuilder sb = new StringBuilder();
            foreach (Pacs.HangingProtocol.ImageBoxControl imageBox in imageBoxes)
            {
                sb.AppendLine("ImageBox: " + imageBox.ToString());
                sb.AppendLine("\tBounds: " + imageBox.Bounds.ToString());
                sb.AppendLine("\tSpatial Position: " + imageBox.DataContext.SpatialPosition.ToString());
                sb.AppendLine("\tSpatial Scale: " + imageBox.DataContext.SpatialScale.ToString());
            }

            SetText(sb.ToString());
        }


        public void OnStudyClosed(object sender, object obj)
        {
            Close();
        }

        protected override void OnShown(EventArgs e)
        {
            RefreshTimer.Start();
        }

        protected override void OnClosed(EventArgs e)
        {
            RefreshTimer.Stop();
            RefreshTimer.Tick -= OnTimerTick;
            // Unsubscribing stops the light box from calling Close on this closed dialog and from
            // holding a reference to it.
            lightBox.StudyGroupClosed -= OnStudyClosed;
        }

        public void SetText(string text)
        {
            ImageBoxInfoTextBox.Text = text;
            // Collapses the selection to the start, so the rebuilt text does not appear selected.
            ImageBoxInfoTextBox.Select(0, 0);
        }
    }
}
