/*
 * Represents one toolbar or menu entry and its sub-entries, with the state a button needs: name,
 * text, tooltip, shortcut, enabled, available, checked, and a normal and an optional "off" image.
 * Most operations recurse depth-first over the child list, which is created on first use. Entries
 * mirror a base toolbar: when rebuilding from TreeNodes or enforcing a feature set, an entry's
 * settings are looked up by name in that base and copied. Entries can be turned back into
 * TreeNodes for editing or into command records for the study browser and the orbital menu.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Common.ComponentModel;
using Meltavex.Instrumentation;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.WPFCommon.Models;
using BitmapSize = Meltavex.Applications.PacsViewer.Resources.BitmapSize;

namespace Meltavex.Applications.PacsViewer
{
    public class CustomToolbarItem : Model
    {
        /// <summary>
        /// One converter is shared by all entries to turn Keys values into display strings and
        /// back.
        /// </summary>
        protected static KeysConverter KeyConverter = new KeysConverter();
        #region Fields

        protected string _name;
        protected string _text;
        protected string _toolTipText;
        /// <summary>
        /// -1 marks no image index assigned.
        /// </summary>
        protected int _imageIndex = -1;
        protected int _pressedImageIndex = -1;
        protected bool _isBase;
        protected bool _enabled = true;
        protected bool _available = true;
        protected bool _checkedState;
        protected bool _allowOnUserToolbar = true;
        /// <summary>
        /// Exposed as HasCheckedImage; when true, GetImage also loads an "off" bitmap and shows it
        /// while the entry is unchecked.
        /// </summary>
        protected bool _hasOffImage;
        /// <summary>
        /// Load flags for the cached bitmaps; together with _currentImageSize they decide when
        /// GetImage must load again.
        /// </summary>
        bool _imageLoaded;
        bool _offImageLoaded;
        BitmapSize _currentImageSize = BitmapSize.Small;
        Image _offImage;
        Image _image;
        protected Keys _shortcutKey;
        protected List<CustomToolbarItem> _childNodes;
        object _customObject;

        /// <summary>
        /// Read once, when the class is first used; later changes to the application's disabled
        /// list are seen only if it returns the same live collection.
        /// </summary>
        static IEnumerable<string> _disabledCommands = App.Instance.DisabledCommands;
        #endregion

        #region Ctor/Dtor

        public CustomToolbarItem() {
            _name = null;
        }

        public CustomToolbarItem(string nodename) {
            _name = nodename;
        }

        /// <summary>
        /// Copies the settings of the first entry with this name anywhere in the base toolbar onto
        /// a new child; when no such entry exists, nothing is added.
        /// </summary>
        protected virtual void AddChildFromExistingToolbar(string childName, CustomToolbar baseItemList) {
            CustomToolbarItem baseItem = null;
            if (baseItemList != null) {
                baseItem = baseItemList.Find(childName);
            }
            if (baseItem != null) {
                var child = new CustomToolbarItem(childName);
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
        }

        protected override void Dispose(bool disposing) {
            // Bitmaps and children are released whether or not disposing is true.
            if (_offImage != null) {
                _offImage.Dispose();
                _offImage = null;
            }
            if (_image != null) {
                _image.Dispose();
                _image = null;
            }
            if (_childNodes != null) {
                foreach (var child in _childNodes) {
                    child.Dispose();
                }
                _childNodes.Clear();
                _childNodes = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Properties

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public CustomToolbarItem[] ChildNodes {
            get {
                return (InternalChildNodes.ToArray());
            }
            set {
                if (value != null) {
                    InternalChildNodes.AddRange(value);
                }
            }
        }

        public bool HasCheckedImage {
            get { return _hasOffImage; }
            set { _hasOffImage = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool Available {
            get { return _available; }
            set { _available = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool Enabled {
            get { return _enabled; }
            set { _enabled = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool CheckedState {
            get { return _checkedState; }
            set { _checkedState = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public Keys ShortcutKey {
            get { return _shortcutKey; }
            set { _shortcutKey = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string ShortcutKeyDisplayString {
            get { return KeyConverter.ConvertToString(_shortcutKey); }
            // Parses the text with the shared KeysConverter and stores the result as the shortcut.
            set { _shortcutKey = (Keys)KeyConverter.ConvertFromString(value); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool AllowOnUserToolbar {
            get { return _allowOnUserToolbar; }
            set { _allowOnUserToolbar = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string FriendlyText {
            get { return _text; }
            set { _text = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string ToolTipText {
            get { return _toolTipText; }
            set { _toolTipText = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsBase {
            get { return _isBase; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public EventHandler ClickEventHandler {
            get { return null; }
            set { }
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
        /// Returns true as soon as the entry is removed, either from this entry's children or from
        /// the first child subtree that holds it; false means it was not found below this entry.
        /// </summary>
        internal bool RemoveDescendent(CustomToolbarItem item) {
            bool returnVal = false;
            if (InternalChildNodes.Contains(item)) {
                InternalChildNodes.Remove(item);
                returnVal = true;
            }
            else {
                foreach (var child in InternalChildNodes) {
                    if (child.RemoveDescendent(item)) {
                        returnVal = true;
                        break;
                    }
                }
            }
            return returnVal;
        }

        internal void SetCustomObject<T>(T customObject) {
            _customObject = customObject;
        }

        /// <summary>
        /// Returns null when nothing was stored or the stored object is not a T.
        /// </summary>
        internal T GetCustomObject<T>()
            where T : class {
            return _customObject as T;
        }
        #endregion


        public void SortChildren() {
            // Orders children by FriendlyText using the current culture; entries with null text
            // sort first.
            InternalChildNodes.Sort(delegate(CustomToolbarItem item1, CustomToolbarItem item2) { return string.Compare(item1.FriendlyText, item2.FriendlyText); });
        }

        /// <summary>
        /// Availability is recomputed from scratch on each call: reset to true, cleared when the
        /// name is missing from the base toolbar, and cleared again when the name is in the
        /// disabled list. Entries found in the base take its shortcut and off-image flag. The whole
        /// subtree is processed the same way.
        /// </summary>
        public void EnforceFeatureSet(IEnumerable<string> disabledItems, CustomToolbar availableItemsBase) {
            Available = true;
            CustomToolbarItem itemAvailable = null;
            // The entry named by Strings.R_CustomToolbars0001 skips the base lookup, so it is
            // never marked unavailable for being absent from the base.
            if (availableItemsBase != null && !string.Equals(Name, Strings.R_CustomToolbars0001, StringComparison.CurrentCulture)) {
                itemAvailable = InBaseMenu(Name, availableItemsBase);
                if (itemAvailable == null) { // Item no longer exist in the base menu, no longer available
                    Available = false;
                }
                else {
                    _shortcutKey = itemAvailable._shortcutKey;
                    _hasOffImage = itemAvailable._hasOffImage;
                }
            }

            if (IsInDisabledItemsList(disabledItems)) {
                Available = false;
            }
            foreach (var child in InternalChildNodes) {
                child.EnforceFeatureSet(disabledItems, availableItemsBase);
            }
        }

        public void UpdateBase(bool state) {
            _isBase = state;
        }

        /// <summary>
        /// Returns true only when the checked state actually changed, so callers can skip redrawing
        /// otherwise.
        /// </summary>
        public bool SetToolCheckState(bool isChecked) {
            bool returnVal = false;
            if (_checkedState != isChecked) {
                _checkedState = isChecked;
                returnVal = true;
            }
            return returnVal;
        }

        /// <summary>
        /// Same change-detection rule as SetToolCheckState, for the enabled flag.
        /// </summary>
        public bool ToolEnable(bool enable) {
            bool returnVal = false;
            if (_enabled != enable) {
                _enabled = enable;
                returnVal = true;
            }
            return returnVal;
        }

        public void ToggleToolCheckState() {
            _checkedState = !_checkedState;
        }

        public void ClearShortCut() {
            _shortcutKey = Keys.None;
        }

        public bool UpdateToolbarItemText(string newText) {
            _text = newText;
            return true;
        }

        /// <summary>
        /// Entries whose name is not a key keep their current shortcut; the map is applied to the
        /// whole subtree.
        /// </summary>
        public void UpdateShortCut(Dictionary<string, Keys> shortcutsDictionary) {
            if (shortcutsDictionary.ContainsKey(_name)) {
                _shortcutKey = shortcutsDictionary[Name];
            }

            if (InternalChildNodes != null) {
                foreach (var childItem in InternalChildNodes) {
                    childItem.UpdateShortCut(shortcutsDictionary);
                }
            }
        }

        /// <summary>
        /// Replaces this entry's children with copies of base-toolbar entries named by the given
        /// nodes, in node order, then rebuilds each child's own children from the node's sub-nodes.
        /// </summary>
        public void SetChildren(IEnumerable<TreeNode> children, CustomToolbar baseItemList) {
            int childIndex = 0;
            TreeNode[] kids = null;
            foreach (var item in InternalChildNodes) {
                item.Dispose();
            }
            InternalChildNodes.Clear();
            foreach (var nextTreeNode in children) {
                AddChildFromExistingToolbar(nextTreeNode.Name, baseItemList);
                if (nextTreeNode.Nodes != null && nextTreeNode.Nodes.Count > 0) {
                    kids = new TreeNode[nextTreeNode.Nodes.Count];
                    nextTreeNode.Nodes.CopyTo(kids, 0);
                    InternalChildNodes[childIndex].SetChildren(kids, baseItemList);
                }
                childIndex++;
            }
        }

        /// <summary>
        /// Returns null for entries that are disabled, not allowed on user toolbars, or in the
        /// disabled command list, so such entries and their whole subtrees are left out of the tree
        /// view.
        /// </summary>
        public TreeNode GetToolbarItemAsTreeNode(ResourceManager resourceManager)
        {
            TreeNode toAdd = null;
            TreeNode returnVal = null;

            if (Enabled && AllowOnUserToolbar)
            {
                if (_disabledCommands != null && _disabledCommands.Contains(Name))
                {
                    return null;
                }

                returnVal = new TreeNode();
                returnVal.Tag = returnVal.Name = Name;
                returnVal.Text = _text;

                // Text falls back to the resource string keyed by the name, then to the name
                // itself with a logged warning; either value is stored in _text, so the lookup
                // runs only once.
                if (_text == null && resourceManager != null)
                {
                    String menuName = resourceManager.GetString(Name);
                    if (menuName != null)
                    {
                        returnVal.Text = _text = menuName;
                    }
                    else
                    {
                        returnVal.Text = _text = Name;
                        Logging.Default.Warning(String.Format("Unable to load menu text for item {0}", Name));
                    }
                }

                returnVal.Text = returnVal.Text.Replace("&", "");

                // Tag first holds the name, then ends as a flag: true when the entry has children,
                // false when it is a leaf.
                returnVal.Tag = true;
                if (ChildNodes.Count() == 0)
                {
                    returnVal.Tag = false;
                }
                foreach (var item in ChildNodes)
                {
					if (_disabledCommands == null || !_disabledCommands.Contains(item.Name)) {
						toAdd = item.GetToolbarItemAsTreeNode(resourceManager);
						if (toAdd != null) {
							returnVal.Nodes.Add(toAdd);
						}
					}
                }
            }

            return returnVal;
        }

        public Image GetImage(BitmapSize imageSize)
        {
            Image returnImage = null;
            // The bitmap name is the part after the first '_': "Tool_Zoom" gives "Zoom". With no
            // '_', IndexOf returns -1 and Substring(0) keeps the whole name.
            int subString = Name.IndexOf("_");
            string imageName = Name.Substring(subString + 1);
            // Reloads only on first use or when a different size is asked for; a failed load
            // leaves null but still counts as loaded, so it is not retried until the size changes.
            if (!_imageLoaded || _currentImageSize != imageSize)
            {
                try
                {
                    _image = Bitmaps.GetBitmap(imageName, false, imageSize);
                }
                catch
                {
                    _image = null;
                }
                _imageLoaded = true;
            }
            if (_hasOffImage)
            {
                if (!_offImageLoaded || _currentImageSize != imageSize)
                {
                    try
                    {
                        _offImage = Bitmaps.GetBitmap(imageName, true, imageSize);

                    }
                    catch
                    {
                        _offImage = null;
                    }
                    _offImageLoaded = true;
                }
            }
            // Stored only after both bitmaps are checked, so a size change reloads the off image
            // too.
            _currentImageSize = imageSize;
            // An unchecked entry with an off image shows the off image; every other case shows the
            // normal one, which may be null.
            if (!_checkedState && _hasOffImage)
            {
                returnImage = _offImage;
            }
            else
            {
                returnImage = _image;
            }
            return (returnImage);
        }

        /// <summary>
        /// Depth-first pre-order search comparing names with the current culture; stops at the
        /// first match and returns null when none is found.
        /// </summary>
        public CustomToolbarItem Find(string itemToFind) {
            CustomToolbarItem foundItem = null;
            foreach (var item in InternalChildNodes) {
                if (string.Equals(item.Name, itemToFind, StringComparison.CurrentCulture)) {
                    foundItem = item;
                    break;
                }
                foundItem = item.Find(itemToFind);
                if (foundItem != null) {
                    break;
                }
            }
            return foundItem;
        }

        internal void RaiseItemClickedEvent() {
            // Raises ItemClicked through the base Model's DispatchEvent.
            DispatchEvent(ItemClicked, EventArgs.Empty);
        }
        public event EventHandler ItemClicked;

        private bool IsInDisabledItemsList(IEnumerable<string> disabledItems) {
            bool disabled = false;
            if (disabledItems != null) {
                foreach (var itemName in disabledItems) {
                    if (string.Equals(_name, itemName, StringComparison.CurrentCulture)) {
                        disabled = true;
                        break;
                    }
                }
            }
            return disabled;
        }

        /// <summary>
        /// Two overloads walk the base toolbar depth-first: the one taking a CustomToolbar scans
        /// its top level and hands each subtree to this one, which recurses through child entries.
        /// </summary>
        private CustomToolbarItem InBaseMenu(string strToFind, CustomToolbarItem menuBase) {
            CustomToolbarItem foundItem = null;
            foreach (CustomToolbarItem menuItem in menuBase.ChildNodes) {
                if (string.Equals(menuItem.Name, strToFind, StringComparison.CurrentCulture)) {
                    foundItem = menuItem;
                    break;
                }
                foundItem = InBaseMenu(strToFind, menuItem);
                if (foundItem != null) {
                    break;
                }
            }
            return foundItem;
        }

        private CustomToolbarItem InBaseMenu(string strToFind, CustomToolbar menuBase) {
            CustomToolbarItem foundItem = null;
            foreach (CustomToolbarItem menuItem in menuBase.ChildNodes) {
                if (string.Equals(menuItem.Name, strToFind, StringComparison.CurrentCulture)) {
                    foundItem = menuItem;
                    break;
                }
                foundItem = InBaseMenu(strToFind, menuItem);
                if (foundItem != null) {
                    break;
                }
            }
            return foundItem;
        }

        /// <summary>
        /// Returns null for a leaf instead of an empty list, so a CommandItem has ChildrenCommands
        /// only when there are sub-entries. Children in disabledCommands are skipped along with
        /// their subtrees.
        /// </summary>
        public List<CommandItem> ConvertChildNodesToStudyBrowserMenu(CustomToolStripToolbars mainToolbar, IList<string> disabledCommands) {
            if (!ChildNodes.Any()) {
                return null;
            }
            return ChildNodes.Where(customToolbarItem => !disabledCommands.Contains(customToolbarItem.Name))
                    .Select(
						customToolbarItem =>
						new CommandItem { 
							CommandIdentifier = customToolbarItem.Name, 
							GestureText = (customToolbarItem.ShortcutKey == Keys.None) ? string.Empty : customToolbarItem.ShortcutKeyDisplayString, 
							DisplayText = !string.IsNullOrEmpty(customToolbarItem.FriendlyText) ? customToolbarItem.FriendlyText.Replace('&', '_') : null, 
							ChildrenCommands = customToolbarItem.ConvertChildNodesToStudyBrowserMenu(mainToolbar, disabledCommands)
						})
                    .ToList();
        }

		/// <summary>
		/// Builds orbital-menu records the same way, but keeps every child; disabledCommands is
		/// only passed down to the recursive calls.
		/// </summary>
		public List<OrbitalMenuCommandItem> ConvertChildNodesToOrbitalMenu(CustomToolStripToolbars mainToolbar, IList<string> disabledCommands) {
			if (!ChildNodes.Any()) {
				return null;
			}
			return ChildNodes.Select(
					customToolbarItem =>
					new OrbitalMenuCommandItem {
						CommandIdentifier = customToolbarItem.Name,
						GestureText = (customToolbarItem.ShortcutKey == Keys.None) ? string.Empty : customToolbarItem.ShortcutKeyDisplayString,
						DisplayText = !string.IsNullOrEmpty(customToolbarItem.FriendlyText) ? customToolbarItem.FriendlyText.Replace('&', '_') : null,
						ChildrenCommands = customToolbarItem.ConvertChildNodesToOrbitalMenu(mainToolbar, disabledCommands)
					})
					.ToList();
		}

    }
}
