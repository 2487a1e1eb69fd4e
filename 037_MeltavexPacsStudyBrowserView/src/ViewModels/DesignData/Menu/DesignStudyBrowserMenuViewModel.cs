/*
 * Builds a fixed menu tree for the designer with six top-level entries: File, Worklist, Study,
 * View, Settings and Help. Each entry holds three children, and every entry is text only. No entry
 * is given a command object, so the tree exercises menu layout and labels rather than behaviour.
 * Only DisplayText is set on every item, and GestureText is set on two of the children.
 */
using Meltavex.Pacs.StudyBrowserView.ViewModels.Menu;
using Meltavex.Pacs.WPFCommon.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Menu
{
    public class DesignStudyBrowserMenuViewModel : StudyBrowserMenuViewModel
    {
        public DesignStudyBrowserMenuViewModel()
        {
            // The ObservableCollection constructor copies the list's elements in their list order,
            // so File is index 0 and Help index 5. The nested ChildrenCommands are plain List
            // instances, which raise no collection-change notifications when items are later added
            // or removed.
            MenuItems = new ObservableCollection<CommandItem>(
                new List<CommandItem>()
                {
                    new CommandItem()
                    {
                        // Within File, Exit is child index 2 and carries "Alt+F4" as its
                        // GestureText. Under Settings, "Configure Monitoes" carries "Ctrl+M". Both
                        // are only strings set here; no key binding is created in this
                        // constructor.
                        DisplayText = "File",
                        ChildrenCommands = new List<CommandItem>()
                        {
                            new CommandItem() { DisplayText = "Open from Directory..." },
                            new CommandItem() { DisplayText = "Open from File..."      },
                            new CommandItem() { DisplayText = "Exit", GestureText = "Alt+F4"  }
                        }
                    },

                    new CommandItem()
                    {
                        DisplayText = "Worklist",
                        ChildrenCommands = new List<CommandItem>()
                        {
                            new CommandItem() { DisplayText = "Add to Worklist"},
                            new CommandItem() { DisplayText = "Assign" },
                            new CommandItem() { DisplayText = "Open Worklist Item" }
                        }
                    },

                    new CommandItem()
                    {
                        DisplayText = "Study",
                        ChildrenCommands = new List<CommandItem>()
                        {
                            new CommandItem() { DisplayText = "Select All" },
                            new CommandItem() { DisplayText = "Open" },
                            new CommandItem() { DisplayText = "Close Workspace" },
                        }
                    },

                    new CommandItem()
                    {
                        DisplayText = "View",
                        ChildrenCommands = new List<CommandItem>()
                        {
                            new CommandItem() { DisplayText = "Assigned Worklist Filter Tab" },
                            new CommandItem() { DisplayText = "Teaching Files Filter Tab" },
                            new CommandItem() { DisplayText = "Filters" },
                        }
                    },

                    new CommandItem()
                    {
                        DisplayText = "Settings",
                        ChildrenCommands = new List<CommandItem>()
                        {
                            new CommandItem() { DisplayText = "Options..." },
                            new CommandItem() { DisplayText = "W/L Presets" },
                            new CommandItem() { DisplayText = "Configure Monitoes", GestureText = "Ctrl+M" }
                        }
                    },

                    new CommandItem()
                    {
                        DisplayText = "Help",
                        ChildrenCommands = new List<CommandItem>()
                        {
                            new CommandItem() { DisplayText = "Instructions" },
                            new CommandItem() { DisplayText = "Current User Information..." },
                            new CommandItem() { DisplayText = "Contact Support" }
                        }
                    }
                }
            );
        }
    }
}
