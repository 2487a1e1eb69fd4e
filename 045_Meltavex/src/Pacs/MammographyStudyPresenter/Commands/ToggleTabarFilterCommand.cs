/*
 * Switches a filter setting on or off for every display set shown by the study presenter. The
 * toggled state lives in this command, and each execution pushes it to all display set view models
 * before redrawing. It also sets the matching toolbar tool's checked state.
 */
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.PacsViewer;
using System;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Pacs.MammographyStudyPresenter.Commands
{
    internal sealed class ToggleTabarFilterCommand : Command
    {
        private MammographyStudyPresenterAdapter _studyPresenter;

        /// <summary>
        /// Starts false, so the first execution turns the filter on. The value is never read back
        /// from the view models.
        /// </summary>
        private bool _tabarFilterEnabled;

        public ToggleTabarFilterCommand(MammographyStudyPresenterAdapter studyPresenter)
        {
            if (studyPresenter == null) throw new ArgumentNullException("studyPresenter");

            _studyPresenter = studyPresenter;
        }

        protected override bool OnCanExecute(object state)
        {
            return true;
        }

        protected override void OnExecute(object state)
        {
            _tabarFilterEnabled = !_tabarFilterEnabled;

            foreach (var disViewModel in _studyPresenter.DisplaySetDocumentViewModels)
            {
                // Assigned through the interface, so the setting is written via
                // IImageViewSettingsProvider for each view model.
                IImageViewSettingsProvider imageViewSettingsProvider = disViewModel;
                imageViewSettingsProvider.IsTabarFilterEnabled = _tabarFilterEnabled;
            }
            // Refreshes once after every view model has the new value, so one redraw shows it
            // everywhere.
            _studyPresenter.DisplaySurface.Refresh();

            // Keeps the toolbar tool's checked state in step with the flag just applied.
            App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(_tabarFilterEnabled,
                "StudyForm_TabarFilter");
        }
    }
}
