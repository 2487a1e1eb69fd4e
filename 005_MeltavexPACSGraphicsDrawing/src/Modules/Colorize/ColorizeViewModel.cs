/*
 * Runs a colormap picker for a 3D drawing container. It lists a grayscale entry plus every
 * gradient and tissue colormap as options, and writes whichever option is selected into the volume
 * settings of the chosen image layer. Option thumbnails are rebuilt on a background worker. A
 * fusion container uses FusionColorMap and FusionInverted on layer 0 or 1, chosen by WhichSeries;
 * any other container uses ColorMap and Inverted. The constructor stashes the original maps and
 * inversion flags so the cancel and reset paths can restore them, and editing clones read-only
 * maps before opening a LUT or tissue dialog.
 */
namespace Meltavex.PACS.Graphics.Drawing.Modules.Colorize
{
    using global::Meltavex.PACS.Graphics;
    using global::Meltavex.Common.ComponentModel;
    using global::Meltavex.PACS.Graphics.Drawing.Controls;
    using global::Meltavex.PACS.Graphics.Drawing.Controls.Dialogs;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Threading;

    /// <summary>
    /// Most setters and commands end by firing the scene's ChangeSignal, so the container redraws
    /// as soon as the selection or a map changes.
    /// </summary>
    public class ColorizeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every property and command reads and writes this container's volume settings; it is set
        /// once in the constructor.
        /// </summary>
        private DrawingContainer3D _container;
        /// <summary>
        /// The constructor puts a grayscale entry with a null ColorMap at index 0, followed by the
        /// gradient maps and then the tissue maps.
        /// </summary>
        private ObservableCollection<ColorizeOption> _colorizeOptions = new ObservableCollection<ColorizeOption>();
        /// <summary>
        /// Maps captured in the constructor before any option is selected; CancelButtonClicked
        /// writes them back. The second-series map is only captured for fusion containers.
        /// </summary>
        private ColorMap _originalFirstSeries;
        private ColorMap _originalSecondSeries;
        private ColorizeOption _selected;
        /// <summary>
        /// Inversion flags captured at construction and written back by ResetInverted.
        /// </summary>
        private bool _wasInvertedFirstSeries;
        private bool _wasInvertedSecondSeries;
        /// <summary>
        /// Set when the container is a FusionContainer3D. It decides everywhere whether the Fusion*
        /// or the plain volume settings are used.
        /// </summary>
        private bool _isFusion;

        // for checking mouse movement -> refresh thumbnails if need be
        private int _oldMouseX;
        /// <summary>
        /// Position of the last mouse-down; Container_CheckForDrag compares against it to decide
        /// whether to refresh.
        /// </summary>
        private int _oldMouseY;
        /// <summary>
        /// Runs worker_RefreshImages. ForceRefreshImages waits for any earlier run to stop before
        /// starting a new one, so only one refresh runs at a time.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Backing field for a bound flag that is cleared while thumbnails are being rebuilt and
        /// set again when the worker completes.
        /// </summary>
        private bool _disruptiveButtonsEnabled = true;

        /// <summary>
        /// The most recently opened dialogs; their FormClosed handlers read DialogResult back from
        /// these fields.
        /// </summary>
        private LutEditor _lutDialog = null;
        private TissueColorDialog _tissueForm = null;

