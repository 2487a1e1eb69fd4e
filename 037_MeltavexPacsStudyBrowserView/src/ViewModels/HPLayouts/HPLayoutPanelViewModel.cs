/*
 * Keeps the ordered list of hanging-protocol layout items shown in a panel, along with the panel's
 * title and whether its menu controls show. Two internal mediator messages are subscribed at
 * construction. An activation message carries an integer hash, and each activation moves four
 * context-mediator subscriptions (clear, draw, description text, item selected) from the previous
 * hash to the new one, so only the active preview's messages reach this panel. A draw message
 * replaces the list with items sorted by number and sized to the panel height. A drag-drop message
 * swaps the numbers of two items, moves them in the collection, and is then forwarded on the
 * outgoing mediator.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Linq.Expressions;
using Meltavex.Pacs.StudyBrowserView.Commands.HPLayoutCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.HangingProtocolMessages;
using Meltavex.Pacs.StudyBrowserView.Models.HPLayouts;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts
{
    public class HPLayoutPanelViewModel : NotifyPropertyObject
    {
        private int _hpLayoutPanelHeight;
        private string _layoutForTitle;
        private Visibility _menuControlsVisibility;

        /// <summary>
        /// Bound list that a draw fills in ascending HpSeriesStudyNumber order; DragDropAction
        /// relies on item number n sitting at index n - 1.
        /// </summary>
        public ObservableCollection<HPLayoutItemViewModel> HpLayoutItemViewModels { get; set; }

        public CreateLayoutCommand CreateLayoutCommand { get; set; }
        public DuplicateLayoutCommand DuplicateLayoutCommand { get; set; }
        public EditLayoutCommand EditLayoutCommand { get; set; }
        public RemoveLayoutCommand RemoveLayoutCommand { get; set; }
        public CurrentColors CurrentColors { get; set; }
        public CurrentSizes CurrentSizes { get; set; }

        public HPLayoutPanelViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();
            HpLayoutItemViewModels = new ObservableCollection<HPLayoutItemViewModel>();
            CreateLayoutCommand = new CreateLayoutCommand();
            DuplicateLayoutCommand = new DuplicateLayoutCommand();
            EditLayoutCommand = new EditLayoutCommand();
            RemoveLayoutCommand = new RemoveLayoutCommand();
            
            // Menu controls start hidden and become visible only after items are drawn or
            // inserted.
            MenuControlsVisiblility = Visibility.Hidden;
            // Only these two messages are subscribed here; the context messages are subscribed per
            // hash on activation.
            InternalMediator.Instance.Register(InternalMessages.HpSeriesStudyDragDrop, OnHpSeriesStudyDragDrop);
            InternalMediator.Instance.Register(InternalMessages.HpSeriesStudyActivated, OnHpSeriesStudyActivated);
        }

        /// <summary>
        /// Hash whose context messages are currently subscribed; it is 0 until the first
        /// activation, so the first unregister uses 0.
        /// </summary>
        private int ActivePreviewControlInterfaceHash { get; set; }

        private void OnHpSeriesStudyActivated(object obj)
        {
            // Non-integer payloads are ignored and leave the current subscriptions in place.
            if (obj is int == false) return;

            var value = (int)obj;
            // Unregister runs before the new hash is stored, since UnRegisterContextMediators
            // reads ActivePreviewControlInterfaceHash to find the old key.
            UnRegisterContextMediators();
            RegistersContextMediators(value);
        }

        private void RegistersContextMediators(int newHash)
        {
            HangingProtocolViewIncomingContextMediator
                .Instance.Register(HangingProtocolViewContextIncomingMessages.HpClearAndHideAllPanels,
                    newHash,
                    OnHpClearAndHideAllPanels);

            HangingProtocolViewIncomingContextMediator
                .Instance.Register(HangingProtocolViewContextIncomingMessages.HpSeriesStudyDrawCollection,
                    newHash,
                    OnSeriesStudyDrawCollection);

            HangingProtocolViewIncomingContextMediator.Instance.Register(
                HangingProtocolViewContextIncomingMessages.HpSeriesStudyUpdateDescriptionText,
                newHash,
                OnHpSeriesStudyUpdateDescriptionText);

            HangingProtocolViewIncomingContextMediator.Instance.Register(
               HangingProtocolViewContextIncomingMessages.HpSeriesStudyItemSelected,
               newHash,
               OnHpSeriesStudyItemSelected);

            // Stored last so that the next activation can unregister exactly these four handlers.
            ActivePreviewControlInterfaceHash = newHash;
        }

        private void UnRegisterContextMediators()
        {
            var oldHash = ActivePreviewControlInterfaceHash;
            HangingProtocolViewIncomingContextMediator
                .Instance.Unregister(HangingProtocolViewContextIncomingMessages.HpClearAndHideAllPanels,
                    oldHash);

            HangingProtocolViewIncomingContextMediator
                .Instance.Unregister(HangingProtocolViewContextIncomingMessages.HpSeriesStudyDrawCollection,
                    oldHash);

            HangingProtocolViewIncomingContextMediator.Instance.Unregister(
                HangingProtocolViewContextIncomingMessages.HpSeriesStudyUpdateDescriptionText,
                oldHash);

            HangingProtocolViewIncomingContextMediator.Instance.Unregister(
                HangingProtocolViewContextIncomingMessages.HpSeriesStudyItemSelected,
                oldHash);
        }

        /// <summary>
        /// The payload is ignored; the handler empties the list and hides the menu.
        /// </summary>
        private void OnHpClearAndHideAllPanels(object obj)
        {
            HpLayoutItemViewModels.Clear();
            MenuControlsVisiblility = Visibility.Hidden;
        }

        private void OnSeriesStudyDrawCollection(object obj)
        {
            // A payload that is not an HPLayoutItemsMessage, or that carries a null list, leaves
            // the current list untouched; an empty list clears it and keeps the menu hidden.
            var message = obj as HPLayoutItemsMessage;
            if (message == null) return;

            var hpItemsList = message.HPLayoutItemViewModels;
            if (hpItemsList == null) return;

            HpLayoutItemViewModels.Clear();
            MenuControlsVisiblility = Visibility.Hidden;

            if (hpItemsList.Any() == false) return;

            if (hpItemsList.Count == 0)
            {
                MenuControlsVisiblility = Visibility.Hidden;
                return;
            }

            // Each incoming item takes the current panel height before it is shown.
            hpItemsList.ForEach(x => { x.HpSeriesStudyItemHeight = HpLayoutPanelHeight; });

            // Sorted by HpSeriesStudyNumber, so numbers 3, 1, 2 are added as 1, 2, 3 and index
            // order matches numbering for DragDropAction.
            var sortedList = (from i in hpItemsList orderby i.HpSeriesStudyNumber select i).ToList();

            foreach (var i in sortedList)
            {
                HpLayoutItemViewModels.Add(i);
            }

            MenuControlsVisiblility = Visibility.Visible;
        }

        private void OnHpSeriesStudyImageRemove(object obj)
        {
            if (obj == null) return;

            // Finds the item whose image holds the same presentation group object by reference;
            // SingleOrDefault throws if more than one item matches.
            var hpStudyItemView = HpLayoutItemViewModels.SingleOrDefault(x => x.HpLayoutPanelImage.PresentationGroupViewModelObj == obj);

            if (hpStudyItemView != null) HpLayoutItemViewModels.Remove(hpStudyItemView);

            // An emptied list hides the menu and skips both the renumbering and the outgoing
            // notification.
            if (HpLayoutItemViewModels.Any() == false)
            {
                MenuControlsVisiblility = Visibility.Hidden;    
                return;
            }

            // Closes the gap left by the removed item, then asks colleagues through the outgoing
            // mediator, with a null payload, to determine the selected item.
            AdjustItemViewNumbers();

            StudyBrowserOutgoingMediator.Instance
                .NotifyColleagues(StudyBrowserOutgoingMessages.HpSeriesStudyDetermimeSelectedItem, null);
        }

        private void OnHpSeriesStudyRemoveAllImages(object obj)
        {
            HpLayoutItemViewModels.Clear();
            MenuControlsVisiblility = Visibility.Hidden;
        }

        private void OnHpSeriesStudyImageInsert(object obj)
        {
            var seriesStudyImageViewModel = obj as HPLayoutItemViewModel;
            if (seriesStudyImageViewModel == null) return;
            
            // Duplicates are detected by reference on the presentation group object; an item
            // already present is not added again.
            bool exists = HpLayoutItemViewModels.Any(x =>
                x.HpLayoutPanelImage.PresentationGroupViewModelObj ==
                seriesStudyImageViewModel.HpLayoutPanelImage.PresentationGroupViewModelObj);

            if (exists) return;

            seriesStudyImageViewModel.HpSeriesStudyItemHeight = HpLayoutPanelHeight;
            // Appended at the end without sorting or renumbering.
            HpLayoutItemViewModels.Add(seriesStudyImageViewModel);

            MenuControlsVisiblility = Visibility.Visible;
        }

        public int HpLayoutPanelHeight
        {
            get { return _hpLayoutPanelHeight; }
            // The setter only raises PropertyChanged; items already in the list keep their height
            // until the next draw or insert assigns it.
            set
            {
                if (_hpLayoutPanelHeight != value)
                {
                    _hpLayoutPanelHeight = value;
                    RaisePropertyChanged(() => HpLayoutPanelHeight);
                }
            }
        }

        private void OnHpSeriesStudyItemSelected(object obj)
        {
            if (obj == null) return;

            // Matches by reference on the presentation group object; an obj with no match yields
            // null.
            var hpStudySelectItem =
                HpLayoutItemViewModels.SingleOrDefault(x =>
                    x.HpLayoutPanelImage.PresentationGroupViewModelObj == obj);

            // The previous selection is the first item flagged Selected.
            var hpStudyPrevious = HpLayoutItemViewModels.FirstOrDefault(x => x.Selected);


            // Same reference covers both reselecting the current item and the case where neither
            // item is found; in the latter case a non-empty list gets its first item selected, so
            // that one item stays selected.
            if (ReferenceEquals(hpStudyPrevious, hpStudySelectItem))
            {
                if (hpStudyPrevious == null &&
                    HpLayoutItemViewModels.Any())
                {
                    HpLayoutItemViewModels[0].Selected = true;
                }
                return;
            }

            // An unmatched obj still clears the old selection, which leaves nothing selected.
            if (hpStudyPrevious != null) hpStudyPrevious.Selected = false;

            if (hpStudySelectItem == null) return;

            hpStudySelectItem.Selected = true;
        }

        private void OnHpSeriesStudyUpdateDescriptionText(object obj)
        {
            // Non-string payloads are ignored; an empty string is accepted as a title.
            var strTitle = obj as string;
            if (strTitle != null)
            {
                LayoutForTitle = strTitle;
            }
        }

        public string LayoutForTitle
        {
            get { return _layoutForTitle; }
            set
            {
                if (_layoutForTitle != value)
                {
                    _layoutForTitle = value;
                    RaisePropertyChanged(() => LayoutForTitle);
                }
            }
        }

        private void OnHpSeriesStudyDragDrop(object obj)
        {
            // The payload must hold exactly two numbers, the dragged item's number and then the
            // number it was dropped on; anything else is ignored and not forwarded.
            var seriesHpViewDragDropList = obj as List<uint>;
            if (seriesHpViewDragDropList != null && seriesHpViewDragDropList.Count == 2)
            {
                DragDropAction(seriesHpViewDragDropList[0], seriesHpViewDragDropList[1]);
                // Forwarded after the local swap, using the same list object.
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.HpSeriesStudyDragDrop, seriesHpViewDragDropList);
            }
        }

        public Visibility MenuControlsVisiblility    
        {
            get { return _menuControlsVisibility; }
            set
            {
                if (_menuControlsVisibility != value)
                {
                    _menuControlsVisibility = value;
                    RaisePropertyChanged(() => MenuControlsVisiblility);
                }
            }
        }

        private HPLayoutPanelImage GetPanelImageByPresentationGroupViewModelObject(object presentationGroupViewModelObj)
        {
            // Matches by reference on the presentation group object; returns null when there is no
            // match and throws when there are several.
            var resultItemView =  HpLayoutItemViewModels.Select(x => x.HpLayoutPanelImage).ToList().SingleOrDefault(x => x.PresentationGroupViewModelObj == presentationGroupViewModelObj);
            return resultItemView;
        }

        private HPLayoutItemViewModel GetItemViewModelByImageNumber(uint hpImageNumber)
        {
            // SingleOrDefault throws if two items share the number, so numbers must be unique
            // here.
            var resultItemView = HpLayoutItemViewModels.SingleOrDefault(x=> x.HpSeriesStudyNumber == hpImageNumber);
            return resultItemView;
        }

        /// <summary>
        /// Swaps two items' numbers and moves them in the list. For example, dragging 3 onto 1
        /// gives the dragged item number 1 and the other item number 3, and Move(2, 0) takes the
        /// element at index 2 to index 0. Numbers are 1-based, so a number of 0 gives index -1,
        /// which Move rejects.
        /// </summary>
        private void DragDropAction(uint dragNumber, uint droppedOnNumber)
        {
            var dragItemView = GetItemViewModelByImageNumber(dragNumber);
            var droppedOnItemView = GetItemViewModelByImageNumber(droppedOnNumber);
            // If either number is not present, nothing changes.
            if (dragItemView == null || droppedOnItemView == null)return;

            var originalNumber = dragItemView.HpSeriesStudyNumber;
            dragItemView.HpSeriesStudyNumber = droppedOnItemView.HpSeriesStudyNumber;
            // Each item's panel image number is kept in step with the item's own number.
            dragItemView.HpLayoutPanelImage.HpLayoutImageNumber = droppedOnItemView.HpSeriesStudyNumber;

            droppedOnItemView.HpSeriesStudyNumber = originalNumber;
            droppedOnItemView.HpLayoutPanelImage.HpLayoutImageNumber = originalNumber;

            HpLayoutItemViewModels.Move((int)dragNumber - 1, (int)droppedOnNumber - 1);
        }

        /// <summary>
        /// Renumbers items in ascending order as 1, 2, 3 and so on without gaps, and items that
        /// share a number keep sharing one. For example, 1, 3, 4 becomes 1, 2, 3: at 3,
        /// previousNumber becomes 3 and newNumber becomes 2, so that item is set to 2.
        /// </summary>
        private void AdjustItemViewNumbers()
        {
            var newNumber = (uint)0;
            var previousNumber = (uint)0;
            // OrderBy buffers the whole sequence on first enumeration, so changing numbers inside
            // the loop does not reorder it.
            var sorted = from p in HpLayoutItemViewModels orderby p.HpSeriesStudyNumber select p;

            foreach (var item in sorted)
            {
                if (previousNumber != item.HpSeriesStudyNumber)
                {
                    previousNumber = item.HpSeriesStudyNumber;
                    newNumber++;
                }
                // Items already at their target number are left untouched.
                if (previousNumber != newNumber)
                {
                    item.HpSeriesStudyNumber = newNumber;
                }
            }
        }
    }
}
