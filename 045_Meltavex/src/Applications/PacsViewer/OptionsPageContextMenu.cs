/*
 * Lets the user edit, for each imaging modality, which items appear in the image context menu, and
 * defines a serializable list of menu item names for each modality. The page fills a modality
 * combo and an available-items tree (a separator plus the main menu nodes). It then shows the
 * current menu for the selected modality in a second tree. Switching modality first writes the
 * edited tree back into the tool preferences for the previous modality, so edits to several
 * modalities are held there until OnSave writes the one still on screen.
 * ImageControlContextMenuItems keeps one string list per modality, indexed by the modality's
 * integer value, and converts it to and from a jagged array for XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;


using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Summary description for OptionsPageContextMenu.
    /// </summary>
    public class OptionsPageContextMenu : OptionsPage
    {
        /// <summary>
        /// Handed to GetContextMenuAsTreeNodeList on every refresh of the current menu.
        /// </summary>
        IList<string> disabledMenuFeatures;                      
        /// <summary>
        /// Main menu nodes offered as available items. Stays null when there is no main form or
        /// custom toolbar, and then only the separator is offered.
        /// </summary>
        private TreeNode[] _mainMenuItems; 

        private System.Windows.Forms.Label labelModality;
        private System.Windows.Forms.ComboBox comboBoxModality;
        private MenuCustomizationControl _menuCustomizationControl;

        const string SEPARATOR_NAME = "SEPARATOR";
        /// <summary>
        /// NumFields is one past the last real modality, so it marks that no modality is loaded
        /// yet. While it holds, switching modality writes nothing back.
        /// </summary>
        Modality lastSelectedModality = Modality.NumFields;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Creates a new Context Menu options page
        /// </summary>
        public OptionsPageContextMenu()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            if ( (App.Instance.MainForm != null) && (App.Instance.Preferences.Tool.StudyForm_CustomToolBar != null) )
            {
                _mainMenuItems = App.Instance.Preferences.Tool.StudyForm_CustomToolBar.GetMainMenuAsTreeNodeList();
            }

            // Since OptionsPageContextMenu is displayed directly inside the options dialog there is no visible delay
            // while compiling the list (unlike when the user customizes the menu from the right-click popup menu itself).
            // So there's no need to do it in a thread as CustomizeToolbarsForm currently does.
            FillControls();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - don't modify
        /// code with code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPageContextMenu));
            this.labelModality = new System.Windows.Forms.Label();
            this.comboBoxModality = new System.Windows.Forms.ComboBox();
            this._menuCustomizationControl = new MenuCustomizationControl();
            this.SuspendLayout();
            // 
            // labelModality
            // 
            resources.ApplyResources(this.labelModality, "labelModality");
            this.labelModality.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelModality.Name = "labelModality";
            // 
            // comboBoxModality
            // 
            resources.ApplyResources(this.comboBoxModality, "comboBoxModality");
            this.comboBoxModality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxModality.Name = "comboBoxModality";
            this.comboBoxModality.SelectionChangeCommitted += new System.EventHandler(this.OnComboModalitySelectionChangeCommitted);
            // 
            // _menuCustomizationControl
            // 
            resources.ApplyResources(this._menuCustomizationControl, "_menuCustomizationControl");
            this._menuCustomizationControl.Name = "_menuCustomizationControl";
            // 
            // OptionsPageContextMenu
            // 
            this.Controls.Add(this.comboBoxModality);
            this.Controls.Add(this.labelModality);
            this.Controls.Add(this._menuCustomizationControl);
            this.Name = "OptionsPageContextMenu";
            resources.ApplyResources(this, "$this");
            this.Title = Strings.R_OptionsPageContextMenu0002;
            this.SizeChanged += new System.EventHandler(this.OnSizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void FillControls()
        {

            // Adds one combo entry per modality in enum order, so the combo index equals the
            // modality value carried as the item's context value.
            for (int i = 0; i < (int)Modality.NumFields; i++)
            {
                ControlItem modalitytem = new ControlItem(ModalityValues.Abbreviations[i] + " - " + ModalityValues.Descriptions[i], i, ControlItem.ItemPurpose.PermanentDataItem, false);
                comboBoxModality.Items.Add(modalitytem);
            }

            _menuCustomizationControl.AvailableItemsTree.BeginUpdate();

            // The separator node gets the fixed key SEPARATOR_NAME so it can be found by name, and
            // a localized caption for display.
            _menuCustomizationControl.AvailableItemsTree.Nodes.Add(SEPARATOR_NAME, Strings.R_CustomizeToolbarsForm0004);

            if (_mainMenuItems != null)
            {
                _menuCustomizationControl.AvailableItemsTree.Nodes.AddRange(_mainMenuItems);
            }

            _menuCustomizationControl.AvailableItemsTree.EndUpdate();

            //select first modality in combo and load from disk that modalities menu
            if (comboBoxModality.Items.Count > 0)
            {
                comboBoxModality.SelectedIndex = 0;
                Application.DoEvents(); // Important so that ToolBarForm's popup menus are already filled
                // Loads the first modality's menu as if the user had picked it. Because
                // lastSelectedModality is still NumFields, nothing is written back first.
                this.OnComboModalitySelectionChangeCommitted(null, null);
            }
		}

        /// <summary>
        /// Writes only the modality currently on screen, since the others were written when the
        /// user switched away from them. The nodes are copied into an array because the preferences
        /// take a TreeNode array.
        /// </summary>
        public override void OnSave(object sender, CancelEventArgs e)
        {
 
            if (App.Instance.MainForm.ToolManager != null)
            {
                TreeNode[] tmpArray = new TreeNode[_menuCustomizationControl.CurrentItemsTree.Nodes.Count];
                _menuCustomizationControl.CurrentItemsTree.Nodes.CopyTo(tmpArray, 0);
                App.Instance.Preferences.Tool.SetContextMenuFromTreeNodeList(tmpArray, lastSelectedModality);
            }
        }

        // Populates the list with items the custom menu for the currently selected modality
        private void RefreshListContents() 
        {
            // Clears the tree so it shows only the newly selected modality's items. DefaultList
            // receives the same nodes. When the preferences return null, the tree stays empty and
            // DefaultList keeps its previous value.
            _menuCustomizationControl.CurrentItemsTree.Nodes.Clear();    
            TreeNode[] addableToolButtons = App.Instance.Preferences.Tool.GetContextMenuAsTreeNodeList(this.lastSelectedModality, disabledMenuFeatures);

            if ( addableToolButtons != null )
            {
                _menuCustomizationControl.CurrentItemsTree.Nodes.AddRange(addableToolButtons);
                _menuCustomizationControl.DefaultList = addableToolButtons;
            }
        }

        // Updates our in-memory list of modality contexts (lastSelectedModality)
        // then refreshes the display with items relevant to the currently selected modality
        private void OnComboModalitySelectionChangeCommitted(object sender, EventArgs e)
        {
            // Persists the outgoing modality's edits before the tree is replaced; without this,
            // changes would be lost on switching.
            if ( lastSelectedModality != Modality.NumFields )
            {
                TreeNode[] tmpArray = new TreeNode[_menuCustomizationControl.CurrentItemsTree.Nodes.Count];
                _menuCustomizationControl.CurrentItemsTree.Nodes.CopyTo(tmpArray, 0);
                App.Instance.Preferences.Tool.SetContextMenuFromTreeNodeList(tmpArray, lastSelectedModality);
            }

            // Resets to the sentinel. If nothing is selected, RefreshListContents then asks for
            // NumFields and the next switch writes nothing back.
            lastSelectedModality = Modality.NumFields;
            if( comboBoxModality.SelectedIndex != -1 && comboBoxModality.SelectedItem != null )
            {
                ControlItem selectedModality = (ControlItem)comboBoxModality.SelectedItem;
                lastSelectedModality = (Modality)selectedModality.contextValue;
            }

            RefreshListContents();
            SetButtonStates();
        }

        /// <summary>
        /// Depth-first search by node Name that returns the Text of the first match, or null. Each
        /// node is tested before its children, and its whole subtree is searched before the next
        /// sibling. For example, with roots A (whose child B is named X) and C named X, the result
        /// is B's text. An empty array returns null.
        /// </summary>
        string GetMenuItemFriendlyName( string menuItemName, TreeNode[] nodesToSearch )
        {
            string result = null;

            if ( nodesToSearch.Length > 0 )
            {
                foreach ( TreeNode curNode in nodesToSearch )
                {
                    if ( curNode.Name == menuItemName )
                    {
                        result = curNode.Text;
                        break;
                    }
                    else if ( curNode.Nodes.Count > 0 )
                    {
                        // The child collection is copied to an array because the recursion takes a
                        // TreeNode array.
                        TreeNode[] tmpNodes = new TreeNode[curNode.Nodes.Count];
                        curNode.Nodes.CopyTo( tmpNodes, 0 );
                        result = GetMenuItemFriendlyName( menuItemName, tmpNodes );
                        if ( result != null )
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }

        private void SetButtonStates()
        {
        }

        #region Event Handlers
        private void OnTreeViewAfterSelect(object sender, TreeViewEventArgs e)
        {
            this.SetButtonStates();
        }

        private void OnListViewAssignedSelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetButtonStates();

        }
        #endregion

        private void OnSizeChanged(object sender, System.EventArgs e)
        {
        }
    }


    /// <summary>
    /// Serializable class that can be exchanged with other apps.
    /// </summary>
    [Serializable]
    public class ImageControlContextMenuItems
    {
        /// <summary>
        /// Starts with one empty list per modality, so every index can be used as soon as the
        /// object is built.
        /// </summary>
        public ImageControlContextMenuItems()
        {
            assignedMenuItems = new List<string>[(int)Modality.NumFields];
            for ( int i = 0; i < (int)Modality.NumFields; i++ )
            {
                assignedMenuItems[i] = new List<string>();
            }
        }

        /// <summary>
        /// Deep copy in which each list is copied element by element, so the clone can be edited
        /// independently. A null entry stays null.
        /// </summary>
        public ImageControlContextMenuItems Clone()
        {
            ImageControlContextMenuItems retVal = new ImageControlContextMenuItems();

            for ( int i = 0; i < (int)Modality.NumFields; i++ )
            {
                if ( this.assignedMenuItems[i] != null )
                {
                    retVal.assignedMenuItems[i] = new List<string>();
                    for ( int j = 0; j < this.assignedMenuItems[i].Count; j++ )
                    {
                        retVal.assignedMenuItems[i].Add( this.assignedMenuItems[i][j] );
                    }
                }
                else
                {
                    retVal.assignedMenuItems[i] = null;
                }
                
            }

            return retVal;
        }

        /// <summary>
        /// Overwrites this instance's lists, index by index, with fresh copies of source's lists.
        /// Source must have an array covering every modality.
        /// </summary>
        public void Copy( ImageControlContextMenuItems source )
        {
            for ( int i = 0; i < (int)Modality.NumFields; i++ )
            {
                if ( source.assignedMenuItems[i] == null )
                {
                    this.assignedMenuItems[i] = null; // because previously it could've been an empty list
                    continue;
                }

                this.assignedMenuItems[i] = new List<string>();
                for ( int j = 0; j < source.assignedMenuItems[i].Count; j++ )
                {
                    this.assignedMenuItems[i].Add( source.assignedMenuItems[i][j] );
                }
            }
        }

        /// <summary>
        /// Kept out of XML because XmlSerializer cannot serialize interface-typed members.
        /// AssignedMenuItemsForSerialization is the form written instead.
        /// </summary>
        [XmlIgnore]
        public IList<String>[] AssignedMenuItems
        {
            get { return assignedMenuItems; }
            set { assignedMenuItems = value; }
        }

        /// <summary>
        /// The getter turns each empty list into null and every other list into an array. The
        /// setter turns null or empty arrays back into empty lists, so a round trip keeps the
        /// contents: lists "A","B" and an empty list become ["A","B"] and null, then "A","B" and an
        /// empty list again. A null value, or one whose length is not the modality count, is
        /// ignored and the current lists are kept.
        /// </summary>
        public string[][] AssignedMenuItemsForSerialization
        {
            get
            {
                string[][] retVal = new string[(int)Modality.NumFields][];
                for ( int i = 0; i < retVal.Length; i++ )
                {
                    if ( assignedMenuItems[i].Count > 0 )
                    {
                        retVal[i] = new string[assignedMenuItems[i].Count];
                        for ( int j = 0; j < assignedMenuItems[i].Count; j++ )
                        {
                            retVal[i][j] = assignedMenuItems[i][j];
                        }
                    }
                    else
                    {
                        retVal[i] = null;
                    }
                }
                return retVal;
            }

            set
            {
                if ( value != null && value.Length == (int)Modality.NumFields )
                {
                    assignedMenuItems = new List<string>[(int)Modality.NumFields];
                    for ( int i = 0; i < assignedMenuItems.Length; i++ )
                    {
                        assignedMenuItems[i] = new List<string>();
                        if ( value[i] != null && value[i].Length > 0 )
                        {
                            for ( int j = 0; j < value[i].Length; j++ )
                            {
                                assignedMenuItems[i].Add( value[i][j] );
                            }
                        }
                    }
                }
            }
        }

        IList<String>[] assignedMenuItems;
    }

}
