/*
 * Splits presets into two observable collections for data binding: a favourites row holding as
 * many presets as fit across the window, and an overflow list behind an expander. Capacity is the
 * window width minus the expander width, divided by a fixed 100 units per preset.
 * RefreshPresetGroups moves presets across the boundary between the two collections so their
 * combined order stays the same. Presets are loaded through ClearPresets and AddPreset, and the
 * Save and Edit buttons reach the host only through the SaveAction and EditAction delegates.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System;
using Meltavex.PACS.Graphics.Drawing;
using Meltavex.Common.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing.Controls.Dialogs
{
    internal class MPR3DPresetsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Setting the width to 500 goes through the setter, but a jump from 0 is too large to
        /// regroup. AddPreset therefore starts with a capacity of (500 - 35) / 100, truncated to 4
        /// favourites. prefs may be null, which DisablePresetsToolbarAutoShow tolerates.
        /// </summary>
        public MPR3DPresetsViewModel(Meltavex.PACS.Graphics.Drawing.Controls.DrawingContainerBase container, GraphicsFrameworkPrefs prefs, bool openPresetsToolbarExplicitly)
        {
            _container = container;
            WindowWidth = 500;
            _prefs = prefs;
            _openPresetsToolbarExplicitly = openPresetsToolbarExplicitly;
        }

        public bool OpenPresetsToolbarExplicitly
        {
            get { return _openPresetsToolbarExplicitly; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private Meltavex.PACS.Graphics.Drawing.Controls.DrawingContainerBase _container;
        /// <summary>
        /// Width units reserved per preset in the favourites row; every capacity calculation
        /// divides the free width by this value.
        /// </summary>
        private const int DESIRED_PRESET_SPACING = 100;

        private Preset _overflowSelected;
        public Preset OverflowSelected
        {
            get { return _overflowSelected; }
            set
            {
                if (_overflowSelected != value)
                {
                    _overflowSelected = value;
                    OnPropertyChanged("OverflowSelected");
                }
            }
        }

        private Preset _favoritesSelected;
        public Preset FavoritesSelected
        {
            get { return _favoritesSelected; }
            set
            {
                if (_favoritesSelected != value)
                {
                    _favoritesSelected = value;
                    OnPropertyChanged("FavoritesSelected");
                }
            }
        }

        public Action SaveAction
        {
            get;
            set;
        }

        public Action EditAction
        {
            get;
            set;
        }

        /// <summary>
        /// Recomputed on each read, so it only reaches bound views when RefreshPresetGroups raises
        /// its change notice; edits to OverflowPresets alone do not notify this property.
        /// </summary>
        public bool IsExpanderEnabled
        {
            get
            {
                return OverflowPresets.Count > 0;
            }
        }
        
        private System.Windows.WindowState _winState;
        public System.Windows.WindowState WindowState
        {
            get { return _winState; }
            // The incoming value is not stored: the setter only ever sets Normal, and raises a
            // change only when the state was not Normal already.
            set
            {
                if (_winState != System.Windows.WindowState.Normal)
                {
                    _winState = System.Windows.WindowState.Normal;
                    OnPropertyChanged("WindowState");
                }
            }
        }

        private double _windowWidth;
        private GraphicsFrameworkPrefs _prefs;
        private bool _openPresetsToolbarExplicitly;

        public double WindowWidth
        {
            get { return _windowWidth; }
            set
            {
                if (_windowWidth != value)
                {
                    double oldVal = WindowWidth;
                    _windowWidth = value;
                    OnPropertyChanged("WindowWidth");
                    // Regrouping runs only when the width moved by less than 2 units. For example,
                    // 500 to 501 regroups, while 500 to 600 raises the change notice without
                    // regrouping.
                    if (Math.Abs(oldVal - WindowWidth) < 2)
                    {
                        RefreshPresetGroups();
                    }
                }
            }
        }


        private double _expanderWidth = 35;
        public double ExpanderWidth
        {
            get { return _expanderWidth; }
            set
            {
                if (_expanderWidth != value)
                {
                    _expanderWidth = value;
                    OnPropertyChanged("ExpanderWidth");
                }
            }
        }

        private ObservableCollection<Preset> _favoritesPresets = new ObservableCollection<Preset>();
        public ObservableCollection<Preset> FavoritesPresets
        {
            get { return _favoritesPresets; }
            set
            {
                if (_favoritesPresets != value)
                {
                    _favoritesPresets = value;
                    OnPropertyChanged("FavoritesPresets");
                }
            }
        }

        private ObservableCollection<Preset> _overflowPresets = new ObservableCollection<Preset>();
        public ObservableCollection<Preset> OverflowPresets
        {
            get { return _overflowPresets; }
            set
            {
                if (_overflowPresets != value)
                {
                    _overflowPresets = value;
                    OnPropertyChanged("OverflowPresets");
                }
            }
        }


        /// <summary>
        /// The fill loop truncates the capacity while the spill loop rounds it, so a fractional
        /// capacity leaves a dead zone. With width 500 and expander 35, 465 / 100 = 4.65:
        /// favourites fill up to 4, but spill only above 5, so 4 or 5 favourites both stay put.
        /// </summary>
        public void RefreshPresetGroups()
        {
            while ((int)((WindowWidth - ExpanderWidth) / DESIRED_PRESET_SPACING) > FavoritesPresets.Count && OverflowPresets.Count > 0)
            {
                // Presets are taken from the front of the overflow list and appended to the
                // favourites, preserving the overall sequence.
                FavoritesPresets.Add(OverflowPresets[0]);
                OverflowPresets.RemoveAt(0);
            }
            while (Math.Round((WindowWidth - ExpanderWidth) / DESIRED_PRESET_SPACING) < FavoritesPresets.Count && FavoritesPresets.Count > 0)
            {
                // The last favourite goes to the front of the overflow list, so undoing a fill
                // restores the same order.
                OverflowPresets.Insert(0, FavoritesPresets[FavoritesPresets.Count - 1]);
                FavoritesPresets.RemoveAt(FavoritesPresets.Count - 1);
            }
            OnPropertyChanged("IsExpanderEnabled");
        }

        

        internal void AddPreset(Preset toAdd)
        {
            // Uses the same truncated capacity as the fill loop; with capacity 4 and four
            // favourites, the fifth preset goes to the end of the overflow list. This method does
            // not raise the IsExpanderEnabled notice itself.
            if ((int)((WindowWidth - ExpanderWidth) / DESIRED_PRESET_SPACING) > FavoritesPresets.Count)
            {
                FavoritesPresets.Add(toAdd);
            }
            else
            {
                OverflowPresets.Add(toAdd);
            }
        }

        internal void ClearPresets()
        {
            FavoritesPresets.Clear();
            OverflowPresets.Clear();
        }

        private ICommand _saveButtonCommand;
        /// <summary>
        /// Created on first read and cached. The command parameter is ignored, and SaveAction must
        /// be assigned before the command executes.
        /// </summary>
        public ICommand SaveButtonCommand
        {
            get
            {
                if (_saveButtonCommand == null)
                {
                    // Note: Delegate command is a class with Action<object>
                    // as parameter which is passed to ICommand as ICommand
                    // is a handy way to call passing in a method
                    _saveButtonCommand = new DelegateCommand(
                                 param =>
                                 {
                                     this.SaveAction();
                                 });
                }
                return _saveButtonCommand;
            }
        }

        private ICommand _editButtonCommand;
        /// <summary>
        /// Same lazy pattern as the save command; EditAction must be assigned before it executes.
        /// </summary>
        public ICommand EditButtonCommand
        {
            get
            {
                if (_editButtonCommand == null)
                {
                    // Note: Delegate command is a class with Action<object>
                    // as parameter which is passed to ICommand as ICommand
                    // is a handy way to call passing in a method
                    _editButtonCommand = new DelegateCommand(
                                 param =>
                                 {
                                     this.EditAction();
                                 });
                }
                return _editButtonCommand;
            }
        }

        /// <summary>
        /// Writes to the shared preferences object passed to the constructor, so the change is
        /// visible to every holder of that object; with no preferences it does nothing.
        /// </summary>
        public void DisablePresetsToolbarAutoShow()
        {
            if(_prefs!=null)
                _prefs.PresetsToolbarAutoShow = false;
        }
    }
}
