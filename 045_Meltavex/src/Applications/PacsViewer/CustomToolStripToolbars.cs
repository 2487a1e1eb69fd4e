/*
 * Builds and keeps in sync the Windows Forms controls (ToolStrips, menu items, buttons, drop-down
 * buttons) for the user's custom toolbars held by the base class. Two maps carry the shared state.
 * One maps each tool name to its logical CustomToolbarItem and every control made for it. The
 * other maps each toolbar name to its CustomToolbar and one strip per form ID.
 * GetToolbarItemAsToolStripMenuItem is where controls are made and registered, and CreateToolStrip
 * and ChangeStripPanelControls place them on panels. Later calls find the registered controls by
 * name and copy logical state onto them, and every handler they attach is logged for Dispose to
 * detach.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Input;
using System.Linq;
using Meltavex.Instrumentation;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Applications.PacsViewer.AppCore;
using System.Drawing;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// This class is used to store the toolbars that User has created. It keeps 
    /// track of the Windows Forms representations as well. 
    /// </summary>
    public class CustomToolStripToolbars : CustomToolbars
    {
        #region Fields

        /// <summary>
        /// Key is the tool's Name. The first CustomToolbarItem registered under a name becomes
        /// CustomToolbarBaseItem and stays the source of truth. Every later control made for the
        /// same name, on any form or menu, is appended to its ToolStripItemList. SetToolCheckState,
        /// ToolEnable and UpdateToolbarItemText use this list to reach every copy of a tool at
        /// once.
        /// </summary>
        private Dictionary<string, ToolbarToolStripItemList> _toolbarAndToolStripItems;
        /// <summary>
        /// Key is the toolbar's MenuName, which CreateToolStrip also writes into each strip's Name.
        /// That is why MenuParentChanged and MenuLocationChanged can look a strip up by
        /// sender.Name, and CustomMenu_Click by the menu item's Text.
        /// </summary>
        private Dictionary<string, ToolbarToolStripList> _toolbarsAndToolStrips;
        /// <summary>
        /// Every menu item from CreateToolStripMenuList whose Click was pointed at
        /// CustomMenu_Click, so Dispose can detach the handler from each one.
        /// </summary>
        private List<ToolStripMenuItem> _customMenuClickEventHandlers;
        /// <summary>
        /// Stores the exact strip and handler pair subscribed in CreateToolStrip, because removing
        /// an event handler needs the same delegate that was added.
        /// </summary>
        private List<Tuple<CustomToolStrip, EventHandler>> _customToolStripMouseActivateHandlers;
        /// <summary>
        /// Strips that CreateToolStrip subscribed to for ParentChanged, LocationChanged and
        /// MouseClick; Dispose walks this list to unsubscribe them.
        /// </summary>
        private List<ToolStrip> _toolStripsWithHandlers;
        /// <summary>
        /// One entry per Click subscription made in GetToolbarItemAsToolStripMenuItem. A single
        /// control can appear twice when it got both its own handler and the base item's handler.
        /// </summary>
        private List<Tuple<ToolStripItem, EventHandler>> _toolStripItemsWithClickHandlers;
        
        /// <summary>
        /// Image size used for auto-sized items. SetImageSize raises it to Large once the default
        /// menu font is taller than 36 pixels, and no shown code sets it back to Small.
        /// </summary>
        private BitmapSize _currentImageSize = BitmapSize.Small;
		
        //A critical section to lock in.  
        private Object CriticalSection = new Object();

        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor.  Explicitly sets fields.
        /// </summary>
        public CustomToolStripToolbars()
        {
            // All six collections start empty. Dispose later clears them and sets the two
            // dictionaries to null.
            _toolbarAndToolStripItems = new Dictionary<string, ToolbarToolStripItemList>();
            _toolbarsAndToolStrips = new Dictionary<string, ToolbarToolStripList>();
            _customMenuClickEventHandlers = new List<ToolStripMenuItem>();
            _customToolStripMouseActivateHandlers = new List<Tuple<CustomToolStrip, EventHandler>>();
            _toolStripsWithHandlers = new List<ToolStrip>();
            _toolStripItemsWithClickHandlers = new List<Tuple<ToolStripItem, EventHandler>>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Tears down in a fixed order. First it detaches every handler logged in the four tracking
        /// lists. Then it disposes the logical items with their controls, and then the toolbars
        /// with their per-form strips. base.Dispose runs last, after this class has released what
        /// it owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The null check makes a second call skip this block, because the first call sets the
            // dictionary to null.
            if (_toolbarAndToolStripItems != null)
            {
                lock (CriticalSection)
                {
                    // Detaches the toolbar-visibility toggle from the items made by
                    // CreateToolStripMenuList.
                    foreach (var menuHandler in _customMenuClickEventHandlers)
                    {
                        menuHandler.Click -= CustomMenu_Click;
                    }
                    _customMenuClickEventHandlers.Clear();
                    foreach (var tuple in _customToolStripMouseActivateHandlers)
                    {
                        var toolStrip = tuple.Item1;
                        var handler = tuple.Item2;
                        toolStrip.ToolStripMouseActivate -= handler;
                    }
                    _customToolStripMouseActivateHandlers.Clear();
                    // Detaches the three handlers that CreateToolStrip attached to each strip it
                    // built.
                    foreach (var toolStrip in _toolStripsWithHandlers)
                    {
                        toolStrip.ParentChanged -= MenuParentChanged;
                        toolStrip.LocationChanged -= MenuLocationChanged;
                        toolStrip.MouseClick -= CustomMenu_Click;
                    }
                    _toolStripsWithHandlers.Clear();
                    foreach (var tuple in _toolStripItemsWithClickHandlers)
                    {
                        var toolStripItem = tuple.Item1;
                        var handler = tuple.Item2;
                        toolStripItem.Click -= handler;
                    }
                    _toolStripItemsWithClickHandlers.Clear();
                    // UnsubscribeEvents runs first so that ItemRemoved no longer fires for this
                    // list. Each item's Disposed handler is still attached, though, and it removes
                    // the item from the same list.
                    foreach (var toolStripItem in _toolbarAndToolStripItems.Values)
                    {
                        toolStripItem.UnsubscribeEvents();
                        toolStripItem.CustomToolbarBaseItem.Dispose();
                        toolStripItem.CustomToolbarBaseItem = null;
                        
                        // Goes backward because disposing an item raises Disposed, which removes
                        // that item from ToolStripItemList. With five items, disposing index 4
                        // drops the list to four, and the loop then continues at index 3 without
                        // skipping anything.
                        for (int i = toolStripItem.ToolStripItemList.Count - 1; i >= 0; i--)
                        {
                            toolStripItem.ToolStripItemList[i].Dispose();
                        }
                        toolStripItem.ToolStripItemList.Clear();
                        toolStripItem.ToolStripItemList = null;
                    }
                }
                _toolbarAndToolStripItems.Clear();
                _toolbarAndToolStripItems = null;
            }
            if (_toolbarsAndToolStrips != null)
            {
                lock (CriticalSection)
                {
                    // Disposes each toolbar and every strip that was made for it on any form.
                    foreach (var toolStripPair in _toolbarsAndToolStrips.Values)
                    {
                        toolStripPair.CustomToolbarMenu.Dispose();
                        toolStripPair.CustomToolbarMenu = null;
                        foreach (var toolStrip in toolStripPair.ToolStripMenus.Values)
                        {
                            toolStrip.Dispose();
                        }
                        toolStripPair.ToolStripMenus.Clear();
                    }
                    _toolbarsAndToolStrips.Clear();
                    _toolbarsAndToolStrips = null;
                }
            }
            base.Dispose(disposing);
            
        }
        /// <summary>
        /// Mark state as changed so that menu will be redisplayed.  This assumes
        /// that menu container supports doing this.  If not, please call the other
        /// overload for this method and redraw the menu on the container formally.
        /// </summary>
        public override void ChangeMenu()
        {
            // With no container to notify, the one-argument overload announces the change through
            // the MenuChanged event.
            ChangeMenu(null);
        }

        /// <summary>
        /// Mark state as changed so that the toolbar will be redisplayed.
        /// </summary>
        /// <param name="theFormToUpdate">The form needs to update its state.</param>
        public void ChangeMenu(ICustomToolbarContainer theFormToUpdate)
        {
            //Has there been a change?
            if (_disabledItems != null && MainMenu != null && MainMenu.ChildNodes.Length > 0)
            {
                // A container passed in is told directly and the event is not raised. Otherwise
                // the customize menu is rebuilt and MenuChanged is raised, except when the main
                // menu is named "MainForm".
                if (theFormToUpdate != null)
                {
                    theFormToUpdate.OnMenuChange(null,null);
                }
                else
                {
                    if (this._mainMenuName != "MainForm")
                    {
                        UpdateCustomizeMenu();

                        DispatchEvent(MenuChanged, EventArgs.Empty);
                    }
                }
                // Clearing the flag means later UpdateToolStripContainer and UpdateToolStripPanels
                // calls update existing strips in place instead of rebuilding them.
                _toolBarsChanged = false;
            }

            // Runs whether or not the guard above passed.
            ConvertBrowserToolbar();
        }
        
        /// <summary>
        /// Convert the custom bar that corresponds to the study browser to a StudyBrowserView toolbar.
        /// </summary>
        private void ConvertBrowserToolbar()
        {
            // The target is the study browser's own toolbar set, read from the running
            // application's preferences. Only valid toolbars in _menus named "CustomBrowserBar"
            // are handed over to it.
            CustomToolStripToolbars browserToolbar = Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar;

            foreach (var toolbar in _menus)
            {
                if (toolbar.Valid)
                {
                    //Browser toolbars get converted to StudyBrowser toolbars.
                    if (toolbar.MenuName == "CustomBrowserBar")
                    {
                        toolbar.ConvertToStudyBrowserViewToolbar(browserToolbar);
                    }
                }
            }
        }

        /// <summary>
        /// Set the tool's check state.
        /// </summary>
        /// <param name="isChecked">Check or Uncheck</param>
        /// <param name="toolName">The name of the tool you are setting.</param>
        /// <returns>Success or failure.</returns>
        public override bool SetToolCheckState(bool isChecked, string toolName)
        {
            // The result starts true, and the code below does not change it whether or not the
            // tool is found.
            bool success = true;
            ToolbarToolStripItemList toolbarToolStripItem = null;
            lock (CriticalSection)
            {
                if (this._toolbarAndToolStripItems.ContainsKey(toolName))
                {
                    toolbarToolStripItem = this._toolbarAndToolStripItems[toolName];
                    if (toolbarToolStripItem != null)
                    {
                        // Controls are only refreshed when the logical item reports that its check
                        // state changed. Setting an already-checked tool to checked leaves its
                        // controls alone.
                        if (toolbarToolStripItem.CustomToolbarBaseItem.SetToolCheckState(isChecked))
                        {
                            foreach (ToolStripItem tsItem in toolbarToolStripItem.ToolStripItemList)
                            {
                                // Only tools with a separate checked image swap images; GetImage
                                // presumably returns the image for the current check state at the
                                // current size.
                                if (toolbarToolStripItem.CustomToolbarBaseItem.HasCheckedImage)
                                {
                                    tsItem.Image = toolbarToolStripItem.CustomToolbarBaseItem.GetImage(_currentImageSize);
                                }
                                ToolStripButton button = null;
                                ToolStripMenuItem menuItem = null;
                                // Only menu items and buttons have a Checked property. Other
                                // kinds, such as a drop-down button, can only get the image change
                                // above.
                                if ((menuItem = tsItem as ToolStripMenuItem) != null)
                                {
                                    menuItem.Checked = toolbarToolStripItem.CustomToolbarBaseItem.CheckedState;
                                }
                                else if((button = tsItem as ToolStripButton) != null)
                                {
                                    button.Checked = toolbarToolStripItem.CustomToolbarBaseItem.CheckedState;
                                }
                            }
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Flip the tool's check state.
        /// </summary>
        /// <param name="toolName">The name of the tool you are setting.</param>
        public override void ToggleToolCheckState(string toolName)
        {
            ToolbarToolStripItemList toolbarToolStripItem = null;
            lock (CriticalSection)
            {
                if (this._toolbarAndToolStripItems.ContainsKey(toolName))
                {
                    toolbarToolStripItem = this._toolbarAndToolStripItems[toolName];
                    if (toolbarToolStripItem != null)
                    {
                        // Unlike SetToolCheckState, the controls are refreshed every time, with no
                        // check that anything changed.
                        toolbarToolStripItem.CustomToolbarBaseItem.ToggleToolCheckState();

                        foreach (var tsitem in toolbarToolStripItem.ToolStripItemList)
                        {
                            if (toolbarToolStripItem.CustomToolbarBaseItem.HasCheckedImage)
                            {
                                tsitem.Image = toolbarToolStripItem.CustomToolbarBaseItem.GetImage(_currentImageSize);
                            }

                            ToolStripButton button = null;
                            ToolStripMenuItem menuItem = null;
                            if((menuItem = tsitem as ToolStripMenuItem) != null)
                            {
                                menuItem.Checked = toolbarToolStripItem.CustomToolbarBaseItem.CheckedState;
                            }
                            else if ((button = tsitem as ToolStripButton ) != null)
                            {
                                button.Checked = toolbarToolStripItem.CustomToolbarBaseItem.CheckedState;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a name that has no registered controls, even if the tool exists in a
        /// toolbar definition.
        /// </summary>
        public override bool ToolIsChecked(string toolName)
        {
            bool isChecked = false;
            lock (CriticalSection)
            {
                if (this._toolbarAndToolStripItems.ContainsKey(toolName))
                {
                    ToolbarToolStripItemList toolbarToolStripItem = null;
                    if ((toolbarToolStripItem = this._toolbarAndToolStripItems[toolName]) != null)
                    {
                        isChecked = toolbarToolStripItem.CustomToolbarBaseItem.CheckedState;
                    }
                }
            }
            return isChecked;
        }

        /// <summary>
        /// The result is whatever the logical item returns. Every control is then given the item's
        /// FriendlyText either way, so a refused update puts the current text back on the controls.
        /// </summary>
        public override bool UpdateToolbarItemText(string itemName, string newText)
        {
            bool success = false;
            lock (CriticalSection)
            {
                if (this._toolbarAndToolStripItems.ContainsKey(itemName))
                {
                    ToolbarToolStripItemList toolbarToolStripItem = null;
                    if ((toolbarToolStripItem = this._toolbarAndToolStripItems[itemName]) != null)
                    {
                        success = toolbarToolStripItem.CustomToolbarBaseItem.UpdateToolbarItemText(newText);
                        foreach (var item in toolbarToolStripItem.ToolStripItemList)
                        {
                            item.Text = toolbarToolStripItem.CustomToolbarBaseItem.FriendlyText;
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Only the logical item is changed. Controls made earlier keep the Tag they got when
        /// GetToolbarItemAsToolStripMenuItem read the custom object, so a new ICommand reaches only
        /// controls made after this call.
        /// </summary>
        public override void UpdateToolbarItemCustomObject<T>(string itemName, T customObject)
        {
            lock (CriticalSection)
            {
                if (this._toolbarAndToolStripItems.ContainsKey(itemName))
                {
                    ToolbarToolStripItemList toolbarToolStripItem = null;
                    if ((toolbarToolStripItem = this._toolbarAndToolStripItems[itemName]) != null)
                    {
                        toolbarToolStripItem.CustomToolbarBaseItem.SetCustomObject<T>(customObject);
                    }
                }
            }
        }

        /// <summary>
        /// Copies only the logical Enabled flag onto menu items and buttons. At creation,
        /// GetToolbarItemAsToolStripMenuItem instead uses Enabled together with Available.
        /// </summary>
        public override void ToolEnable(bool enable, string toolName)
        {
            lock (CriticalSection)
            {
                if (this._toolbarAndToolStripItems.ContainsKey(toolName))
                {
                    ToolbarToolStripItemList toolbarToolStripItem = null;
                    if ((toolbarToolStripItem = this._toolbarAndToolStripItems[toolName]) != null)
                    {
                        toolbarToolStripItem.CustomToolbarBaseItem.ToolEnable(enable);

                        foreach (var tsitem in toolbarToolStripItem.ToolStripItemList)
                        {
                            ToolStripButton button = null;
                            ToolStripMenuItem menuItem = null;
                            if ((menuItem = tsitem as ToolStripMenuItem) != null)
                            {
                                menuItem.Enabled = toolbarToolStripItem.CustomToolbarBaseItem.Enabled;
                            }
                            else if ((button = tsitem as ToolStripButton) != null)
                            {
                                button.Enabled = toolbarToolStripItem.CustomToolbarBaseItem.Enabled;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as the overload below with active set to true.
        /// </summary>
        public void UpdateToolStripContainer(ToolStripContainer toolStripContainer, EventHandler clickEvent, int formID)
        {
            UpdateToolStripContainer(toolStripContainer, clickEvent, true, formID);
        }
        
        /// <summary>
        /// Sends each toolbar to the container panel chosen by its ToolbarPanelIndex.
        /// _toolBarsChanged decides whether existing strips are rebuilt or updated in place. The
        /// guard skips all work until the base class has loaded a main menu with at least one child
        /// and a disabled-items set.
        /// </summary>
        public void UpdateToolStripContainer(ToolStripContainer toolStripContainer, EventHandler clickEvent, bool active, int formID)
        {
            SetImageSize();
            if (_disabledItems != null 
                && _menus.Count > 0 
                && MainMenu != null
                && MainMenu.ChildNodes.Length > 0)
            {
                foreach (CustomToolbar toolbarBase in _menus)
                {
                    toolbarBase.Locked = _locked;
                    toolbarBase.Stretch = _stretch;

                    UpdateToolStripContainer(toolbarBase, toolStripContainer, clickEvent, _toolBarsChanged, active, formID, null);
                }
            }
        }

        /// <summary>
        /// Same as the overload below with active set to true.
        /// </summary>
        public void UpdateToolStripPanels(ToolStripPanel[] toolStripPanels, EventHandler clickEvent, int formID, EventHandler mouseActivate)
        {
            UpdateToolStripPanels(toolStripPanels, clickEvent, true, formID, mouseActivate);
        }

        /// <summary>
        /// Runs in two passes. The first clears out strips that no longer belong on a panel, and
        /// the second places or refreshes each toolbar on the panel its ToolbarPanelIndex names.
        /// </summary>
        public void UpdateToolStripPanels(ToolStripPanel[] toolStripPanels, EventHandler clickEvent, bool active, int formID, EventHandler mouseActivate)
        {
            SetImageSize();
            if (_disabledItems != null
                && _menus.Count > 0
                && MainMenu != null
                && MainMenu.ChildNodes.Length > 0)
            {
                // Strips to drop are gathered first and removed afterwards, because removing from
                // Controls while enumerating it would break the foreach.
                List<ToolStrip> deletedMenuList = new List<ToolStrip>();
                for (int i = 0; i < toolStripPanels.Length; i++)
                {
                    // Each child control of a panel is cast to ToolStrip, so the panels are
                    // expected to hold only strips.
                    foreach (ToolStrip tStrip in toolStripPanels[i].Controls)
                    {
                        CustomToolbar foundMenu = _menus.Find(delegate(CustomToolbar menu)
                        {
                            if (tStrip.Name == menu.MenuName)
                            {
                                return true;
                            }
                            return false;
                        });

                        // A strip is dropped when its name matches no toolbar or its toolbar now
                        // names a different panel. For example, a strip for a toolbar whose index
                        // moved from 0 to 1 is disposed from panel 0. The second pass then finds
                        // nothing on panel 1 and builds a new strip there.
                        if (foundMenu == null || foundMenu.ToolbarPanelIndex != i)
                        {
                            deletedMenuList.Add(tStrip);
                        }
                    }
                    foreach (ToolStrip tStrip in deletedMenuList)
                    {
                        toolStripPanels[i].Controls.Remove(tStrip);
                        tStrip.Dispose();
                    }
                    deletedMenuList.Clear();
                }
                
                foreach (CustomToolbar toolbarBase in _menus)
                {
                    toolbarBase.Locked = _locked;
                    toolbarBase.Stretch = _stretch;
                    // An index outside the array, such as 4 with only four panels, leaves that
                    // toolbar unplaced without raising an error.
                    if (toolbarBase.ToolbarPanelIndex > -1 && toolbarBase.ToolbarPanelIndex < toolStripPanels.Length)
                    {
                        ChangeStripPanelControls(toolbarBase, toolStripPanels[toolbarBase.ToolbarPanelIndex], clickEvent, _toolBarsChanged, active, formID, mouseActivate);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a context menu from a list of tool names. Each name is resolved first through the
        /// registered controls and then through MainMenu.Find, and names that resolve to nothing
        /// are skipped. The array is made for every name and trimmed at the end, so ["A","X","B"]
        /// with X unknown returns two items. The result is empty when there is no main menu.
        /// </summary>
        public ToolStripItem[] CreateContextMenuList(IList<String> contextMenuList, EventHandler clickEvent)
        {
            ToolStripItem[] theMenuList = new ToolStripItem[contextMenuList.Count];
            ToolbarToolStripItemList ctib = null;
            ToolStripItem asTSItem = null;
            CustomToolbarItem customToolbarItem;
            int index = 0;
            if (MainMenu != null)
            {
                lock (CriticalSection)
                {
                    foreach (String menuItem in contextMenuList)
                    {
                        // ctib is reset at the end of each pass, so a miss here cannot reuse the
                        // previous name's entry.
                        if (_toolbarAndToolStripItems.ContainsKey(menuItem))
                        {
                            ctib = _toolbarAndToolStripItems[menuItem];
                        }
                        if (ctib != null)
                        {
                            customToolbarItem = ctib.CustomToolbarBaseItem;
                        }
                        else
                        {
                            customToolbarItem = MainMenu.Find(menuItem);
                        }
                        if (customToolbarItem != null)
                        {
                            // Each result is a new control, which
                            // GetToolbarItemAsToolStripMenuItem also registers under its name.
                            // Later state updates therefore reach these context-menu items too.
                            asTSItem = GetToolbarItemAsToolStripMenuItem(customToolbarItem, clickEvent, MainMenu.MenuOptions);
                            if (asTSItem != null)
                            {
                                theMenuList[index] = asTSItem;
                                index++;
                            }
                        }
                        ctib = null;
                    }
                }
            }
            ToolStripItem[] toolstrips = new ToolStripItem[index];
            Array.Copy(theMenuList, toolstrips, index);
            return toolstrips;
        }

        /// <summary>
        /// Uses the same name lookup as CreateContextMenuList but returns the logical items instead
        /// of controls. Unresolved names are dropped, and the array is trimmed to the number found.
        /// </summary>
        public CustomToolbarItem[] CreateCustomToolbarItemList(IList<String> contextMenuList)
        {
            CustomToolbarItem[] theMenuList = new CustomToolbarItem[contextMenuList.Count];
            ToolbarToolStripItemList ctib = null;
            CustomToolbarItem customToolbarItem;
            int index = 0;
            if (MainMenu != null)
            {
                lock (CriticalSection)
                {
                    foreach (String menuItem in contextMenuList)
                    {
                        if (_toolbarAndToolStripItems.ContainsKey(menuItem))
                        {
                            ctib = _toolbarAndToolStripItems[menuItem];
                        }
                        if (ctib != null)
                        {
                            customToolbarItem = ctib.CustomToolbarBaseItem;
                        }
                        else
                        {
                            customToolbarItem = MainMenu.Find(menuItem);
                        }
                        if (customToolbarItem != null)
                        {
                            theMenuList[index] = customToolbarItem;
                            index++;
                        }
                        ctib = null;
                    }
                }
            }
            CustomToolbarItem[] toolstrips = new CustomToolbarItem[index];
            Array.Copy(theMenuList, toolstrips, index);
            return toolstrips;
        }
        
        private static readonly string[] _ExcludedCommands = new[]{
			"StudyForm_ApplyNextLayout",
			"StudyForm_ApplyPreviousLayout",
			"StudyForm_MoveNextZoomQuadrant",
			"StudyForm_MovePreviousZoomQuadrant",
		};
		
        /// <summary>
        /// Builds a context menu from a toolbar definition. Unlike the name-list overload there is
        /// no MainMenu.Find fallback: a child is kept only if a control is already registered under
        /// its name, or if it is a separator. A registered child is built from the registered base
        /// item, not from the child node itself.
        /// </summary>
        public ToolStripItem[] CreateContextMenuList(CustomToolbar contextMenuList, EventHandler clickEvent)
        {
            ToolStripItem[] theMenuList = new ToolStripItem[contextMenuList.ChildNodes.Length];
            ToolbarToolStripItemList ctib = null;
            ToolStripItem asTSItem = null;
            CustomToolbarItem customToolbarItem;
            int index = 0;
            if (MainMenu != null)
            {
                lock (CriticalSection)
                {
                    foreach (CustomToolbarItem menuItem in contextMenuList.ChildNodes)
                    {
                        if (_toolbarAndToolStripItems.ContainsKey(menuItem.Name))
                        {
                            ctib = _toolbarAndToolStripItems[menuItem.Name];
                        }
                        // Children [Sep, A, Z] where only A is registered give two items, a
                        // separator and A; Z is left out.
                        if (ctib != null || menuItem.Name == CustomToolbar.SEPARATOR_NAME)
                        {
                            if (ctib != null)
                            {
                                customToolbarItem = ctib.CustomToolbarBaseItem;
                            }
                            else
                            {
                                customToolbarItem = menuItem;
                            }
                            if (customToolbarItem != null)
                            {
                                asTSItem = GetToolbarItemAsToolStripMenuItem(customToolbarItem, clickEvent, MainMenu.MenuOptions);
                                if (asTSItem != null)
                                {
                                    theMenuList[index] = asTSItem;
                                    index++;
                                }
                            }
                        }

                        ctib = null;
                    }
                }
            }
            ToolStripItem[] toolstrips = new ToolStripItem[index];
            Array.Copy(theMenuList, toolstrips, index);
            return toolstrips;
        }

        /// <summary>
        /// Returns only the first child of the main menu that converts to a control (see
        /// CreateToolStripItem), or null when there is no main menu.
        /// </summary>
        public ToolStripItem GetMainMenuAsToolStripItem(EventHandler clickEvent)
        {
            SetImageSize();
            if (MainMenu != null)
            {
                return CreateToolStripItem(MainMenu, clickEvent);
            }
            return null;
        }
        /// <summary>
        /// Refreshes the main-menu child whose Name equals tsItem.Name, using the main menu's
        /// display options.
        /// </summary>
        public void UpdateMainMenu(ToolStripItem tsItem)
        {
            SetImageSize();
            lock (CriticalSection)
            {
                if (_disabledItems != null
                    && MainMenu != null
                    && MainMenu.ChildNodes.Length > 0)
                {
                    UpdateToolStripItem(MainMenu, tsItem);
                }
            }
        }

        /// <summary>
        /// Same as the overload below with active set to true.
        /// </summary>
        public void AddMainMenuToToolStripContainer(ToolStripContainer toolStripContainer, EventHandler clickEvent, int formID)
        {
            AddMainMenuToToolStripContainer(toolStripContainer, clickEvent, true, formID);
        }

        /// <summary>
        /// Places the main menu like any other toolbar, on the container panel named by its
        /// ToolbarPanelIndex. CreateToolStrip makes a MenuStrip for it because IsMainMenu is set.
        /// </summary>
        public void AddMainMenuToToolStripContainer(ToolStripContainer toolStripContainer, EventHandler clickEvent, bool active, int formID)
        {
            SetImageSize();
            lock (CriticalSection)
            {
                if ((_disabledItems != null)
                     && MainMenu != null
                    && MainMenu.ChildNodes.Length > 0)
                {
                    MainMenu.Locked = _locked;
                    MainMenu.Stretch = _stretch;
                    UpdateToolStripContainer(MainMenu, toolStripContainer, clickEvent, _toolBarsChanged, active, formID, null);
                }
            }
        }
        /// <summary>
        /// Does the same as AddMainMenuToToolStripContainer with active set to true.
        /// </summary>
        public void UpdateMainMenuOnToolStripContainer(ToolStripContainer toolStripContainer, EventHandler clickEvent, int formID)
        {
            SetImageSize();
            lock (CriticalSection)
            {
                if (_disabledItems != null
                    && MainMenu != null
                    && MainMenu.ChildNodes.Length > 0)
                {
                    MainMenu.Locked = _locked;
                    MainMenu.Stretch = _stretch;
                    UpdateToolStripContainer(MainMenu, toolStripContainer, clickEvent, _toolBarsChanged, true, formID, null);
                }
            }
        }

        /// <summary>
        /// Removes only the map entries for that form, so visibility and lock changes stop reaching
        /// its strips. The strips themselves are not disposed here, and each toolbar's entry stays
        /// even when it has no strips left.
        /// </summary>
        public void RemoveMenusForForm(int formID)
        {
            lock (CriticalSection)
            {
                foreach (ToolbarToolStripList menuWithStrip in _toolbarsAndToolStrips.Values)
                {
                    if (menuWithStrip.ToolStripMenus.ContainsKey(formID))
                    {
                        menuWithStrip.ToolStripMenus.Remove(formID);
                    }
                }
            }
        }

        /// <summary>
        /// Raised through DispatchEvent by ChangeMenu when no container was given.
        /// </summary>
        public event EventHandler MenuChanged;
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs when a strip is moved onto a panel, for example when the user drags it to another
        /// side. It records the panel index on the toolbar and sets the strip's layout for that
        /// side.
        /// </summary>
        private void MenuParentChanged(object sender, EventArgs e)
        {
            ToolStrip tsMenu = sender as ToolStrip;
            if (tsMenu != null)
            {
                lock (CriticalSection)
                {
                    CustomToolbar ctb;
                    // The dictionary indexer needs the strip's Name to be a key; CreateToolStrip
                    // registers the strip under that same name.
                    ToolbarToolStripList tbAndStrip = _toolbarsAndToolStrips[tsMenu.Name];
                    if (tsMenu.Parent != null && tbAndStrip != null)
                    {
                        ctb = tbAndStrip.CustomToolbarMenu;
                        Control toolStripPanel = tsMenu.Parent;
                        // Panels whose Tag holds an Int32 give their index straight to the
                        // toolbar, so the next UpdateToolStripPanels call finds the toolbar on the
                        // same panel.
                        if (toolStripPanel.Tag != null && toolStripPanel.Tag is Int32)
                        {
                            ctb.ToolbarPanelIndex = (Int32)toolStripPanel.Tag;
                        }
                        // Top and Bottom stack horizontally with overflow. Left and Right stack
                        // vertically without overflow. Any other dock style is treated like Top.
                        switch (toolStripPanel.Dock)
                        {
                            case DockStyle.Top:
                                {
                                    tsMenu.CanOverflow = true;
                                    tsMenu.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
                                    // Only toolbars with Auto options get a new text/image layout
                                    // for the side. The sizes and display style are copied from
                                    // the toolbar's own options, and only the orientation fields
                                    // change.
                                    if (ctb.MenuOptions.Auto)
                                    {
                                        CustomToolbars.ToolbarOptions options = new CustomToolbars.ToolbarOptions(ctb.MenuOptions.DisplayStyle,
                                                                                                   TextImageRelation.ImageBeforeText,
                                                                                                   ToolStripTextDirection.Horizontal,
                                                                                                   true);
                                        
                                        options.AutoSize = ctb.MenuOptions.AutoSize;
                                        options.ImageSize = ctb.MenuOptions.ImageSize;
                                        options.FontSize = ctb.MenuOptions.FontSize;

                                        UpdateToolStrip(ctb, tsMenu, options);
                                    }
                                    // An Int32 tag was already applied above. Without one, the
                                    // index is set to Top for this side and for the other three
                                    // docked sides as well.
                                    if (toolStripPanel.Tag != null && toolStripPanel.Tag is Int32)
                                    {
                                        break;
                                    }
                                    ctb.ToolbarPanelIndex = (Int32)ToolStripContainerLocation.Top;
                                    break;
                                }
                            case DockStyle.Bottom:
                                {
                                    tsMenu.CanOverflow = true;
                                    tsMenu.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
                                    if (ctb.MenuOptions.Auto)
                                    {
                                        CustomToolbars.ToolbarOptions options = new CustomToolbars.ToolbarOptions(ctb.MenuOptions.DisplayStyle,
                                                                                                   TextImageRelation.ImageBeforeText,
                                                                                                   ToolStripTextDirection.Horizontal,
                                                                                                   true);
                                        options.AutoSize = ctb.MenuOptions.AutoSize;
                                        options.ImageSize = ctb.MenuOptions.ImageSize;
                                        options.FontSize = ctb.MenuOptions.FontSize;
                                        UpdateToolStrip(ctb, tsMenu, options);
                                    }
                                    if (toolStripPanel.Tag != null && toolStripPanel.Tag is Int32)
                                    {
                                        break;
                                    }
                                    ctb.ToolbarPanelIndex = (Int32)ToolStripContainerLocation.Top;
                                    break;
                                }
                            case DockStyle.Left:
                                {
                                    tsMenu.CanOverflow = false;
                                    if (ctb.MenuOptions.Auto)
                                    {
                                        // On the left side, text sits above the image and reads
                                        // rotated 270 degrees.
                                        CustomToolbars.ToolbarOptions options = new CustomToolbars.ToolbarOptions(ctb.MenuOptions.DisplayStyle,
                                                                  TextImageRelation.TextAboveImage,
                                                                  ToolStripTextDirection.Vertical270,
                                                                  true);
                                        options.AutoSize = ctb.MenuOptions.AutoSize;
                                        options.ImageSize = ctb.MenuOptions.ImageSize;
                                        options.FontSize = ctb.MenuOptions.FontSize;
                                        
                                        UpdateToolStrip(ctb, tsMenu, options); 
                                    }
                                    
                                    tsMenu.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;

                                    if (toolStripPanel.Tag != null && toolStripPanel.Tag is Int32)
                                    {
                                        break;
                                    }
                                    ctb.ToolbarPanelIndex = (Int32)ToolStripContainerLocation.Top;
                                    break;
                                }
                            case DockStyle.Right:
                                {
                                    tsMenu.CanOverflow = false;
                                    if (ctb.MenuOptions.Auto)
                                    {
                                        // On the right side, the image sits above the text and the
                                        // text reads rotated 90 degrees.
                                        CustomToolbars.ToolbarOptions options = new CustomToolbars.ToolbarOptions(ctb.MenuOptions.DisplayStyle,
                                                                                                   TextImageRelation.ImageAboveText,
                                                                                                   ToolStripTextDirection.Vertical90,
                                                                                                   true);
                                        options.AutoSize = ctb.MenuOptions.AutoSize;
                                        options.ImageSize = ctb.MenuOptions.ImageSize;
                                        options.FontSize = ctb.MenuOptions.FontSize;
                                        UpdateToolStrip(ctb, tsMenu, options);
                                    }
                                    
                                    tsMenu.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;

                                    if (toolStripPanel.Tag != null && toolStripPanel.Tag is Int32)
                                    {
                                        break;
                                    }
                                    ctb.ToolbarPanelIndex = (Int32)ToolStripContainerLocation.Top;
                                    break;
                                }
                            default:
                                {
                                    tsMenu.CanOverflow = true;
                                    if (ctb.MenuOptions.Auto)
                                    {
                                        CustomToolbars.ToolbarOptions options = new CustomToolbars.ToolbarOptions(ctb.MenuOptions.DisplayStyle,
                                                                                                   TextImageRelation.ImageBeforeText,
                                                                                                   ToolStripTextDirection.Horizontal,
                                                                                                   true);
                                        options.AutoSize = ctb.MenuOptions.AutoSize;
                                        options.ImageSize = ctb.MenuOptions.ImageSize;
                                        options.FontSize = ctb.MenuOptions.FontSize;
                                        UpdateToolStrip(ctb, tsMenu, options);
                                    }
                                    tsMenu.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
                                    break;
                                }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies the strip's new position back to the toolbar. CreateToolStrip and
        /// ChangeStripPanelControls place a rebuilt strip at that saved location.
        /// </summary>
        private void MenuLocationChanged(object sender, EventArgs e)
        {
            ToolStrip tsMenu = sender as ToolStrip;
            if (tsMenu != null)
            {
                lock (CriticalSection)
                {
                    ToolbarToolStripList tbAndStrip = _toolbarsAndToolStrips[tsMenu.Name];
                    if (tbAndStrip != null)
                    {
                        tbAndStrip.CustomToolbarMenu.Location = tsMenu.Location;
                    }
                }
            }
        }
        /// <summary>
        /// Toggles a whole toolbar's visibility from the list made by CreateToolStripMenuList. The
        /// item's Text is the toolbar's MenuName, which is the key used here. The new checked state
        /// is applied to the toolbar and to its strip on every form.
        /// </summary>
        private void CustomMenu_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem tsClicked = sender as ToolStripMenuItem;
            if (tsClicked != null)
            {
                lock (CriticalSection)
                {
                    tsClicked.Checked = !tsClicked.Checked;
                    ToolbarToolStripList tbAndStrip = _toolbarsAndToolStrips[tsClicked.Text];
                    if (tbAndStrip != null)
                    {
                        tbAndStrip.CustomToolbarMenu.Visible = tsClicked.Checked;
                        foreach (ToolStrip tStrip in tbAndStrip.ToolStripMenus.Values)
                        {
                            tStrip.Visible = tsClicked.Checked;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Flips the shared lock flag and shows it on the clicked item. It notifies any
        /// OnSetLockState listener, then hides grips on every strip of every form when locked and
        /// shows them when unlocked. sender is cast with as and then used directly, so it must be a
        /// ToolStripMenuItem.
        /// </summary>
        protected override void OnLock(object sender, EventArgs e)
        {
            ToolStripMenuItem tsClicked = sender as ToolStripMenuItem;
            _locked = !_locked;
            tsClicked.Checked = _locked;
            if (OnSetLockState != null)
            {
                OnSetLockState(_locked);
            }
            lock (CriticalSection)
            {
                foreach (ToolbarToolStripList tbAndStrip in _toolbarsAndToolStrips.Values)
                {
                    foreach (ToolStrip tStrip in tbAndStrip.ToolStripMenus.Values)
                    {
                        if (_locked)
                        {
                            tStrip.GripStyle = ToolStripGripStyle.Hidden;
                        }
                        else
                        {
                            tStrip.GripStyle = ToolStripGripStyle.Visible;
                        }
                    }
                }
            }
        }
        protected override ToolStripItem[] CreateToolStripMenuList()
        {
            // The array is sized from _validMenuCount and filled with one checkable item per valid
            // toolbar, its check state taken from the toolbar's visibility.
            ToolStripItem[] theMenuList = new ToolStripItem[_validMenuCount];
            ToolStripMenuItem menuStripItem = null;
            int index = 0;
            lock (CriticalSection)
            {
                foreach (CustomToolbar ctb in _menus)
                {
                    if (ctb.Valid)
                    {
                        menuStripItem = new ToolStripMenuItem(ctb.MenuName);
                        menuStripItem.Checked = ctb.Visible;
                        menuStripItem.Click += CustomMenu_Click;
                        _customMenuClickEventHandlers.Add(menuStripItem);
                        theMenuList[index] = menuStripItem;
                        index++;
                    }
                }
            }
            return theMenuList;
        }
        private void SetImageSize()
        {
            // Measures the default menu font by creating a throwaway item. A height of 40 switches
            // to Large, while 15 leaves the current size as it is.
            if ((new ToolStripMenuItem()).Font.Height > 36)
            {
                _currentImageSize = BitmapSize.Large;
            }
        }
        /// <summary>
        /// Places or refreshes one toolbar on one panel. A strip that exists and needs no rebuild
        /// is updated in place with no layout options. Otherwise any old strip is removed and a new
        /// one is built and joined at the saved location. An invalid toolbar's strip is removed
        /// from the panel. Argument errors from the panel calls are reported and logged instead of
        /// being thrown.
        /// </summary>
        private void ChangeStripPanelControls(CustomToolbar toolbarBase, ToolStripPanel tsPanel, EventHandler clickEvent, bool toolBarsChanged, bool active,int formID, EventHandler mouseActivate)
        {
            ToolStrip tsToUpdate = null;
            try
            {
                string toolbarName = toolbarBase.MenuName;
                lock (CriticalSection)
                {
                    // After a rename the strip still carries the old name, so it is searched under
                    // OldMenuName. Once that strip is replaced, OldMenuName is cleared.
                    if(toolbarBase.OldMenuName != null)
                    {
                        toolbarName = toolbarBase.OldMenuName;
                    }
                    // Both the panel and the strip get a renderer built from the active flag.
                    tsPanel.Renderer = new ToolStripProfessionalRenderer(new CustomProfessionalColors(active));

                    foreach (Control ctl in tsPanel.Controls)
                    {
                        if (ctl.Name == toolbarName)
                        {
                            tsToUpdate = (ToolStrip)ctl;
                            break;
                        }
                    }
                    if (toolbarBase.Valid)
                    {
                        if (tsToUpdate != null
                            && !toolBarsChanged)
                        {
                            tsToUpdate.Renderer = new ToolStripProfessionalRenderer(new CustomProfessionalColors(active));
                            // Passing null options limits the update to enabled, visible, check
                            // and shortcut state; image, font and text layout are left as they
                            // are.
                            UpdateToolStrip(toolbarBase, tsToUpdate, null); 
                        }
                        else
                        {
                            if (tsToUpdate != null)
                            {
                                tsPanel.Controls.Remove(tsToUpdate);
                                toolbarBase.OldMenuName = null;
                            }
                            tsToUpdate = CreateToolStrip(toolbarBase, clickEvent, formID, mouseActivate);
                            tsToUpdate.Renderer = new ToolStripProfessionalRenderer(new CustomProfessionalColors(active));
                            // A strip with no items is never joined to the panel.
                            if (tsToUpdate.Items.Count > 0)
                            {
                                if (toolbarBase.Stretch)
                                {
                                    // When stretching, the strip's own location is moved down by
                                    // the panel's current height; a saved location of (10, 0) on a
                                    // 25-pixel panel gives (10, 25). Join still receives the
                                    // toolbar's saved location.
                                    tsToUpdate.Location = new Point(toolbarBase.Location.X, toolbarBase.Location.Y + tsPanel.Height);
                                }
                                tsPanel.Join(tsToUpdate, toolbarBase.Location);
                            }
                        }

                        // The strip's final position is written back to the toolbar so the next
                        // rebuild restores it.
                        if (tsToUpdate != null)
                        {
                            toolbarBase.Location = tsToUpdate.Location;
                        }
                    }
                    else
                    {
                        if (tsToUpdate != null)
                        {
                            tsPanel.Controls.Remove(tsToUpdate);
                        }
                    }
                }
            }
            catch (ArgumentException toolbarErr)
            {
                toolbarErr.CreateMeltavexExceptionReport(tsToUpdate, toolbarBase, tsPanel, clickEvent, toolBarsChanged, active, formID, mouseActivate);
                Logging.LogExceptionReport("ChangeStripPanelControls", toolbarErr);
            }
        }
         
        /// <summary>
        /// Picks the container panel from ToolbarPanelIndex using the ToolStripContainerLocation
        /// values. Index 3 means the bottom panel, while None (4) or any unknown value places
        /// nothing.
        /// </summary>
        private void UpdateToolStripContainer(CustomToolbar toolbarBase, ToolStripContainer theContainer, EventHandler clickEvent, bool toolBarsChanged, bool active, int formID, EventHandler mouseActivate)
        {
            lock (CriticalSection)
            {
                switch ((ToolStripContainerLocation)toolbarBase.ToolbarPanelIndex)
                {
                    case ToolStripContainerLocation.Left:
                        {
                            ChangeStripPanelControls(toolbarBase, theContainer.LeftToolStripPanel, clickEvent, toolBarsChanged, active, formID, mouseActivate);
                            break;
                        }
                    case ToolStripContainerLocation.Top:
                        {
                            ChangeStripPanelControls(toolbarBase, theContainer.TopToolStripPanel, clickEvent, toolBarsChanged, active, formID, mouseActivate);
                            break;
                        }
                    case ToolStripContainerLocation.Bottom:
                        {
                            ChangeStripPanelControls(toolbarBase, theContainer.BottomToolStripPanel, clickEvent, toolBarsChanged, active, formID, mouseActivate);
                            break;
                        }
                    case ToolStripContainerLocation.Right:
                        {
                            ChangeStripPanelControls(toolbarBase, theContainer.RightToolStripPanel, clickEvent, toolBarsChanged, active, formID, mouseActivate);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// This function will update a Form's Custom Toolbar (Strip).
        /// </summary>
        /// <param name="toolbarBase">The Toolbar that is to be updated.</param>
        /// <param name="stripToUpdate">The strip to be updated.</param>
        /// <param name="options">The display options to apply, or null.</param>
        private void UpdateToolStrip(CustomToolbar toolbarBase, ToolStrip stripToUpdate, ToolbarOptions options)
        {
            // Refreshes an existing strip in place without making controls. A strip whose Name
            // differs from MenuName, such as one still under a pre-rename name, is left untouched.
            lock (CriticalSection)
            {
                ToolStripItem tsItem = null;
                int stripIndex = 0;
                if (stripToUpdate.Name == toolbarBase.MenuName)
                {
                    if (toolbarBase.Locked)
                    {
                        stripToUpdate.GripStyle = ToolStripGripStyle.Hidden;
                        stripToUpdate.Stretch = toolbarBase.Stretch;
                    }
                    else
                    {
                        stripToUpdate.GripStyle = ToolStripGripStyle.Visible;
                    }
                    if (options != null)
                    {
                        // When no options are passed, the strip keeps its current text direction.
                        stripToUpdate.TextDirection = options.TextOrientation;
                    }
                    foreach (CustomToolbarItem ctitem in toolbarBase.ChildNodes)
                    {
                        // Children and items are paired by position, and stripIndex advances for
                        // every child while items remain, even on a tag mismatch. Children [A,
                        // Sep, B] over items [A, Sep, C] update A and the separator and skip C.
                        if (stripToUpdate.Items.Count > stripIndex)
                        {
                            tsItem = stripToUpdate.Items[stripIndex];
                            if ((string)tsItem.Tag == ctitem.Name)
                            {
                                UpdateToolStripItem(ctitem, tsItem, options);
                            }
                            stripIndex++;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a new strip for one form: a MenuStrip for the main menu, otherwise a
        /// CustomToolStrip. It registers the strip under the toolbar's MenuName for formID,
        /// replacing any earlier strip for that form without disposing it, then attaches the
        /// tracking handlers and fills it with item controls. Returns null for an invalid toolbar.
        /// </summary>
        private System.Windows.Forms.ToolStrip CreateToolStrip(CustomToolbar toolbarBase, EventHandler clickEvent, int formID, EventHandler mouseActivate)
        {
            ToolStripItem tsItem = null;
            ToolStrip tsStrip = null;
            ToolbarToolStripList tbAndStrip = null;
            lock (CriticalSection)
            {
                if (toolbarBase.Valid)
                {
                    if (toolbarBase.IsMainMenu)
                    {
                        tsStrip = new MenuStrip();
                    }
                    else
                    {
                        
                        CustomToolStrip castTSToCTS = new CustomToolStrip();
                        tsStrip = castTSToCTS;
                        // The mouse-activate handler is optional, and each one attached is logged
                        // so Dispose can detach it.
                        if (mouseActivate != null)
                        {
                            ((CustomToolStrip)tsStrip).ToolStripMouseActivate += mouseActivate;
                            _customToolStripMouseActivateHandlers.Add(new Tuple<CustomToolStrip, EventHandler>(castTSToCTS, mouseActivate));
                        }
                    }
                    if (_toolbarsAndToolStrips.ContainsKey(toolbarBase.MenuName))
                    {
                        tbAndStrip = _toolbarsAndToolStrips[toolbarBase.MenuName];
                    }
                    if (tbAndStrip == null)
                    {
                        tbAndStrip = new ToolbarToolStripList();
                        _toolbarsAndToolStrips.Add(toolbarBase.MenuName, tbAndStrip);
                    }
                    tbAndStrip.CustomToolbarMenu = toolbarBase;
                    tbAndStrip.ToolStripMenus[formID] = tsStrip;
                    // Naming the strip after the toolbar lets the event handlers and
                    // UpdateToolStrip find the toolbar again.
                    tsStrip.Name = toolbarBase.MenuName;
                    tsStrip.Visible = toolbarBase.Visible;
                    tsStrip.Location = toolbarBase.Location;
                    tsStrip.TextDirection = toolbarBase.MenuOptions.TextOrientation;
                    tsStrip.ParentChanged += new EventHandler(MenuParentChanged);
                    tsStrip.LocationChanged += new EventHandler(MenuLocationChanged);
                    tsStrip.MouseClick += CustomMenu_MouseClick;
                    _toolStripsWithHandlers.Add(tsStrip);
                    // The image area is two pixels larger than the font height; a 15-pixel font
                    // gives 17 by 17.
                    tsStrip.ImageScalingSize = new Size(tsStrip.Font.Height + 2, tsStrip.Font.Height + 2);
                    foreach (CustomToolbarItem ctitem in toolbarBase.ChildNodes)
                    {
                        // Children of ordinary toolbars refresh their base state before
                        // conversion, while main-menu children are converted as they are.
                        if (!toolbarBase.IsMainMenu)
                        {
                            ctitem.UpdateBase(true);
                        }
                        tsItem = GetToolbarItemAsToolStripMenuItem(ctitem, clickEvent, toolbarBase.MenuOptions);
                        if (tsItem != null)
                        {
                            tsStrip.Items.Add(tsItem);
                        }
                    }
                    if (toolbarBase.Locked)
                    {
                        tsStrip.GripStyle = ToolStripGripStyle.Hidden;
                        tsStrip.Stretch = toolbarBase.Stretch;
                    }
                    else
                    {
                        tsStrip.GripStyle = ToolStripGripStyle.Visible;
                    }
                }
            }
            return tsStrip;
        }

        /// <summary>
        /// Converts children in order and returns the first one that gives a control. The rest are
        /// neither converted nor refreshed, and null is returned when none converts.
        /// </summary>
        private System.Windows.Forms.ToolStripItem CreateToolStripItem(CustomToolbar toolbarBase, EventHandler clickEvent)
        {
            System.Windows.Forms.ToolStripItem tsItem = null;
            lock (CriticalSection)
            {
                foreach (CustomToolbarItem ctitem in toolbarBase.ChildNodes)
                {
                    ctitem.UpdateBase(true);
                    tsItem = GetToolbarItemAsToolStripMenuItem(ctitem, clickEvent, toolbarBase.MenuOptions);
                    if (tsItem != null)
                    {
                        return tsItem;
                    }
                }
            }
            return tsItem;
        }

        /// <summary>
        /// Turns one logical item into a control and recurses into its children. Separators get a
        /// ToolStripSeparator that is not registered. Base items become drop-down buttons when they
        /// have children and plain buttons when they do not, and all other items become menu items.
        /// Every non-separator control is registered under the item's name and set up with tag,
        /// text, tooltip, image, font, click handlers, check state and shortcut. A null name
        /// returns null.
        /// </summary>
        private ToolStripItem GetToolbarItemAsToolStripMenuItem(CustomToolbarItem ctib, EventHandler clickEvent, CustomToolbars.ToolbarOptions displayOptions)
        {
            ToolStripItem tsMenuItem = null;
            ToolStripItem tsMenuItemInner = null;
            ToolStripDropDownButton tsDropDownButton = null;
            ToolStripMenuItem tsMenuNormal = null;
            ToolStripButton tsButton = null;
			ToolbarToolStripItemList ctitiList = null;
            lock (CriticalSection)
            {
                if (ctib.Name != null)
                {
                    //Is it a separator?
                    if (ctib.Name == CustomToolbar.SEPARATOR_NAME)
                    {
                        tsMenuItem = new ToolStripSeparator();
                        tsMenuItem.Tag = CustomToolbar.SEPARATOR_NAME;
                        return tsMenuItem;
                    }

                    if (ctib.IsBase)
                    {
                        if (ctib.ChildNodes.Count() > 0)
                        {
                            tsMenuItem = new ToolStripDropDownButton();
                        }
                        else
                        {
                            tsMenuItem = new ToolStripButton();
                        }
                        ctib.UpdateBase(false);
                        
                    }
                    else
                    {
                        tsMenuItem = new ToolStripMenuItem();
                    }
                    // An item that is not Available is both hidden and disabled.
                    tsMenuItem.Enabled = ctib.Enabled && ctib.Available;
					tsMenuItem.Visible = ctib.Available;

					if (_toolbarAndToolStripItems.ContainsKey(ctib.Name))
					{
						ctitiList = _toolbarAndToolStripItems[ctib.Name];
					}
					
					// The first item registered under a name becomes the shared base item. Later
					// calls with other item objects of the same name only add their control to
					// that entry.
					if (ctitiList == null)
					{
						ctitiList = new ToolbarToolStripItemList();
						ctitiList.CustomToolbarBaseItem = ctib;
						_toolbarAndToolStripItems.Add(ctib.Name, ctitiList);
					}
					ctitiList.ToolStripItemList.Add(tsMenuItem);
					
                    tsMenuItem.Name = ctib.Name;

                    // The tag holds the item's ICommand when it has one and its name otherwise.
                    // Comparisons elsewhere that cast Tag to string rely on the name form.
                    ICommand cmd = null;
                    cmd = ctib.GetCustomObject<ICommand>();
                    if (cmd != null)
                    {
                        tsMenuItem.Tag = cmd;
                    }
                    else
                    {
                        tsMenuItem.Tag = ctib.Name;
                    }
					
                    // Missing text and tooltip are read from resources under the name and under
                    // name + "_Tooltip", and cached on the item so the next call skips the lookup.
                    if (ctib.FriendlyText == null)
                    {
                        tsMenuItem.Text = ctib.FriendlyText = _resourceManager.GetString(ctib.Name);
                    }
                    else
                    {
                        tsMenuItem.Text = ctib.FriendlyText;
                    }
					
                    if (ctib.ToolTipText == null)
                    {
                        tsMenuItem.ToolTipText = ctib.ToolTipText = _resourceManager.GetString(ctib.Name + "_Tooltip");
                    }
                    else
                    {
                        tsMenuItem.ToolTipText = ctib.ToolTipText;
                    }

                    // Auto-sized items use the default menu font and _currentImageSize, and scale
                    // their image to fit. Other items use the fixed image size and font size from
                    // the options, and do no scaling.
                    if (displayOptions.AutoSize)
                    {
                        tsMenuItem.ImageScaling = ToolStripItemImageScaling.SizeToFit;
                        tsMenuItem.Font = (new ToolStripMenuItem()).Font;
                        tsMenuItem.Image = ctib.GetImage(_currentImageSize);
                    }
                    else
                    {
                        tsMenuItem.ImageScaling = ToolStripItemImageScaling.None;
                        tsMenuItem.Image = ctib.GetImage(displayOptions.ImageSize);
                        tsMenuItem.Font = new Font(tsMenuItem.Font.FontFamily, displayOptions.FontSize);
                    }

                    // An item with no image is shown as text only, whatever display style the
                    // options ask for.
                    if (tsMenuItem.Image == null)
                    {
                        tsMenuItem.DisplayStyle = ToolStripItemDisplayStyle.Text;
                    }
                    else
                    {
                        tsMenuItem.DisplayStyle = (ToolStripItemDisplayStyle)displayOptions.DisplayStyle;
                    }
                    tsMenuItem.TextImageRelation = displayOptions.TextImageRelation;
                    

                    if (displayOptions.TextImageRelation == TextImageRelation.ImageAboveText)
                    {
                        tsMenuItem.TextAlign = ContentAlignment.BottomRight;
                    }
                    else if (displayOptions.TextImageRelation == TextImageRelation.TextAboveImage)
                    {
                        tsMenuItem.TextAlign = ContentAlignment.TopRight;
                    }

                    // Only leaf items get click handlers; items with children open their
                    // drop-downs instead. A handler passed in wins and is also stored on the item.
                    // Otherwise the item's stored handler is used, together with the base item's
                    // handler when the item has none of its own.
                    if (ctib.ChildNodes.Count() == 0)
                    {
                        if (clickEvent != null)
                        {
                            tsMenuItem.Click += clickEvent;
                            _toolStripItemsWithClickHandlers.Add(new Tuple<ToolStripItem, EventHandler>(tsMenuItem, clickEvent));
                            ctib.ClickEventHandler = clickEvent;
                        }
                        else
                        {
                            tsMenuItem.Click += ctib.ClickEventHandler;
                            _toolStripItemsWithClickHandlers.Add(new Tuple<ToolStripItem, EventHandler>(tsMenuItem, ctib.ClickEventHandler));
                            if(ctitiList.CustomToolbarBaseItem.ClickEventHandler != null && ctib.ClickEventHandler == null)
                            {
                                tsMenuItem.Click += ctitiList.CustomToolbarBaseItem.ClickEventHandler;
                                _toolStripItemsWithClickHandlers.Add(new Tuple<ToolStripItem, EventHandler>(tsMenuItem, ctitiList.CustomToolbarBaseItem.ClickEventHandler));
                            }
                        }
                    }

                    if ((tsDropDownButton = tsMenuItem as ToolStripDropDownButton) != null)
                    {
                        foreach (CustomToolbarItem innerCTI in ctib.ChildNodes)
                        {
                            tsMenuItemInner = GetToolbarItemAsToolStripMenuItem(innerCTI, clickEvent, displayOptions);
                            if (tsMenuItemInner != null)
                            {
                                tsDropDownButton.DropDownItems.Add(tsMenuItemInner);
                            }
                        }
                    }
                    else if ((tsMenuNormal = tsMenuItem as ToolStripMenuItem) != null)
                    {
                        // An item with no shortcut of its own borrows the base item's display
                        // text. Its own ShortcutKey is still None, so only that text appears.
                        // ShortcutKeys is set only for values that are defined in Shortcut: Ctrl+S
                        // passes, a plain letter such as A does not.
                        if(ctib.ShortcutKey != Keys.None || ctitiList.CustomToolbarBaseItem.ShortcutKey != Keys.None)
                        {
                            if(ctib.ShortcutKey == Keys.None && ctitiList.CustomToolbarBaseItem.ShortcutKey != Keys.None)
                            {
                                ctib.ShortcutKeyDisplayString = ctitiList.CustomToolbarBaseItem.ShortcutKeyDisplayString;
                            }
                            tsMenuNormal.ShortcutKeyDisplayString = ctib.ShortcutKeyDisplayString;
                            if(System.Enum.IsDefined(typeof(Shortcut), (Shortcut)ctib.ShortcutKey))
                            {
                                tsMenuNormal.ShortcutKeys = ctib.ShortcutKey;
                            }
                        }
                        tsMenuNormal.Checked = ctib.CheckedState;

                        // Submenu children are built with the same click handler and options, so
                        // they are registered and wired like top-level items.
                        foreach (CustomToolbarItem innerCTI in ctib.ChildNodes)
                        {
                            tsMenuItemInner = GetToolbarItemAsToolStripMenuItem(innerCTI, clickEvent, displayOptions);
                            if (tsMenuItemInner != null)
                            {
                                tsMenuNormal.DropDownItems.Add(tsMenuItemInner);
                            }
                        }
                    }
                    else if ((tsButton = tsMenuItem as ToolStripButton) != null)
                    {
                        tsButton.Checked = ctib.CheckedState;
                    }
                }
            }
            return tsMenuItem;
        }
        
        /// <summary>
        /// Refreshes one existing control. State is read from the registered base item for the
        /// name, while children are walked from the item passed in. Nothing happens unless the
        /// control's tag equals the name. Null options skip the image, font and text-layout
        /// changes.
        /// </summary>
        private void UpdateToolStripItem(CustomToolbarItem ctitem, ToolStripItem itemToUpdate, CustomToolbars.ToolbarOptions displayOptions)
        {
            int index = 0;
            ToolStripItem tsitem = null;
            ToolStripMenuItem menuItem = null;
            ToolStripButton buttonItem = null;
            ToolStripDropDownButton dropDownItem = null;
            CustomToolbarItem itemCTI = ctitem;
            lock (CriticalSection)
            {
                if (_toolbarAndToolStripItems.ContainsKey(itemCTI.Name))
                {
                    itemCTI = _toolbarAndToolStripItems[itemCTI.Name].CustomToolbarBaseItem;
                }

                if (itemCTI.Name == (string)itemToUpdate.Tag)
                {
                    itemToUpdate.Enabled = itemCTI.Enabled && itemCTI.Available;
                    itemToUpdate.Visible = itemCTI.Available;
                    if (displayOptions != null)
                    {
                        // A control without an image is forced to text-only. Otherwise it takes
                        // the options' display style. Each property is set only when it differs
                        // from the wanted value.
                        if(itemToUpdate.Image == null)
                        {
                            if (itemToUpdate.DisplayStyle != ToolStripItemDisplayStyle.Text)
                            {
                                itemToUpdate.DisplayStyle = ToolStripItemDisplayStyle.Text;
                            }
                        }
                        else if(itemToUpdate.DisplayStyle != (ToolStripItemDisplayStyle)displayOptions.DisplayStyle)
                        {
                            itemToUpdate.DisplayStyle = (ToolStripItemDisplayStyle)displayOptions.DisplayStyle;
                        }
                        if(itemToUpdate.TextImageRelation != displayOptions.TextImageRelation)
                        {
                            itemToUpdate.TextImageRelation = displayOptions.TextImageRelation;
                        }

                        if (displayOptions.TextImageRelation == TextImageRelation.ImageAboveText)
                        {
                            itemToUpdate.TextAlign = ContentAlignment.BottomRight;
                        }
                        else if (displayOptions.TextImageRelation == TextImageRelation.TextAboveImage)
                        {
                            itemToUpdate.TextAlign = ContentAlignment.TopRight;
                        }

                        if (displayOptions.AutoSize)
                        {
                            itemToUpdate.ImageScaling = ToolStripItemImageScaling.SizeToFit;
                            itemToUpdate.Font = (new ToolStripMenuItem()).Font;
                            itemToUpdate.Image = itemCTI.GetImage(_currentImageSize);
                        }
                        else
                        {
                            itemToUpdate.ImageScaling = ToolStripItemImageScaling.None;
                            itemToUpdate.Image = itemCTI.GetImage(displayOptions.ImageSize);
                            itemToUpdate.Font = new Font(itemToUpdate.Font.FontFamily, displayOptions.FontSize);
                        }
                    }

                    if ((dropDownItem = itemToUpdate as ToolStripDropDownButton) != null)
                    {
                        // Here the index advances only on a match, so a missing control does not
                        // shift the pairing: children [A, B] over drop-down items [B] skip A and
                        // update B.
                        foreach (CustomToolbarItem ctib in ctitem.ChildNodes)
                        {
                            if (index < dropDownItem.DropDownItems.Count)
                            {
                                tsitem = dropDownItem.DropDownItems[index];
                                if ((string)tsitem.Tag == ctib.Name)
                                {
                                    UpdateToolStripItem(ctib, tsitem, displayOptions);
                                    index++;
                                }
                            }
                        }
                    }
                    else if ((menuItem = itemToUpdate as ToolStripMenuItem) != null)
                    {
                        // Shortcut data comes from the item passed in and the check state from the
                        // base item. ShortcutKeys is set only when the display string changed and
                        // the key is a defined Shortcut value. An item with no shortcut has both
                        // properties cleared.
                        if (ctitem.ShortcutKey != Keys.None)
                        {
                            string displayString = ctitem.ShortcutKeyDisplayString;
                            if (displayString != menuItem.ShortcutKeyDisplayString)
                            {
                                menuItem.ShortcutKeyDisplayString = displayString;
                                if (System.Enum.IsDefined(typeof(Shortcut), (Shortcut)ctitem.ShortcutKey))
                                {
                                     menuItem.ShortcutKeys = ctitem.ShortcutKey;
                                }
                            }
                        }
                        else
                        {
                            menuItem.ShortcutKeyDisplayString = null;
                            menuItem.ShortcutKeys = Keys.None;
                        }
                        if (menuItem.Checked != itemCTI.CheckedState)
                        {
                            menuItem.Checked = itemCTI.CheckedState;
                        }
                        foreach (CustomToolbarItem ctib in ctitem.ChildNodes)
                        {
                            if (index < menuItem.DropDownItems.Count)
                            {
                                tsitem = menuItem.DropDownItems[index];
                                string tag = tsitem.Tag as string;
                                if (tag != null && tag == ctib.Name)
                                {
                                    UpdateToolStripItem(ctib, tsitem, displayOptions);
                                    index++;
                                }
                            }
                        }
                    }
                    else if ((buttonItem = itemToUpdate as ToolStripButton) != null)
                    {
                        if (buttonItem.Checked != itemCTI.CheckedState)
                        {
                            buttonItem.Checked = itemCTI.CheckedState;
                        }
                        
                    }
                }
            }
        }
        /// <summary>
        /// Matches children by Name against the control's Name, refreshes each match's base state,
        /// and applies the toolbar's menu options.
        /// </summary>
        private void UpdateToolStripItem(CustomToolbar toolbarBase, System.Windows.Forms.ToolStripItem tsItemToUpdate)
        {
            lock (CriticalSection)
            {
                foreach (CustomToolbarItem ctitem in toolbarBase.ChildNodes)
                {
                    if (ctitem.Name == tsItemToUpdate.Name)
                    {
                        ctitem.UpdateBase(true);
                        UpdateToolStripItem(ctitem, tsItemToUpdate, toolbarBase.MenuOptions);
                    }
                }
            }
        }
        #endregion
        #region Nested Classes

        /// <summary>
        /// Ties a tool name's base item to every control made for it. Each control added gets a
        /// Disposed handler that removes it from the list, so a control disposed elsewhere drops
        /// out and later updates skip it.
        /// </summary>
        private class ToolbarToolStripItemList
        {
            public CustomToolbarItem CustomToolbarBaseItem;
            public CollectionEx<ToolStripItem> ToolStripItemList;

            public ToolbarToolStripItemList()
            {
                CustomToolbarBaseItem = null;
                ToolStripItemList = new CollectionEx<ToolStripItem>();
                ToolStripItemList.ItemAdded += new CollectionEventHandler(OnItemAdded);
                ToolStripItemList.ItemRemoved += new CollectionEventHandler(OnItemRemoved);
            }
            public void UnsubscribeEvents()
            {
                // Removal works with new delegate instances because delegates for the same target
                // and method compare equal.
                ToolStripItemList.ItemAdded -= new CollectionEventHandler(OnItemAdded);
                ToolStripItemList.ItemRemoved -= new CollectionEventHandler(OnItemRemoved);
            }

            /// <summary>
            /// The index argument is not used; only the item gets the Disposed subscription.
            /// </summary>
            void OnItemAdded(Object item, uint index)
            {
                ((ToolStripItem)item).Disposed += new EventHandler(ToolStripItemDisposed);
            }

            void OnItemRemoved(Object item, uint index)
            {
                ((ToolStripItem)item).Disposed -= new EventHandler(ToolStripItemDisposed);
            }

            /// <summary>
            /// Runs when a control is disposed and removes it from the list that owns it.
            /// </summary>
            void ToolStripItemDisposed(Object sender, EventArgs e)
            {
                var item = sender as ToolStripItem;
                if (item != null)
                {
                    ToolStripItemList.Remove(item);
                }
            }
        }
        /// <summary>
        /// One toolbar with its strip on each form, keyed by form ID, so the same toolbar can be
        /// shown on several forms and visibility and lock changes reach all of them.
        /// </summary>
        private class ToolbarToolStripList
        {
            public CustomToolbar CustomToolbarMenu;
            public Dictionary<Int32,ToolStrip> ToolStripMenus;

            public ToolbarToolStripList()
            {
                CustomToolbarMenu = null;
                ToolStripMenus = new Dictionary<Int32,ToolStrip>();
            }
        }
        /// <summary>
        /// These numeric values are the ToolbarPanelIndex values; MenuParentChanged and
        /// UpdateToolStripContainer cast between the two.
        /// </summary>
        public enum ToolStripContainerLocation
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3,
            None = 4
        }
        #endregion
    }
}
