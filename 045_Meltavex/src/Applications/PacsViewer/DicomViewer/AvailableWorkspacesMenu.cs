/*
 * Context menu listing workspaces as checkable items, with each item's Workspace object kept in
 * its Tag. Add, remove, update and selection all find an item by comparing its Tag by reference
 * with the workspace. SelectedWorkspace reads or sets the Checked marks. Clicking an item only
 * raises WorkspaceSelected with its workspace and leaves the check marks unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    internal class AvailableWorkspacesMenu : ContextMenuStrip, IDisposable
    {
        #region Events

        public delegate void WorkspaceSelectedHandler(object sender, Workspace workspace);

        public event WorkspaceSelectedHandler WorkspaceSelected;

        #endregion

        #region Properties

        /// <summary>
        /// The getter returns the workspace of the first checked item, or null if no item is
        /// checked. The setter checks only items whose Tag is the very same reference as the value,
        /// so setting null unchecks every item added with a workspace.
        /// </summary>
        public Workspace SelectedWorkspace
        {
            get
            {
                Workspace selectedWorkspace = null;
                foreach (ToolStripMenuItem menuItem in Items)
                {
                    if (menuItem.Checked)
                    {
                        selectedWorkspace = menuItem.Tag as Workspace;
                        break;
                    }
                }

                return selectedWorkspace;
            }
            set
            {
                foreach (ToolStripMenuItem menuItem in Items)
                {
                    menuItem.Checked = (menuItem.Tag == value);
                }
            }
        }

        #endregion Properties


        #region Methods

        public void AddWorkspace(Workspace workspace)
        {
            var workspaceMenuItem = new ToolStripMenuItem();
            workspaceMenuItem.Text = workspace.Description;
            workspaceMenuItem.Tag = workspace;
            workspaceMenuItem.Click += OnMenuItemSelected;

            Items.Add(workspaceMenuItem);
        }

        public void RemoveWorkspace(Workspace workspace)
        {
            // The loop breaks right after Items.Remove, because enumerating a collection that
            // changed during the loop would fail. Only the first item tagged with the workspace is
            // removed.
            foreach (ToolStripMenuItem menuItem in Items)
            {
                if (menuItem.Tag == workspace)
                {
                    menuItem.Tag = null;
                    menuItem.Click -= OnMenuItemSelected;
                    Items.Remove(menuItem);
                    break;
                }
            }
        }

        public void UpdateWorkspace(Workspace workspace)
        {
            foreach (ToolStripMenuItem menuItem in Items)
            {
                if (menuItem.Tag == workspace)
                {
                    menuItem.Text = workspace.Description;
                    break;
                }
            }
        }

        /// <summary>
        /// The event is raised only when there is a subscriber.
        /// </summary>
        private void OnMenuItemSelected(object sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;

            if (WorkspaceSelected != null)
            {
                WorkspaceSelected(this, menuItem.Tag as Workspace);
            }
        }



        #endregion  // Methods
    }
}
