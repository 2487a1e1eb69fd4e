using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Resources;
using System.Reflection;
using System.IO;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Toolbars;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Common.Configuration;

namespace Meltavex.Applications.PacsViewer
{
    public abstract class CustomToolbars : Meltavex.Common.ComponentModel.Model
    {
        #region protected members
        protected int _maxMenus;
        protected int _validMenuCount;
        protected bool _locked; // Read write
        protected bool _stretch; // Read write
        protected bool _toolBarsChanged;
        protected string _mainMenuName; // Read only
        protected List<CustomToolbar> _menus;
        protected CustomToolbar _mainMenu;
        protected IList<string> _disabledItems;
        protected ContextMenuStrip _customContextMenu; // Read only
        protected CustomizeToolbarsForm _customMenuForm;

        [XmlIgnore]
        protected ResourceManager _resourceManager;

        protected SetLockState OnSetLockState;

        #endregion

        #region abstract methods
        public abstract void ToolEnable(bool enable, string toolName);
        public abstract void ToggleToolCheckState(string toolName);
        public abstract bool SetToolCheckState(bool isChecked, string toolName);
        public abstract bool ToolIsChecked(string toolName);
        public abstract bool UpdateToolbarItemText(string itemName, string newText);
        public abstract void UpdateToolbarItemCustomObject<T>(string itemName, T customObject);
        protected abstract ToolStripItem[] CreateToolStripMenuList();
        public abstract void ChangeMenu();
        #endregion

        #region protected constructor
        protected bool _active = true; // Read/Write
        protected bool _dockable = true;
        protected bool _userCanChangeMenus = true;
        protected List<CustomToolbarItem> _additionalMenus = new List<CustomToolbarItem>();

        public CustomToolbars()
        {
            _menus = new List<CustomToolbar>();
            _maxMenus = 7;
            _customContextMenu = new ContextMenuStrip();
            _customContextMenu.Name = "customContextMenu";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_menus != null)
                {
                    foreach (CustomToolbar menu in _menus)
                    {
                        menu.Dispose();
                    }
                    _menus.Clear();
                    _menus = null;
                }

                if (MainMenu != null)
                {
                    MainMenu.Dispose();
                    MainMenu = null;
                }

                if (_additionalMenus != null)
                {
                    foreach (CustomToolbarItem menuItem in _additionalMenus)
                    {
                        menuItem.Dispose();
                    }
                    _additionalMenus.Clear();
                    _additionalMenus = null;
                }

                if (_customContextMenu != null && _customContextMenu.IsDisposed == false)
                {
                    _customContextMenu.Dispose();
                    _customContextMenu = null;
                }

