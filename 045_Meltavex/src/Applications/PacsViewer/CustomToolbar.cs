/*
 * Holds one named toolbar or menu as a tree of CustomToolbarItem nodes and converts it between
 * three shapes: WinForms TreeNode arrays for editing, the item tree itself, and CommandItem lists
 * sent to the study browser through StudyBrowserIncomingMediator. SetChildren rebuilds the tree
 * from edited TreeNodes, copying each entry's settings from a reference toolbar found by name, and
 * CreateTreeNodeList goes the other way. Feature sets, shortcuts and removals are pushed down the
 * tree by recursion into the items. Once Invalidate is called, SetChildren, AddChild and
 * CreateTreeNodeList stop touching the children.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.WPFCommon.MediatorBase.MessageDataTypes.Menus;
using Meltavex.Pacs.WPFCommon.Models;

namespace Meltavex.Applications.PacsViewer {

	public class CustomToolbar : Model {
		/// <summary>
		/// Reserved entry name that AddChild accepts even when the reference toolbar has no entry
		/// by that name.
		/// </summary>
		public static readonly string SEPARATOR_NAME = "SEPARATOR";
		/// <summary>
		/// Cleared only by Invalidate; while false the tree is frozen and CreateTreeNodeList
		/// returns an empty array.
		/// </summary>
		protected bool _valid = true;
		protected bool _locked;
		/// <summary>
		/// Stays true until children are assigned, set from TreeNodes, or the toolbar is
		/// invalidated.
		/// </summary>
		protected bool _isNew = true;
		protected bool _stretch;
		protected bool _isMainMenu;
		protected bool _visible = true;
		protected string _menuName;
		protected string _oldMenuName;
		protected int _toolbarPanelIndex;
		protected CustomToolbars.ToolbarOptions _menuOptions = new CustomToolbars.ToolbarOptions(CustomToolbars.DisplayStyleEnum.ImageAndText, TextImageRelation.ImageBeforeText, ToolStripTextDirection.Horizontal, true);
		protected Point _location;
		/// <summary>
		/// Created lazily through InternalChildNodes, so it is null until first used and again
		/// after Dispose.
		/// </summary>
		protected List<CustomToolbarItem> _childNodes;
	    protected ResourceManager _resourceManager;

		public CustomToolbar() {
			_menuName = null;

            // Looks up the embedded resource named from this class's namespace plus
            // "StudyForm_MainMenu"; GetFriendlyName uses it when an entry has no FriendlyText.
            _resourceManager = new ResourceManager(string.Format("{0}.{1}_MainMenu", typeof(CustomToolbar).Namespace, "StudyForm"), Assembly.GetExecutingAssembly());
		}

		public CustomToolbar(string name, bool stretch) {
			_menuName = name;
			_stretch = stretch;
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Each child disposes its own subtree, so the whole tree is released from here.
				if (_childNodes != null) {
					foreach (var item in _childNodes) {
						item.Dispose();
					}
					_childNodes.Clear();
					_childNodes = null;
				}
				_menuOptions = null;
			}
			base.Dispose(disposing);
		}

		public bool Valid {
			get { return _valid; }
		}

		public string MenuName {
			get {
				return _menuName;
			}
			set {
				// Records only the name held before the first change: "A" set to "B" then "C"
				// leaves OldMenuName "A". If the name was null, the next set records again.
				if (_oldMenuName == null) {
					_oldMenuName = _menuName;
				}
				_menuName = value;
			}
		}

		public Point Location {
			get { return _location; }
			set { _location = value; }
		}

		public bool Visible {
			get { return _visible; }
			set { _visible = value; }
		}

		public CustomToolbarItem[] ChildNodes {
			get {
				return InternalChildNodes.ToArray();
			}
			// Appends to the existing children rather than replacing them.
			set {
                InternalChildNodes.AddRange(value);
                _isNew = false;
			}
		}

		public bool IsNew {
			get { return _isNew; }
		}

		public int ToolbarPanelIndex {
			get { return _toolbarPanelIndex; }
			set { _toolbarPanelIndex = value; }
		}

		public CustomToolbars.ToolbarOptions MenuOptions {
			get { return _menuOptions; }
			set {
                _menuOptions = value;
                // Only the toolbar with this exact name forwards its new appearance to the study
                // browser.
                if (_menuName == "CustomBrowserBar") {
                   StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.SetToolbarAppearance, _menuOptions.ToToolbarAppearanceObject(), true);
                }
            }

		}

		/// <summary>
		/// Properties marked XmlIgnore are left out when XmlSerializer writes the toolbar.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool Stretch {
			get { return _stretch; }
			set { _stretch = value; }
		}

		[System.Xml.Serialization.XmlIgnore]
		public string OldMenuName {
			get { return _oldMenuName; }
			set { _oldMenuName = value; }
		}

		[System.Xml.Serialization.XmlIgnore]
		public bool Locked {
			get { return _locked; }
			set { _locked = value; }
		}

		[System.Xml.Serialization.XmlIgnore]
		public bool IsMainMenu {
			get { return _isMainMenu; }
			set { _isMainMenu = value; }
		}

		List<CustomToolbarItem> InternalChildNodes {
			get {
				if (_childNodes == null) {
					_childNodes = new List<CustomToolbarItem>();
				}
				return _childNodes;
			}
		}

		internal void InsertChild(CustomToolbarItem item, int index) {
			InternalChildNodes.Insert(index, item);
		}

		/// <summary>
		/// Checks the top level first, then searches each child's subtree in order and stops at the
		/// first one that reports a removal; an item found nowhere leaves the tree unchanged.
		/// </summary>
		internal void RemoveDescendent(CustomToolbarItem currentItem) {
			if (InternalChildNodes.Contains(currentItem)) {
				InternalChildNodes.Remove(currentItem);
				return;
			}
			foreach (var item in InternalChildNodes) {
				if (item.RemoveDescendent(currentItem)) {
					return;
				}
			}
		}

		public void SetLockState(bool lockState) {
			Locked = lockState;
		}

		public void EnforceFeatureSet(IList<string> disabledItems, CustomToolbar availableItemsBase) {
			foreach (var item in InternalChildNodes) {
				item.EnforceFeatureSet(disabledItems, availableItemsBase);
			}
		}

		public void Invalidate() {
			// Also clears IsNew, so an invalidated toolbar never reports itself as new.
			_valid = false;
			_isNew = false;
		}

		public void UpdateShortCuts(Dictionary<string, Keys> shortcutsDictionary) {
			foreach (var item in InternalChildNodes) {
				item.UpdateShortCut(shortcutsDictionary);
			}
		}

		public void ClearShortCuts() {
			foreach (var item in InternalChildNodes) {
				item.ClearShortCut();
			}
		}

		/// <summary>
		/// Discards and disposes the current children, then rebuilds them in the order of the given
		/// nodes, recursing into each node's sub-nodes. Nodes that AddChild rejects, and their
		/// sub-nodes, are dropped.
		/// </summary>
		public void SetChildren(IEnumerable<TreeNode> children, CustomToolbar availableItems) {
			TreeNode[] kids = null;
			if (Valid) {
				foreach (var item in InternalChildNodes) {
					item.Dispose();
				}
				InternalChildNodes.Clear();
				foreach (var nextTreeNode in children) {
					int index = AddChild(nextTreeNode.Name, availableItems);
					if (index > -1) {
						if (nextTreeNode.Nodes != null && nextTreeNode.Nodes.Count > 0) {
							kids = new TreeNode[nextTreeNode.Nodes.Count];
							nextTreeNode.Nodes.CopyTo(kids, 0);
							// AddChild returned the new child's position, so its sub-nodes go to
							// that exact child.
							InternalChildNodes[index].SetChildren(kids, availableItems);
						}
					}
				}
			}
			// Runs even when the toolbar is invalid and nothing was rebuilt.
			_isNew = false;
		}


		/// <summary>
		/// Depth-first pre-order search by exact (ordinal) name; a match at the top level wins over
		/// one inside an earlier sibling's subtree, and null is returned when nothing matches.
		/// </summary>
		public CustomToolbarItem Find(string itemToFind) {
			CustomToolbarItem found = null;
			foreach (var item in InternalChildNodes) {
				if (item.Name == itemToFind) {
					return item;
				}
				found = item.Find(itemToFind);
				if (found != null) {
					return found;
				}
			}
			return found;
		}

        public TreeNode[] CreateTreeNodeList(ResourceManager resourceManager) {
			TreeNode toAdd = null;
			TreeNode[] tempTree = null;
			TreeNode[] treeArray = null;
			int index = 0;
			if (Valid) {
				// Sized for every child, then trimmed: with 5 children of which 2 return null, the
				// result holds the other 3 in order.
				tempTree = new TreeNode[InternalChildNodes.Count];
				foreach (var item in InternalChildNodes) {
                    toAdd = item.GetToolbarItemAsTreeNode(resourceManager);
					if (toAdd != null) {
						tempTree[index] = toAdd;
						index++;
					}
				}
				treeArray = new TreeNode[index];
				Array.Copy(tempTree, treeArray, index);
			}
			else {
				treeArray = new TreeNode[0];
			}
			return treeArray;
		}

		/// <summary>
		/// Returns the new child's index, or -1 when the toolbar is invalid or the name is neither
		/// found in the reference toolbar nor SEPARATOR_NAME. Settings are copied from the first
		/// reference entry with that name anywhere in its tree.
		/// </summary>
		int AddChild(string childName, CustomToolbar baseItemList) {
			int index = -1;
            CustomToolbarItem baseItem = null;
            if (baseItemList != null) {
                baseItem = baseItemList.Find(childName);
            }
			if (Valid) {
				CustomToolbarItem child = new CustomToolbarItem(childName);
                if (baseItem != null) {
                    child.HasCheckedImage = baseItem.HasCheckedImage;
                    child.FriendlyText = baseItem.FriendlyText;
                    child.ToolTipText = baseItem.ToolTipText;
                    child.ShortcutKeyDisplayString = baseItem.ShortcutKeyDisplayString;
                    child.ShortcutKey = baseItem.ShortcutKey;
                    child.Enabled = baseItem.Enabled;
                    child.Available = baseItem.Available;
                    child.CheckedState = baseItem.CheckedState;
                    child.ClickEventHandler = baseItem.ClickEventHandler;
					InternalChildNodes.Add(child);

				}
				else if (childName == SEPARATOR_NAME) {
					InternalChildNodes.Add(child);
				}
				// IndexOf finds nothing when the child was not added, giving the -1 result.
				index = InternalChildNodes.IndexOf(child);
			}
			return index;
		}

        public void ConvertToStudyBrowserViewMenu(CustomToolStripToolbars mainToolbar) {
			var commands = ConvertToStudyBrowserViewCommands(mainToolbar);

            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.SetStudyBrowserMenu, new CommandItems { Commands = commands }, true);
        }

        public void ConvertToStudyBrowserViewToolbar(CustomToolStripToolbars mainToolbar) {
            var commands = ConvertToStudyBrowserViewCommands(mainToolbar);

            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.SetStudyBrowserToolbar, new CommandItems { Commands = commands }, true);
        }

        /// <summary>
        /// Builds one CommandItem per top-level entry not in the application's disabled list,
        /// recursing into children. '&amp;' access-key markers become '_', the WPF access-key
        /// prefix, and the gesture text is empty when no shortcut is set.
        /// </summary>
        private List<CommandItem> ConvertToStudyBrowserViewCommands(CustomToolStripToolbars mainToolbar) {
            var disabledCommands = App.Instance.DisabledCommands;
            var commands = ChildNodes.Where(customToolbarItem => !disabledCommands.Contains(customToolbarItem.Name)).Select(
                    customToolbarItem =>
                    new CommandItem {
                        CommandIdentifier = customToolbarItem.Name,
                        GestureText = (customToolbarItem.ShortcutKey == Keys.None) ? string.Empty : customToolbarItem.ShortcutKeyDisplayString,
                        DisplayText = !string.IsNullOrEmpty(customToolbarItem.FriendlyText) ? customToolbarItem.FriendlyText.Replace('&', '_') : null,
                        ChildrenCommands = customToolbarItem.ConvertChildNodesToStudyBrowserMenu(mainToolbar, disabledCommands),
                        IsChecked = customToolbarItem.CheckedState
                    })
               .ToList();
			MakeHangingProtocolMenuItemsUnique(commands);
			return commands;
		}

		public CommandItems ConvertToCommandItems(CustomToolStripToolbars mainToolbar) {
			var commands = ConvertToOrbitalMenuCommands(mainToolbar);

			return new CommandItems { Commands = commands };
		}

		/// <summary>
		/// Like the study-browser conversion but takes display text from GetFriendlyName, so
		/// entries without FriendlyText fall back to resource text, and it does not set IsChecked.
		/// </summary>
		private List<CommandItem> ConvertToOrbitalMenuCommands(CustomToolStripToolbars mainToolbar) {
			var disabledCommands = App.Instance.DisabledCommands;
			var commands = ChildNodes.Where(customToolbarItem => !disabledCommands.Contains(customToolbarItem.Name)).Select(
					customToolbarItem =>
					new CommandItem {
	                    CommandIdentifier = customToolbarItem.Name, 
						GestureText = (customToolbarItem.ShortcutKey == Keys.None) ? string.Empty : customToolbarItem.ShortcutKeyDisplayString, 
						DisplayText = !string.IsNullOrEmpty(GetFriendlyName(customToolbarItem)) ? GetFriendlyName(customToolbarItem).Replace('&', '_') : null, 
						ChildrenCommands = customToolbarItem.ConvertChildNodesToStudyBrowserMenu(mainToolbar, disabledCommands) })
               .ToList();

			MakeHangingProtocolMenuItemsUnique(commands);
			return commands;
        } 
        /// <summary>
        /// Prefers FriendlyText, otherwise the resource string keyed by the entry's name, and
        /// strips every '&amp;'. Returns null for a null entry or when neither source has text.
        /// </summary>
        public string GetFriendlyName(CustomToolbarItem tempItem) {
            string friendlyName = null;
            if (tempItem != null) {
                friendlyName = tempItem.FriendlyText;
                if (friendlyName == null) {
                    friendlyName = _resourceManager.GetString(tempItem.Name);
                }
                if (friendlyName != null) {
                    friendlyName = friendlyName.Replace("&", "");
                }
            }
            return friendlyName;
        }

	    /// <summary>
	    /// The counter is local to each call, so only the second "HangingProtocols" among the same
	    /// siblings is renamed: with three at one level, the second becomes "StudyPresenters" and
	    /// the first and third stay. Child lists are handled separately by recursion.
	    /// </summary>
	    private static void MakeHangingProtocolMenuItemsUnique(List<CommandItem> menuCommands) {
			int hangingProtocalCommandCount = 0;

			foreach (var commandItem in menuCommands) {
				if (commandItem.CommandIdentifier == "HangingProtocols") {
					hangingProtocalCommandCount++;

					if (hangingProtocalCommandCount == 2) {
						commandItem.CommandIdentifier = "StudyPresenters";
					}
				}

				if (commandItem.ChildrenCommands != null && commandItem.ChildrenCommands.Count > 0) {
					MakeHangingProtocolMenuItemsUnique(commandItem.ChildrenCommands);
				}
			}
		}
    }
}
