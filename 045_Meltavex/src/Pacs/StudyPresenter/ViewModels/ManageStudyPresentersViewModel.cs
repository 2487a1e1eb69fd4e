/*
 * Builds a view-model over the study presenter factory service. At construction each plug-in
 * factory is wrapped in a PlugInFactoryViewModel, and the default presenter is restored by
 * matching the UID saved in Model.Settings. Choosing a default writes its UID straight back to
 * those settings. The mapping sub-view-model and the edit command are created on first read, and
 * editing depends on the view marking exactly one presenter as selected. Dispose with disposing
 * true empties the collection and disposes every wrapper.
 */
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Applications.PacsViewer;

namespace Meltavex.Pacs.StudyPresenter.ViewModels
{
    internal class ManageStudyPresentersViewModel : ViewModel<IStudyPresenterFactoryService>
    {
        /// <summary>
        /// Null means no default is chosen; the settings then hold Guid.Empty.
        /// </summary>
        private PlugInFactoryViewModel<IStudyPresenterFactory> _defaultStudyPresenter;
        private IObservableList<PlugInFactoryViewModel<IStudyPresenterFactory>> _studyPresenters;
        private MapStudyPresentersViewModel _mapStudyPresentersDataContext;

        private CommandViewModel _editStudyPresenterCmd;

        public ManageStudyPresentersViewModel(IStudyPresenterFactoryService model)
            : base(model)
        {
            InitializeModel();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DeinitializeModel();

            base.Dispose(disposing);
        }

        public PlugInFactoryViewModel<IStudyPresenterFactory> DefaultStudyPresenter
        {
            get { return _defaultStudyPresenter; }
            set
            {
                // Only a different value is written to settings and announced.
                if (value != _defaultStudyPresenter)
                {
                    _defaultStudyPresenter = value;
                    if (_defaultStudyPresenter == null)
                        Model.Settings.DefaultStudyPresenter = System.Guid.Empty;
                    else
                        Model.Settings.DefaultStudyPresenter = _defaultStudyPresenter.UID;

                    OnPropertyChanged("DefaultStudyPresenter");
                }
            }
        }

        public IObservableEnumerable<PlugInFactoryViewModel<IStudyPresenterFactory>> StudyPresenters
        {
            get { return InternalStudyPresenters; }
        }

        public MapStudyPresentersViewModel MapStudyPresentersDataContext
        {
            get
            {
                // Built once, over the settings' modality map and the same presenter collection
                // this view-model exposes.
                if (_mapStudyPresentersDataContext == null)
                    _mapStudyPresentersDataContext = new MapStudyPresentersViewModel(Model.Settings.ModalityStudyPresenterMap, StudyPresenters);

                return _mapStudyPresentersDataContext;
            }
        }

        public CommandViewModel EditStudyPresenterCommand
        {
            get
            {
                if (_editStudyPresenterCmd == null)
                {
                    // CanEditStudyPresenter always returns true, so whether editing is possible is
                    // left to the view.
                    _editStudyPresenterCmd = new CommandViewModel(new DelegateCommand(
                        EditStudyPresenter, CanEditStudyPresenter))
                                                 {
                                                     Name = Strings.EditStudyPresenterCommandName,
                                                     Description = Strings.EditStudyPresenterCommandDescription
                                                 };
                }

                return _editStudyPresenterCmd;
            }
        }

        private IObservableList<PlugInFactoryViewModel<IStudyPresenterFactory>> InternalStudyPresenters
        {
            get
            {
                // Created on demand so the constructor can fill it through
                // InitializeStudyPresenters.
                if (_studyPresenters == null)
                    _studyPresenters = new ThreadSafeObservableCollection<PlugInFactoryViewModel<IStudyPresenterFactory>>();

                return _studyPresenters;
            }
        }

        private void InitializeModel()
        {
            InitializeStudyPresenters();
            // Throws InvalidOperationException if two plug-ins share the saved UID. If none match,
            // the setter receives null while the field is already null, so nothing is written: the
            // saved UID stays in settings unchanged.
            DefaultStudyPresenter = StudyPresenters.SingleOrDefault(
                                                                    o => o.UID == Model.Settings.DefaultStudyPresenter);
        }

        private void DeinitializeModel()
        {
            DeinitializeStudyPresenters();
        }

        private void InitializeStudyPresenters()
        {
            foreach (IStudyPresenterFactory factory in Model.PlugIns)
            {
                var utilityVm = new PlugInFactoryViewModel<IStudyPresenterFactory>(factory);
                InternalStudyPresenters.Add(utilityVm);
            }
        }

        private void DeinitializeStudyPresenters()
        {
            // Snapshot the wrappers, empty the observable list so observers drop them, and only
            // then dispose each one.
            var studyPresenters = InternalStudyPresenters.ToList();
            InternalStudyPresenters.Clear();

            foreach (PlugInFactoryViewModel<IStudyPresenterFactory> studyPresenter in studyPresenters)
                studyPresenter.Dispose();
        }

        private bool CanEditStudyPresenter(object state)
        {
            return true;
        }

        private void EditStudyPresenter(object state)
        {
            // Single throws InvalidOperationException unless exactly one presenter has IsSelected
            // set. For example, with three presenters and none selected, the command fails.
            var selectedStudyPresenter = InternalStudyPresenters.Single(o => o.IsSelected);
            selectedStudyPresenter.Model.EditSettings();
        }
    }
}
