/*
 * Shows one thumbnail per display set from an observable collection in a window that either floats
 * over a parent form or sits borderless inside a host panel, and raises SeriesSelected when a
 * thumbnail is double-clicked. Assigning DataContext unbinds the old collection and binds the new
 * one, after which collection changes and each item's ExcludeFromLayout changes add or remove
 * thumbnails. Moves, resizes and docking changes are written to a preferences object obtained in
 * the constructor. A static list of live dialogs lets a stay-visible change in one dialog reach
 * all of them, with a static flag keeping the checkbox handler from re-entering. Size changes of
 * this dialog, the parent form and the host panel re-tile thumbnails or reposition the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    public sealed partial class SeriesChooserDialog : Libraries.WindowsControls.HideOnMouseLeaveDialog
    {
        /// <summary>
        /// Every constructed dialog is added here and removed again in Dispose; UpdateAllInstances
        /// walks this list to apply the shared stay-visible preference everywhere.
        /// </summary>
        private static List<SeriesChooserDialog> _Instances = new List<SeriesChooserDialog>();
        /// <summary>
        /// Static, so it is shared by all dialogs; true while code sets the stay-visible checkbox,
        /// so CheckedChanged does not write the preference back or start another UpdateAllInstances
        /// pass.
        /// </summary>
        private static Boolean _SuppressEvents;
        
        private Form _parent;
        private Panel _seriesPanel;
        /// <summary>
        /// Edge length in pixels of each square thumbnail; tiles are laid out on a grid of this
        /// size plus one pixel.
        /// </summary>
        private Int32 _thumbnailSize = 120;
        private SeriesChooserPanel _dockedParentControl;

        /// <summary>
        /// Set by SizeDialog while it resizes the form, so OnSizeChanged does not re-tile halfway
        /// through the fitting loop.
        /// </summary>
        private Boolean _suppressSizeChanged;
        /// <summary>
        /// Set while a whole collection is bound or unbound, so each single add or remove skips the
        /// relayout and one UpdateLayout runs at the end.
        /// </summary>
        private Boolean _suppressLayout;

        #region Designer

        private System.ComponentModel.IContainer _components;
        #endregion

        public SeriesChooserDialog(Form parent, SeriesChooserPanel dockedParentControl, AppCore.Options.IDialogPreferenceProvider prefProvider)
        {
            // The preferences object returned by the provider is read further down and written on
            // every move and resize, so a provider is required.
            if (prefProvider == null)
            {
                throw new ArgumentException(Strings.R_SeriesChooserDialog0003);
            }
            // Registered before anything else so that UpdateAllInstances reaches this dialog.
            _Instances.Add(this);

            _parent = parent;
            _dockedParentControl = dockedParentControl;
            _preferences = prefProvider.GetPreferences(this);
            InitializeComponent();

            // Automatic scaling is turned off and replaced by a single manual Scale call, made
            // only when the designed width differs from the base width. For example, dimensions
            // 8x16 against a base of 6x13 scale by about 1.333 x 1.231.
            AutoScaleMode = AutoScaleMode.None;
            if (!DesignMode)
            {
                SizeF autoScaleDimensions = AutoScaleDimensions;
                if (autoScaleDimensions.Width != AutoScaleBaseSize.Width)
                {
                    SizeF scale = new SizeF(autoScaleDimensions.Width / AutoScaleBaseSize.Width, autoScaleDimensions.Height / AutoScaleBaseSize.Height);
                    Scale(scale);
                    AutoScaleBaseSize = autoScaleDimensions.ToSize();
                }
            }
            _seriesPanel.AutoScroll = true;

            // Assigning Checked fires CheckedChanged; without the flag, loading the preference
            // would save it again and update every instance.
            _SuppressEvents = true;
            _stayVisibleToolStripMenuItem.Checked = _preferences.StayVisible;
            HideEnabled = !_preferences.StayVisible;
            // The dialog starts floating (DockStyle.None), so undocking is not offered until
            // DockingModeValueChanged docks it.
            _undockToolStripMenuItem.Visible = false;
            _SuppressEvents = false;

            _seriesPanel.BackColor = Pacs.PacsViewer.App.Instance.MainForm.BackgroundColor;

            SizeChanged += OnSizeChanged;
            _parent.SizeChanged += OnParentSizeChanged;
            _dockedParentControl.SizeChanged += OnDockedParentControlSizeChanged;
        }

        private Common.ComponentModel.IObservableEnumerable<DisplaySetDocumentViewModel> _dataContext;
        /// <summary>
        /// The old collection is always unbound first, which removes its handlers and disposes its
        /// thumbnails. Assigning null only clears the dialog, and assigning the same collection
        /// rebinds it.
        /// </summary>
        public Common.ComponentModel.IObservableEnumerable<DisplaySetDocumentViewModel> DataContext
        {
            get { return _dataContext; }
            set
            {
                if (_dataContext != null)
                {
                    DeinitializeDataContext(_dataContext);
                }

                _dataContext = value;

                if (_dataContext != null)
                {
                    InitializeDataContext(_dataContext);
                }
            }
        }

        private AppCore.Options.DialogPreferences _preferences;
        public AppCore.Options.DialogPreferences SeriesChooserPreferences
        {
            get { return _preferences; }
        }

        /// <summary>
        /// Resizes the dialog and re-tiles without re-sorting. TileThumbnails divides the panel
        /// size by this value, so it must be positive.
        /// </summary>
        public Int32 ThumbnailSize
        {
            get { return _thumbnailSize; }
            set
            {
                _thumbnailSize = value;
                SizeDialog();
                TileThumbnails();
            }
        }

        private DockStyle _dockingMode;
        public DockStyle DockingMode
        {
            get { return _dockingMode; }
            set
            {
                // Assigning the current mode does nothing and raises no DockingModeChanged.
                if (_dockingMode != value)
                {
                    DockStyle lastDockingMode = _dockingMode;
                    _dockingMode = value;
                    DockingModeValueChanged(lastDockingMode);
                }
            }
        }

        /// <summary>
        /// The docking side is restored first. Only a floating dialog takes a stored location,
        /// which is computed for the current Size before the stored Size is applied.
        /// </summary>
        public void RestoreToLastKnownSizeAndLocation()
        {
            DockStyle dockLocation = _preferences.GetLocationDocked();
            DockingMode = dockLocation;
            if (DockingMode == DockStyle.None)
            {
                Location = _preferences.GetLocation(Size, _parent);
                Size = _preferences.Size;
            }
        }
        
        /// <summary>
        /// A floating dialog is shown owned by the parent form; a docked one is a child control and
        /// is shown without an owner.
        /// </summary>
        public void DisplayDialog()
        {
            if (DockingMode == DockStyle.None)
            {
                Show(_parent);
            }
            else
            {
                Show();
            }
            OnDialogDisplayed();
        }

        public void HideDialog()
        {
            this.Hide();
            OnDialogHidden();
        }

        /// <summary>
        /// A docked dialog keeps the place its host panel gives it, so screen repositioning applies
        /// only while floating.
        /// </summary>
        protected override void SetLocationOnScreen(Screen screen)
        {
            if (_dockingMode == DockStyle.None)
            {
                base.SetLocationOnScreen(screen);
            }
        }

        public event EventHandler<Common.ComponentModel.GenericValueEventArgs<DisplaySetDocumentViewModel>> SeriesSelected;

        public event EventHandler DockingModeChanged;

        public event EventHandler DialogDisplayed;

        public event EventHandler DialogHidden;

        #region EventHandling
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SaveLocation();
            UpdateMainMenuStrip();
            _seriesPanel.Dock = DockStyle.Fill;
        }

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            SaveLocation();
        }

        /// <summary>
        /// Re-tiles only when a collection is bound and SizeDialog is not driving the change; the
        /// location is saved either way.
        /// </summary>
        private void OnSizeChanged(Object sender, EventArgs e)
        {
            if (!_suppressSizeChanged && DataContext != null)
            {
                TileThumbnails();
            }
            SaveLocation();
        }

        /// <summary>
        /// Old items are removed before new ones are added, so a replace swaps thumbnails. A reset
        /// disposes every thumbnail still in the panel.
        /// </summary>
        private void OnImagesetDisplaysetsCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (DisplaySetDocumentViewModel ds in e.OldItems)
                {
                    DisplaysetRemovedFromImageset(ds);
                }
            }
            if (e.NewItems != null)
            {
                foreach (DisplaySetDocumentViewModel ds in e.NewItems)
                {
                    DisplaysetAddedToImageset(ds);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllDisplaysetsRemovedFromImageset();
            }
        }

        /// <summary>
        /// Only ExcludeFromLayout matters here; the property name is compared as a literal string.
        /// </summary>
        private void OnDisplaySetViewModelPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ExcludeFromLayout")
            {
                DisplaySetDocumentViewModelExcludeFromLayoutPropertyChanged(sender as DisplaySetDocumentViewModel);
            }
        }

        /// <summary>
        /// Keeps a floating dialog at its stored position relative to the parent form when that
        /// form resizes.
        /// </summary>
        private void OnParentSizeChanged(Object sender, EventArgs e)
        {
            if (_dockingMode == DockStyle.None && _preferences != null)
            {
                Location = _preferences.GetLocation(Size, _parent);
            }
        }

        /// <summary>
        /// A docked dialog fills the host panel's adjusted client rectangle whenever the panel
        /// resizes.
        /// </summary>
        private void OnDockedParentControlSizeChanged(Object sender, EventArgs e)
        {
            if (_dockingMode != DockStyle.None)
            {
                Rectangle client = _dockedParentControl.GetAdjustedClientRectangle();
                Location = client.Location;
                Size = client.Size;
            }
        }

        private void OnSeriesSelected(DisplaySetDocumentViewModel series)
        {
            if (SeriesSelected != null)
            {
                SeriesSelected(this, new Common.ComponentModel.GenericValueEventArgs<DisplaySetDocumentViewModel>(series));
            }
        }

        /// <summary>
        /// The sender is cast directly, so this handler must only be attached to thumbnail
        /// controls; a thumbnail with no data context is ignored.
        /// </summary>
        private void OnSeriesThumbnailDoubleClicked(Object sender, EventArgs e)
        {
            Pacs.PacsViewer.SeriesThumbnailControl thumbControl = (Pacs.PacsViewer.SeriesThumbnailControl)sender;
            if (thumbControl.DataContext != null)
            {
                OnSeriesSelected(thumbControl.DataContext);
            }
        }

        /// <summary>
        /// A user close clears stay-visible, which through CheckedChanged stores false and pushes
        /// it to every open dialog.
        /// </summary>
        private void SeriesChooserDialogFormClosing(Object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                _stayVisibleToolStripMenuItem.Checked = false;
            }
        }

        private void _stayVisibleToolStripMenuItem_CheckedChanged(Object sender, EventArgs e)
        {
            if (_SuppressEvents)
            {
                return;
            }

            _preferences.StayVisible = _stayVisibleToolStripMenuItem.Checked;
            UpdateAllInstances();
        }

        /// <summary>
        /// The click toggles the check itself, and the change is then handled in CheckedChanged.
        /// </summary>
        private void _stayVisibleToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _stayVisibleToolStripMenuItem.Checked = !_stayVisibleToolStripMenuItem.Checked;
        }

        private void _undockToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            DockingMode = DockStyle.None;
        }

        private void dockLeftToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            DockingMode = DockStyle.Left;
        }

        private void dockRightToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            DockingMode = DockStyle.Right;
        }

        private void dockTopToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            DockingMode = DockStyle.Top;
        }

        private void dockBottomToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            DockingMode = DockStyle.Bottom;
        }

        /// <summary>
        /// Handlers receive the previous DockStyle boxed as the sender, not the dialog, and null
        /// event args, so they must cast the sender to DockStyle.
        /// </summary>
        private void OnDockingModeChanged(DockStyle lastDockingMode)
        {
            EventHandler handler = DockingModeChanged;
            if (handler != null)
            {
                handler(lastDockingMode, null);
            }
        }

        /// <summary>
        /// Raised with null event args.
        /// </summary>
        private void OnDialogDisplayed()
        {
            if (DialogDisplayed != null)
            {
                DialogDisplayed(this, null);
            }
        }

        private void OnDialogHidden()
        {
            if (DialogHidden != null)
            {
                DialogHidden(this, null);
            }
        }
        #endregion
    }
}