                if (_customMenuForm != null && _customMenuForm.IsDisposed == false)
                {
                    _customMenuForm.Dispose();
                    _customMenuForm = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region public properties
        public CustomToolbar[] Menus
        {
            set
            {
                _menus.AddRange(value);

                foreach (CustomToolbar menu in value)
                {
                    OnSetLockState += menu.SetLockState;
                }

                _validMenuCount = _menus.Count;

                if (_disabledItems != null)
                {
                    if (_menus.Count > 0 && MainMenu != null && MainMenu.ChildNodes.Length > 0)
                    {
                        EnforceFeatureSet();
                    }
                }
            }

            get
            {
                CustomToolbar[] tempArray = new CustomToolbar[_validMenuCount];
                int tempIndex = 0;

                foreach (CustomToolbar menuItem in _menus)
                {
                    if (menuItem.Valid == true)
                    {
                        tempArray[tempIndex] = menuItem;
                        tempIndex++;
                    }
                }

                return tempArray;
            }
        }

        public int MaxMenus
        {
            get
            {
                return _maxMenus;
            }

            set
            {
                _maxMenus = value;
            }
        }

        public bool Locked
        {
            get
            {
                return _locked;
            }

            set
            {
                if (_dockable == true)
                {
                    _locked = value;
                }
            }
        }

        public bool Dockable
        {
            get
            {
                return _dockable;
            }
            set
            {
                _dockable = value;

                // Dockable cannot by unlocked if (dockable == false)
                if (_dockable == false)
                {
                    _locked = true;
                }
            }
        }

        public bool Stretch
        {
            get
            {
                return _stretch;
            }

            set
            {
                _stretch = value;
            }
        }

        public bool UserCanChangeMenus
        {
            get
            {
                return _userCanChangeMenus;
            }

            set
            {
                _userCanChangeMenus = value;
            }
        }

        [XmlIgnore]
        public int ValidMenuCount
        {
            get
            {
                return _validMenuCount;
            }
        }

        [XmlIgnore]
        public bool ToolBarsChanged
        {
            get
            {
                return _toolBarsChanged;
            }

            set
            {
                _toolBarsChanged = true;
            }
        }

        [XmlIgnore]
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// Gets toolbar resource manager.
        /// </summary>
        [XmlIgnore]
        public ResourceManager MenuResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    if (_mainMenuName == null)
                    {
                        Meltavex.Instrumentation.Logging.Default.Warning("Custom Toolbars missing resource manager and menu name");
                    }
                    else
                    {
                        LoadMainMenu(_mainMenuName);
                    }
                }
                return _resourceManager;
            }
        }

        [XmlIgnore]
        public CustomToolbar MainMenu
        {
            get { return _mainMenu; }
            private set
            {
                if (value != _mainMenu)
                {
                    this.OnPropertyChanging("MainMenu");
                    _mainMenu = value;
                    this.OnPropertyChanged("MainMenu");
                }
            }
        }

        /// <summary>
        /// Gets the right-click context menu.
        /// </summary>
        [XmlIgnore]
        public ContextMenuStrip CustomContextMenu
        {
            get
            {
                if (_customContextMenu.Items.Count == 0)
                {
                    UpdateCustomizeMenu();
                }
                return _customContextMenu;
            }
        }

        #endregion

        #region private methods
        private void EnforceFeatureSet()
        {
            // Enforce disabled items on the main menu
            if (MainMenu != null)
            {
                MainMenu.EnforceFeatureSet(_disabledItems, null);
            }

            // Enforce disabled items on the rest of the custom menus
            foreach (CustomToolbar ptb in _menus)
            {
                if (ptb.Valid == true) // and now the submenus, has to be done for each one
                {
                    ptb.EnforceFeatureSet(_disabledItems, MainMenu);
                }
            }
        }

        #endregion

        #region public methods
        public void ClearMenuList()
        {
            // Clear out the array.
            _menus.Clear();
            _validMenuCount = 0;
        }

        public void SetDisabledItemsList(IList<string> disabledItems)
        {
            bool updateItems = true;
            if (_disabledItems != null && _disabledItems.Count == disabledItems.Count)
            {
                for (int i = 0; i < _disabledItems.Count; i++)
                {
                    if (_disabledItems[i] != disabledItems[i])
                    {
                        updateItems = false;
                        break;
                    }
                }
            }
            else
            {
                updateItems = false;
            }

            if (updateItems == false)
            {
                _disabledItems = disabledItems;

                if (_disabledItems != null)
                {
                    if (_menus.Count > 0 && MainMenu != null && MainMenu.ChildNodes.Length > 0)
                    {
                        EnforceFeatureSet();
                    }
                }
            }
        }

        /// <summary>
        /// This will load in the main menu from the xml file matching "formName" and look for embedded resources matching "namespace.formName_MainMenu"
        /// </summary>
        public void LoadMainMenu(string formName)
        {
            if (MainMenu == null || formName != _mainMenuName)
            {
                if (MainMenu != null)
                {
                    MainMenu.Dispose();
                    MainMenu = null;
                }

                string mainMenuFile = string.Format("{0}_MainMenu.xml", formName);
                string resourceSpec = string.Format("{0}.{1}_MainMenu", typeof(CustomToolbar).Namespace, formName);

                _mainMenuName = formName;
                try
                {
                    // Get a stream with the embedded resource
                    using (Stream tempStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(CustomToolStripToolbars), mainMenuFile))
                    {
                        XmlSerializer ser = new XmlSerializer(typeof(CustomToolbar));

                        MainMenu = (CustomToolbar)ser.Deserialize(tempStream);
                    }
                }
                catch (Exception ex)
                {
                    Meltavex.Instrumentation.Logging.Default.Error("Error loading custom toolbars menu", ex);
                }

                MainMenu.IsMainMenu = true;

                _resourceManager = new ResourceManager(resourceSpec, Assembly.GetExecutingAssembly());
                _resourceManager.IgnoreCase = true;

                // Update the color menu
                UpdateColorMenu();

                if (_disabledItems != null && _menus.Count > 0)
                {
                    if (MainMenu.ChildNodes.Length > 0)
                    {
                        EnforceFeatureSet();
                    }
                }
                ToolConfigurationProcessor.UpdateMenus(App.Instance.DataSources.ConnectedDataSources, ViewerType.ImageViewer);

                // Add the additional menus that were added before the main menu was loaded
                if (_additionalMenus.Count > 0)
                {
                    foreach (CustomToolbarItem toolStripMenuItem in _additionalMenus)
                    {
                        InsertSubmenu(toolStripMenuItem, MainMenu);
                    }
                    _additionalMenus.Clear();
                }
            }
        }

        /// <summary>
        /// Adds a new submenu to the specified menu.
        /// The submenu can't have the same name as an exisitng menu item name.
        /// If the submenu does not contain a name, then it will always be considered a duplicate.
        /// Duplicated menu items are overwritten with the new menu item.
        /// This is used to add menus from plugins into the main menu.
        /// </summary>
        public void AddSubMenuToMainMenu(CustomToolbarItem menu)
        {
            // Add new menu to main menu
            if (menu.Name != "CustomMenuItem_Tool")
            {
                // Find and remove duplicate menu item names if they exist
                CustomToolbarItem tempMenuItem = MainMenu.Find(menu.Name);
                if (tempMenuItem != null)
                {
                    MainMenu.RemoveDescendent(tempMenuItem);
                    tempMenuItem.Dispose();
                    tempMenuItem = null;
                }

                // Insert submenu items
                if (menu.ChildNodes.Count() > 0)
                {
                    InsertSubmenu(menu, MainMenu);
                }
                _toolBarsChanged = true;
                ChangeMenu();
            }
            //Tools menu submenu
            else
            {
                // Find and replace duplicate menu item names if they exist
                CustomToolbarItem tempMenuItem = _additionalMenus.Find(t => t.Name == menu.Name);
                int index = _additionalMenus.IndexOf(tempMenuItem);
                if (index == -1)
                {
                    _additionalMenus.Add(menu);
                }
                else
                {
                    _additionalMenus[index] = menu;
                }
            }
        }

        /// <summary>
        /// Scans the assembly and loads the color menu with the appropriate luts.
        /// </summary>
        public void UpdateColorMenu()
        {
            string[] fileNames = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();

            if (fileNames != null && fileNames.Length > 0)
            {
                // Add apply color menu items by scanning all the resources for .lut files and add them to the "apply color LUT" menu.
                int index = 0;
                int tempCount = 1;

                for (; tempCount < 15 && index < fileNames.Length; ++index)
                {
                    if (fileNames[index].EndsWith(".lut", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Clean up the resource name, so we can look up resources.
                        string tempStr = fileNames[index];
                        tempStr = tempStr.Remove(tempStr.LastIndexOf(".lut", StringComparison.InvariantCultureIgnoreCase));
                        tempStr = tempStr.Substring(tempStr.LastIndexOf(".") + 1);

                        // Generate a menu item name.
                        string menuItemName = string.Format("StudyForm_ColorLUT{0}", tempCount);

                        CustomToolbarItem tempMenuItem = MainMenu.Find(string.Format("StudyForm_ColorLUT{0}", tempCount));
                        //If the toolbar item exists
                        if (tempMenuItem != null)
                        {
                            // Update the friendly text for the type name.
                            tempMenuItem.FriendlyText = _resourceManager.GetString(tempStr);
                            tempMenuItem.SetCustomObject<string>(fileNames[index]);
                        }
                        UpdateToolbarItemText(menuItemName, _resourceManager.GetString(tempStr));
                        UpdateToolbarItemCustomObject(menuItemName, fileNames[index]);
                        tempCount += 1;
                    }
                }

                CustomToolbarItem tempSortMenuItem = MainMenu.Find("StudyForm_Colorize");
                if (tempSortMenuItem != null)
                {
                    tempSortMenuItem.SortChildren();
                }
            }
        }

        /// <summary>
        /// This function resets and then calls UpdateShortCuts in all the toolbars and menus.
        /// </summary>
        /// <param name="shortcutsDictionary">
        /// A dictionary where the key is the item name and the value is the keyboard key and modifier.
        /// </param>
        public void UpdateShortcuts(Dictionary<string, Keys> shortcutsDictionary)
        {
            if (MainMenu != null)
            {
                MainMenu.ClearShortCuts();
            }

            foreach (CustomToolbar customToolbar in _menus)
            {
                customToolbar.ClearShortCuts();
            }

            if (MainMenu != null)
            {
                MainMenu.UpdateShortCuts(shortcutsDictionary);
            }

            foreach (CustomToolbar customToolbar in _menus)
            {
                customToolbar.UpdateShortCuts(shortcutsDictionary);
            }
        }

        public TreeNode[] GetMainMenuAsTreeNodeList()
        {
            return MainMenu == null ? null : MainMenu.CreateTreeNodeList(_resourceManager);
        }

        public string GetFriendlyName(string itemName)
        {
            string name = null;
            CustomToolbarItem tempCustomToolbarItem;

            if (MainMenu != null)
            {
                tempCustomToolbarItem = MainMenu.Find(itemName);
                if (tempCustomToolbarItem != null)
                {
                    name = tempCustomToolbarItem.FriendlyText;
                    if (name == null)
                    {
                        name = _resourceManager.GetString(tempCustomToolbarItem.Name);
                    }
                    name = name.Replace("&", "");
                }
            }
            return name;
        }
        #endregion

        #region public methods

        /// <summary>
        /// This will launch the customize form.
        /// </summary>
        public void Customize()
        {
            if (_customMenuForm == null || _customMenuForm.IsDisposed == true)
            {
                _customMenuForm = new CustomizeToolbarsForm(this); // constructor
                _customMenuForm.CustomizeToolStrips(); // loads the form initially, hence why it is separate.
            }

            _customMenuForm.CanAddRemoveChangeMenus = _userCanChangeMenus;

            _customMenuForm.ShowDialog();
            _customMenuForm.Dispose();
        }

        /// <summary>
        /// This function is called after the user is done in the custom menu form. 
        /// </summary>
        public void UpdateChild(string menuName, TreeNode[] newMenuItemList, ToolbarOptions toolbarOptions)
        {
            // Find menu that needs updating
            CustomToolbar tempCustomToolbar = null;
            foreach (CustomToolbar ptb in _menus)
            {
                if (ptb.Valid == true && ptb.MenuName == menuName)
                {
                    tempCustomToolbar = ptb;
                    break;
                }
            }

            // Update it
            if (tempCustomToolbar != null)
            {
                tempCustomToolbar.MenuOptions = toolbarOptions;
                tempCustomToolbar.SetChildren(newMenuItemList, MainMenu);
            }
        }

        /// <summary>
        /// This function updates the menu name of the specified tool strip.
        /// </summary>
        public void UpdateMenuName(string newMenuName, string oldMenuName)
        {
            // Find menu that needs updating
            CustomToolbar tempCustomToolbar = null;
            foreach (CustomToolbar ptb in _menus)
            {
                if (ptb.Valid == true && ptb.MenuName == oldMenuName)
                {
                    tempCustomToolbar = ptb;
                    break;
                }
            }

            // Update it
            if (tempCustomToolbar != null)
            {
                tempCustomToolbar.MenuName = newMenuName;
            }
        }

        /// <summary>
        /// This function removes both menus and context menus.  The context menu remove
        /// is case sensitive to the menu name.
        /// </summary>
        public void RemoveMenu(string menuName)
        {
            foreach (CustomToolbar ptb in _menus)
            {
                if (ptb.MenuName == menuName && ptb.Valid == true)
                {
                    foreach (ToolStripItem toolStrip in _customContextMenu.Items)
                    {
                        if (toolStrip.Text == menuName)
                        {
                            _customContextMenu.Items.Remove(toolStrip);
                            break;
                        }
                    }

                    ptb.Invalidate();
                    OnSetLockState -= ptb.SetLockState;
                    _validMenuCount--;
                    break;
                }
            }
        }

        /// <summary>
        /// This function removes any menus that were just added.  Useful for cancel.
        /// </summary>
        public void RemoveNewMenus()
        {
            foreach (CustomToolbar ptb in _menus)
            {
                if (ptb.IsNew == true)
                {
                    ptb.Invalidate();
                    OnSetLockState -= ptb.SetLockState;
                    _validMenuCount--;
                }
            }
        }

        /// <summary>
        /// This function adds a new menu to the list of menus for this tool strip.  
        /// </summary>
        public bool Add(string newMenuName)
        {
            // Check for duplicates
            CustomToolbar tempCustomToolbar;
            foreach (CustomToolbar ptb in _menus)
            {
                // valid menuName.  Adds replace the menuName.
                if (ptb.Valid == true && ptb.MenuName == newMenuName)
                {
                    return false;
                }
            }

            // create a new tool bar
            tempCustomToolbar = new CustomToolbar(newMenuName, _stretch);
            _menus.Add(tempCustomToolbar);
            OnSetLockState += tempCustomToolbar.SetLockState;
            _validMenuCount++;
            return true;
        }

        public void UpdateCustomizeMenuForm(out TreeNode[][] tNodeListArray, ComboBox cBox, out ToolbarOptions[] btnLayoutList)
        {
            int tempCount = 0;

            tNodeListArray = new TreeNode[_validMenuCount][];
            btnLayoutList = new ToolbarOptions[_validMenuCount];

            foreach (CustomToolbar ptb in _menus)
            {
                if (ptb.Valid == true)
                {
                    // Add all the menu names to the combo box.
                    cBox.Items.Add(ptb.MenuName);

                    // Add all the customized buttons to the array
                    btnLayoutList[tempCount] = ptb.MenuOptions;

                    tNodeListArray[tempCount] = ptb.CreateTreeNodeList(_resourceManager);

                    if (tempCount == 0)
                    {
                        if (ptb.MenuName == null)
                        {
                            Meltavex.Instrumentation.Logging.Default.Warning("Custom menu item does not have a name");
                        }
                        cBox.SelectedItem = ptb.MenuName ?? Strings.NotFound;
                    }
                    ++tempCount;
                }
            }
        }

        /// <summary>
        /// Shows the right-click context menu on the clicked control.
        /// </summary>
        public void CustomMenu_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                Control control = sender as Control;
                if (control != null)
                {
                    if (_customContextMenu.Items.Count == 0)
                    {
                        UpdateCustomizeMenu();
                    }
                    _customContextMenu.Show(control, e.Location);
                }
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// This function is used to create the useful stuff for the right-click menu.
        /// This has to be done lazily, because the resource manager isn't loaded yet.
        /// </summary>
        protected void UpdateCustomizeMenu()
        {
            _customContextMenu.Items.Clear();

            ToolStripSeparator tempSeparator = new ToolStripSeparator();
            ToolStripMenuItem tempCustmizeMenuItem = new ToolStripMenuItem(Strings.R_CustomizeToolbar0001);
            tempCustmizeMenuItem.Click += OnCustomize;

            if (_dockable == true)
            {
                _customContextMenu.Items.AddRange(this.CreateToolStripMenuList());
                _customContextMenu.Items.Add(tempSeparator);
                ToolStripMenuItem tempLockToolMenu = new ToolStripMenuItem(Strings.R_CustomizeToolbar0002);
                tempLockToolMenu.Click += OnLock;

                tempLockToolMenu.Checked = _locked;
                _customContextMenu.Items.Add(tempLockToolMenu);
            }
            _customContextMenu.Items.Add(tempCustmizeMenuItem);
        }

        protected virtual void OnLock(object sender, EventArgs e)
        {
            ToolStripMenuItem tsMenuItem = sender as ToolStripMenuItem;
            _locked = !_locked;
            tsMenuItem.Checked = _locked;
            if (OnSetLockState != null)
            {
                OnSetLockState(_locked);
            }
            ChangeMenu();
        }

        private void OnCustomize(object sender, EventArgs e)
        {
            Customize();
        }
        #endregion

        #region Enums

        public enum DisplayStyleEnum
        {
            /// <summary>
            /// No tools in toolbar.
            /// </summary>
            None = 0,

            /// <summary>
            /// Display tools with only text.
            /// </summary>
            Text = 1,

            /// <summary>
            /// Display tools with only images.
            /// </summary>
            Image = 2,

            /// <summary>
            /// Display tools with images and text. 
            /// </summary>
            ImageAndText = 3
        }

        #endregion

        #region Structs

        public class ToolbarOptions
        {
            public ToolbarOptions()
            {
                this.DisplayStyle = DisplayStyleEnum.ImageAndText;
                this.TextImageRelation = TextImageRelation.ImageBeforeText;
                this.TextOrientation = ToolStripTextDirection.Horizontal;
                Auto = true;
            }

            public ToolbarOptions(DisplayStyleEnum display, TextImageRelation relation, ToolStripTextDirection orientation, Boolean auto)
            {
                this.DisplayStyle = display;
                this.TextImageRelation = relation;
                this.TextOrientation = orientation;
                this.Auto = auto;
            }

            /// <summary>
            /// A way to convert this instance into a ToolbarAppearance object, do not edit this message.
            /// </summary>
            /// <returns>ToolbarAppearance</returns>
            public ToolbarAppearance ToToolbarAppearanceObject()
            {
                ToolbarAppearance tempToolbarAppearance = new ToolbarAppearance()
                {
                    AutoLayout = Auto,
                    AutoSize = AutoSize,
                    BitmapSize = this.ImageSize == Meltavex.Applications.PacsViewer.Resources.BitmapSize.Small ? ToolbarAppearance.BitmapSizeEnum.Small : ToolbarAppearance.BitmapSizeEnum.Large,
                    ElementsToDisplay = (ToolbarAppearance.ElementsToDisplayEnum)this.DisplayStyle,
                    FontSize = FontSize <= 9 ? ToolbarAppearance.FontSizeEnum.Small : (FontSize <= 13 ? ToolbarAppearance.FontSizeEnum.Medium : ToolbarAppearance.FontSizeEnum.Large),
                    TextDirection = (ToolbarAppearance.TextDirectionEnum)this.TextOrientation,
                    TextImageRelation = (ToolbarAppearance.TextImageRelationEnum)this.TextImageRelation,
                };

                // Translation between these two enums is a little weird, these calculations assume the current way
                // TextImageRelation is stored in a ToolbarData structure
                if (this.TextImageRelation == TextImageRelation.TextBeforeImage)
                {
                    tempToolbarAppearance.TextImageRelation = ToolbarAppearance.TextImageRelationEnum.TextBeforeImage;
                }
                if (Auto == true || this.TextImageRelation == TextImageRelation.ImageBeforeText)
                {
                    tempToolbarAppearance.TextImageRelation = ToolbarAppearance.TextImageRelationEnum.TextAboveImage;
                }

                return tempToolbarAppearance;
            }

            public DisplayStyleEnum DisplayStyle;
            public TextImageRelation TextImageRelation;
            public ToolStripTextDirection TextOrientation;
            public float FontSize;
            public Meltavex.Applications.PacsViewer.Resources.BitmapSize ImageSize = Meltavex.Applications.PacsViewer.Resources.BitmapSize.Small;

            public bool Auto;
            public bool AutoSize = true;
        }

        #endregion

        #region Nested Classes
        // Define a new custom event inside the class.
        // It passes the object back to the sender
        // Every object that instantiates this class can hook into it if they have the correct delegate
        public delegate void SetLockState(bool lockState);
        #endregion
        private void InsertSubmenu(CustomToolbarItem submenu, CustomToolbar menu)
        {
            //There will always be a root node, this will insert new submenus into that root node
            if (menu.ChildNodes.Length == 1)
            {
                CustomToolbarItem rootNode = menu.ChildNodes[0];
                int lastMenuItemInRootNode = rootNode.ChildNodes.Count() - 1;
                rootNode.InsertChild(submenu, lastMenuItemInRootNode);
            }
            else
            {
                int lastElement = menu.ChildNodes.Length - 1;
                menu.InsertChild(submenu, lastElement);
            }
        }
    }
}