        /// <summary>
        /// Each command is created lazily by its getter on first access and cached here.
        /// </summary>
        private ICommand _editCommand;
        private ICommand _removeCommand;
        private ICommand _copyCommand;
        private ICommand _cancelCommand;
        private ICommand _invertCommand;
        private ICommand _firstSeriesCommand;
        private ICommand _secondSeriesCommand;
        /// <summary>
        /// Index into ImageLayers for the series being colorized; the series commands set it to 0
        /// or 1.
        /// </summary>
        private int _whichSeries;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The order of steps matters. Inversion flags and original maps are read first, because
        /// selecting an option writes its map straight into the layer's settings.
        /// </summary>
        public ColorizeViewModel(DrawingContainer3D container)
        {
            _container = container;

            if (_container is FusionContainer3D)
                _isFusion = true;

            if (!_isFusion)
            {
                // Non-fusion containers only track layer 0's Inverted flag.
                _wasInvertedFirstSeries = _container.GetVolumeSettings(_container.ImageLayers[0]).Inverted;
            }
            else
            {
                _wasInvertedFirstSeries = _container.GetVolumeSettings(_container.ImageLayers[0]).FusionInverted;
                _wasInvertedSecondSeries = _container.GetVolumeSettings(_container.ImageLayers[1]).FusionInverted;
            }

            // Have to stash off now before we play around with the actual thumbnails themselves
            ColorMap underlay;
            VolumeSettings underlayVolSettings = _container.GetVolumeSettings(_container.ImageLayers[0]);
            if (!_isFusion)
            {
                underlay = underlayVolSettings.ColorMap;
                // For non-fusion containers the original comes from GetColorMap() rather than from
                // the volume settings.
                _originalFirstSeries = _container.GetColorMap();
            }
            else
            {
                underlay = underlayVolSettings.FusionColorMap;
                _originalFirstSeries = _container.GetVolumeSettings(_container.ImageLayers[0]).FusionColorMap;
                _originalSecondSeries = _container.GetVolumeSettings(_container.ImageLayers[1]).FusionColorMap;
            }

            // Grayscale is selected first so it stays selected when no listed map matches the
            // underlay.
            ColorizeOption o = new ColorizeOption(null, _container, "Grayscale", false);
            _colorizeOptions.Add(o);
            Selected = _colorizeOptions.ElementAt<ColorizeOption>(0);
            foreach (ColorMap c in GetAllMaps())
            {
                // Maps named Flow2D and FMRIi are never offered as options.
                if (c.Name != "Flow2D" && c.Name != "FMRIi")
                {
                    o = new ColorizeOption(c, _container, c.Name, false);
                    _colorizeOptions.Add(o);
                    // When the underlay equals this map, its new option (the last one added)
                    // becomes the selection.
                    if (underlay == c) Selected = _colorizeOptions.ElementAt<ColorizeOption>(_colorizeOptions.Count - 1);
                }
            }

            // Cancellation is enabled so ForceRefreshImages and the cancel paths can stop a
            // refresh that is in progress.
            _worker = new BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
            _worker.DoWork += worker_RefreshImages;
        }

        /// <summary>
        /// Yields gradients first and then tissues from the static lists, which fixes the option
        /// order after grayscale.
        /// </summary>
        private IEnumerable<ColorMap> GetAllMaps()
        {
            foreach (ColorMapGradient cmg in ColorMap.ColorList)
                yield return cmg;

            foreach (ColorMapTissues cmt in ColorMap.TissueList)
                yield return cmt;
        }

