/*
 * Runs a dialog for editing the custom toolbars held by a CustomToolbars object: which menu items
 * each toolbar shows and how its buttons are laid out. CustomizeToolStrips must run first; it
 * fills _newStripNodes, _btnLayoutList and the toolbar combo, which are kept index-aligned so slot
 * i of each array belongs to combo item i. Switching toolbars saves the on-screen tree and option
 * controls into the old slot and loads the new slot. Add, rename and remove keep the arrays and
 * combo in step, and OK pushes every slot to CustomToolbars before asking it to rebuild the menus.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Instrumentation;


namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    ///     The Customize Toolbars Window
    /// </summary>
    public partial class CustomizeToolbarsForm : Form
    {
        /// <summary>
        /// Points added to the form font for the large text choice; with a 9 pt form font the
        /// stored size is 17, and the medium step below gives 13.
        /// </summary>
        private const int _LargeFontSizeIncrease = 8;
        private const int _MediumFontSizeIncrease = 4;
        /// <summary>
        /// Once cleared through CanAddRemoveChangeMenus, later visibility refreshes are skipped, so
        /// the hidden buttons stay hidden.
        /// </summary>
        private bool _canAddRemoveChangeMenus = true;
        /// <summary>
        /// Slot whose settings are currently in the controls; it is the one saved on a selection
        /// change or on OK.
        /// </summary>
        private int _selectedIndex;
        private const string SEPARATOR_NAME = "SEPARATOR";
        private TreeNode[][] _newStripNodes;
        private CustomToolbars.ToolbarOptions[] _btnLayoutList;
        private CustomizeNewToolbarForm _newMenuItemForm;
        private int _maxToolStrips;
        private readonly CustomToolbars _customMenus;
        /// <summary>
        /// Non-null only while the dialog opened by the edit button is showing, which tells
        /// CustomizeMenuOkClick to rename instead of add.
        /// </summary>
        private string _oldMenuName;

        public CustomizeToolbarsForm(CustomToolbars theMenus)
        {
            _customMenus = theMenus;
            _maxToolStrips = _customMenus.MaxMenus;

            InitializeComponent();

            newToolbarButton.Visible = _maxToolStrips > _customMenus.ValidMenuCount;
            removeToolbarBtn.Visible = _customMenus.ValidMenuCount > 0;
            _newMenuItemForm = new CustomizeNewToolbarForm();
        }

        /// <summary>
        /// Setting false hides new, remove and edit; setting true only records the flag and shows
        /// nothing by itself.
        /// </summary>
        public bool CanAddRemoveChangeMenus
        {
            set
            {
                _canAddRemoveChangeMenus = value;

                if(!_canAddRemoveChangeMenus)
                {
                    newToolbarButton.Visible = false;
                    removeToolbarBtn.Visible = false;
                    editToolbarBtn.Visible = false;
                }
            }
        }

        /// <summary>
        ///     The cancel button is pressed
        /// </summary>
        /// <param name = "sender">the sender</param>
        /// <param name = "e">the event</param>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            _customMenus.RemoveNewMenus();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        ///     sets the ToolStrip Data
        /// </summary>
        /// <param name = "index">the index </param>
        private void SetToolStripData(int index)
        {
            // Nodes are copied out and the tree cleared, so they can be added to the tree again
            // when this toolbar is reselected; a TreeNode already in a tree cannot be added to
            // another collection.
            _newStripNodes[index] = new TreeNode[_menuCustomizationControl.CurrentItemsTree.Nodes.Count];
            _menuCustomizationControl.CurrentItemsTree.Nodes.CopyTo(_newStripNodes[index], 0);
            _menuCustomizationControl.CurrentItemsTree.Nodes.Clear();

            // Combo positions are one below the enum values: position 0 stores 1, and orientation
            // positions 0, 1, 2 become Horizontal, Vertical90 and Vertical270.
            _btnLayoutList[index].DisplayStyle = (CustomToolbars.DisplayStyleEnum)(btnLayoutDropDown.SelectedIndex + 1);
            _btnLayoutList[index].TextOrientation = (ToolStripTextDirection)(textOrientationDropDown.SelectedIndex + 1);

            // Positions 0 to 4 map to Overlay, ImageAboveText, TextAboveImage, TextBeforeImage and
            // ImageBeforeText, whose values are 0, 1, 2, 8 and 4; only position 3 cannot be cast
            // directly.
            if(imageTextRelationDropDown.SelectedIndex == 3)
            {
                _btnLayoutList[index].TextImageRelation = TextImageRelation.TextBeforeImage;
            } else
            {
                _btnLayoutList[index].TextImageRelation = (TextImageRelation)imageTextRelationDropDown.SelectedIndex;
            }
            _btnLayoutList[index].Auto = autoOptions.Checked;
            _btnLayoutList[index].AutoSize = _autoSize.Checked;

            // Matching is by displayed text against resource strings, so both size combos need a
            // selection; the 0005 entry means large.
            _btnLayoutList[index].ImageSize = BitmapSize.Small;
            if(_imageSize.SelectedItem.ToString() == Strings.R_CustomizeToolbarsForm0005)
            {
                _btnLayoutList[index].ImageSize = BitmapSize.Large;
            }

            // Stored size is the form font plus an offset: 0005 adds the large step, 0007 the
            // medium step, anything else keeps the plain form size.
            _btnLayoutList[index].FontSize = this.Font.Size;
            if(_textSize.SelectedItem.ToString() == Strings.R_CustomizeToolbarsForm0005)
            {
                _btnLayoutList[index].FontSize = this.Font.Size + _LargeFontSizeIncrease;
            } else if(_textSize.SelectedItem.ToString() == Strings.R_CustomizeToolbarsForm0007)
            {
                _btnLayoutList[index].FontSize = this.Font.Size + _MediumFontSizeIncrease;
            }
        }

        /// <summary>
        ///     Sets the Forms data
        /// </summary>
        /// <param name = "index">the index</param>
        private void SetFormData(int index)
        {
            _selectedIndex = index;
            // A newly added toolbar has a null slot, replaced here by an empty array before it
            // reaches AddRange and DefaultList.
            if(_newStripNodes[_selectedIndex] == null)
            {
                _newStripNodes[_selectedIndex] = new TreeNode[0];
            }
            _menuCustomizationControl.CurrentItemsTree.Nodes.AddRange(_newStripNodes[_selectedIndex]);
            _menuCustomizationControl.DefaultList = _newStripNodes[_selectedIndex];
            btnLayoutDropDown.SelectedIndex = (int)_btnLayoutList[_selectedIndex].DisplayStyle - 1;
            textOrientationDropDown.SelectedIndex = (int)_btnLayoutList[_selectedIndex].TextOrientation - 1;
            if(_btnLayoutList[_selectedIndex].TextImageRelation == TextImageRelation.TextBeforeImage)
            {
                imageTextRelationDropDown.SelectedIndex = 3;
            }
            else
            {
                imageTextRelationDropDown.SelectedIndex = (int)_btnLayoutList[_selectedIndex].TextImageRelation;
            }

            autoOptions.Checked = _btnLayoutList[_selectedIndex].Auto;
            _autoSize.Checked = _btnLayoutList[_selectedIndex].AutoSize;
            _imageSize.SelectedItem = Strings.R_CustomizeToolbarsForm0006;
            if (_btnLayoutList[_selectedIndex].ImageSize == BitmapSize.Large)
            {
                _imageSize.SelectedItem = Strings.R_CustomizeToolbarsForm0005;
            }

            _textSize.SelectedItem = Strings.R_CustomizeToolbarsForm0006;
            // Text size is recovered by thresholds against the current form font: with 9 pt, a
            // stored 17 exceeds 13 and shows as large, 13 exceeds only 9 and shows as medium, and
            // 9 keeps 0006.
            if (_btnLayoutList[_selectedIndex].FontSize > this.Font.Size + _MediumFontSizeIncrease)
            {
                _textSize.SelectedItem = Strings.R_CustomizeToolbarsForm0005;
            } else if (_btnLayoutList[_selectedIndex].FontSize > this.Font.Size)
            {
                _textSize.SelectedItem = Strings.R_CustomizeToolbarsForm0007;
            }
        }

        /// <summary>
        ///     Selected Menu is changed
        /// </summary>
        /// <param name = "sender">the sender</param>
        /// <param name = "e">the event</param>
        private void ToolbarComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Saving must precede SetFormData, which overwrites _selectedIndex and fills the tree
            // with the next toolbar's nodes; a _selectedIndex not below the array length skips the
            // save.
            if (_selectedIndex < _newStripNodes.Length)
            {
                SetToolStripData(_selectedIndex);
            }
            SetFormData(toolbarComboBox.SelectedIndex);
            // The available list is rebuilt on each switch from the main menu.
            UpdateAvailableItems();
        }

        /// <summary>
        ///     The ok button is pressed and accepted
        /// </summary>
        /// <param name = "sender">the sender</param>
        /// <param name = "e">the event</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OkButton_Click(object sender, EventArgs e)
        {
            // Declared outside the try so the catch can log which slot was being written; a
            // failure while saving the current toolbar logs 0.
            int i = 0;
            try
            {
                if (_selectedIndex < _newStripNodes.Length)
                {
                    SetToolStripData(_selectedIndex);
                }
                // Combo item i names slot i of both arrays, relying on add and remove keeping all
                // three in the same order.
                for (i = 0; i < _newStripNodes.Length; i++)
                {
                    _customMenus.UpdateChild((string)toolbarComboBox.Items[i], _newStripNodes[i], _btnLayoutList[i]);
                }
                _customMenus.ToolBarsChanged = true;
                _customMenus.ChangeMenu();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception caughtException)
            {
                // Errors are reported and logged with both indexes and are not rethrown.
                caughtException.CreateMeltavexExceptionReport(_customMenus, _newStripNodes, _btnLayoutList, toolbarComboBox);
                var context = new Logging.Context();
                context.Add("_selectedIndex", _selectedIndex.ToString());
                context.Add("IndexOnError", i.ToString());

                Logging.LogExceptionReport("CustomizeToolbarsForm.OkButton_Click", caughtException, null, context);
            }
        }

        /// <summary>
        ///     Creates a new menu and adds it to the list of available menu's
        /// </summary>
        /// <param name = "sender">the sender</param>
        /// <param name = "e">the event</param>
        private void NewToolbarButton_Click(object sender, EventArgs e)
        {
            if (_newMenuItemForm == null || _newMenuItemForm.IsDisposed)
            {
                _newMenuItemForm = new CustomizeNewToolbarForm();
            }

            // Clearing stops an earlier name from prefilling the box; _oldMenuName is null here,
            // so an accepted name takes the add path.
            _newMenuItemForm.MenuName = string.Empty;
            if (_newMenuItemForm.ShowDialog() == DialogResult.OK)
            {
                CustomizeMenuOkClick(_newMenuItemForm.MenuName);
            }
        }

        /// <summary>
        ///     Removes the Menu and it's property settings from the Viewer
        /// </summary>
        /// <param name = "sender">the sender</param>
        /// <param name = "e">the event</param>
        private void RemoveToolbarBtn_Click(object sender, EventArgs e)
        {
            int j = 0;

            // The model is updated first; the loop then copies every slot except the selected one,
            // with j as the destination, so with three toolbars and position 1 selected, slots 0
            // and 2 become 0 and 1.
            _customMenus.RemoveMenu((string)toolbarComboBox.SelectedItem);
            var tempStrips = new TreeNode[_newStripNodes.Length - 1][];
            var tempLayouts = new CustomToolbars.ToolbarOptions[Math.Max(_btnLayoutList.Length - 1, 0)];
            for (int i = 0; i < _newStripNodes.Length; i++)
            {
                if (i != toolbarComboBox.SelectedIndex)
                {
                    tempStrips[j] = _newStripNodes[i];
                    if (i < _btnLayoutList.Length && j < tempLayouts.Length)
                    {
                        tempLayouts[j] = _btnLayoutList[i];
                    }
                    j++;
                }
            }
            _newStripNodes = tempStrips;
            _btnLayoutList = tempLayouts;
            toolbarComboBox.Items.Remove(toolbarComboBox.SelectedItem);
            // The tree is cleared without saving, so edits shown for the removed toolbar are
            // dropped.
            _menuCustomizationControl.CurrentItemsTree.Nodes.Clear();
            if (_canAddRemoveChangeMenus)
            {
                newToolbarButton.Visible = _maxToolStrips > _customMenus.ValidMenuCount;
                removeToolbarBtn.Visible = _customMenus.ValidMenuCount > 0;
            }
        }


        /// <summary>
        ///     On the Options Tab enables the ToolbarLayout groupbox if the CheckBox is not checked
        /// </summary>
        /// <param name = "sender">the sender</param>
        /// <param name = "e">the event</param>
        private void autoOptions_CheckedChanged(object sender, EventArgs e)
        {
            // Checked means automatic layout, so the manual layout group is disabled; this also
            // runs when SetFormData changes Checked.
            toolbarLayout.Enabled = !autoOptions.Checked;
        }

        /// <summary>
        ///     On the Options Tab enables the Toolbar Image and Text size groupbox if the CheckBox is not checked
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the event</param>
        private void _autoSize_CheckedChanged(object sender, EventArgs e)
        {
            _gbImageTextSize.Enabled = !_autoSize.Checked;
        }

        /// <summary>
        ///     Edits the Name of the Menu
        /// </summary>
        /// <param name = "sender">the sender</param>
        /// <param name = "e">the event</param>
        private void editToolbarBtn_Click(object sender, EventArgs e)
        {
            // Storing the current name puts CustomizeMenuOkClick in rename mode; it is reset to
            // null afterwards, accepted or not, so a later new-toolbar click adds.
            _oldMenuName = (string)toolbarComboBox.Items[toolbarComboBox.SelectedIndex];
            if (_newMenuItemForm == null || _newMenuItemForm.IsDisposed)
            {
                _newMenuItemForm = new CustomizeNewToolbarForm();
            }
            _newMenuItemForm.MenuName = _oldMenuName;
            if (_newMenuItemForm.ShowDialog() == DialogResult.OK)
            {
                CustomizeMenuOkClick(_newMenuItemForm.MenuName);
            }
            _oldMenuName = null;
        }

        /// <summary>
        ///     Handles the click of the OK button
        /// </summary>
        /// <param name = "newMenuName">the name of the new menu</param>
        private void CustomizeMenuOkClick(string newMenuName)
        {
            var tempStrips = new TreeNode[_newStripNodes.Length + 1][];
            var tempLayouts = new CustomToolbars.ToolbarOptions[_btnLayoutList.Length + 1];

            if (newMenuName != null)
            {
                if (_oldMenuName != null)
                {
                    // Renaming keeps the item at the same position, so the arrays need no change.
                    toolbarComboBox.Items[toolbarComboBox.SelectedIndex] = newMenuName;
                    _customMenus.UpdateMenuName(newMenuName, _oldMenuName);
                }
                else if (_customMenus.Add(newMenuName))
                {
                    // Arrays must grow before SelectedItem is set, because that assignment raises
                    // SelectedIndexChanged, which saves the previous toolbar and loads the new
                    // last slot.
                    toolbarComboBox.Items.Add(newMenuName);

                    _newStripNodes.CopyTo(tempStrips, 0);
                    _newStripNodes = tempStrips;
                    _btnLayoutList.CopyTo(tempLayouts, 0);
                    _btnLayoutList = tempLayouts;
                    // The node slot is left null for SetFormData to replace; only the layout slot
                    // gets a fresh ToolbarOptions.
                    _btnLayoutList[_btnLayoutList.Length - 1] = new CustomToolbars.ToolbarOptions();

                    toolbarComboBox.SelectedItem = newMenuName;
                    _selectedIndex = toolbarComboBox.SelectedIndex;
                }
                else
                {
                    MessageBox.Show(Strings.R_CustomizeToolbarsForm0001);
                }
            }
            if (_canAddRemoveChangeMenus)
            {
                newToolbarButton.Visible = _maxToolStrips > _customMenus.ValidMenuCount;
                removeToolbarBtn.Visible = _customMenus.ValidMenuCount > 0;
            }
        }

        /// <summary>
        ///     Updates the Available Items
        /// </summary>
        public void UpdateAvailableItems()
        {
            // The separator entry, keyed by SEPARATOR_NAME, always comes first, ahead of the main
            // menu's nodes.
            _menuCustomizationControl.AvailableItemsTree.Nodes.Clear();
            _menuCustomizationControl.AvailableItemsTree.Nodes.Add(SEPARATOR_NAME, Strings.R_CustomizeToolbarsForm0004);
            _menuCustomizationControl.AvailableItemsTree.Nodes.AddRange(_customMenus.GetMainMenuAsTreeNodeList());
        }

        /// <summary>
        ///     Updates the CurrentItems
        /// </summary>
        public void UpdateCurrentItems(TreeNode[] currentNodes)
        {
            _menuCustomizationControl.CurrentItemsTree.Nodes.AddRange(currentNodes);
            _menuCustomizationControl.DefaultList = currentNodes;
        }

        /// <summary>
        ///     Customizes the Tool strips
        /// </summary>
        public void CustomizeToolStrips()
        {
            // Must run before the combo raises a selection change, since the handler reads
            // _newStripNodes; _selectedIndex is seeded with MaxMenus before the arrays and combo
            // are filled.
            _selectedIndex = _customMenus.MaxMenus;
            _customMenus.UpdateCustomizeMenuForm(out _newStripNodes, toolbarComboBox, out _btnLayoutList);
        }
    }
}
