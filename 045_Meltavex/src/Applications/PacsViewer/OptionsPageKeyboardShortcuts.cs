/*
 * Lets the user edit keyboard shortcuts for two menu trees: study browser commands, picked from a
 * fixed dropdown of Shortcut values, and image window commands, captured by a keystroke text box.
 * Every edit goes to a private KeyboardPreferences copy taken in the constructor, so the live
 * preferences are untouched until OnSave. Selecting a leaf node in either tree loads that node's
 * current binding, looked up by the node's Name. A change first finds any other command holding
 * the same keys, asks before taking them from it, then removes the node's own old binding and
 * assigns the new one. OnSave swaps the copy into the application preferences and refreshes the
 * tool manager's mappings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
    public class OptionsPageKeyboardShortcuts : OptionsPage
    {
        public OptionsPageKeyboardShortcuts()
        {
            InitializeComponent();

			//
			// Clone the keyboard preferences into a temporary local so we don't make changes to
			// the real ones until OnSave is called
			//
			tempPrefs.CopyFields(App.Instance.Preferences.Keyboard);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the two group boxes and wires every event handler; positions, sizes and texts
        /// come from the resource file through ApplyResources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPageKeyboardShortcuts));
            this.browserButtonClear = new System.Windows.Forms.Button();
            this.textBoxImageWindowShortcut = new Meltavex.Pacs.PacsViewer.KeystrokeTextBox();
            this.labelImageWindowShortcut = new System.Windows.Forms.Label();
            this.comboBoxStudyBrowserShortcut = new System.Windows.Forms.ComboBox();
            this.labelStudyBrowserShortcut = new System.Windows.Forms.Label();
            this.browserTreeView = new System.Windows.Forms.TreeView();
            this.imageTreeView = new System.Windows.Forms.TreeView();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.browserGroupBox = new System.Windows.Forms.GroupBox();
            this.imageGroupBox = new System.Windows.Forms.GroupBox();
            this.imageButtonClear = new System.Windows.Forms.Button();
            this.browserGroupBox.SuspendLayout();
            this.imageGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // browserButtonClear
            // 
            resources.ApplyResources(this.browserButtonClear, "browserButtonClear");
            this.browserButtonClear.Name = "browserButtonClear";
            this.browserButtonClear.Click += new System.EventHandler(this.OnBrowserClear);
            // 
            // textBoxImageWindowShortcut
            // 
            resources.ApplyResources(this.textBoxImageWindowShortcut, "textBoxImageWindowShortcut");
            this.textBoxImageWindowShortcut.KeyCombo = System.Windows.Forms.Keys.None;
            this.textBoxImageWindowShortcut.Name = "textBoxImageWindowShortcut";
            this.textBoxImageWindowShortcut.ReadOnly = true;
			this.textBoxImageWindowShortcut.KeyComboChanged += new KeystrokeTextBox.KeyComboChangedDelegate(this.OnKeyChanged);
            // 
            // labelImageWindowShortcut
            // 
            resources.ApplyResources(this.labelImageWindowShortcut, "labelImageWindowShortcut");
            this.labelImageWindowShortcut.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelImageWindowShortcut.Name = "labelImageWindowShortcut";
            // 
            // comboBoxStudyBrowserShortcut
            // 
            resources.ApplyResources(this.comboBoxStudyBrowserShortcut, "comboBoxStudyBrowserShortcut");
            this.comboBoxStudyBrowserShortcut.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStudyBrowserShortcut.Name = "comboBoxStudyBrowserShortcut";
            this.comboBoxStudyBrowserShortcut.SelectionChangeCommitted += new System.EventHandler(this.OnComboBoxSelectionChangeCommitted);
            // 
            // labelStudyBrowserShortcut
            // 
            resources.ApplyResources(this.labelStudyBrowserShortcut, "labelStudyBrowserShortcut");
            this.labelStudyBrowserShortcut.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelStudyBrowserShortcut.Name = "labelStudyBrowserShortcut";
            // 
            // browserTreeView
            // 
            resources.ApplyResources(this.browserTreeView, "browserTreeView");
            this.browserTreeView.HideSelection = false;
            this.browserTreeView.Name = "browserTreeView";
            this.browserTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterBrowserTreeViewSelect);
            // 
            // imageTreeView
            // 
            resources.ApplyResources(this.imageTreeView, "imageTreeView");
            this.imageTreeView.HideSelection = false;
            this.imageTreeView.Name = "imageTreeView";
            this.imageTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterImageTreeViewSelect);
            // 
            // browserGroupBox
            // 
            this.browserGroupBox.Controls.Add(this.browserTreeView);
            this.browserGroupBox.Controls.Add(this.browserButtonClear);
            this.browserGroupBox.Controls.Add(this.comboBoxStudyBrowserShortcut);
            this.browserGroupBox.Controls.Add(this.labelStudyBrowserShortcut);
            this.browserGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.browserGroupBox, "browserGroupBox");
            this.browserGroupBox.Name = "browserGroupBox";
            this.browserGroupBox.TabStop = false;
            // 
            // imageGroupBox
            // 
            this.imageGroupBox.Controls.Add(this.imageButtonClear);
            this.imageGroupBox.Controls.Add(this.textBoxImageWindowShortcut);
            this.imageGroupBox.Controls.Add(this.labelImageWindowShortcut);
            this.imageGroupBox.Controls.Add(this.imageTreeView);
            this.imageGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.imageGroupBox, "imageGroupBox");
            this.imageGroupBox.Name = "imageGroupBox";
            this.imageGroupBox.TabStop = false;
            // 
            // imageButtonClear
            // 
            resources.ApplyResources(this.imageButtonClear, "imageButtonClear");
            this.imageButtonClear.Name = "imageButtonClear";
            this.imageButtonClear.Click += new System.EventHandler(this.OnImageClear);
            // 
            // OptionsPageKeyboardShortcuts
            // 
            this.Controls.Add(this.imageGroupBox);
            this.Controls.Add(this.browserGroupBox);
            this.Name = "OptionsPageKeyboardShortcuts";
            resources.ApplyResources(this, "$this");
            this.Title = global::Meltavex.Applications.PacsViewer.Strings.R_OptionsPageKeyboardShortcuts0007;
            this.Load += new System.EventHandler(this.OnLoad);
            this.SizeChanged += new System.EventHandler(this.OnSizeChanged);
            this.browserGroupBox.ResumeLayout(false);
            this.browserGroupBox.PerformLayout();
            this.imageGroupBox.ResumeLayout(false);
            this.imageGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        private void OnLoad(object sender, System.EventArgs e)
        {
            System.Windows.Forms.TreeNode[] nodes;
            KeysConverter converter = new KeysConverter();
			// Fails the page load unless the main form, its tool manager and both custom toolbar
			// preference objects exist, because the tree fill below and the friendly-name lookups
			// in the change handlers read them without further checks.
			if (App.Instance.MainForm == null || App.Instance.MainForm.ToolManager == null ||
				App.Instance.Preferences.Tool == null || App.Instance.Preferences.Tool.StudyForm_CustomToolBar == null ||
				App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar == null)
			{
				throw new Exception(global::Meltavex.Applications.PacsViewer.Strings.OptionsPageKeyboardShortcuts0001);
			}

            // Build the shortcut dropdown box contents
            foreach (Shortcut shortcut in System.Enum.GetValues(typeof(Shortcut)))
            {
                // AltF4, Del and Ins are never offered in the dropdown.
                if (shortcut == Shortcut.AltF4 || shortcut == Shortcut.Del || shortcut == Shortcut.Ins)
                {
                    continue;
                }

				// The item's display text is the converter text with a '+' inserted after each
				// modifier name, while the Shortcut value itself is kept as the item's context
				// value, which the commit handler later casts to Keys.
				string sScanCombo = converter.ConvertToString(shortcut);

				// adds a '+' after Ctrl, Alt, and Shift so the shortcut has a '+' between it and the key char
				sScanCombo = sScanCombo.Replace("Ctrl", "Ctrl+");
				sScanCombo = sScanCombo.Replace("Alt", "Alt+");
				sScanCombo = sScanCombo.Replace("Shift", "Shift+");

                comboBoxStudyBrowserShortcut.Items.Add(new ControlItem(sScanCombo, shortcut));
            }

			//
			// Fill in Study Browser Tree
			browserTreeView.BeginUpdate();
			// A null list leaves the tree empty; each node's Name is the key used for every lookup
			// in tempPrefs.
			nodes = App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.GetMainMenuAsTreeNodeList();
			if (nodes != null)
			{
				browserTreeView.Nodes.AddRange(nodes);
			}
			browserTreeView.EndUpdate();

			//
			// Fill in Image Viewer Tree
			imageTreeView.BeginUpdate();
			nodes = App.Instance.Preferences.Tool.StudyForm_CustomToolBar.GetMainMenuAsTreeNodeList();
			if (nodes != null)
			{
				imageTreeView.Nodes.AddRange(nodes);
			}
			imageTreeView.EndUpdate();            
        }


        private void OnAfterBrowserTreeViewSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            KeysConverter converter = new KeysConverter();

            // A node with children is a submenu, which takes no shortcut, so the dropdown is
            // emptied and disabled.
            if (e.Node.Nodes.Count > 0)
            {
                comboBoxStudyBrowserShortcut.SelectedIndex = -1;
                comboBoxStudyBrowserShortcut.Enabled = false;
            }
            else
            {
                // The stored keys are turned back into converter text and matched exactly against
                // the item texts; when nothing matches, FindStringExact returns -1 and the
                // dropdown shows no selection.
                comboBoxStudyBrowserShortcut.Enabled = true;
                
				//
				// Retrieve the keys assigned to the menu item
				//
                Keys keys = tempPrefs.GetStudyBrowserShortcut(e.Node.Name);

                //
                // Find the key command in the combobox, if it is in there
                //

                string sScanKey = converter.ConvertToString(keys);

                // Find the index of the key in the combo
                int index = comboBoxStudyBrowserShortcut.FindStringExact(sScanKey);

                // Select the index
                comboBoxStudyBrowserShortcut.SelectedIndex = index;
            }
        }


        private void OnAfterImageTreeViewSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // Same rule as the browser tree: submenus get no shortcut, and the box's background
            // follows the page when disabled and the tree when enabled.
            if (e.Node.Nodes.Count > 0)
            {
                // clear the KeyCombo box and disable it for sub menus
                textBoxImageWindowShortcut.KeyCombo = Keys.None;
                textBoxImageWindowShortcut.Enabled = false;
				textBoxImageWindowShortcut.BackColor = this.BackColor;
            }
            else
            {
                textBoxImageWindowShortcut.Enabled = true;
				textBoxImageWindowShortcut.BackColor = imageTreeView.BackColor;

				//
				// Retrieve the keys assigned to the menu item
				//
                textBoxImageWindowShortcut.KeyCombo = tempPrefs.GetStudyFormKeys(e.Node.Name);
            }
        }


        //
        // Remove the old key accelerator, if there is one, and then asssign the new one
        //
        private void OnComboBoxSelectionChangeCommitted(object sender, System.EventArgs e)
        {
            // Ignored unless a leaf node is selected, so a commit while a submenu or nothing is
            // selected changes no preferences.
            if (browserTreeView.SelectedNode != null && browserTreeView.SelectedNode.Nodes.Count == 0)
            {
                // if the item does not have an accelerator, we dont worry about removing it.
                // If it does have one, we check with the user to make sure they want to remove it
                // before we do.
                if (comboBoxStudyBrowserShortcut.SelectedIndex != -1)
                {
                    // The lookup returns the name of the command that already owns these keys in
                    // tempPrefs, or null when they are free.
                    Keys keys = (Keys)((ControlItem)this.comboBoxStudyBrowserShortcut.SelectedItem).contextValue;
                    string sItemName = tempPrefs.LookupItemNameForStudyBrowser(keys);

                    if (sItemName != null)
                    {
						// Reselecting the node's own shortcut needs no prompt; only a different
						// owner counts as a conflict.
						if (sItemName != this.browserTreeView.SelectedNode.Name)
						{
							string menuItemName = sItemName.ToString();
							// The prompt shows the friendly name with '&' accelerator marks
							// stripped, falling back to the raw item name when none is found.
							string friendlyName = App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.GetFriendlyName(menuItemName);

							// remove the ampersands from the command
							if (friendlyName != null)
								menuItemName = friendlyName.Replace("&", "");

							// Confirm they want to screw up someone else's menu command
							if (DialogResult.Yes != MessageBox.Show(this, string.Format(global::Meltavex.Applications.PacsViewer.Strings.OptionsPageKeyboardShortcuts0002, menuItemName), global::Meltavex.Applications.PacsViewer.Strings.OptionsPageKeyboardShortcuts0005, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
							{
								// This will retrieve the key combo text back
								System.Windows.Forms.TreeNode sel = browserTreeView.SelectedNode;
								// Setting the selection to null and back raises AfterSelect again,
								// which reloads the node's stored shortcut into the dropdown and
								// undoes the user's pick; returning here leaves tempPrefs
								// unchanged.
								browserTreeView.SelectedNode = null;
								browserTreeView.SelectedNode = sel;
								return;
							}

							//Lets kick off the other one..
							tempPrefs.RemoveStudyBrowserShortcut(sItemName);
						}
                    }
                }
				
				//
				// Remove the entries, if any, of this node
				// Each node is allowed only a single assignment
				//
				tempPrefs.RemoveStudyBrowserShortcut(browserTreeView.SelectedNode.Name);

				//
				// Add the new entry in the preferences
				//
				tempPrefs.AssignShortcutForStudyBrowser((Keys)((ControlItem)this.comboBoxStudyBrowserShortcut.SelectedItem).contextValue, browserTreeView.SelectedNode.Name);
            }
        }

        /// <summary>
        /// Called by the keystroke box; does nothing unless a leaf of the image tree is selected.
        /// </summary>
        private void OnKeyChanged(Keys keyCombo)
        {
            TreeNode sel = imageTreeView.SelectedNode;

            if (sel == null || sel.Nodes.Count > 0)
                return;

			//
			// Make sure the new key is different from the old one
			//
            if (keyCombo != Keys.None)
            {
                // Keys.None skips this conflict check, so clearing a binding never prompts.
                string sItemName = tempPrefs.LookupItemNameForStudyForm(keyCombo);
                // Item names are compared ignoring case, so the node's own current binding is not
                // treated as a conflict.
                if (sItemName != null && string.Compare(sItemName, sel.Name, true) != 0)
                {
					string menuItemName = sItemName;
					string friendlyName = App.Instance.Preferences.Tool.StudyForm_CustomToolBar.GetFriendlyName(menuItemName);

					// remove the ampersands from the command
					if (friendlyName != null)
						menuItemName = friendlyName.Replace("&", "");

                    // Confirm they want to screw up someone else's menu command
                    if (DialogResult.Yes != MessageBox.Show(this, string.Format(global::Meltavex.Applications.PacsViewer.Strings.OptionsPageKeyboardShortcuts0004, menuItemName),
						global::Meltavex.Applications.PacsViewer.Strings.OptionsPageKeyboardShortcuts0005, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        // Just set the current key combo to nothing
                        textBoxImageWindowShortcut.KeyCombo = Keys.None;
                        // On refusal the box is blanked and tempPrefs is left as it was.
                        return;
                    }

                    // Lets kick off the other one..
                    tempPrefs.RemoveStudyFormKeys(sItemName);
                }
            }

			//
			// Remove the entries, if any, for this item
			// each command can only have one accelerator key
			//
            tempPrefs.RemoveStudyFormKeys(sel.Name);

			//
			// Enter the new assignment
			//
            tempPrefs.AssignKeysForStudyForm(keyCombo, sel.Name);
        }



        /// <summary>
        /// A required virtual function for all options pages
        /// </summary>
        public override void OnSave(object sender, CancelEventArgs e)
        {
			// Until this point every edit lives only in tempPrefs; leaving the page without OnSave
			// discards them.
			App.Instance.Preferences.Keyboard = tempPrefs;
            App.Instance.MainForm.ToolManager.UpdateShortcutMappings();
        }

        /// <summary>
        /// Clears only the dropdown's displayed selection for the current node.
        /// </summary>
        private void OnBrowserClear(object sender, System.EventArgs e)
        {
            this.comboBoxStudyBrowserShortcut.SelectedIndex = -1;
        }

        /// <summary>
        /// Sets the keystroke box back to no key combination.
        /// </summary>
        private void OnImageClear(object sender, System.EventArgs e)
        {
            this.textBoxImageWindowShortcut.KeyCombo = Keys.None;
        }

		/// <summary>
		/// Handle sizechanged event to make the groupboxes located sanely
		/// </summary>
		private void OnSizeChanged(object sender, System.EventArgs e)
		{
			// Splits the page into two equal columns with a 14 pixel gap; for a 600 by 400 page
			// each box is 290 wide and 385 tall, and the image box starts at x = 304. Each size is
			// clamped at 0, so a page 15 wide gives 7 - 10 = -3, stored as 0.
			this.browserGroupBox.Height = (this.Height - 15) > 0 ? (this.Height - 15) : 0;
			this.browserGroupBox.Width = ((this.Width / 2) - 10) > 0 ? ((this.Width / 2) - 10) : 0;
			this.imageGroupBox.Left = this.browserGroupBox.Width + 14;
			this.imageGroupBox.Height = (this.Height - 15) > 0 ? (this.Height - 15) : 0;
			this.imageGroupBox.Width = ((this.Width / 2) - 10) > 0 ? ((this.Width / 2) - 10) : 0;
		}

        private Button browserButtonClear;
        private KeystrokeTextBox textBoxImageWindowShortcut;
        private System.Windows.Forms.Label labelImageWindowShortcut;
        private System.Windows.Forms.ComboBox comboBoxStudyBrowserShortcut;
        private System.Windows.Forms.Label labelStudyBrowserShortcut;
        private System.Windows.Forms.TreeView browserTreeView;
        private System.Windows.Forms.TreeView imageTreeView;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox browserGroupBox;
        private System.Windows.Forms.GroupBox imageGroupBox;
        private System.Windows.Forms.Button imageButtonClear;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Working copy of the keyboard preferences, filled by CopyFields in the constructor and
        /// handed to the application in OnSave.
        /// </summary>
        private KeyboardPreferences tempPrefs = new KeyboardPreferences(false);
    }
}