        /** Event handlers mouse function for the container, when is fires it refreshes the thumbnails
         * Dragging to slice through images is not supported.
         * 
         * It refreshes all the thumbnails when the slice is changed to show the colormap applied to the new slice.
         */
        void Container_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Records where the press happened so a later event at the same spot does not trigger
            // a refresh.
            _oldMouseX = e.X;
            _oldMouseY = e.Y;
        }

        /// <summary>
        /// Refreshes only when no refresh is running, the right button is reported, and the
        /// position differs from the last mouse-down. For example, a press and an event both at
        /// (10,20) cause no refresh.
        /// </summary>
        public void Container_CheckForDrag(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // no need to check mouse movement if the user is wiping the image in/out, then just use default implementation of OnMouseMove()
            if (!_worker.IsBusy && e.Button == MouseButtons.Right) // Right mouse button (only with scroll wheel, dragging no longer supported)
            {
                // Let's update everything if we're slicing. Doesn't apply to color spectrums but that's fine.
                if (e.X != _oldMouseX || e.Y != _oldMouseY)
                {
                    ForceRefreshImages();
                }
            }
        }

        /**
         * Interrupts the background worker, waits for it to die, then runs it again.
         */
        public void ForceRefreshImages()
        {
            // Disables the disruptive buttons, requests cancellation, polls every 10 ms until the
            // worker is idle, then starts a new run. The calling thread is blocked while it waits.
            DisruptiveButtonsEnabled = false;
            _worker.CancelAsync();
            while (_worker.IsBusy)
                Thread.Sleep(10);
            _worker.RunWorkerAsync(this);
        }

        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after a finished or cancelled refresh; it redraws the container and re-enables
            // the disruptive buttons.
            _container.Scene.ChangeSignal.Fire(_container, false);
            DisruptiveButtonsEnabled = true;
        }

        /**
         * This function loads all of the colormaps asynchronously, so that the user doesn't have to wait for all of them to process before
         * they can change slices.
         */
        private void worker_RefreshImages(object sender, DoWorkEventArgs e)
        {
            // In fusion mode each pass checks for cancellation, reselects the option whose map
            // matches the current layer's FusionColorMap, and then renders that option's thumbnail
            // for WhichSeries. Selecting writes the map back and fires the change signal.
            if (_isFusion)
            {
                foreach (ColorizeOption c in Options)
                {
                    if (_worker.CancellationPending)
                        break;
                    if (_container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap != null && c.ColorMap != null && _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap == c.ColorMap)
                        Selected = c;

                    c.LoadThumbnail(WhichSeries);
                }
                // this is done here so that the default changing back to "grayscale" will update as needed even if the thumbnails don't return 
                // (i.e. the user is changing the slice frantically)
                if (_container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap == null)
                    Selected = Options.ElementAt<ColorizeOption>(0);
            }
            else
            {
                // In non-fusion mode only thumbnails are rebuilt. A pending cancellation returns
                // immediately and leaves the selection untouched.
                foreach (ColorizeOption c in Options)
                {
                    if (_worker.CancellationPending)
                    {
                        return;
                    }
                    c.LoadThumbnail(WhichSeries);
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged when there are listeners; the bound view relies on it for every
        /// notifying property.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Enabled only while the selected option has a map, so the grayscale entry cannot be
        /// edited.
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    _editCommand = new DelegateCommand(
                        param => this.SwitchToEditingView(),
                        param => this.CanEdit);
                }
                return _editCommand;
            }
        }

        /// <summary>
        /// Uses the same enable rule as editing: grayscale has no map to copy.
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                if (_copyCommand == null)
                {
                    _copyCommand = new DelegateCommand(
                        param => this.CopyColorMap(),
                        param => this.CanEdit);
                }
                return _copyCommand;
            }
        }

        /// <summary>
        /// Enabled only for options that are not read-only.
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    _removeCommand = new DelegateCommand(
                        param => this.RemoveSelectedColorMap(),
                        param => this.CanRemove);
                }
                return _removeCommand;
            }
        }

        /// <summary>
        /// Passes no can-execute predicate, so cancelling is always offered.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(
                        param => this.CancelButtonClicked(), null);
                }
                return _cancelCommand;
            }
        }

        /// <summary>
        /// Does not change InvertColors itself; it only reruns the thumbnail refresh so the
        /// thumbnails match the layer's current inversion.
        /// </summary>
        public ICommand InvertCommand
        {
            get
            {
                if (_invertCommand == null)
                {
                    _invertCommand = new DelegateCommand(new Action<object>(param => this.ForceRefreshImages()), null);
                }
                return _invertCommand;
            }
        }

        /// <summary>
        /// Both series commands go through SwitchSeries with a fixed layer index of 0 or 1.
        /// </summary>
        public ICommand FirstSeriesCommand
        {
            get
            {
                if (_firstSeriesCommand == null)
                {
                    _firstSeriesCommand = new DelegateCommand(new Action<object>(param => this.SwitchSeries(0)), null);
                }
                return _firstSeriesCommand;
            }
        }

        public ICommand SecondSeriesCommand
        {
            get
            {
                if (_secondSeriesCommand == null)
                {
                    _secondSeriesCommand = new DelegateCommand(new Action<object>(param => this.SwitchSeries(1)), null);
                }
                return _secondSeriesCommand;
            }
        }

        /// <summary>
        /// Setting WhichSeries refreshes thumbnails only if the index changes. InvertColors is then
        /// synced to that layer's FusionInverted flag either way.
        /// </summary>
        private void SwitchSeries(int i)
        {
            WhichSeries = i;
            if (_container.GetVolumeSettings(_container.ImageLayers[i]).FusionInverted)
                InvertColors = true;
            else
                InvertColors = false;
        }

        /// <summary>
        /// Detaches this view model's handlers from the container's mouse events when the view
        /// closes.
        /// </summary>
        public void OnClosing()
        {
            _container.MouseClick -= Container_CheckForDrag;
            _container.MouseDown -= Container_MouseDown;
        }

        /**
         * Restores all of the original colormaps.
         */ 
        void CancelButtonClicked()
        {
            // Requests cancellation without waiting, then writes the stashed originals back. The
            // non-fusion branch writes to the current WhichSeries layer.
            _worker.CancelAsync();
            if (!_isFusion)
                _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).ColorMap = _originalFirstSeries;
            else
            {
                _container.GetVolumeSettings(_container.ImageLayers[0]).FusionColorMap = _originalFirstSeries;
                _container.GetVolumeSettings(_container.ImageLayers[1]).FusionColorMap = _originalSecondSeries;
            }
            _container.Scene.ChangeSignal.Fire(_container, false);
        }

        /// <summary>
        /// Clones the map currently on the layer and names it "&lt;name&gt; Copy". The clone goes
        /// into the global list and a new editable option is inserted just before the selected
        /// option, which then becomes the selection.
        /// </summary>
        private void CopyColorMap()
        {

            if (Selected.ColorMap is ColorMapGradient)
            {
                ColorMapGradient c;
                if (!_isFusion)
                    c = (ColorMapGradient)_container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).ColorMap.Clone(true);
                else
                    c = (ColorMapGradient)_container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap.Clone(true);

                c.Name = Selected.Name + " Copy";

                // Places the gradient copy in ColorList just ahead of the map it was copied from.
                if (Selected.ColorMap != null)
                    ColorMap.ColorList.Insert(ColorMap.ColorList.IndexOf(Selected.ColorMap as ColorMapGradient), c);
                else
                    ColorMap.ColorList.Add(c);

                ColorizeOption option = new ColorizeOption(c, _container, c.Name, false);
                option.ReadOnly = false;

                // The thumbnail comes from the current render; in fusion mode SaveCurrentThumbnail
                // renders with the selected option's map.
                option.Thumbnail = SaveCurrentThumbnail();

                Options.Insert(Options.IndexOf(Selected), option);
                // Inserting before Selected shifts it up by one, so the index minus one is the
                // copy. For example, with [Grayscale, A, B] and B selected, the copy lands at 2, B
                // moves to 3, and index 2 is selected.
                Selected = Options.ElementAt<ColorizeOption>(Options.IndexOf(Selected) - 1);
            }
            else if (Selected.ColorMap is ColorMapTissues)
            {
                ColorMapTissues c;
                if(!_isFusion)
                    c = (ColorMapTissues) _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).ColorMap.Clone(true);
                else
                    c = (ColorMapTissues)_container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap.Clone(true);

                c.Name = Selected.Name + " Copy";
                // Tissue copies are appended to the end of TissueList rather than placed next to
                // their source.
                ColorMapTissues.TissueList.Add(c);

                ColorizeOption option = new ColorizeOption(c, _container, c.Name, false);
                option.ReadOnly = false;

                option.Thumbnail = SaveCurrentThumbnail();

                Options.Insert(Options.IndexOf(Selected), option);
                Selected = Options.ElementAt<ColorizeOption>(Options.IndexOf(Selected) - 1);
            }
        }

        /// <summary>
        /// Ignores read-only options. The selection moves to the option that now sits at the
        /// removed index, or to the new last one. For example, removing index 2 from [G, A, C]
        /// leaves Count 2, so index 1 (A) is selected.
        /// </summary>
        public void RemoveSelectedColorMap()
        {
            if (!Selected.ReadOnly)
            {
                int offset = Options.IndexOf(Selected);
                // Only gradient maps are taken out of ColorList here.
                ColorMap.ColorList.Remove(Selected.ColorMap as ColorMapGradient);
                Options.Remove(Selected);
                if (offset < Options.Count)
                {
                    Selected = Options.ElementAt<ColorizeOption>(offset);
                }
                else
                    Selected = Options.ElementAt<ColorizeOption>(offset - 1);

            }
        }

        /**
        * This function handles the behavior when a KeyDown event is called from the main window. It is used to 
        * quickly remove the current user-added colormap by pressing the delete key.
        * @param e: KeyEvent from the main window's KeyListener
        */
        public void Container_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Lets the Delete key remove the selected user-added colormap, subject to the same
            // read-only rule.
            if (e.Key == Key.Delete)
                RemoveSelectedColorMap();
        }

        /// <summary>
        /// Non-fusion containers render as they are. Fusion containers temporarily put the selected
        /// option's map on the layer, render, and restore the previous map in the finally block
        /// even if rendering throws.
        /// </summary>
        private Bitmap SaveCurrentThumbnail()
        {
            if (!_isFusion)
                return _container.RenderToBitmap(DrawType.Image);
            else
            {
                ColorMap save = _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap;
                try
                {
                    _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap = this.Selected.ColorMap;
                    Bitmap toReturn = new Bitmap(100, 100);
                    // Off the UI thread, the render is marshalled through the first open form; on
                    // the UI thread it renders directly.
                    if (_container.InvokeRequired)
                    {
                        // Stupid, but other things just segfault
                        System.Windows.Forms.Application.OpenForms[0].Invoke(new MethodInvoker(() =>
                        {
                            toReturn = _container.RenderToBitmap(DrawType.Image);
                        }));
                    }
                    else
                    {
                        toReturn = _container.RenderToBitmap(DrawType.Image);
                    }
                    return toReturn;
                }
                finally { _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap = save; }
            }
        }

        /// <summary>
        /// True only once a LUT dialog exists and its map name is not empty.
        /// </summary>
        public bool CanSave
        {
            get
            {
                return _lutDialog != null && _lutDialog.NameOfMap != "";
            }
        }

        private bool CanEdit
        {
            get
            {
                // False for the grayscale option, whose ColorMap is null.
                return Selected.ColorMap != null;
            }
        }

        public bool DisruptiveButtonsEnabled
        {
            get
            {
                return _disruptiveButtonsEnabled;
            }
            set
            {
                _disruptiveButtonsEnabled = value;
                OnPropertyChanged("DisruptiveButtonsEnabled");
            }
        }

        public double DeleteOpacity
        {
            get
            {
                // The delete button is dimmed to 0.3 opacity for read-only options and fully
                // opaque otherwise.
                if (Selected.ReadOnly)
                    return 0.3;
                else
                    return 1;
            }
        }

        /// <summary>
        /// Returns an observable list of the different color maps.
        /// </summary>
        public ObservableCollection<ColorizeOption> Options
        {
            get
            {
                return _colorizeOptions;
            }
            set
            {
                // Notifies only when a different collection instance is assigned.
                if (_colorizeOptions != value)
                {
                    _colorizeOptions = value;
                    OnPropertyChanged("Options");
                }
            }
        }

        public int WhichSeries
        {
            get
            {
                return _whichSeries;
            }
            // Assigning the current value again does nothing. A real change notifies and forces a
            // thumbnail refresh for the new layer.
            set
            {
                if (_whichSeries != value)
                {
                    _whichSeries = value;
                    OnPropertyChanged("WhichSeries");
                    ForceRefreshImages();
                }
            }
        }

        public bool CanRemove
        {
            get
            {
                return !Selected.ReadOnly;
            }
        }

        public bool InvertColors
        {
            // Reads or writes the inversion flag of the current layer. The setter neither
            // refreshes thumbnails nor fires the change signal.
            get
            {
                if (!_isFusion)
                    return _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).Inverted;
                else
                    return _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionInverted;
            }
            set
            {
                if (!_isFusion)
                    _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).Inverted = value;
                else
                    _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionInverted = value;

                OnPropertyChanged("InvertColors");
            }
        }

        /// <summary>
        /// When changed, applies the current colormap to the needed containers/slices.
        /// </summary>
        public ColorizeOption Selected
        {
            get
            {
                return _selected;
            }
            // Null values are ignored. Any other value is written to the current layer's map right
            // away (grayscale writes null), the container is redrawn, and dependent bindings are
            // notified.
            set
            {
                if (value != null)
                {
                    _selected = value;

                    if (!_isFusion)
                        _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).ColorMap = value.ColorMap;
                    else
                        _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap = value.ColorMap;
                    
                    _container.Scene.ChangeSignal.Fire(_container, false);

                    OnPropertyChanged("Selected");
                    OnPropertyChanged("CanEdit");
                    OnPropertyChanged("DeleteOpacity");
                    OnPropertyChanged("CanRemove");
                }
            }
        }

        /// <summary>
        /// Handles visibility of the series selector buttons if this is a fusion
        /// </summary>
        public Visibility FusionVisibility
        {
            get
            {
                if (_isFusion)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Editable gradients open a modeless LUT editor and editable tissue maps open a modal
        /// tissue dialog. Read-only maps are first cloned into a new editable option, inserted
        /// before the original and selected, and then edited modally. origColors holds a clone of
        /// the layer's map so tissue cancels can restore it.
        /// </summary>
        public void SwitchToEditingView()
        {
            if (Selected.ColorMap != null)
            {
                ColorMap origColors;

                VolumeSettings vset = _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]);

                if (_isFusion)
                    origColors = vset.FusionColorMap.Clone(true);
                else
                    origColors = _container.GetColorMap().Clone(true);
                if (vset == null) return;

                if (!Selected.ReadOnly)
                {
                    if (Selected.ColorMap is ColorMapGradient)
                    {
                        // Makes the chosen series the active layer so the editor works on it.
                        _container.ActiveLayer = _container.ImageLayers[WhichSeries];
                        if (!_isFusion)
                            _lutDialog = new LutEditor(_container, LutEditor.EditorType.HSVAEditor);
                        else
                            _lutDialog = new LutEditor(_container, LutEditor.EditorType.HSVAEditor, true);
                        _lutDialog.Name = "HSVA Lut Editor";
                        _lutDialog.Text = Strings.HSVALutEditor;
                        _lutDialog.NameOfMap = Selected.Name;
                        _lutDialog.GraphicsProvider = _container.GraphicsProvider;
                        _container.TrackDialog(_lutDialog, DialogPositioning.None);

                        // On OK the old map leaves ColorList, and the edited map is read back from
                        // the container into the option. That map is renamed and reinserted one
                        // slot below its option index to account for grayscale. For example, an
                        // option at index 3 goes to list index 2, and index 0 is clamped to 0.
                        _lutDialog.FormClosed += (s, e) =>
                        {
                            if (_lutDialog.DialogResult == DialogResult.OK)
                            {
                                ColorMap.ColorList.Remove((ColorMapGradient)Selected.ColorMap);

                                Selected.Name = _lutDialog.NameOfMap;
                                if (!_isFusion)
                                    Selected.ColorMap = _container.GetColorMap();
                                else
                                    Selected.ColorMap = _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap;

                                Selected.Thumbnail = SaveCurrentThumbnail();
                                Selected.ReadOnly = false;

                                ColorMap temp = Selected.ColorMap;
                                temp.Name = Selected.Name;

                                int indexToInsert = Options.IndexOf(Selected) - 1;
                                if (indexToInsert < 0)
                                    indexToInsert++;   // because we added a grayscale at 0
                                ColorMap.ColorList.Insert(indexToInsert, temp as ColorMapGradient);
                            }
                        };
                        // Show is modeless and returns at once, so the outcome is handled only in
                        // FormClosed.
                        _lutDialog.Show();
                    }
                    else if (Selected.ColorMap is ColorMapTissues)
                    {
                        _tissueForm = new TissueColorDialog(Selected.ColorMap);
                        // Redraws on every change inside the tissue dialog so edits are previewed
                        // live.
                        _tissueForm.GetTissueColorControl().ColorMapChanged += (a, b) =>
                            {
                                RedrawContainer();
                            };
                        _container.TrackDialog(_tissueForm, DialogPositioning.None);

                        _tissueForm.FormClosed += (s, e) =>
                        {
                            if (_tissueForm.DialogResult == DialogResult.OK)
                            {
                                // After an edit the tissue map is removed and re-added, so it ends
                                // up at the end of TissueList.
                                ColorMapTissues.TissueList.Remove(Selected.ColorMap as ColorMapTissues);

                                Selected.Name = _tissueForm.GetTissueColorControl().NameOfMap;
                                if (!_isFusion)
                                    Selected.ColorMap = _container.GetColorMap();
                                else
                                    Selected.ColorMap = _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap;

                                Selected.Thumbnail = SaveCurrentThumbnail();
                                Selected.ReadOnly = false;
                                ColorMapTissues.TissueList.Add(Selected.ColorMap as ColorMapTissues);

                                RedrawContainer();
                            }
                            else if (_tissueForm.DialogResult == DialogResult.Cancel)
                            {
                                if (!_isFusion)
                                    _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).ColorMap = origColors;
                                else
                                    _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap = origColors;
                                Selected.ColorMap = origColors;
                                RedrawContainer();
                            }
                        };
                        _tissueForm.ShowDialog();
                    }
                }
                else
                {
                    // read-only colormaps can't be edited, so copy it to another one and edit that
                    ColorizeOption toAdd = new ColorizeOption(Selected.ColorMap.Clone(true), _container, Selected.Name + " Copy", false);
                    toAdd.ReadOnly = false;
                    // Captured before the copy is selected, so it shows the map that was on screen
                    // at that moment.
                    toAdd.Thumbnail = SaveCurrentThumbnail();
                    
                    if (Selected.ColorMap is ColorMapGradient)
                    {
                        // Inserting before the original leaves the original at IndexOf(toAdd) + 1,
                        // which the cancel branches use to reselect it.
                        Options.Insert(Options.IndexOf(Selected), toAdd);
                        Selected = toAdd;
                        _container.ActiveLayer = _container.ImageLayers[WhichSeries];
                        if (!_isFusion)
                            _lutDialog = new LutEditor(_container, LutEditor.EditorType.HSVAEditor);
                        else
                            _lutDialog = new LutEditor(_container, LutEditor.EditorType.HSVAEditor, true);
                        _lutDialog.Name = "HSVA Lut Editor";
                        _lutDialog.Text = Strings.HSVALutEditor;
                        _lutDialog.NameOfMap = Selected.Name;
                        _lutDialog.GraphicsProvider = _container.GraphicsProvider;
                        _container.TrackDialog(_lutDialog, DialogPositioning.None);

                        _lutDialog.FormClosed += (s, e) =>
                        {
                            if (_lutDialog.DialogResult == DialogResult.OK)
                            {
                                Selected.Name = _lutDialog.NameOfMap;
                                if (!_isFusion)
                                    Selected.ColorMap = _container.GetColorMap();
                                else
                                    Selected.ColorMap = _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap;

                                Selected.Thumbnail = SaveCurrentThumbnail();

                                ColorMap temp = Selected.ColorMap;
                                temp.Name = Selected.Name;
                                // Unlike the editable path, the map is inserted at the option's
                                // own index. For example, a copy at option index 2 goes to
                                // ColorList index 2.
                                ColorMap.ColorList.Insert(Options.IndexOf(Selected), temp as ColorMapGradient);
                            }
                            else if (_lutDialog.DialogResult == DialogResult.Cancel)
                            {
                                // The original is reselected before the copy is removed, while
                                // IndexOf(toAdd) is still valid; reselecting also writes the
                                // original map back to the layer.
                                Selected = Options.ElementAt<ColorizeOption>(Options.IndexOf(toAdd) + 1);
                                Options.Remove(toAdd);
                            }
                        };
                        _lutDialog.ShowDialog();
                    }
                    else if (Selected.ColorMap is ColorMapTissues)
                    {
                        Options.Insert(Options.IndexOf(Selected), toAdd);
                        Selected = toAdd;
                        _tissueForm = new TissueColorDialog(Selected.ColorMap);
                        // Pre-fills the dialog with the "<name> Copy" name of the new option.
                        _tissueForm.GetTissueColorControl().NameOfMap = toAdd.Name;
                        _tissueForm.GetTissueColorControl().ColorMapChanged += (a, b) =>
                            {
                                RedrawContainer();
                            };
                        _container.TrackDialog(_tissueForm, DialogPositioning.None);

                        _tissueForm.FormClosed += (s, e) =>
                        {
                            if (_tissueForm.DialogResult == DialogResult.OK)
                            {
                                Selected.Name = _tissueForm.GetTissueColorControl().NameOfMap;
                                if (!_isFusion)
                                    Selected.ColorMap = _container.GetColorMap();
                                else
                                    Selected.ColorMap = _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap;

                                Selected.Thumbnail = SaveCurrentThumbnail();

                                Selected.ReadOnly = false;
                                ColorMapTissues.TissueList.Add(Selected.ColorMap as ColorMapTissues);
                                RedrawContainer();
                            }
                            else if (_tissueForm.DialogResult == DialogResult.Cancel)
                            {
                                // Reselects the original and drops the copy, then also writes the
                                // cloned original map to the layer, because tissue edits are
                                // applied live.
                                Selected = Options.ElementAt<ColorizeOption>(Options.IndexOf(toAdd) + 1);
                                Options.Remove(toAdd);

                                if (!_isFusion)
                                    _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).ColorMap = origColors;
                                else
                                    _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).FusionColorMap = origColors;
                                RedrawContainer();
                            }
                        };
                        _tissueForm.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the control, marks its surface as changed, and fires the scene change signal
        /// so the new colors are drawn.
        /// </summary>
        private void RedrawContainer()
        {
            _container.Refresh();
            _container.SurfaceChanged = true;
            _container.Scene.ChangeSignal.Fire(_container, false);
        }

        /// <summary>
        /// Non-fusion mode restores only the current layer's Inverted flag from the first-series
        /// value; fusion mode restores both layers.
        /// </summary>
        internal void ResetInverted()
        {
            if (!_isFusion)
                _container.GetVolumeSettings(_container.ImageLayers[WhichSeries]).Inverted = this._wasInvertedFirstSeries;
            else
            {
                _container.GetVolumeSettings(_container.ImageLayers[0]).FusionInverted = this._wasInvertedFirstSeries;
                _container.GetVolumeSettings(_container.ImageLayers[1]).FusionInverted = this._wasInvertedSecondSeries;
            }
        }

        public DrawingContainer3D getContainer()
        {
            return _container;
        }

        /// <summary>
        /// Only requests cancellation and does not wait for the worker to stop.
        /// </summary>
        internal void CancelBackgroundWorker()
        {
            _worker.CancelAsync();
        }
    }
}
