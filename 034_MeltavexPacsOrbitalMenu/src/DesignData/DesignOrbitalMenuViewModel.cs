/*
 * Builds design-time sample state on top of OrbitalMenuViewModel so the orbital menu has content
 * in a designer. The constructor selects a category, fills a sample command item, passes a list of
 * disabled identifiers through the base handler, and replaces the right-click list. Most values
 * come from OrbitalMenuDesignService's shared random generator, so each construction can give
 * different disabled commands, child identifiers and check states.
 */
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Pacs.WPFCommon.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Meltavex.Pacs.OrbitalMenu.DesignData
{
    public class DesignOrbitalMenuViewModel : ViewModels.OrbitalMenuViewModel
    {
        private CommandItem _item = new CommandItem();
        public CommandItem Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public DesignOrbitalMenuViewModel()
        {
            // Selects the fourth category through the base handler, so Categories must already
            // hold at least four entries when this constructor body runs.
            OnCategorySelected(Categories[3]);

            Item.CommandParameter = "COMMANDPARAM";
            Item.CommandIdentifier = "StudyForm_AddToKeyImages";
            Item.DisplayText = "DISPLAYTEXT";

            List<string> disabled = new List<string>();
            // The 30 draws are with replacement, so the list can repeat identifiers and may name
            // fewer than 30 distinct commands.
            for (int i = 0; i < 30; i++)
            {
                disabled.Add(OrbitalMenuDesignService.GetRandomCommandIdentifier());
            }
            OnDisabledCommandsRecieved(disabled);

            ObservableCollection<RightClickMenuItemData> items = new ObservableCollection<RightClickMenuItemData>();
            // Adds one row per category, each with a random child identifier and a random check
            // state.
            foreach (OrbitalMenuCommandItem category in Categories)
            {
                items.Add(new RightClickMenuItemData()
                {
                    CommandItem = category,
                    ChildCommandItem = new OrbitalMenuCommandItem()
                    {
                        CommandIdentifier = OrbitalMenuDesignService.GetRandomCommandIdentifier()
                    },
                    IsChecked = OrbitalMenuDesignService.GetRandomBool()
                });
            }
            // Adds 14 more rows whose identifier and display text are the strings "0" to "13".
            for (int i = 0; i < 14; i++)
            {
                items.Add(new RightClickMenuItemData()
                {
                    CommandItem = new OrbitalMenuCommandItem()
                    {
                        CommandIdentifier = i.ToString(),
                        DisplayText = i.ToString()
                    },
                    ChildCommandItem = new OrbitalMenuCommandItem()
                    {
                        CommandIdentifier = OrbitalMenuDesignService.GetRandomCommandIdentifier()
                    },
                    IsChecked = OrbitalMenuDesignService.GetRandomBool()
                });
            }
            // The whole collection is swapped in at once instead of adding to the current one.
            RightClickDisplayCollection = items;
        }
    }
}
