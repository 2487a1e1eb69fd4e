/*
 * Shows a mammography hanging-protocol layout: an ordered collection of item view models, a title,
 * and the visibility of the menu controls. The constructor registers two handlers on the internal
 * mediator, for drag-drop and for activation. On each activation, the clear, draw, description and
 * selection handlers are unregistered under the previous context hash and registered again under
 * the new one, so the panel listens under one hash at a time. Drawing replaces the collection
 * sorted by layout image number. A drag-drop swaps two items' numbers and positions, then forwards
 * the event outward. The menu controls are made visible when items are added and hidden when the
 * panel is cleared.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Meltavex.Pacs.StudyBrowserView.Commands.HPLayoutCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.HangingProtocols;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using System.Windows;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts
{
    public class HpMammoLayoutPanelViewModel : Shared.Messaging.NotifyPropertyObject
    {
        #region 'Fields'

        private Visibility _menuControlsVisibility;
        private int _hpMammoItemsPanelHeight;
        private string _hpMammoLayoutTitle;
        #endregion

        #region 'Constructor'

        public HpMammoLayoutPanelViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();
            HpMammoLayoutItemViewModels = new ObservableCollection<HpMammoLayoutItemViewModel>();
            ApplyPreviousCommand = new ApplyPreviousCommand();
            ApplyNextCommand = new ApplyNextCommand();
            ManageWorkflowCommand = new ManageWorkflowCommand();
            // The menu controls start hidden until a draw or insert adds items.
            MenuControlsVisiblility = Visibility.Hidden;

            // These two registrations last for the object's lifetime. Only the context
            // registrations change with activation.
            InternalMediator.Instance.Register(InternalMessages.HpMammoStudyDragDrop, OnHpLayoutDragDrop);
            InternalMediator.Instance.Register(InternalMessages.HpMammoStudyActivated, OnHpMammoActivated);
        }

        #endregion

        #region 'Properties'

        //--Incoming Mediator messaging for inside HpView--//
        private int ActivePreviewControlInterfaceHash { get; set; }

        private void OnHpMammoActivated(object obj)
        {
            // A payload that is not a boxed int is ignored, and the current context registrations
            // stay in place.
            if (!(obj is int))
                return;
            var hp = (int)obj;
            // The old handlers are removed under the stored hash before new ones are added. On the
            // first activation the stored hash is still its default of 0.
            UnRegisterContextMediators();
            RegistersContextMediators(hp);
        }
        private void RegistersContextMediators(int newHash)
        {
            //--Message for drawing the images with proper layout parameters from the LayoutData--//
            HangingProtocolViewIncomingContextMediator.Instance.Register(HangingProtocolViewContextIncomingMessages.HpClearAndHideAllPanels, newHash, OnHpClearAndHideAllPanels);
            HangingProtocolViewIncomingContextMediator.Instance.Register(HangingProtocolViewContextIncomingMessages.HpMammoDrawCollection, newHash, OnHpMammoDrawCollection);
            HangingProtocolViewIncomingContextMediator.Instance.Register(HangingProtocolViewContextIncomingMessages.HpMammoUpdateDescription, newHash, OnMammoUpdateDescription);
            HangingProtocolViewIncomingContextMediator.Instance.Register(HangingProtocolViewContextIncomingMessages.HpMammoItemSelected, newHash, OnSelectHpMammoItem);
            // The hash is stored after registering, so the next UnRegisterContextMediators removes
            // exactly these four handlers.
            ActivePreviewControlInterfaceHash = newHash;
        }
        private void UnRegisterContextMediators()
        {
            var hashKey = ActivePreviewControlInterfaceHash;
            HangingProtocolViewIncomingContextMediator.Instance.Unregister(HangingProtocolViewContextIncomingMessages.HpClearAndHideAllPanels, hashKey);
            HangingProtocolViewIncomingContextMediator.Instance.Unregister(HangingProtocolViewContextIncomingMessages.HpMammoDrawCollection, hashKey);
            HangingProtocolViewIncomingContextMediator.Instance.Unregister(HangingProtocolViewContextIncomingMessages.HpMammoUpdateDescription, hashKey);
            HangingProtocolViewIncomingContextMediator.Instance.Unregister(HangingProtocolViewContextIncomingMessages.HpMammoItemSelected, hashKey);
        }


        private void OnHpClearAndHideAllPanels(object obj)
        {
            HpMammoLayoutItemViewModels.Clear();
            MenuControlsVisiblility = Visibility.Hidden;
        }
        private void OnHpMammoDrawCollection(object obj)
        {
            // A null payload, or one of another type, is ignored and the items already shown stay.
            var messageData = obj as HPMammoItemsMessage;
            if (messageData == null)
                return;

            var imageViewModels = messageData.HpMammoLayoutItemViewModels;
            
            if (imageViewModels == null)
                return;
            
            // Clearing and hiding come before the emptiness test, so an empty list leaves the
            // panel cleared and the menu hidden.
            HpMammoLayoutItemViewModels.Clear();
            MenuControlsVisiblility = Visibility.Hidden;

            if (!imageViewModels.Any())
                return;
            if (imageViewModels.Count == 0)
            {
                MenuControlsVisiblility = Visibility.Hidden;
                return;
            }

            // Each item takes the panel height current at draw time. The HpMammoItemsPanelHeight
            // setter does not update items that were already added.
            imageViewModels.ForEach(x => x.HpMammoItemHeight = HpMammoItemsPanelHeight);

            // Items are added in ascending image-number order, so numbers 3, 1, 2 are added as 1,
            // 2, 3. When the numbers run from 1 without gaps, an item's index is its number minus
            // one, which DragDropAction relies on.
            foreach (var viewModel in imageViewModels.OrderBy(i => i.MammoPanelImage.HpPanelImage.HpLayoutImageNumber))
            {
                HpMammoLayoutItemViewModels.Add(viewModel);
            }
            MenuControlsVisiblility = Visibility.Visible;
            
        }
        private void OnHpMammoLayoutImageInsert(object obj)
        {
            // A payload that is not an HpMammoLayoutItemViewModel is ignored.
            var mammoImageViewModel = obj as HpMammoLayoutItemViewModel;

            if (mammoImageViewModel != null)
            {
                //Ignore any duplicate requests to insert a viewer into HpView
                if (HpMammoLayoutItemViewModels.Any(x => x.MammoPanelImage.DisplaySetPresentationGroupDefinitionViewModel == mammoImageViewModel.MammoPanelImage.DisplaySetPresentationGroupDefinitionViewModel))
                    return;

                mammoImageViewModel.HpMammoItemHeight = HpMammoItemsPanelHeight;
                HpMammoLayoutItemViewModels.Add(mammoImageViewModel);
                MenuControlsVisiblility = Visibility.Visible;
            }

        }
        private void OnMammoUpdateDescription(object obj)
        {
            var description = obj as string;
            // A null, empty or non-string payload sets the title to string.Empty.
            HpMammoLayoutTitle = !string.IsNullOrEmpty(description) ? description : string.Empty;
        }
        private void OnMammoRemoveAllItems(object obj)
        {
            HpMammoLayoutItemViewModels.Clear();
            MenuControlsVisiblility = Visibility.Hidden;
        }
        private void OnHpMammoImageRemove(object obj)
        {
            if (obj == null)
                return;

            // SingleOrDefault throws if two items share the definition. If none matches, null is
            // passed to Remove, which removes nothing.
            var viewModel = HpMammoLayoutItemViewModels.SingleOrDefault(x => x.MammoPanelImage.DisplaySetPresentationGroupDefinitionViewModel == obj);
            HpMammoLayoutItemViewModels.Remove(viewModel);

            if (!HpMammoLayoutItemViewModels.Any())
            {
                MenuControlsVisiblility = Visibility.Hidden;
            }
            // Renumbering closes the gap left by the removed item.
            AdjustItemViewNumbers();
            // The null payload asks other parts of the program to decide which item is now
            // selected.
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.HpMammoDetermineSelectedItem, null);
        }
        private void OnSelectHpMammoItem(object obj)
        {
            if (obj == null)
                return;

            // If neither a clicked item nor a selected item is found, both are null and the check
            // below returns. If only the clicked item is missing, the old selection is cleared and
            // nothing new is selected.
            var clickedItemViewModel = HpMammoLayoutItemViewModels.SingleOrDefault(x => x.MammoPanelImage.DisplaySetPresentationGroupDefinitionViewModel == obj);
            var selectedItemViewModel = HpMammoLayoutItemViewModels.FirstOrDefault(x => x.Selected);
            if (selectedItemViewModel == clickedItemViewModel) //Ignore if the clicked control was already selected
                return;

            if (selectedItemViewModel != null) 
                selectedItemViewModel.Selected = false;
            if (clickedItemViewModel == null) 
                return;
            clickedItemViewModel.Selected = true;

        }

        private void OnHpLayoutDragDrop(object obj)
        {
            // The payload must be a List<uint> of exactly two entries: the dragged image number
            // and the dropped-on number. Any other payload is ignored and nothing is forwarded.
            var indexList = obj as List<uint>;

            if (indexList == null)
                return;
            
            if (indexList.Count == 2)
            {
                DragDropAction(indexList[0], indexList[1]);
                // The event is forwarded even when DragDropAction found no matching items, since
                // the forward does not depend on its result.
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.HpMammoDragDrop, indexList);
            }
        }
        private void DragDropAction(uint dragNumber, uint droppedOnNumber)
        {
            var dragItemViewModel = GetItemViewModelByImageNumber(dragNumber);
            var droppedOnItemViewModel = GetItemViewModelByImageNumber(droppedOnNumber);

            if (dragItemViewModel == null || droppedOnItemViewModel == null)
                return;

            // The two numbers are swapped. Dragging 1 onto 3 gives the dragged item 3 and the
            // target item 1.
            var currentDragItemNumber = GetItemImageNumber(dragItemViewModel);
            SetItemImageNumber(dragItemViewModel, GetItemImageNumber(droppedOnItemViewModel));
            SetItemImageNumber(droppedOnItemViewModel, currentDragItemNumber);
            // Move treats the numbers as 1-based positions. Dragging 1 onto 3 moves the item at
            // index 0 to index 2, and the items between shift up by one.
            HpMammoLayoutItemViewModels.Move((int)dragNumber - 1, (int)droppedOnNumber - 1);
        }
        private HpMammoLayoutItemViewModel GetItemViewModelByImageNumber(uint hpImageNumber)
        {
            // Returns null when no item has the number. Throws if two items share it.
            return HpMammoLayoutItemViewModels.SingleOrDefault(x => x.MammoPanelImage.HpPanelImage.HpLayoutImageNumber == hpImageNumber);
        }
        private uint GetItemImageNumber(HpMammoLayoutItemViewModel itemViewModel)
        {
            if (itemViewModel != null)
                return itemViewModel.MammoPanelImage.HpPanelImage.HpLayoutImageNumber;
            // A null item yields 0.
            return 0;
        }
        private void SetItemImageNumber(HpMammoLayoutItemViewModel itemViewModel, uint newNumber)
        {
            if (itemViewModel != null)
                itemViewModel.MammoPanelImage.HpPanelImage.HpLayoutImageNumber = newNumber;
        }
        /// <summary>
        /// Renumbers items consecutively from 1 in image-number order. Numbers 1, 3, 4 become 1, 2,
        /// 3: the second item steps the counter to 2 and is set to 2, and the third steps it to 3.
        /// Items that share a number keep sharing one, so 2, 2 become 1, 1.
        /// </summary>
        private void AdjustItemViewNumbers()
        {

            uint currentItemViewNumber = 0;
            uint currentImageNumber = 0;
            // OrderBy sorts every item before the first is visited, so changing numbers inside the
            // loop does not reorder it. The collection's own order is left as it is.
            foreach (var itemViewModel in HpMammoLayoutItemViewModels.OrderBy(x=>x.MammoPanelImage.HpPanelImage.HpLayoutImageNumber))
            {
                if (currentImageNumber != itemViewModel.MammoPanelImage.HpPanelImage.HpLayoutImageNumber)
                {
                    currentImageNumber = itemViewModel.MammoPanelImage.HpPanelImage.HpLayoutImageNumber;
                    currentItemViewNumber = currentItemViewNumber + 1;
                }

                if (currentImageNumber != currentItemViewNumber)
                    itemViewModel.MammoPanelImage.HpPanelImage.HpLayoutImageNumber = currentItemViewNumber;
            }
        }

        //--OutGoing Commands for Triggering--//
        public ObservableCollection<HpMammoLayoutItemViewModel> HpMammoLayoutItemViewModels { get; set; }
        public ApplyPreviousCommand ApplyPreviousCommand { get; set; }
        public ApplyNextCommand ApplyNextCommand { get; set; }
        public ManageWorkflowCommand ManageWorkflowCommand { get; set; }
        /// <summary>
        /// The setter raises a change only when the value differs.
        /// </summary>
        public Visibility MenuControlsVisiblility
        {
            get { return _menuControlsVisibility; }
            set
            {
                if (_menuControlsVisibility == value) return;
                _menuControlsVisibility = value;
                RaisePropertyChanged(() => MenuControlsVisiblility);
            }
        }
        /// <summary>
        /// This height is read only when items are drawn or inserted.
        /// </summary>
        public int HpMammoItemsPanelHeight
        {
            get { return _hpMammoItemsPanelHeight; }
            set
            {
                if (_hpMammoItemsPanelHeight == value) return;
                _hpMammoItemsPanelHeight = value;
                RaisePropertyChanged(() => HpMammoItemsPanelHeight);
            }
        }
        public string HpMammoLayoutTitle
        {
            get { return _hpMammoLayoutTitle; }
            set
            {
                if (_hpMammoLayoutTitle == value) return;
                _hpMammoLayoutTitle = value;
                RaisePropertyChanged(() => HpMammoLayoutTitle);
            }
        }

        public CurrentColors CurrentColors { get; set; }
        public CurrentSizes CurrentSizes { get; set; }
        #endregion
    }
}
