/*
 * Shows the mapping sub-view-model as a two-column ListView of modality and presenter name, and
 * keeps the two in step. On assignment it loads the existing mappings, subscribes to collection
 * changes and to the CanExecuteChanged events of both commands, and sets the buttons from
 * CanExecute; reassignment unsubscribes and clears. The buttons run the Add, Edit and Remove
 * commands, and row selection is written to each mapping's IsSelected, which is how the commands
 * find their target. Each row's Tag holds its mapping, which is used to find rows again.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using Meltavex.Pacs.StudyPresenter.ViewModels;

namespace Meltavex.Pacs.StudyPresenter.WinForms
{
    internal partial class MapStudyPresentersControl : UserControl
    {
        private MapStudyPresentersViewModel _dataContext;

        public MapStudyPresentersControl()
        {
            InitializeComponent();
        }

        public MapStudyPresentersViewModel DataContext
        {
            get { return _dataContext; }
            set
            {
                // Unsubscribing from the old context before subscribing to the new one keeps stale
                // events from touching the list.
                if (value != _dataContext)
                {
                    if (_dataContext != null)
                        DeinitializeDataContext(_dataContext);

                    if ((_dataContext = value) != null)
                        InitializeDataContext(_dataContext);
                }
            }
        }

        private void OnAddClicked(object sender, EventArgs e)
        {
            // The button handlers assume a context is set; the buttons are disabled whenever it is
            // cleared.
            DataContext.AddStudyPresenterMappingCommand.Execute(null);
        }

        private void OnEditClicked(object sender, EventArgs e)
        {
            DataContext.EditStudyPresenterMappingCommand.Execute(null);
        }

        private void OnEditCanExecuteChanged(object sender, EventArgs e)
        {
            // Each notification re-queries CanExecute rather than trusting the event to carry a
            // state.
            _btnEdit.Enabled = DataContext.EditStudyPresenterMappingCommand.CanExecute(null);
        }

        private void OnRemoveClicked(object sender, EventArgs e)
        {
            DataContext.RemoveStudyPresenterMappingCommand.Execute(null);
        }

        private void OnRemoveCanExecuteChanged(object sender, EventArgs e)
        {
            _btnRemove.Enabled = DataContext.RemoveStudyPresenterMappingCommand.CanExecute(null);
        }

        private void OnStudyPresenterMappingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // First, remove mappings.
            if (e.OldItems != null)
            {
                foreach (StudyPresenterMappingViewModel mapping in e.OldItems)
                    RemoveStudyPresenterMapping(mapping);
            }

            // Now, add new ones.
            if (e.NewItems != null)
            {
                foreach (StudyPresenterMappingViewModel mapping in e.NewItems)
                    AddStudyPresenterMapping(mapping);
            }
        }

        private void OnMappingsItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Tag holds the row's mapping, set in AddStudyPresenterMapping.
            if (e.Item.Tag != null)
                (e.Item.Tag as StudyPresenterMappingViewModel).IsSelected = e.IsSelected;
        }

        private void InitializeDataContext(MapStudyPresentersViewModel dataContext)
        {
            // Existing mappings are loaded before subscribing, so rows already present are not
            // added twice by a change event.
            foreach (StudyPresenterMappingViewModel mapping in dataContext.StudyPresenterMappings)
                AddStudyPresenterMapping(mapping);

            dataContext.StudyPresenterMappings.CollectionChanged += OnStudyPresenterMappingsCollectionChanged;
            dataContext.EditStudyPresenterMappingCommand.CanExecuteChanged += OnEditCanExecuteChanged;
            dataContext.RemoveStudyPresenterMappingCommand.CanExecuteChanged += OnRemoveCanExecuteChanged;

            _btnAdd.Enabled = true;
            // Add is always enabled with a context; Edit and Remove follow their commands.
            _btnEdit.Enabled = dataContext.EditStudyPresenterMappingCommand.CanExecute(null);
            _btnRemove.Enabled = dataContext.RemoveStudyPresenterMappingCommand.CanExecute(null);
            _lvMappings.ItemSelectionChanged += OnMappingsItemSelectionChanged;
        }

        private void DeinitializeDataContext(MapStudyPresentersViewModel dataContext)
        {
            _btnAdd.Enabled = false;
            _btnEdit.Enabled = false;
            _btnRemove.Enabled = false;
            // Unhooked before clearing, so removing rows cannot write selection changes back into
            // the old mappings.
            _lvMappings.ItemSelectionChanged -= OnMappingsItemSelectionChanged;
            _lvMappings.Items.Clear();
            dataContext.StudyPresenterMappings.CollectionChanged -= OnStudyPresenterMappingsCollectionChanged;
            dataContext.EditStudyPresenterMappingCommand.CanExecuteChanged -= OnEditCanExecuteChanged;
            dataContext.RemoveStudyPresenterMappingCommand.CanExecuteChanged -= OnRemoveCanExecuteChanged;
        }

        private void AddStudyPresenterMapping(StudyPresenterMappingViewModel mapping)
        {
            // The modality is the first column, and the row starts selected if the mapping already
            // is.
            var listViewItem = new ListViewItem(mapping.Modality)
            {
                Tag = mapping,
                Selected = mapping.IsSelected
            };
            // The presenter name is copied once when the row is made, so a later change to it is
            // not shown.
            var studyPresenterItem = new ListViewItem.ListViewSubItem(listViewItem,
                                                                      mapping.StudyPresenterFactory.Name);
            listViewItem.SubItems.Add(studyPresenterItem);
            _lvMappings.Items.Add(listViewItem);
        }

        private void RemoveStudyPresenterMapping(StudyPresenterMappingViewModel mapping)
        {
            // Rows are compared to the mapping by reference. Only the first matching row is
            // removed, and nothing happens if no row matches.
            for (int i = 0; i < _lvMappings.Items.Count; i += 1)
            {
                if (_lvMappings.Items[i].Tag == mapping)
                {
                    _lvMappings.Items.RemoveAt(i);
                    return;
                }
            }
        }
    }
}
