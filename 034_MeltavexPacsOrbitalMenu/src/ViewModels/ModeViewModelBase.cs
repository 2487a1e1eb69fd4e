/*
 * Shared state and slot logic for the orbital-menu mode view models. It holds three observable
 * collections, inner, outer and submenu, and raises a change only when a collection is replaced by
 * another instance. The constructor sets the fields directly, so they start as empty collections,
 * not null, and no notification fires. Changes to categories keep positions stable. Adding fills
 * the helper's next free position or appends, and removing puts a blank placeholder in the child's
 * slot instead of shrinking the list.
 */
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Shared.Messaging;
using System.Collections.ObjectModel;
using Meltavex.Pacs.OrbitalMenu.Helpers;

namespace Meltavex.Pacs.OrbitalMenu.ViewModels
{
    public class ModeViewModelBase : NotifyPropertyObject
    {
        private ObservableCollection<OrbitalMenuCommandItem> _innerItems;
        public ObservableCollection<OrbitalMenuCommandItem> InnerItems
        {
            get { return _innerItems;}
            set
            {
                // Compares references, so assigning the same instance raises nothing. Adds and
                // removes inside the collection are reported by the collection itself, not by this
                // property.
                if (this._innerItems != value)
                {
                    _innerItems = value;
                    RaisePropertyChanged(() => InnerItems);
                }
            }
        }

        private ObservableCollection<OrbitalMenuCommandItem> _outerItems;
        public ObservableCollection<OrbitalMenuCommandItem> OuterItems
        {
            get { return _outerItems; }
            set
            {
                if (this._outerItems != value)
                {
                    _outerItems = value;
                    RaisePropertyChanged(() => OuterItems);
                }
            }
        }

        private ObservableCollection<OrbitalMenuCommandItem> _subMenuItems;
        public ObservableCollection<OrbitalMenuCommandItem> SubmenuItems
        {
            get { return _subMenuItems; }
            set
            {
                if (this._subMenuItems != value)
                {
                    _subMenuItems = value;
                    RaisePropertyChanged(() => SubmenuItems);
                }
            }
        }
        public ModeViewModelBase()
            : base()
        {
            _innerItems = new ObservableCollection<OrbitalMenuCommandItem>();
            _outerItems = new ObservableCollection<OrbitalMenuCommandItem>();
            _subMenuItems = new ObservableCollection<OrbitalMenuCommandItem>();
        }

        /// <summary>
        /// Returns false without changes when the helper reports -1 for no room. An index at or
        /// past the end means append, and a lower index overwrites the free slot there.
        /// </summary>
        protected bool AddToCategory(OrbitalMenuCommandItem category, OrbitalMenuCommandItem child)
        {
            int nextIndex = OrbitalMenuHelper.GetNextAvailablePosition(category);

            if (nextIndex == -1)
            {
                return false;
            }
            else
            {
                if (nextIndex >= category.ChildrenCommands.Count)
                {
                    category.ChildrenCommands.Add(child);
                }
                else
                {
                    category.ChildrenCommands[nextIndex] = child;
                }
            }
            return true;
        }

        /// <summary>
        /// Nothing happens if the child isn't found. Otherwise the list keeps its length, and later
        /// children keep their positions.
        /// </summary>
        protected void RemoveFromCategory(OrbitalMenuCommandItem category, OrbitalMenuCommandItem child)
        {
            int currentIndex = category.ChildrenCommands.IndexOf(child);
            if (currentIndex > -1)
            {
                category.ChildrenCommands[currentIndex] = OrbitalMenuHelper.NewBlankCommandItemChild(category);
            }
        }
    }
}
