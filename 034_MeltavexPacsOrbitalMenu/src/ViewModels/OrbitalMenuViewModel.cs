/*
 * Drives a radial menu made of an inner ring of categories, an outer ring holding the open
 * category's commands, and a submenu arc for the open submenu. It reacts to messages from the host
 * viewer and from its own controls, and publishes edited categories back out. The constructor
 * builds the arc geometry with bindings tied to Center and the inner arc, registers message
 * handlers, and loads default preferences. A preference load switches the mode view model,
 * rebuilds Categories against the master command list, then fills the inner rings. Ring
 * collections are copies of model lists, and Items_CollectionChanged writes edits back into the
 * categories.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Meltavex.Pacs.WPFCommon.Helpers;
using Meltavex.Pacs.OrbitalMenu.Commands;
using Meltavex.Pacs.OrbitalMenu.DrawElements;
using Meltavex.Pacs.OrbitalMenu.Helpers;
using Meltavex.Pacs.OrbitalMenu.Messages.MessageDataTypes;
using Meltavex.ViewerMessaging;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.OrbitalMenuMessaging;
using Meltavex.Pacs.OrbitalMenu.Resources;
using Meltavex.Shared.Messaging;
using Action = System.Action;

namespace Meltavex.Pacs.OrbitalMenu.ViewModels
{
    /// <summary>
    /// Ring contents live in whichever mode view model is current; this class holds the shared
    /// geometry, selection state and category data, and Dispose only detaches its mediator
    /// handlers.
    /// </summary>
    public class OrbitalMenuViewModel : NotifyPropertyObject, IDisposable
    {
        #region Private Properties

        protected Point _center;
        protected double _width;
        protected double _height;
        /// <summary>
        /// Starts at 1.0; it changes only through ScaleValue, which raises a notification.
        /// </summary>
        protected double _scaleValue = 1.0;
        protected OrbitalMenuCommandItem _selectedCategory;
        protected OrbitalMenuCommandItem _selectedSubMenu;
        protected MasterList _masterList;
        protected ArcModel _innerArc;
        protected ArcModel _outerArc;
        protected ArcModel _subMenuArc;
        protected MainMenuExpanderModel _mainMenuExpanderModel;        
        /// <summary>
        /// Backing field of Mode; assigning it directly skips the change notification that the Mode
        /// setter raises.
        /// </summary>
        public OrbitalMenuMode _mode;
        /// <summary>
        /// Points at _paletteModeViewModel or _contextModeViewModel once SetMode has run, and
        /// InnerItems, OuterItems and SubmenuItems all read and write through it.
        /// </summary>
        private IModeViewModel _modeViewModel;
        private PaletteModeViewModel _paletteModeViewModel;
        private ContextModeViewModel _contextModeViewModel;
        /// <summary>
        /// Angular width, in the same radian units as the arcs, that SetupSubMenuPositioning gives
        /// the submenu arc around the chosen button's midpoint.
        /// </summary>
        protected double _subsubMenuAngle = 1.57;

        #endregion Private Properties

        /// <summary>
        /// Identifiers of the categories shown on the palette inner ring, also handed to the mode
        /// view model when a right-click menu is built.
        /// </summary>
        protected List<string> MenuCategories;
        protected ObservableCollection<OrbitalMenuCommandItem> _categories;
        protected ObservableCollection<RightClickMenuItemData> _rightClickDisplayCollection;

        /// <summary>
        /// Construction order matters: the arcs and ModeViewModel must exist before SetupModels
        /// binds them and before the default preference load, which goes through SetMode and the
        /// ring collections.
        /// </summary>
        public OrbitalMenuViewModel()
        {
            _center = new Point();
            _innerArc = new ArcModel();
            _outerArc = new ArcModel();
            _subMenuArc = new ArcModel();
            // A temporary palette view model, separate from the one created below, so that
            // InnerItems and OuterItems have a target until SetMode replaces it.
            ModeViewModel = new PaletteModeViewModel();
            _mainMenuExpanderModel = new MainMenuExpanderModel();

            _categories = new ObservableCollection<OrbitalMenuCommandItem>();
            SearchResults= new ObservableCollection<OrbitalMenuCommandItem>();

            _paletteModeViewModel = new PaletteModeViewModel();
            _contextModeViewModel = new ContextModeViewModel();

            ResetPreferencesCommand = new OrbitalMenuCommandItem()
            {
                DisplayText = OrbitalMenuHelper.stringManager.GetString("ResetRadiusPreferences"),
                CommandIdentifier = "ResetRadiusPreferences"
            };

            ResetPreferencesCommand.SetupForUseInMenu(OrbitalCommandDataHelper.Instance, OrbitalIconHelper.Instance);

            // Identifiers compared against CommandIdentifier in SetInnerItems; a category missing
            // from this list never reaches the palette inner ring.
            MenuCategories = new List<string>()
            {
                "FileHandling","BasicTools","AdvancedTools","Annotation","Specialty","Collaboration"
            };

            // Binds the arcs and the expander to each other and to Center, so later geometry
            // changes spread through bindings rather than through code.
            SetupModels();

            // Handlers are attached before the default load, so messages sent during that load
            // already reach this instance.
            RegisterMessages();

            // Seeds Categories and the inner rings with default menus straight away, so the menu
            // can draw before any real preferences arrive; the message's Mode is left at its
            // default.
            OnOrbitalMenuPreferencesLoaded(new OrbitalIncomingPrefMessage()
            {                
                Menus = OrbitalMenuHelper.GetDefaultPreferenceMenus(OrbitalMenuHelper.GetDefaultOrbitalMenuPreferences())
            });
        }

        #region Register Messages

        /// <summary>
        /// Detaches the mediator handlers and nothing else; the arc bindings and collection
        /// handlers stay in place.
        /// </summary>
        public void Dispose()
        {
            UnregisterMessages();
        }

        /// <summary>
        /// Each registration is tagged with this class's type, and the method clears the same tags
        /// first, so calling it again replaces handlers instead of stacking them.
        /// </summary>
        private void RegisterMessages()
        {
            UnregisterMessages();

            OrbitalIncomingMediator.Instance.Register(OrbitalIncomingMessages.ViewerMenuItemsLoaded, OnMasterListLoaded,
                typeof(OrbitalMenuViewModel));

            OrbitalIncomingMediator.Instance.Register(OrbitalIncomingMessages.OrbitalMenuPreferencesLoadedEvent, OnOrbitalMenuPreferencesLoaded,
                typeof(OrbitalMenuViewModel));

            OrbitalIncomingMediator.Instance.Register(OrbitalIncomingMessages.OnModeChanged, OnModeChanged,
                typeof(OrbitalMenuViewModel));

            OrbitalIncomingMediator.Instance.Register(OrbitalIncomingMessages.OnModalityChanged, OnModalityChanged,
                typeof (OrbitalMenuViewModel));

            OrbitalIncomingMediator.Instance.Register(OrbitalIncomingMessages.OnLoadDisabledCommands,
                OnDisabledCommandsRecieved, typeof(OrbitalMenuViewModel));

            OrbitalIncomingMediator.Instance.Register(OrbitalIncomingMessages.OnLoadDefaultPreferences,
                OnLoadDefaultPreferences, typeof(OrbitalMenuViewModel));

            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.KeyBoardInput, RecievedKeyBoardInput,
                typeof (OrbitalMenuViewModel));

            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.Searching, OnSearch,
                typeof (OrbitalMenuViewModel));

            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.MenuSelected, OnCategorySelected,
                typeof (OrbitalMenuViewModel));

            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.SubMenuSelected,
                OnSubMenuSelected, typeof (OrbitalMenuViewModel));

            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.ButtonRightClick, OnButtonRightClick, typeof(OrbitalMenuViewModel));

            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.RightClickMenuItemChecked, HandleRightClickMenuCheckBoxClick,
                typeof (OrbitalMenuViewModel));

            // The internal reset request shares its handler with the incoming default-preferences
            // message; OnLoadDefaultPreferences tells them apart by whether the payload is a
            // string.
            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.ResetOrbitalPreferences, OnLoadDefaultPreferences,
                typeof (OrbitalMenuViewModel));

            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.MouseDragCloseSubmenu, OnMouseDragCloseSubmenu,
                typeof(OrbitalMenuViewModel));
        }

        /// <summary>
        /// Clears registrations by message and type tag; the MainMenuExpanderClicked entry is
        /// cleared under the MainMenuExpander type, not this class.
        /// </summary>
        protected void UnregisterMessages()
        {
            OrbitalIncomingMediator.Instance.ClearType(OrbitalIncomingMessages.ViewerMenuItemsLoaded, typeof(OrbitalMenuViewModel));
            OrbitalIncomingMediator.Instance.ClearType(OrbitalIncomingMessages.OrbitalMenuPreferencesLoadedEvent, typeof(OrbitalMenuViewModel));
            OrbitalIncomingMediator.Instance.ClearType(OrbitalIncomingMessages.OnModeChanged, typeof(OrbitalMenuViewModel));
            OrbitalIncomingMediator.Instance.ClearType(OrbitalIncomingMessages.OnModalityChanged, typeof(OrbitalMenuViewModel));
            OrbitalIncomingMediator.Instance.ClearType(OrbitalIncomingMessages.OnLoadDisabledCommands, typeof(OrbitalMenuViewModel));
            OrbitalIncomingMediator.Instance.ClearType(OrbitalIncomingMessages.OnLoadDefaultPreferences, typeof(OrbitalMenuViewModel));

            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.KeyBoardInput, typeof(OrbitalMenuViewModel));
            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.Searching, typeof(OrbitalMenuViewModel));
            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.MenuSelected, typeof(OrbitalMenuViewModel));
            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.SubMenuSelected, typeof(OrbitalMenuViewModel));
            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.MainMenuExpanderClicked, typeof(MainMenuExpander));
            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.ButtonRightClick, typeof(OrbitalMenuViewModel));
            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.RightClickMenuItemChecked, typeof(OrbitalMenuViewModel));
            OrbitalInternalMediator.Instance.ClearType(OrbitalInternalMessages.MouseDragCloseSubmenu, typeof(OrbitalMenuViewModel));
        }

        #endregion Register Messages

        #region Properties

        /// <summary>
        /// Every arc and the expander bind one-way to Center, so one assignment here moves the
        /// whole menu.
        /// </summary>
        public Point Center
        {
            get
            {
                return _center;
            }

            set
            {
                // Point compares by value, so assigning an equal point raises no notification.
                if (value != _center)
                {
                    _center = value;
                    RaisePropertyChanged(() => Center);
                }
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }

            set
            {
                if (value != _width)
                {
                    _width = value;
                    RaisePropertyChanged(() => Width);
                }
            }
        }

        public double Height
        {
            get
            {
                return _height;
            }

            set
            {
                if (value != _height)
                {
                    _height = value;
                    RaisePropertyChanged(() => Height);
                }
            }
        }

        public double ScaleValue
        {
            get { return _scaleValue; }
            set
            {
                if (value != _scaleValue)
                {
                    _scaleValue = value;
                    RaisePropertyChanged(() => ScaleValue);
                }
            }
        }

        public OrbitalMenuCommandItem SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }

            set
            {
                if (value != _selectedCategory)
                {
                    _selectedCategory = value;
                    RaisePropertyChanged(() => SelectedCategory);
                }
            }
        }

        public OrbitalMenuCommandItem SelectedSubMenu
        {
            get
            {
                return _selectedSubMenu;
            }

            set
            {
                if (value != _selectedSubMenu)
                {
                    _selectedSubMenu = value;
                    RaisePropertyChanged(() => SelectedSubMenu);
                }
            }
        }

        public OrbitalMenuCommandItem ResetPreferencesCommand { get; set; }

        public ObservableCollection<OrbitalMenuCommandItem> SearchResults { get; set; }

        /// <summary>
        /// Created on first read, so handlers that reach it before any items are loaded work on an
        /// empty list instead of null.
        /// </summary>
        public MasterList MasterList
        {
            get
            {
                if (_masterList == null)
                {
                    _masterList = new MasterList();
                }
                return _masterList;
            }
        }

        public MainMenuExpanderModel MainMenuExpanderModel
        {
            get
            {
                return _mainMenuExpanderModel;
            }
            set
            {
                _mainMenuExpanderModel = value;
            }
        }

        public ArcModel InnerArc
        {
            get
            {
                return _innerArc;
            }
            set
            {
                if (value != _innerArc)
                {
                    _innerArc = value;
                    RaisePropertyChanged(() => InnerArc);
                }
            }
        }

        public ArcModel OuterArc
        {
            get
            {
                return _outerArc;
            }
            set
            {
                if (value != _outerArc)
                {
                    _outerArc = value;
                    RaisePropertyChanged(() => OuterArc);
                }
            }
        }

        public ArcModel SubMenuArc
        {
            get
            {
                return _subMenuArc;
            }
            set
            {
                if (value != _subMenuArc)
                {
                    _subMenuArc = value;
                    RaisePropertyChanged(() => SubMenuArc);
                }
            }
        }

        public OrbitalMenuMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                if (value != _mode)
                {
                    _mode = value;
                    RaisePropertyChanged(() => Mode);
                }
            }
        }

        public IModeViewModel ModeViewModel
        {
            get
            {
                return _modeViewModel;
            }
            set
            {
                if (value != _modeViewModel)
                {
                    _modeViewModel = value;
                    RaisePropertyChanged(() => ModeViewModel);
                }
            }
        }

        public PaletteModeViewModel PaletteModeViewModel
        {
            get { return _paletteModeViewModel; }
            set
            {
                if (value != _paletteModeViewModel)
                {
                    _paletteModeViewModel = value;
                    RaisePropertyChanged(() => PaletteModeViewModel);
                }
            }
        }

        public ContextModeViewModel ContextModeViewModel
        {
            get { return _contextModeViewModel; }
            set
            {
                if (value != _contextModeViewModel)
                {
                    _contextModeViewModel = value;
                    RaisePropertyChanged(() => ContextModeViewModel);
                }
            }
        }

        /// <summary>
        /// Reads and writes through the current mode view model, so the same binding shows the
        /// palette categories or the context favorites depending on Mode.
        /// </summary>
        public ObservableCollection<OrbitalMenuCommandItem> InnerItems
        {
            get
            {
                return ModeViewModel.InnerItems;
            }
            set
            {
                if (value != ModeViewModel.InnerItems)
                {
                    ModeViewModel.InnerItems = value;
                    RaisePropertyChanged(() => ModeViewModel.InnerItems);
                }
            }
        }

        public ObservableCollection<OrbitalMenuCommandItem> OuterItems
        {
            get
            {
                return ModeViewModel.OuterItems;
            }
            set
            {
                if (value != ModeViewModel.OuterItems)
                {
                    ModeViewModel.OuterItems = value;
                    RaisePropertyChanged(() => ModeViewModel.OuterItems);
                }
            }
        }

        public ObservableCollection<OrbitalMenuCommandItem> SubmenuItems
        {
            get
            {
                return ModeViewModel.SubmenuItems;
            }
            set
            {
                if (value != ModeViewModel.SubmenuItems)
                {
                    ModeViewModel.SubmenuItems = value;
                    RaisePropertyChanged(() => ModeViewModel.SubmenuItems);
                }
            }
        }

        /// <summary>
        /// The full category list from preferences, including Favorites, which GetOrCreateCategory
        /// adds if missing; the palette inner ring is a filtered view of it.
        /// </summary>
        public ObservableCollection<OrbitalMenuCommandItem> Categories
        {
            get
            {
                return _categories;
            }
            set
            {
                if (value != _categories)
                {
                    _categories = value;
                    RaisePropertyChanged(() => Categories);
                }
            }
        }

        public ObservableCollection<RightClickMenuItemData> RightClickDisplayCollection
        {
            get
            {
                return _rightClickDisplayCollection;
            }
            set
            {
                if (value != _rightClickDisplayCollection)
                {
                    _rightClickDisplayCollection = value;
                    RaisePropertyChanged(() => RightClickDisplayCollection);
                }
            }
        }
        #endregion Properties

        #region Setup and Reset

        /// <summary>
        /// Geometry is derived through one-way bindings: with inner radius 20 and thickness 60, the
        /// outer arc's radius is 20 + 60 = 80 and its thickness 60. The expander sits at radius 80
        /// with thickness 60 / 3 = 20.
        /// </summary>
        public void SetupModels()
        {
            InnerArc.Thickness = 60;
            InnerArc.Radius = 20;
            InnerArc.StrokeThickness = 2;
            InnerArc.StartAngle = 0;
            // 0 to 6.28 radians draws the inner arc as an almost closed ring.
            InnerArc.EndAngle = 6.28;

            OrbitalMenuHelper.BindProperties(InnerArc, ArcModel.CenterProperty, this, "Center", BindingMode.OneWay);

            // The outer arc covers only the span from 0.78 to about 2.356, about 1.576 radians,
            // and the expander copies these angles.
            OuterArc.StartAngle = 0.78;
            OuterArc.EndAngle = 2.35619449019;

            Binding[] bindings = new Binding[]
            {
                new Binding() {Source = InnerArc, Path = new PropertyPath("Thickness"), Mode = BindingMode.OneWay},
                new Binding() {Source = InnerArc, Path = new PropertyPath("Radius"), Mode = BindingMode.OneWay}
            };

            // Adds inner Thickness to inner Radius, so the outer ring starts where the inner ring
            // ends and follows later edits to either value.
            OrbitalMenuHelper.MultiBindProperties(OuterArc, ArcModel.RadiusProperty, bindings, new DoubleAdditionConverter(), 0.0);

            OrbitalMenuHelper.BindProperties(OuterArc, ArcModel.ThicknessProperty, InnerArc, "Thickness",
                BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(OuterArc, ArcModel.StrokeThicknessProperty, InnerArc, "StrokeThickness",
                BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(OuterArc, ArcModel.CenterProperty, this, "Center", BindingMode.OneWay);

            // SubMenuArc binds only thickness, stroke and center; its radius and angles are set
            // per click in SetupSubMenuPositioning.
            OrbitalMenuHelper.BindProperties(SubMenuArc, ArcModel.ThicknessProperty, InnerArc, "Thickness",
                BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(SubMenuArc, ArcModel.StrokeThicknessProperty, InnerArc, "StrokeThickness",
                BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(SubMenuArc, ArcModel.CenterProperty, this, "Center", BindingMode.OneWay);

            MainMenuExpanderModel.SmallAngle = true;
            MainMenuExpanderModel.IsStroked = false;
            OrbitalMenuHelper.BindProperties(MainMenuExpanderModel, ArcButtonBase.ThicknessProperty, InnerArc, "Thickness",
                BindingMode.OneWay, new DoubleDivisionConverter(), 3d);
            OrbitalMenuHelper.BindProperties(MainMenuExpanderModel, ArcButtonBase.RadiusProperty, OuterArc, "Radius",
                BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(MainMenuExpanderModel, ArcButtonBase.StrokeThicknessProperty, InnerArc,
                "StrokeThickness", BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(MainMenuExpanderModel, ArcButtonBase.StartAngleProperty, OuterArc, "StartAngle",
                BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(MainMenuExpanderModel, ArcButtonBase.EndAngleProperty, OuterArc, "EndAngle",
                BindingMode.OneWay);
            OrbitalMenuHelper.BindProperties(MainMenuExpanderModel, ArcButtonBase.CenterProperty, this, "Center",
                BindingMode.OneWay);
        }
        #endregion Setup and Reset

        #region Incoming Event Handlers

        /// <summary>
        /// Any keyboard input opens the main menu expander if it is not already visible; the
        /// payload is ignored.
        /// </summary>
        private void RecievedKeyBoardInput(object obj)
        {
            if (_mainMenuExpanderModel.Expanded != Visibility.Visible)
            {
                OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.MainMenuExpanderClicked, Visibility.Visible);
            }
        }

        /// <summary>
        /// Non-string payloads leave the previous results untouched.
        /// </summary>
        private void OnSearch(object obj)
        {
            var searchInput = obj as string;

            if (searchInput != null)
            {
                // Both the input and the candidate texts are lowercased, giving a case-insensitive
                // substring match.
                var input = searchInput.ToLower();

                // The same collection is cleared and refilled, so bound views keep their
                // reference.
                SearchResults.Clear();
                // A command matches on DisplayText or DisplayTextHint, needs non-empty DisplayText
                // and a SubMenuCommand or OrbitalMenuCommand, and results sort by DisplayText. An
                // empty search string matches every such command, since Contains("") is true.
                MasterList.Where(c => !string.IsNullOrEmpty(c.DisplayText) && ((c.DisplayText.ToLower().Contains(input) || 
                    (!string.IsNullOrEmpty(c.DisplayTextHint) && c.DisplayTextHint.ToLower().Contains(input))) && 
                    ((c.CommandToRun is SubMenuCommand || c.CommandToRun is OrbitalMenuCommand))))
                    .OrderBy(item => item.DisplayText).ToList().ForEach(SearchResults.Add);
            }
        }

        /// <summary>
        /// Items from the viewer are mapped with includeParentCommands false, so only leaf commands
        /// enter MasterList; then VisibleTags is cleared.
        /// </summary>
        private void OnMasterListLoaded(object obj)
        {
            List<OrbitalMenuCommandItem> items = obj as List<OrbitalMenuCommandItem>;

            if (items != null)
            {
                foreach (OrbitalMenuCommandItem item in items)
                {
                    MapCommandToExistingOrAdd(item, false);
                }
                OrbitalCommandDataHelper.Instance.VisibleTags.Clear();            
            }
        }

        /// <summary>
        /// Process incoming command identifiers to configure which commands should be disabled in the orbital menu.
        /// </summary>        
        protected void OnDisabledCommandsRecieved(object obj)
        {
            if (obj is List<string>)
            {
                OrbitalMenuHelper.DisabledCommands = obj as List<string>;

                foreach (string disabledCommand in OrbitalMenuHelper.DisabledCommands)
                {
                    OrbitalMenuCommandItem disabledItem = MasterList.Where(t => t != null && t.CommandIdentifier.Equals(disabledCommand)).FirstOrDefault();
                    if (disabledItem != null)
                    {
                        disabledItem.IsEnabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// Order matters: SetMode closes any open category and picks the view model,
        /// SetFromPreferences replaces Categories, and SetInnerItems reads the new Categories. A
        /// null or wrong-typed payload changes nothing.
        /// </summary>
        private void OnOrbitalMenuPreferencesLoaded(object obj)
        {
            var preferences = obj as OrbitalIncomingPrefMessage;

            if (preferences != null)
            {
                SetMode((OrbitalMenuMode) preferences.Mode);
                SetFromPreferences(preferences.Menus);

                SetInnerItems();
            }
        }

        /// <summary>
        /// Sets the menu items from a preferences file
        /// </summary>
        protected void SetFromPreferences(List<OrbitalMenuCommandItem> commandItems)
        {
            if (commandItems != null)
            {
                foreach (var item in commandItems)
                {
                    item.CommandToRun = OrbitalCommandDataHelper.Instance.MenuCommand;
                }

                Categories = new ObservableCollection<OrbitalMenuCommandItem>(commandItems);
                // Replaces each entry in place with its MasterList counterpart and sets localized
                // display text.
                OnItemsListUpdated(Categories);
            }
        }

        /// <summary>
        /// Sets up the Inner focused items based on the loaded preferences.
        /// </summary>
        private void SetInnerItems()
        {
            _paletteModeViewModel.InnerItems = new ObservableCollection<OrbitalMenuCommandItem>(Categories.Where(i => MenuCategories.Contains(i.CommandIdentifier)).ToList());

            if (_contextModeViewModel.InnerItems != null)
            {
                // The old context collection is unhooked before it is replaced, so edits to it can
                // no longer overwrite Favorites.
                _contextModeViewModel.InnerItems.CollectionChanged -= Items_CollectionChanged;
            }
            // Creates Favorites and appends it to Categories if the preferences lack it, which
            // Items_CollectionChanged relies on in Context mode.
            var favorites = GetOrCreateCategory("Favorites");
            _contextModeViewModel.InnerItems = new ObservableCollection<OrbitalMenuCommandItem>(favorites.ChildrenCommands);
            _contextModeViewModel.InnerItems.CollectionChanged += Items_CollectionChanged;

            // Raised by hand because the ring collections were replaced inside the mode view
            // models, which this class does not observe.
            RaisePropertyChanged(() => InnerItems);
        }
        #endregion Incoming Event Handlers

        /// <summary>
        /// Called to load default preferences
        /// </summary>
        /// <param name="obj"></param>
        private void OnLoadDefaultPreferences(object obj)
        {
            // A string payload asks the user to confirm first; Cancel leaves everything unchanged.
            // Other payloads reset without asking.
            bool ok = true;
            if (obj is string)
            {
                ok = MessageBox.Show(Strings.AssureResetPreferences, Strings.ResetRadiusPreferences, MessageBoxButton.OKCancel) == MessageBoxResult.OK;
            }

            if (ok)
            {
                // Closes the open category and collapses the expander before the rings are rebuilt
                // from the default menus.
                OnCategoryClose();

                OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.MainMenuExpanderClicked, Visibility.Collapsed);

                OrbitalMenuPreferences defaultPrefs = OrbitalMenuHelper.GetDefaultOrbitalMenuPreferences();

                // With a string payload the current Mode is kept; otherwise the default mode
                // applies and the host is told through OnResetRadiusMode.
                if (obj is string)
                {
                    OnOrbitalMenuPreferencesLoaded(new OrbitalIncomingPrefMessage()
                    {
                        Mode = (int)Mode,
                        Menus = OrbitalMenuHelper.GetDefaultPreferenceMenus(defaultPrefs)
                    });
                }
                else
                {
                    OnOrbitalMenuPreferencesLoaded(new OrbitalIncomingPrefMessage()
                    {
                        Mode = defaultPrefs.Mode,
                        Menus = OrbitalMenuHelper.GetDefaultPreferenceMenus(defaultPrefs)
                    });

                    OrbitalOutgoingMediator.Instance.NotifyColleagues(OrbitalOutgoingMessages.OnResetRadiusMode, defaultPrefs.Mode);
                }

                // The rebuilt category list is published in both cases so the host can store it.
                OrbitalOutgoingMediator.Instance.NotifyColleagues(OrbitalOutgoingMessages.CollectionChanged, Categories.ToList());
            }
        }

        /// <summary>
        /// Matches on CommandIdentifier; a missing category is created blank and appended to
        /// Categories, then gets default values.
        /// </summary>
        private OrbitalMenuCommandItem GetOrCreateCategory(string categoryName)
        {
            OrbitalMenuCommandItem cat = Categories.FirstOrDefault(i => i.CommandIdentifier.Equals(categoryName));

            if (cat == null)
            {
                cat = new OrbitalMenuCommandItem();
                Categories.Add(cat);
            }

            FillInMissingCategoryProperties(cat, categoryName);

            return cat;
        }

        /// <summary>
        /// Only null properties are filled, so values from preferences are kept. For a new
        /// "Favorites" with no friendly name or hint, DisplayText and DisplayTextHint both become
        /// "Favorites", with a transparent brush and an empty child list.
        /// </summary>
        private void FillInMissingCategoryProperties(OrbitalMenuCommandItem category, string categoryName)
        {
            if (category.CommandIdentifier == null)
            {
                category.CommandIdentifier = categoryName;
            }

            if (category.Brush == null)
            {
                category.Brush = Brushes.Transparent;
            }

            string name = OrbitalMenuHelper.GetFriendlyName(category);
            if (category.DisplayText == null)
            {
                category.DisplayText = name ?? category.CommandIdentifier;
            }

            name = OrbitalMenuHelper.GetFriendlyHint(category.CommandIdentifier);
            if (category.DisplayTextHint == null)
            {
                category.DisplayTextHint = name ?? category.CommandIdentifier;
            }

            if (category.ChildrenCommands == null)
            {
                category.ChildrenCommands = new List<OrbitalMenuCommandItem>();
            }
        }

        #region Mode Changing

        /// <summary>
        /// Accepts the mode as a boxed int or enum and acts only when it differs from Mode; the
        /// expander is collapsed after a switch.
        /// </summary>
        private void OnModeChanged(object obj)
        {
            if (obj is int || obj is OrbitalMenuMode)
            {
                if ((OrbitalMenuMode)obj != Mode)
                {
                    SetMode((OrbitalMenuMode)obj);
                    OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.MainMenuExpanderClicked, Visibility.Collapsed);
                }
            }
        }

        /// <summary>
        /// Only Context mode reacts; the payload is a category identifier, created if absent.
        /// </summary>
        private void OnModalityChanged(object obj)
        {
            if(obj is string && Mode == OrbitalMenuMode.Context)
            {
                // This check is needed because OnCategorySelected toggles, and passing the already
                // open category would close it.
                if (SelectedCategory == null || (string)obj != SelectedCategory.CommandIdentifier)
                {
                    OnCategorySelected(GetOrCreateCategory((string)obj));
                }
            }
        }

        /// <summary>
        /// Sets the orbital menu display mode
        /// </summary>
        /// <param name="mode">Mode to set</param>
        private void SetMode(OrbitalMenuMode mode)
        {
            OnCategoryClose();
            InnerItems.CollectionChanged -= Items_CollectionChanged;
            switch (mode)
            {
                case OrbitalMenuMode.Palette: ModeViewModel = _paletteModeViewModel; Mode = OrbitalMenuMode.Palette; RaisePropertyChanged(() => InnerItems); break;
                // Only Context mode tracks inner ring edits, because only the favorites ring is
                // written back into Categories.
                case OrbitalMenuMode.Context: ModeViewModel = _contextModeViewModel; Mode = OrbitalMenuMode.Context; RaisePropertyChanged(() => InnerItems); InnerItems.CollectionChanged += Items_CollectionChanged; break;
                // A value matching neither mode installs a fresh palette view model and leaves
                // Mode unchanged.
                default: RaisePropertyChanged(() => InnerItems); ModeViewModel = new PaletteModeViewModel(); break;//bad mode
            }
        }
        #endregion Mode Changing

        #region Orbital Menu Structure    

        /// <summary>
        /// Builds a separate list first because the collection cannot change while it is
        /// enumerated, then refills the same instance so its reference is kept.
        /// </summary>
        private void OnItemsListUpdated(ObservableCollection<OrbitalMenuCommandItem> commandItemCollection)
        {
            ObservableCollection<OrbitalMenuCommandItem> itemsToAdd = new ObservableCollection<OrbitalMenuCommandItem>();

            if (commandItemCollection != null)
            {
                foreach (OrbitalMenuCommandItem item in commandItemCollection)
                {
                    // Recurses with includeParentCommands true, so categories and their submenu
                    // parents also enter MasterList.
                    itemsToAdd.Add(MapCommandToExistingOrAdd(item, true));
                    System.Resources.ResourceManager resourceManager = Strings.ResourceManager;
                    // The localized text goes on the incoming item, which ends up in the list only
                    // when no MasterList entry matched. ResourceManager.GetString returns null for
                    // an unknown identifier.
                    item.DisplayText = resourceManager.GetString(item.CommandIdentifier);
                }

                commandItemCollection.Clear();
                foreach (OrbitalMenuCommandItem item in itemsToAdd)
                {
                    commandItemCollection.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns the MasterList item with the same identifier if one exists, otherwise the
        /// incoming item itself, with its enabled state and display text refreshed.
        /// </summary>
        private OrbitalMenuCommandItem MapCommandToExistingOrAdd(OrbitalMenuCommandItem item, bool includeParentCommands)
        {
            OrbitalMenuCommandItem existingItem = MasterList.Where(t => t != null && t.CommandIdentifier.Equals(item.CommandIdentifier)).FirstOrDefault();

            if (existingItem == null)
            {
                existingItem = item;
            }

            existingItem.IsEnabled = !OrbitalMenuHelper.DisabledCommands.Contains(existingItem.CommandIdentifier);
            existingItem.DisplayText = OrbitalMenuHelper.GetFriendlyName(existingItem, item);

            List<OrbitalMenuCommandItem> children = new List<OrbitalMenuCommandItem>();
            // Leaves are added to MasterList every time, even when they were already found there;
            // parents are added only when includeParentCommands is true.
            if (item.ChildrenCommands != null && item.ChildrenCommands.Count > 0)
            {
                if (includeParentCommands)
                {
                    MasterList.Add(existingItem);
                }

                foreach (OrbitalMenuCommandItem child in item.ChildrenCommands)
                {
                    // Children are mapped depth first; a category with two leaf children adds the
                    // category, then each leaf, and gets both mapped leaves as its children.
                    children.Add(MapCommandToExistingOrAdd(child, includeParentCommands));
                }
            }
            else
            {
                MasterList.Add(existingItem);
            }

            // The returned item's children always come from the incoming item, so an item with no
            // incoming children ends with an empty list.
            existingItem.ChildrenCommands = children;

            return existingItem;
        }

        #endregion Orbital Menu Structure

        #region Category Selection Logic

        /// <summary>
        /// Acts as a toggle: choosing the open category closes it, and any other category opens in
        /// its place.
        /// </summary>
        protected void OnCategorySelected(object obj)
        {
            var category = obj as OrbitalMenuCommandItem;

            if (category != null)
            {
                if (SelectedCategory != null && category == SelectedCategory)
                {
                    OnCategoryClose();
                }
                else
                {
                    OnCategoryOpen(category);
                }
            }
        }

        private void OnCategoryOpen(OrbitalMenuCommandItem menu)
        {
            if (menu == null)
            {
                return;
            }
            // SelectedCategory is set first so that write-backs from the new outer ring land in
            // the new category.
            SelectedCategory = menu;

            if (SelectedSubMenu != null)
                CloseSubMenu();

            // The old outer ring is unhooked so later changes to it can no longer overwrite a
            // category's children.
            if (OuterItems != null)
            {
                OuterItems.CollectionChanged -= Items_CollectionChanged;
            }

            // The ring is a copy of the category's child list; edits reach the model only through
            // Items_CollectionChanged.
            OuterItems = new ObservableCollection<OrbitalMenuCommandItem>(menu.ChildrenCommands);
            RaisePropertyChanged(() => OuterItems);
            OuterItems.CollectionChanged += Items_CollectionChanged;
        }

        private void OnCategoryClose()
        {
            if (ModeViewModel != null)
            {
                // Unhooking before Clear is required; otherwise clearing would trigger the
                // write-back and wipe the category's children.
                OuterItems.CollectionChanged -= Items_CollectionChanged;
                OuterItems.Clear();
                SelectedCategory = null;
                RaisePropertyChanged(() => OuterItems);
                CloseSubMenu();
            }
        }

        #endregion Category Selection Logic

        #region SubMenu Selection Logic

        /// <summary>
        /// Toggles on the button's command item; choosing the open submenu closes it.
        /// </summary>
        protected void OnSubMenuSelected(object obj)
        {
            var button = obj as OrbitalButton;

            if (button != null)
            {
                if (button.CommandItem == SelectedSubMenu)
                {
                    CloseSubMenu();
                }
                else
                {
                    SelectedSubMenu = button.CommandItem;
                    SetupSubMenuPositioning(button);

                    // A fresh copy of the submenu's children with the write-back handler attached.
                    SubmenuItems = new ObservableCollection<OrbitalMenuCommandItem>(button.CommandItem.ChildrenCommands);
                    SubmenuItems.CollectionChanged += Items_CollectionChanged;
                }
                // Raised in both branches so the view redraws after opening or closing.
                RaisePropertyChanged(() => SubmenuItems);
            }
        }

        protected void OnMouseDragCloseSubmenu(object obj)
        {
            CloseSubMenu();
        }

        /// <summary>
        /// Unhooked before clearing for the same reason as OnCategoryClose, so clearing triggers no
        /// write-back.
        /// </summary>
        private void CloseSubMenu()
        {
            SubmenuItems.CollectionChanged -= Items_CollectionChanged;
            SubmenuItems.Clear();
            SelectedSubMenu = null;
        }

        /// <summary>
        /// Places the submenu just outside the button, centered on the button's angular midpoint.
        /// For a button at radius 80, thickness 60, from 0.78 to 2.356: radius 140, midpoint 1.568,
        /// arc from 0.783 to 2.353 with the 1.57 width.
        /// </summary>
        private void SetupSubMenuPositioning(OrbitalButton button)
        {
            SubMenuArc.Radius = button.Radius + button.Thickness;
            double center = (button.EndAngle + button.StartAngle) / 2;
            
            SubMenuArc.SmallAngle = true;
            SubMenuArc.StartAngle = center - (_subsubMenuAngle / 2);
            SubMenuArc.EndAngle = center + (_subsubMenuAngle / 2);
        }

        #endregion SubMenu Selection Logic        

        #region MenuCategoryEditing        

        /// <summary>
        /// The mode view model builds the menu entries from Categories and MenuCategories, and the
        /// menu is only announced when it returns a collection.
        /// </summary>
        private void OnButtonRightClick(object obj)
        {
            if (obj is RightClickData && ModeViewModel != null)
            {
                RightClickData orbitalData = obj as RightClickData;
                RightClickDisplayCollection = ModeViewModel.OnButtonRightClick(orbitalData, Categories, MenuCategories);

                if (RightClickDisplayCollection != null)
                {
                    OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.RightClickMenuLoaded, orbitalData);
                }
            }
        }

        /// <summary>
        /// Remembers the open category and closes it so the mode view model's change fires no
        /// write-back from a stale ring. It then reopens the category so the outer ring is rebuilt
        /// from its updated children.
        /// </summary>
        private void HandleRightClickMenuCheckBoxClick(Object obj)
        {
            if (obj is RightClickMenuItemData)
            {
                RightClickMenuItemData clickData = obj as RightClickMenuItemData;

                OrbitalMenuCommandItem category = SelectedCategory;

                OnCategoryClose();                

                ModeViewModel.HandleRightClickMenuCheckBoxClick(clickData);

                OrbitalMenuHelper.RemoveBlankOuterOrbit(clickData.CommandItem, OuterArc);

                // When no category was open this is null, and OnCategoryOpen returns at once.
                OnCategoryOpen(category); 

                OrbitalOutgoingMediator.Instance.NotifyColleagues(OrbitalOutgoingMessages.CollectionChanged, Categories.ToList());
            }
        }

        /// <summary>
        /// Writes the rings back into the model whatever the sender: the outer ring becomes the
        /// open category's children and, in Context mode, the inner ring becomes the Favorites
        /// children. The full category list is then published.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SelectedCategory != null)
            {
                SelectedCategory.ChildrenCommands = OuterItems.ToList();
            }
            if (Mode == OrbitalMenuMode.Context)
            {
                // Depends on Favorites existing, which SetInnerItems ensures through
                // GetOrCreateCategory.
                Categories.FirstOrDefault(c => c.CommandIdentifier.Equals("Favorites")).ChildrenCommands = InnerItems.ToList();
            }

            OrbitalOutgoingMediator.Instance.NotifyColleagues(OrbitalOutgoingMessages.CollectionChanged, Categories.ToList());
        }

        #endregion MenuCategoryEditing

    }
}
