/*
 * Keeps WinForms ToolStrip menus in step with the shared command list in
 * StaticCommandManager.Commands, in two ways. BoundMenuPopulator builds the menu itself: it clears
 * it and inserts every command under folder items named by its DefaultPath, moves a top-level
 * "Debugging" folder to the end, hides folders with nothing visible inside and puts separators
 * between command groups. BoundMenuUpdater works on a menu whose items already exist, matching
 * them to commands by the key held in Tag and switching Available on or off. Both override
 * CommandBinder's add, remove and reset hooks and run the reset once from the constructor.
 * ToolStripExtensions holds the recursive search, insert, cleanup and separator helpers they
 * share.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing
{

    internal class BoundMenuPopulator : CommandBinder
    {
        private ToolStrip _menu;

        internal BoundMenuPopulator(ICommandContext context, ToolStrip menu) : base(context)
        {
            _menu = menu;

            _menu.Disposed += (sender, e) => 
              { };
            // Fills the menu straight away, so it reflects the commands present at construction.
            OnCommandsReset();
        }

        protected override void OnCommandRemoved(IMeltavexCommand cmd)
        {
            // ToArray collects every match first, because removing items while the lazy recursive
            // search is still walking these collections would change them mid-enumeration.
            var removeMenuItems = _menu.Items
                .FindAllToolStripMenuItems(m => m.Tag != null && (m.Tag as BoundCommand).Command == cmd)
                .ToArray();

            foreach (var removeItem in removeMenuItems)
            {
                // Removes the item from its current parent's collection, which may be a nested
                // drop-down rather than _menu.Items.
                removeItem.GetCurrentParent().Items.Remove(removeItem);
            }
        }

        protected override void OnCommandAdded(IMeltavexCommand cmd)
        {
            AddItem(_menu.Items, cmd);
        }

        protected override void OnCommandsReset()
        {

            _menu.Items.Clear();
            AddItems(_menu.Items, StaticCommandManager.Commands);
            AddSeperators(_menu.Items);
        }

        protected void AddItems(ToolStripItemCollection menu, IEnumerable<IMeltavexCommand> commands)
        {
            foreach (var c in commands)
            {
                AddItem(menu, c);
            }
            // Searches only this level. When exactly one match exists, it is moved after every
            // command added above.
            var debugging = menu.Find("Debugging", false);
            if (debugging.Length == 1)
            {
                menu.Remove(debugging[0]);
                menu.Add(debugging[0]);
            }

            AddSeperators(menu);
            // Hides folder items that end up with no available command beneath them.
            menu.CleanupMenu();
        }

        protected void AddItem(ToolStripItemCollection menu, IMeltavexCommand cmd)
        {
            var item = new ToolStripMenuItem();
            WireupMenuItem(item, cmd);
            // The path enumerator is consumed one segment per level. A DefaultPath of {"Tools",
            // "Measure"} puts the item under Tools > Measure, creating either folder if needed.
            menu.InsertMenuItem(cmd.DefaultPath.GetEnumerator(), item);
        }

        protected static void AddSeperators(ToolStripItemCollection menu)
        {

            menu.AddSeperators(i =>
            {
                // Items that are not bound commands give a null group, so no separator is ever
                // placed next to them.
                var b = i.Tag as BoundCommand;
                if (b != null)
                {
                    return b.Command.Group;
                }
                return null;
            });
        }
    }

    internal class BoundMenuUpdater : CommandBinder
    {
        private ToolStrip _menu;

        internal BoundMenuUpdater(ICommandContext context, ToolStrip menu) : base(context)
        {
            _menu = menu;

            _menu.Disposed += (sender, e) =>
                                  CommandBinder.RemoveBinderFromWeakTracking(this);
            OnCommandsReset();
        }


        protected override void OnCommandRemoved(IMeltavexCommand cmd)
        {
            foreach (var menuItem in _menu.Items
                .FindAllToolStripMenuItems(m => m.Tag is BoundCommand && (m.Tag as BoundCommand).Command == cmd)
                .ToArray())
            {
                // The item is hidden, not removed, and its Tag becomes the key string so
                // OnCommandAdded can find it again when a command with that key returns.
                menuItem.Tag = cmd.Key;
                menuItem.Available = false;
            }
        }

        protected override void OnCommandAdded(IMeltavexCommand cmd)
        {
            foreach (var menuItem in _menu.Items
                .FindAllToolStripMenuItems(m => m.Tag != null && m.Tag.ToString() == cmd.Key)
                .ToArray())
            {
                menuItem.Available = true;
                WireupMenuItem(menuItem, cmd);
            }
        }

        protected override void OnCommandsReset()
        {
            foreach (var toolStripMenuItem in _menu.Items
                .FindAllToolStripMenuItems(m => m.Tag != null))
            {
                if (toolStripMenuItem.Tag is BoundCommand)
                {
                    // Reduces each bound Tag to its key, so the lookup below runs on a plain key
                    // for every item.
                    toolStripMenuItem.Tag = (toolStripMenuItem.Tag as BoundCommand).Command.Key;
                }

                var boundCommand = StaticCommandManager.Commands.FirstOrDefault(c => c.Key == toolStripMenuItem.Tag.ToString());
                // An item whose key has no command in the list stays in place but is hidden.
                if (boundCommand == null)
                {
                    toolStripMenuItem.Available = false;
                }
                else
                {
                    toolStripMenuItem.Available = true;
                    WireupMenuItem(toolStripMenuItem, boundCommand);
                }
            }
        }
    }

    internal static class ToolStripExtensions
    {
        public static void MakeItemAndAncestorsAvailable(this ToolStripItem item)
        {
            item.Available = true;

            var ownerMenu = item.OwnerItem;
            if (ownerMenu != null && !ownerMenu.Available)
            {
                // Walks up the owner chain, stopping at the first ancestor that is already
                // available.
                MakeItemAndAncestorsAvailable(ownerMenu);
            }
        }
        public static void MakeItemAndAncestorsUnAvailable(this ToolStripItem item)
        {
            item.Available = false;

            var ownerMenu = item.OwnerItem;
            // Hides a parent only once it has no visible non-separator children left, then repeats
            // the check one level up.
            if (ownerMenu != null && ownerMenu.Available && ownerMenu.CountAvailableChildItems() == 0)
            {
                MakeItemAndAncestorsUnAvailable(ownerMenu);
            }
        }

        /// <summary>
        /// Only a ToolStripMenuItem has drop-down items, so any other item type counts as 0.
        /// Separators are never counted.
        /// </summary>
        public static int CountAvailableChildItems(this ToolStripItem item)
        {
            int count = 0;
            var itemMenu = item as ToolStripMenuItem;
            if (itemMenu != null)
            {
                foreach (ToolStripItem childItem in itemMenu.DropDownItems)
                {
                    if (childItem.Available && !(childItem is ToolStripSeparator))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Depth-first. Once an item matches, its own children are not searched.
        /// </summary>
        public static IEnumerable<ToolStripMenuItem> FindAllToolStripMenuItems(this ToolStripItemCollection menu, Predicate<ToolStripMenuItem> test)
        {
            foreach (var item in menu)
            {
                var m = item as ToolStripMenuItem;
                if (m == null)
                {
                    continue;
                }
                if (test(m))
                {
                    yield return m;
                }
                else if (m.DropDownItems.Count > 0)
                {
                    foreach (var sub in m.DropDownItems.FindAllToolStripMenuItems(test))
                    {
                        yield return sub;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the number of available items with a Tag. A tagged available item counts as a
        /// leaf and is not descended into; any other menu item is treated as a folder and made
        /// available only when something below it counts. A folder holding two available commands
        /// returns 2 and stays visible; one whose commands are all hidden becomes unavailable.
        /// </summary>
        public static int CleanupMenu(this ToolStripItemCollection menu)
        {
            int currentCommands = 0;
            foreach (var item in menu)
            {
                var m = item as ToolStripMenuItem;
                if (m == null)
                {
                    continue;
                }
                if (m.Tag != null && m.Available)
                {
                    currentCommands++;
                }
                else
                {
                    var subcount = m.DropDownItems.CleanupMenu();
                    m.Available = subcount > 0;
                    currentCommands += subcount;
                }
            }
            return currentCommands;
        }

        public static void InsertMenuItem(this ToolStripItemCollection menu, IEnumerator<string> path, ToolStripItem item)
        {
            if (path.MoveNext())
            {
                ToolStripMenuItem newItem;
                // Each segment reuses the item whose Name equals it, or creates one with that Name
                // and Text. When the path runs out, the item is added at the current level.
                if (menu.ContainsKey(path.Current))
                {
                    newItem = menu[path.Current] as ToolStripMenuItem;
                }
                else
                {
                    newItem = new ToolStripMenuItem();
                    newItem.Name = path.Current;
                    newItem.Text = path.Current;
                    menu.Add(newItem);
                }
                newItem.DropDownItems.InsertMenuItem(path, item);
            }
            else
            {
                menu.Add(item);
            }
        }

        public static void AddSeperators(this ToolStripItemCollection menu, Func<ToolStripItem, object> groupOn)
        {
            // Walks backwards so that inserting a separator at i does not shift the indices still
            // to be visited. Groups A, A, B give one separator, inserted before B at index 2.
            for (int i = menu.Count - 1; i >= 1; i--)
            {

                var groupCurrent = groupOn(menu[i]);
                var groupStart = groupOn(menu[i - 1]);
                if (groupCurrent != null && groupStart != null && groupCurrent != groupStart)
                {
                    menu.Insert(i, new ToolStripSeparator());
                }
            }
            // Separators are not ToolStripMenuItems and are skipped. Only submenus with at least
            // two entries are processed, since a single item cannot need a separator.
            foreach (var item in menu)
            {
                var m = item as ToolStripMenuItem;
                if (m != null && m.DropDownItems.Count > 1)
                {
                    m.DropDownItems.AddSeperators(groupOn);
                }
            }
        }
    }
}
