/*
 * Shows the manage view-model in a fixed dialog. Assigning DataContext fills the default-presenter
 * combo box and the presenter list from StudyPresenters, and passes the mapping sub-view-model to
 * the embedded map control; replacing or clearing it empties them again. User actions flow back to
 * the view-model: committing a combo choice sets DefaultStudyPresenter, list selection is mirrored
 * into the IsSelected flags, and the Edit button or a double-click on an item runs
 * EditStudyPresenterCommand.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.StudyPresenter.ViewModels;
using Meltavex.Pacs.ViewerCore;

namespace Meltavex.Pacs.StudyPresenter.WinForms
{
    internal partial class ManageStudyPresentersForm : Form
    {
        private ManageStudyPresentersViewModel _dataContext;

        public ManageStudyPresentersForm()
        {
            InitializeComponent();
        }

        public ManageStudyPresentersViewModel DataContext
        {
            get { return _dataContext; }
            set
            {
                // Assigning the same instance again does nothing. An old context is torn down
                // before a new one is loaded.
                if (value != _dataContext)
                {
                    if (_dataContext != null)
                        DeinitializeDataContext();

                    if ((_dataContext = value) != null)
                        InitializeDataContext(_dataContext);
                }
            }
        }

        private void OnDefaultStudyPresenterSelectionChangeCommitted(object sender, EventArgs e)
        {
            // SelectionChangeCommitted is raised by user choices, not by the SelectedItem
            // assignment made while loading, so loading does not write the default back.
            if (DataContext != null)
                DataContext.DefaultStudyPresenter = (PlugInFactoryViewModel<IStudyPresenterFactory>)_cboDefaultStudyPresenter.SelectedItem;
        }

        private void OnAvailableStudyPresentersSelectedValueChanged(object sender, EventArgs e)
        {
            AvailableStudyPresentersSelectionChanged();
        }

        private void OnEditButtonClicked(object sender, EventArgs e)
        {
            // The button is enabled only while the list has a selection, and that selection has
            // set exactly one IsSelected flag, which the command needs.
            DataContext.EditStudyPresenterCommand.Execute(null);
        }

        private void OnAvailableStudyPresentersDoubleClicked(object sender, MouseEventArgs e)
        {
            if (_lstAvailableStudyPresenters.SelectedIndex != -1)
            {
                // A double-click on empty space below the items still leaves the old selection in
                // place; the hit test makes sure the click landed on the selected row.
                if (_lstAvailableStudyPresenters.GetItemRectangle(_lstAvailableStudyPresenters.SelectedIndex).Contains(e.Location))
                    DataContext.EditStudyPresenterCommand.Execute(null);
            }
        }

        private void InitializeDataContext(ManageStudyPresentersViewModel dataContext)
        {
            InitializeDefaultStudyPresenter(dataContext);
            // The list is filled with the same wrapper instances as the combo box, so setting
            // IsSelected on a list item marks the object the command searches.
            InitializeAvailableStudyPresenters(dataContext);
            _mapStudyPresenters.DataContext = dataContext.MapStudyPresentersDataContext;
        }

        private void DeinitializeDataContext()
        {
            _mapStudyPresenters.DataContext = null;
            DeinititalizeDefaultStudyPresenter();
            DeinitializeAvailableStudyPresenters();
        }

        private void InitializeDefaultStudyPresenter(ManageStudyPresentersViewModel dataContext)
        {
            foreach (PlugInFactoryViewModel<IStudyPresenterFactory> studyPresenter in dataContext.StudyPresenters)
                _cboDefaultStudyPresenter.Items.Add(studyPresenter);

            // A null default leaves the combo box with no selection.
            _cboDefaultStudyPresenter.SelectedItem = dataContext.DefaultStudyPresenter;
        }

        private void DeinititalizeDefaultStudyPresenter()
        {
            _cboDefaultStudyPresenter.Items.Clear();
        }

        private void InitializeAvailableStudyPresenters(ManageStudyPresentersViewModel dataContext)
        {
            _btnEditStudyPresenter.Enabled = false;
            foreach (PlugInFactoryViewModel<IStudyPresenterFactory> studyPresenter in dataContext.StudyPresenters)
                _lstAvailableStudyPresenters.Items.Add(studyPresenter);
        }

        private void DeinitializeAvailableStudyPresenters()
        {
            // Editing stays disabled until the user selects a row again.
            _btnEditStudyPresenter.Enabled = false;
            _lstAvailableStudyPresenters.Items.Clear();
        }

        private void AvailableStudyPresentersSelectionChanged()
        {
            if (DataContext != null)
            {
                // All flags are cleared before one is set, so at most one presenter is ever
                // marked. This is what the edit command's Single relies on.
                foreach (PlugInFactoryViewModel<IStudyPresenterFactory> studyPresenter in DataContext.StudyPresenters)
                    studyPresenter.IsSelected = false;
            }

            // SelectedIndex is -1 when nothing is selected.
            if (_lstAvailableStudyPresenters.SelectedIndex < 0)
            {
                _btnEditStudyPresenter.Enabled = false;
                return;
            }

            _btnEditStudyPresenter.Enabled = true;
            var selectedStudyPresenter = (PlugInFactoryViewModel<IStudyPresenterFactory>)_lstAvailableStudyPresenters.SelectedItem;
            selectedStudyPresenter.IsSelected = true;
        }

        protected override void Dispose(bool disposing)
        {
            // Detaching the context first clears the controls and the map control's bindings. This
            // runs whether or not disposing is true.
            DataContext = null;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
