/*
 * Fills the two drop-down lists from the bound view model, preselects the mapping's current
 * values, and writes each user choice straight back into that mapping. After every bind and every
 * choice the OK button is re-evaluated, so it is enabled only while a view model is bound, its
 * modality is non-empty and it has a factory.
 */
using System;
using System.Windows.Forms;
using Meltavex.Pacs.StudyPresenter.ViewModels;
using Meltavex.Pacs.ViewerCore;

namespace Meltavex.Pacs.StudyPresenter.WinForms
{
    /// <summary>
    /// Dialog that pairs one modality with a study presenter. The choices are written to the
    /// bound mapping as they are made; OK is enabled once both are set.
    /// </summary>
    internal partial class EditStudyPresenterMapForm : Form
    {
        private EditStudyPresenterMappingViewModel _dataContext;

        public EditStudyPresenterMapForm()
        {
            InitializeComponent();
        }

        public EditStudyPresenterMappingViewModel DataContext
        {
            get { return _dataContext; }
            set
            {
                if (value != _dataContext)
                {
                    // Both lists are cleared first, so items from a previous view model never stay
                    // behind; binding null leaves them empty and OK disabled.
                    _cboModality.Items.Clear();
                    _cboStudyPresenter.Items.Clear();

                    if ((_dataContext = value) != null)
                        InitializeDataContext(_dataContext);
                    UpdateOkButton();
                }
            }
        }

        private void InitializeDataContext(EditStudyPresenterMappingViewModel dataContext)
        {
            _cboModality.Items.AddRange(dataContext.AvailableModalities);
            _cboModality.SelectedItem = dataContext.Mapping.Modality;

            // The presenters are added one at a time with their typed loop variable, unlike the
            // single AddRange used for the modalities.
            foreach (PlugInFactoryViewModel<IStudyPresenterFactory> studyPresenter in dataContext.AvailableStudyPresenters)
                _cboStudyPresenter.Items.Add(studyPresenter);
            _cboStudyPresenter.SelectedItem = dataContext.Mapping.StudyPresenterFactory;
        }

        /// <summary>
        /// SelectionChangeCommitted fires only on a user choice, not when InitializeDataContext
        /// sets SelectedItem, so binding never rewrites the mapping.
        /// </summary>
        private void OnModalitySelectionChangeCommitted(object sender, EventArgs e)
        {
            if (DataContext != null)
                DataContext.Mapping.Modality = (string)_cboModality.SelectedItem;
            UpdateOkButton();
        }

        private void OnStudyPresenterSelectionChangeCommitted(object sender, EventArgs e)
        {
            if (DataContext != null)
                DataContext.Mapping.StudyPresenterFactory = (PlugInFactoryViewModel<IStudyPresenterFactory>)_cboStudyPresenter.SelectedItem;
            UpdateOkButton();
        }

        private void UpdateOkButton()
        {
            // An empty modality string counts as unset, just like null.
            _btnOk.Enabled = DataContext != null
                             && !String.IsNullOrEmpty(DataContext.Mapping.Modality)
                             && DataContext.Mapping.StudyPresenterFactory != null;
        }
    }
}
