/*
 * Serves as the view model for editing highlights on a scene. It exposes the scene's highlights
 * and macros, a fixed set of lazily created commands for the known operations, and a reflected
 * list of every concrete operation type in loaded assemblies. Assigning Scene moves all
 * subscriptions: a fresh undo manager is registered on the new highlight collection, and each
 * highlight's property changes are watched so name, colour and enabled edits are reported as
 * operations. Reported operations flow through OperationPerformed, which the record command taps
 * to build macros. Macros, Highlights and RefreshDrawing read Scene directly, so a scene must be
 * set before they are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Collections;
using System.Reflection;
using System.Linq;
using System.Windows.Media;
using Meltavex.Common.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
    public class HighlightViewModel : Wpf.ViewModelBase, IDisposable
    {
        #region Undo/Redo Setup

        /// <summary>
        /// Replaced with a new manager whenever a non-null scene is detached, so undo history never
        /// spans two scenes. The instance created here serves the first scene assigned.
        /// </summary>
        private UndoRedoBindingManager _undoRedoManager = new UndoRedoBindingManager();

        #endregion



        #region R/O Properties

        #region Scene

        /// <summary>
        /// The scene will push highlight changes
        /// to this View Model.
        /// </summary>
        private SceneModel _scene;

        #endregion

        /// <summary>
        /// Indicates the current list of selected highlights.
        /// </summary>
        public ObservableCollection<RegionHighlighting> SelectedHighlights = new ObservableCollection<RegionHighlighting>();

        #endregion

        #region Property Changed Handlers


        /// <summary>
        /// Created on first read of ProgressViewModel.
        /// </summary>
        private Wpf.ProgressViewModel _progressVM;

        #region IsBusy

        private bool _isBusy;
        /// <summary>
        /// Set by HighlightCommandBase.Execute just before its worker starts and cleared in the
        /// worker's completion handler.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Commands call CreateBackgroundWorker on this for every run, so all runs share one
        /// progress view model.
        /// </summary>
        public Wpf.ProgressViewModel ProgressViewModel
        {
            get
            {
                if (_progressVM == null)
                    _progressVM = new Wpf.ProgressViewModel();
                return _progressVM;
            }
        }

        #endregion

        /// <summary>
        /// Stored on the scene rather than here, so the macro list changes with the scene.
        /// </summary>
        public ObservableCollection<HighlightMacro> Macros { get { return Scene.Macros; } }
        #endregion

        /// <summary>
        /// Filled while recording and replaced with a new list each time recording starts, so a new
        /// recording begins empty.
        /// </summary>
        List<HighlightOperation> _recording = new List<HighlightOperation>();

        bool _isRecording;
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                if (_isRecording != value)
                {
                    _isRecording = value;
                    OnPropertyChanged("IsRecording");
                    // IsNotRecording is derived from this flag, so its bindings have to be
                    // notified as well.
                    OnPropertyChanged("IsNotRecording");
                }
            }
        }

        /// <summary>
        /// The setter lets a binding on the inverse flag change IsRecording.
        /// </summary>
        public bool IsNotRecording
        {
            get { return !IsRecording;}
            set { IsRecording = !value; }
        }

        DelegateCommand _recordCommand;
        public ICommand RecordCommand
        {
            get
            {
                if (_recordCommand == null)
                    _recordCommand = new DelegateCommand(o =>
                    {
                        // Toggles first, so the branch below sees the new state: true means
                        // recording just started, false means it just stopped.
                        IsRecording = !IsRecording;
                        if (IsRecording)
                        {
                            _recording = new List<HighlightOperation>();
                            // Subscribing to this view model's own event captures every reported
                            // operation: successful command runs as well as name, colour and
                            // enabled changes.
                            OperationPerformed += HighlightManagement_OperationPerformed;
                        }
                        else
                        {
                            OperationPerformed -= HighlightManagement_OperationPerformed;
                            // Stopping with nothing captured adds no macro. Otherwise the name is
                            // built from the current macro count: with two macros present, the new
                            // one is NewMacro3.
                            if (_recording.Count > 0)
                                Macros.Add(new HighlightMacro()
                                               {
                                                   Name = "NewMacro" + (Macros.Count + 1),
                                                   Operations = new PolymorphicSerializableObservableCollection<HighlightOperation>(_recording)
                                               }
                                               );
                        }
                    }
                    );
                return _recordCommand;
            }
        }

        /// <summary>
        /// Attached only between the start and stop of a recording; it appends each reported
        /// operation in the order it was reported.
        /// </summary>
        void HighlightManagement_OperationPerformed(object sender, HighlightOperationArgs e)
        {
            HighlightOperation op = e.Operation;
            _recording.Add(op);
        }

        DelegateCommand _playMacroCommand;
        public ICommand PlayMacroCommand
        {
            get
            {
                if (_playMacroCommand == null)
                    _playMacroCommand = new DelegateCommand(o =>
                    {
                        // Any parameter that is not a macro, including null, is ignored.
                        HighlightMacro macro = o as HighlightMacro;
                        if (macro != null)
                            macro.Execute(this);
                    }
                    );
                return _playMacroCommand;
            }
        }

        DelegateCommand _deleteMacroCommand;
        public ICommand DeleteMacroCommand
        {
            get
            {
                if (_deleteMacroCommand == null)
                    _deleteMacroCommand = new DelegateCommand(o =>
                    {
                        HighlightMacro macro = o as HighlightMacro;
                        // Because && short-circuits, the confirmation box is shown only for an
                        // actual macro; any answer but Yes keeps it.
                        if (macro != null && MessageBoxResult.Yes == MessageBox.Show("Are you sure you want to delete this macro?", "Confirm", MessageBoxButton.YesNo))
                            Macros.Remove(macro);
                    }
                    );
                return _deleteMacroCommand;
            }
        }

        DelegateCommand _editMacroCommand;
        public ICommand EditMacroCommand
        {
            get
            {
                if (_editMacroCommand == null)
                    _editMacroCommand = new DelegateCommand(o =>
                    {
                        HighlightMacro macro = o as HighlightMacro;
                        string current = SerializingBase.SerializeToString<HighlightMacro>(macro);
                        if (macro != null)
                        {
                            // Shows the macro's serialized text in a bare modal window with a text
                            // box. After the window closes, unchanged text is ignored. Changed
                            // text is parsed back and, once the user confirms, replaces the macro
                            // at the same index, so its place in the list is kept.
                            Window w = new Window();
                            System.Windows.Controls.TextBox t = new System.Windows.Controls.TextBox();
                            t.AcceptsReturn = t.AcceptsTab = true;
                            t.Text = current;
                            w.Content = t;
                            w.ShowDialog();
                            // Any exception from parsing or replacing is caught and reported with
                            // a single message, and the existing macro stays in the list.
                            try
                            {
                                if (t.Text != current)
                                {
                                    HighlightMacro m = SerializingBase.DeserializeFromString<HighlightMacro>(t.Text);
                                    if(m != null &&MessageBoxResult.Yes == MessageBox.Show("Are you sure you want to save this macro?", "Confirm", MessageBoxButton.YesNo))
                                        Macros[Macros.IndexOf(macro)] = m;
                                }
                            }
                            catch (Exception)
                            {
                                MessageBox.Show("Error in macro xml.");
                            }
                        }
                    }
                    );
                return _editMacroCommand;
            }
        }

        #region IUndoRedo Commands

        /// <summary>
        /// Shared by UndoCommand and RedoCommand. Whichever is read first creates it from the
        /// UndoRedo manager current at that moment. Every undo or redo it runs triggers a redraw.
        /// </summary>
        Meltavex.PACS.Graphics.Drawing.Wpf.UndoRedoCommands _undoRedo;
        public ICommand UndoCommand
        {
            get
            {
                if (_undoRedo == null)
                {
                    _undoRedo = new Wpf.UndoRedoCommands(UndoRedo);
                    _undoRedo.CommandExecuted += (s, e) => RefreshDrawing();
                }
                return _undoRedo.UndoCommand;
            }
        }
        public ICommand RedoCommand
        {
            get
            {
                if (_undoRedo == null)
                {
                    _undoRedo = new Wpf.UndoRedoCommands(UndoRedo);
                    _undoRedo.CommandExecuted += (s, e) => RefreshDrawing();
                }
                return _undoRedo.RedoCommand;
            }
        }

        #endregion

        /// <summary>
        /// Each operation command below is created on first read and then reused, so every binding
        /// shares one instance. Each instance holds a subscription to SelectedHighlights that keeps
        /// its enabled state current.
        /// </summary>
        INamedCommand _deleteCommand;
        public INamedCommand DeleteOperation
        {
            get
            {
                if (_deleteCommand == null)
                    _deleteCommand = new HighlightCommand<DeleteOperation>(this);
                return _deleteCommand;
            }
        }

        INamedCommand _copyCommand;
        public INamedCommand CopyOperation
        {
            get
            {
                if (_copyCommand == null)
                    _copyCommand = new HighlightCommand<CopyOperation>(this);
                return _copyCommand;
            }
        }

        INamedCommand _thinCommand;
        public INamedCommand ThinOperation
        {
            get
            {
                if (_thinCommand == null)
                    _thinCommand = new HighlightCommand<ThinOperation>(this);
                return _thinCommand;
            }
        }

        INamedCommand _thickenCommand;
        public INamedCommand ThickenOperation
        {
            get
            {
                if (_thickenCommand == null)
                    _thickenCommand = new HighlightCommand<ThickenOperation>(this);
                return _thickenCommand;
            }
        }

        INamedCommand _dilateCommand;
        public INamedCommand DilateOperation
        {
            get
            {
                if (_dilateCommand == null)
                    _dilateCommand = new HighlightCommand<DilateOperation>(this);
                return _dilateCommand;
            }
        }

        INamedCommand _dilateSphericalCommand;
        public INamedCommand DilateSphericalOperation
        {
            get
            {
                if (_dilateSphericalCommand == null)
                    _dilateSphericalCommand = new HighlightCommand<DilateSphericalOperation>(this);
                return _dilateSphericalCommand;
            }
        }

        INamedCommand _erodeCommand;
        public INamedCommand ErodeOperation
        {
            get
            {
                if (_erodeCommand == null)
                    _erodeCommand = new HighlightCommand<ErodeOperation>(this);
                return _erodeCommand;
            }
        }

        INamedCommand _erodeSphericalCommand;
        public INamedCommand ErodeSphericalOperation
        {
            get
            {
                if (_erodeSphericalCommand == null)
                    _erodeSphericalCommand = new HighlightCommand<ErodeSphericalOperation>(this);
                return _erodeSphericalCommand;
            }
        }

        INamedCommand _openCommand;
        public INamedCommand OpenOperation
        {
            get
            {
                if (_openCommand == null)
                    _openCommand = new HighlightCommand<OpenOperation>(this);
                return _openCommand;
            }
        }

        INamedCommand _invertCommand;
        public INamedCommand InvertOperation
        {
            get
            {
                if (_invertCommand == null)
                    _invertCommand = new HighlightCommand<InvertOperation>(this);
                return _invertCommand;
            }
        }

        INamedCommand _closeCommand;
        public INamedCommand CloseOperation
        {
            get
            {
                if (_closeCommand == null)
                    _closeCommand = new HighlightCommand<CloseOperation>(this);
                return _closeCommand;
            }
        }

        INamedCommand _boundaryCommand;
        public INamedCommand BoundaryOperation
        {
            get
            {
                if (_boundaryCommand == null)
                    _boundaryCommand = new HighlightCommand<BoundaryOperation>(this);
                return _boundaryCommand;
            }
        }

        INamedCommand _medianCommand;
        public INamedCommand MedianOperation
        {
            get
            {
                if (_medianCommand == null)
                    _medianCommand = new HighlightCommand<MedianOperation>(this);
                return _medianCommand;
            }
        }

        INamedCommand _pruneCommand;
        public INamedCommand PruneOperation
        {
            get
            {
                if (_pruneCommand == null)
                    _pruneCommand = new HighlightCommand<PruneOperation>(this);
                return _pruneCommand;
            }
        }

        INamedCommand _andCommand;
        public INamedCommand AndOperation
        {
            get
            {
                if (_andCommand == null)
                    _andCommand = new HighlightCommand<AndOperation>(this);
                return _andCommand;
            }
        }

        INamedCommand _orCommand;
        public INamedCommand OrOperation
        {
            get
            {
                if (_orCommand == null)
                    _orCommand = new HighlightCommand<OrOperation>(this);
                return _orCommand;
            }
        }

        INamedCommand _xorCommand;
        public INamedCommand XOrOperation
        {
            get
            {
                if(_xorCommand == null)
                    _xorCommand = new HighlightCommand<XOrOperation>(this);
                return _xorCommand;
            }
        }

        INamedCommand _andNotCommand;
        public INamedCommand AndNotOperation
        {
            get
            {
                if(_andNotCommand == null)
                    _andNotCommand = new HighlightCommand<AndNotOperation>(this);
                return _andNotCommand;
            }
        }

        INamedCommand _thresholdCommand;
        public INamedCommand ThresholdOperation
        {
            get
            {
                if (_thresholdCommand == null)
                    _thresholdCommand = new HighlightCommand<ThresholdOperation>(this);
                return _thresholdCommand;
            }
        }


        INamedCommand _importCommand;
        public INamedCommand ImportOperation
        {
            get
            {
                if (_importCommand == null)
                    _importCommand = new HighlightCommand<ImportOperation>(this);
                return _importCommand;
            }
        }

        INamedCommand _exportCommand;
        public INamedCommand ExportOperation
        {
            get
            {
                if (_exportCommand == null)
                    _exportCommand = new HighlightCommand<ExportOperation>(this);
                return _exportCommand;
            }
        }


        /// <summary>
        /// The field is named _freehandCommand but backs the IrregularVolumeOperation property.
        /// </summary>
        INamedCommand _freehandCommand;
        public INamedCommand IrregularVolumeOperation
        {
            get
            {
                if (_freehandCommand == null)
                    _freehandCommand = new HighlightCommand<IrregularVolumeOperation>(this);
                return _freehandCommand;
            }
        }

        INamedCommand _snapVolumeCommand;
        public INamedCommand SnapVolumeOperation
        {
            get
            {
                if (_snapVolumeCommand == null)
                    _snapVolumeCommand = new HighlightCommand<SnapVolumeOperation>(this);
                return _snapVolumeCommand;
            }
        }

        INamedCommand _printCommand;
        public INamedCommand PrintOperation
        {
            get
            {
                if (_printCommand == null)
                    _printCommand = new HighlightCommand<PrintOperation>(this);
                return _printCommand;
            }
        }

        INamedCommand _loopCommand;
        public INamedCommand LoopOperation
        {
            get
            {
                if (_loopCommand == null)
                    _loopCommand = new HighlightCommand<LoopOperation>(this);
                return _loopCommand;
            }
        }

        INamedCommand _curveCommand;
        public INamedCommand CurveOperation
        {
            get
            {
                if (_curveCommand == null)
                    _curveCommand = new HighlightCommand<CurveOperation>(this);
                return _curveCommand;
            }
        }

        INamedCommand _segmentCommand;
        public INamedCommand SegmentOperation
        {
            get
            {
                if (_segmentCommand == null)
                    _segmentCommand = new HighlightCommand<SegmentOperation>(this);
                return _segmentCommand;
            }
        }

        INamedCommand _mirrorCommand;
        public INamedCommand MirrorOperation
        {
            get
            {
                if (_mirrorCommand == null)
                    _mirrorCommand = new HighlightCommand<MirrorOperation>(this);
                return _mirrorCommand;
            }
        }

        /// <summary>
        /// Wraps a command so a reflected list can hold it, and SelectedOperation can point at the
        /// entry that ran last.
        /// </summary>
        public class ReflectedOperation
        {
            public HighlightCommandBase Operation { get; set; }
        }

        private ReflectedOperation _selectedOperation;
        /// <summary>
        /// Set through the Executed handler attached in AllOperations, so it follows the last
        /// reflected command that was run.
        /// </summary>
        public ReflectedOperation SelectedOperation
        {
            get { return _selectedOperation; }
            set
            {
                if (_selectedOperation != value)
                {
                    _selectedOperation = value;
                    OnPropertyChanged("SelectedOperation");
                }
            }
        }

        /// <summary>
        /// Re-runs AllOperations on every read, so each read builds new command objects, which are
        /// then sorted by the operation's Name.
        /// </summary>
        public IEnumerable<ReflectedOperation> AllOperationsByName
        {
            get
            {
                return from o in AllOperations
                       orderby o.Operation.Name
                       select o;
            }
        }

        /// <summary>
        /// A lazy iterator. Each enumeration rescans the assemblies and creates a new
        /// HighlightCommandReflected, with its own sample operation, for every match. Entries from
        /// two reads are therefore different objects, and a SelectedOperation from one read is not
        /// reference-equal to any entry of another.
        /// </summary>
        public IEnumerable<ReflectedOperation> AllOperations
        {
            get
            {
                Type type = typeof(HighlightOperation);
                String myAssembly = type.Assembly.FullName;
                // Subclasses can exist only in the assembly that defines HighlightOperation or in
                // assemblies that reference it, so all other assemblies are skipped. The
                // comparison uses the full name, which includes the version, so a reference to
                // another version does not match.
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.IsDynamic)
                        continue;
                    if (a.FullName != myAssembly && !a.GetReferencedAssemblies().Any(an => an.FullName == myAssembly))
                        continue;
                    foreach (var t in a.GetTypes())
                    {
                        if (t.IsInterface || t.IsAbstract)
                            continue;
                        if (!type.IsAssignableFrom(t))
                            continue;
                        // Requires a public parameterless constructor, which is exactly what
                        // HighlightCommandReflected invokes.
                        if (t.GetConstructor(Type.EmptyTypes) == null)
                            continue;
                        ReflectedOperation op = new ReflectedOperation()
                        {
                            Operation = new HighlightCommandReflected(this, t)
                        };
                        // The lambda captures this entry, so running its command makes it the
                        // SelectedOperation.
                        op.Operation.Executed += (s, e) => SelectedOperation = op;
                        yield return op;
                    }
                }
            }
        }
        #region Show/Hide

        /// <summary>
        /// Starts at 1; the setter accepts any int, including zero and negative values.
        /// </summary>
        int _radius = 1;
        public int Radius
        {
            get { return _radius; }
            set
            {
                if (_radius != value)
                {
                    _radius = value;
                    OnPropertyChanged("Radius");
                }
            }
        }

        #endregion

        #region InvokeDlg

        /// <summary>
        /// Always runs the action synchronously: directly on the UI thread, otherwise through
        /// Dispatcher.Invoke, which blocks the caller until the UI thread has run it.
        /// </summary>
        public void InvokeIfNeeded(Action action)
        {
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                action();
            else
                System.Windows.Application.Current.Dispatcher.Invoke(action);
        }
        #endregion

        #region Actions

        /// <summary>
        /// Asks the scene to redraw by firing its change signal for the image at the pre-image
        /// stage.
        /// </summary>
        public void RefreshDrawing()
        {
            Scene.ChangeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image, null);
        }

        public IUndoRedo UndoRedo
        {
            get { return _undoRedoManager; }
        }

        /// <summary>
        /// Detaching runs while _scene still holds the old scene, and attaching runs after the new
        /// one is stored; swapping these steps would detach from the wrong collection. Assigning
        /// the same scene again does nothing, and assigning null only detaches.
        /// </summary>
        public SceneModel Scene
        {
            get { return _scene; }
            set
            {
                if (_scene != value)
                {
                    UnsubscribeHighlightsEvents();
                    _scene = value;
                    SubscribeHighlightEvents();
                }
            }
        }

        /// <summary>
        /// Keeps the property handlers in step with the collection: removed highlights are detached
        /// and added ones attached. Removing before adding means an added item that was already
        /// attached never ends up with two handlers.
        /// </summary>
        void Highlights_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (object o in e.OldItems)
                    ((RegionHighlighting)o).PropertyChanged -= RegionHighlightingChanged;
            if (e.NewItems != null)
                foreach (RegionHighlighting method in e.NewItems)
                {
                    method.PropertyChanged -= RegionHighlightingChanged;
                    method.PropertyChanged += RegionHighlightingChanged;
                }
        }

        /// <summary>
        /// Passes through to the scene's collection.
        /// </summary>
        public ObservableCollection<RegionHighlighting> Highlights
        {
            get
            {
                return this.Scene.Highlights;
            }
        }

        public event EventHandler<HighlightOperationArgs> OperationPerformed;

        /// <summary>
        /// Called when a command run completes without error and for each name, colour or enabled
        /// change. Inside this class, the only subscriber is the recorder, which is attached only
        /// while recording.
        /// </summary>
        public void OnOperationPerformed(HighlightOperation op)
        {
            if (OperationPerformed != null)
                OperationPerformed(this, new HighlightOperationArgs(op));
        }

        /// <summary>
        /// Registers the collection with the current undo manager, then attaches to the collection
        /// and to each existing highlight. As in the collection handler, removing before adding
        /// prevents a double subscription.
        /// </summary>
        private void SubscribeHighlightEvents()
        {
            if (_scene != null)
            {
                _undoRedoManager.RegisterObservableCollection(Scene.Highlights);
                _scene.Highlights.CollectionChanged += Highlights_CollectionChanged;
                foreach (RegionHighlighting method in _scene.Highlights)
                {
                    method.PropertyChanged -= RegionHighlightingChanged;
                    method.PropertyChanged += RegionHighlightingChanged;
                }
            }
        }

        /// <summary>
        /// Disposes and replaces the undo manager, which drops the old scene's history, then
        /// detaches from each highlight and from the collection. With no scene set it does nothing,
        /// so the initial manager is kept for the first scene.
        /// </summary>
        private void UnsubscribeHighlightsEvents()
        {
            if (_scene != null)
            {
                _undoRedoManager.Dispose();
                _undoRedoManager = new UndoRedoBindingManager();
                // _scene should not have changed
                foreach (RegionHighlighting method in _scene.Highlights)
                    method.PropertyChanged -= RegionHighlightingChanged;
                _scene.Highlights.CollectionChanged -= Highlights_CollectionChanged;
            }
        }

        /// <summary>
        /// Leaves _scene assigned; only the handlers and the undo registration are released.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeHighlightsEvents();
        }
        #endregion

        public string DefaultPresentationId { get; set; }
        /// <summary>
        /// The change operations below take their Region from this property, not from the changed
        /// highlight, so it has to hold the edited region's name before the change is raised.
        /// </summary>
        public string RegionHighlightingEditingName { get; set; }
        public void RegionHighlightingChanged(object sender, PropertyChangedEventArgs e)
        {
            RegionHighlighting highlight = sender as RegionHighlighting;

            // Name changes are reported without a redraw; colour and enabled changes are reported
            // and also redraw. All other properties are ignored.
            switch (e.PropertyName)
            {
                case "Name":
                    OnOperationPerformed(new ChangeNameOperation() { Region = this.RegionHighlightingEditingName, NewName = highlight.Name });
                    break;
                case "Color":
                    OnOperationPerformed(new ChangeColorOperation() { Region = this.RegionHighlightingEditingName, NewColor = highlight.Color });
                    RefreshDrawing();
                    break;
                case "Enabled":
                    OnOperationPerformed(new ChangeEnabledOperation() { Region = this.RegionHighlightingEditingName, NewEnabled = highlight.Enabled });
                    RefreshDrawing();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Visible only when running a beta build.
        /// </summary>
        public Visibility BetaVisibility
        {
            get
            {
                // Returns Hidden rather than Collapsed, so a bound element keeps its space in the
                // layout.
                if (!Licensing.IsBeta)
                    return Visibility.Hidden;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Visible only when running a debug build.
        /// </summary>
        public Visibility DebugVisibility
        {
            get
            {
                if (!Licensing.IsDebug)
                    return Visibility.Hidden;
                return Visibility.Visible;
            }
        }
    }
}
