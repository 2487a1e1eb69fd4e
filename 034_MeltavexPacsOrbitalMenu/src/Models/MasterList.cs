/*
 * Flattened, de-duplicated collection of menu command items. Each insertion is checked against the
 * shared command data helper and set up for menu use with the shared helpers, and the item's
 * children are then inserted recursively.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Meltavex.Pacs.OrbitalMenu.Helpers;

    public class MasterList : ObservableCollection<OrbitalMenuCommandItem>
    {
        #region Constructors and Destructors

        public MasterList()
        {
        }

        #endregion

        /// <summary>
        /// Add and Insert both come here. Null is ignored. An unsupported identifier, or one
        /// already present, is not inserted, yet its children are still added, appended at the end
        /// rather than at index, and each passes through this method again.
        /// </summary>
        protected override void InsertItem(int index, OrbitalMenuCommandItem item)
        {
            if (item == null)
            {
                return;
            }

            if (OrbitalCommandDataHelper.Instance.SupportsCommand(item))
            {
                // Dont add more then once
                if (!this.Items.Any(i => i.CommandIdentifier.Equals(item.CommandIdentifier)))
                {
                    item.SetupForUseInMenu(
                        OrbitalCommandDataHelper.Instance, OrbitalIconHelper.Instance);

                    base.InsertItem(index, item);
                }
            }

            if (item.ChildrenCommands != null && item.ChildrenCommands.Count > 0)
            {
                foreach (OrbitalMenuCommandItem childrenCommand in item.ChildrenCommands)
                {
                    this.Add(childrenCommand);
                }
            }
        }
        
    }
}
