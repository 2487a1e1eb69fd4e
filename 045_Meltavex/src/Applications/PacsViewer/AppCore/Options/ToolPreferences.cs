using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Applications.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;
#pragma warning disable 1591

namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    /// <summary>
    /// The tool section of the user preferences: the toolbars of the study browser and of the
    /// study form, the image context menu of each modality, and the structured report finding
    /// part that is shown.
    /// </summary>
    public class ToolPreferences : PreferencesBase
    {
        public delegate void ContextMenusChangedHandler(Modality changingModality);

        /// <summary>
        /// Raised after the context menu of a modality was replaced.
        /// </summary>
        public event ContextMenusChangedHandler ContextMenusChanged;

        public CustomToolStripToolbars StudyBrowser_CustomToolBar = new CustomToolStripToolbars();
        public CustomToolStripToolbars StudyForm_CustomToolBar = new CustomToolStripToolbars();
        public FindingPartType SRFindingType;

        /// <summary>
        /// One menu per Modality value, indexed by the value; null where no menu was set.
        /// </summary>
        public CustomToolbar[] ImageContextMenus = new CustomToolbar[(int)Modality.NumFields];

        /// <summary>
        /// The menu of the modality as tree nodes for the menu editor, without the items named in
        /// disabledMenuFeatures. Null when the modality has no menu.
        /// </summary>
        public TreeNode[] GetContextMenuAsTreeNodeList(Modality modality, IList<string> disabledMenuFeatures)
        {
            CustomToolbar menu = GetContextMenu(modality);
            if (menu == null)
            {
                return null;
            }

            TreeNode[] nodes = menu.CreateTreeNodeList(StudyForm_CustomToolBar.MenuResourceManager);
            if (nodes == null || disabledMenuFeatures == null)
            {
                return nodes;
            }
            return nodes.Where(node => !disabledMenuFeatures.Contains(node.Name)).ToArray();
        }

        /// <summary>
        /// Replaces the menu of the modality by the edited tree; only names the study form's main
        /// menu knows are kept.
        /// </summary>
        public void SetContextMenuFromTreeNodeList(TreeNode[] nodes, Modality modality)
        {
            CustomToolbar menu = GetContextMenu(modality);
            if (menu == null)
            {
                menu = new CustomToolbar(modality.ToString(), false);
                ImageContextMenus[(int)modality] = menu;
            }
            menu.SetChildren(nodes, StudyForm_CustomToolBar.MainMenu);

            NeedsSaving = true;
            if (ContextMenusChanged != null)
            {
                ContextMenusChanged(modality);
            }
        }

        /// <summary>
        /// Adds the items of the modality's menu to an image's context menu.
        /// </summary>
        public void AddItemsToImageControlContextMenu(Modality modality, ContextMenuStrip contextMenu, EventHandler clickEvent)
        {
            CustomToolbar menu = GetContextMenu(modality);
            if (menu != null)
            {
                contextMenu.Items.AddRange(StudyForm_CustomToolBar.CreateContextMenuList(menu, clickEvent));
            }
        }

        private CustomToolbar GetContextMenu(Modality modality)
        {
            if (ImageContextMenus == null || ImageContextMenus.Length < (int)Modality.NumFields)
            {
                Array.Resize(ref ImageContextMenus, (int)Modality.NumFields);
            }
            return ImageContextMenus[(int)modality];
        }
    }
}
