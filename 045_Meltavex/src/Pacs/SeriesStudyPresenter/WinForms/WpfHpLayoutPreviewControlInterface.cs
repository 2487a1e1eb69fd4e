/*
 * Keeps the study browser's HP layout panels in step with the hanging protocol view model of a
 * study presenter adapter, using mediator messages in both directions. The constructor registers
 * handlers with two singleton mediators. When a SetSeriesStudyHangingProtocol message delivers an
 * adapter, it becomes the DataContext, and the control hooks its hanging protocol's Layouts
 * collection, the CanExecuteChanged events of the four group commands, and property change events.
 * Browser requests (create, remove, duplicate, edit, drag-drop) run the matching hanging protocol
 * command, write the model back to the hanging protocol manager service when that service already
 * holds the protocol, and then rebuild the layout list. A rebuild refills the shared
 * _hpLayoutItemViewModels list in Number order and sends clear, draw, selection and description
 * messages, each tagged with this control's hash code.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Globalization;
using System.Linq;

using Microsoft.Practices.Unity;

using Meltavex.Common.ComponentModel;
using Meltavex.Applications.PacsViewer.DicomViewer.Messages.Mediators;
using Meltavex.Applications.PacsViewer.DicomViewer.Messages;

using Meltavex.Dicom;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    /// <summary>
    /// This class represents the view-model user control for HP layouts.
    /// </summary>
    public sealed class WpfHpLayoutPreviewControlInterface: UserControl
    {
        /// <summary>
        /// Backing field for DataContext; it stays null until an adapter arrives and is replaced
        /// only through the DataContext setter.
        /// </summary>
        private IStudyPresenterAdapter _dataContext;

        /// <summary>
        /// The hanging protocol whose Layouts collection is currently hooked.
        /// InitializeHangingProtocol compares against it so the same view model is not hooked
        /// twice, and DeinitializeHangingProtocol resets it to null so the same view model can be
        /// hooked again later.
        /// </summary>
        private HangingProtocolViewModel _hangingProtocol;

        /// <summary>
        /// Created empty in InitializeComponent and disposed in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The layout items sent to the browser. UpdateHpSeriesStudyToBrowser clears and refills
        /// this list, and the Layouts collection handlers also add to it, remove from it or clear
        /// it, but those handlers send no message themselves. Being readonly, it is always the same
        /// list instance that gets assigned to the draw message.
        /// </summary>
        private readonly List<Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts.HPLayoutItemViewModel> _hpLayoutItemViewModels  = new List<Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts.HPLayoutItemViewModel>();

        internal WpfHpLayoutPreviewControlInterface()
        {
            InitializeComponent();

            // ClearType is given the control's type, not this instance, so clearing first drops
            // handlers registered under the same type before this instance registers its own.
            ClearRegisteredMessages();

            RegisterMessages();
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        #region Event Registration

        /// <summary>
        /// Registers three internal viewer messages and seven study browser messages, all under
        /// this control's type. InitializeDataContext calls this again each time a non-null adapter
        /// is set. ClearRegisteredMessages must list the same ten message and type pairs for a
        /// registration to be removed.
        /// </summary>
        private void RegisterMessages()
        {
            InternalViewerMediator.Instance.Register(InternalViewerMessages.SetSeriesStudyHangingProtocol, OnSetSeriesStudyHangingProtocol, typeof(WpfHpLayoutPreviewControlInterface));
            InternalViewerMediator.Instance.Register(InternalViewerMessages.SeriesStudyHangingProtocolSelected, OnSeriesStudyHangingProtocolSelected, typeof(WpfHpLayoutPreviewControlInterface));
            InternalViewerMediator.Instance.Register(InternalViewerMessages.SeriesStudyHangingProtocolRefresh, OnSeriesStudyHangingProtocolRefresh, typeof(WpfHpLayoutPreviewControlInterface));

            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.Register(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyCreateRequested, OnHpSeriesStudyCreateRequested, typeof(WpfHpLayoutPreviewControlInterface));
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.Register(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyRemoveRequested, OnHpSeriesStudyRemoveRequested, typeof(WpfHpLayoutPreviewControlInterface));
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.Register(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyDuplicateRequested, OnHpSeriesStudyDuplicateRequested, typeof(WpfHpLayoutPreviewControlInterface));
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.Register(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyEditRequested, OnHpSeriesStudyEditRequested, typeof(WpfHpLayoutPreviewControlInterface)); 
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.Register(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyDragDrop, OnHpSeriesStudyDragDrop, typeof(WpfHpLayoutPreviewControlInterface));
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.Register(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyItemClicked, OnHpSeriesStudyItemClicked, typeof(WpfHpLayoutPreviewControlInterface));
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.Register(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyDetermineSelectedItem, OnHpSeriesStudyDetermineSelectedItem, typeof(WpfHpLayoutPreviewControlInterface));
        }

        /// <summary>
        /// Runs from the constructor and from DeinitializeDataContext. Because
        /// SetSeriesStudyHangingProtocol is cleared here too, setting DataContext to null leaves no
        /// handler registered until something calls RegisterMessages again.
        /// </summary>
        private void ClearRegisteredMessages()
        {
            InternalViewerMediator.Instance.ClearType(InternalViewerMessages.SetSeriesStudyHangingProtocol, typeof(WpfHpLayoutPreviewControlInterface));
            InternalViewerMediator.Instance.ClearType(InternalViewerMessages.SeriesStudyHangingProtocolSelected, typeof(WpfHpLayoutPreviewControlInterface));
            InternalViewerMediator.Instance.ClearType(InternalViewerMessages.SeriesStudyHangingProtocolRefresh, typeof(WpfHpLayoutPreviewControlInterface));

            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.ClearType(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyCreateRequested, typeof(WpfHpLayoutPreviewControlInterface));
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.ClearType(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyRemoveRequested, typeof(WpfHpLayoutPreviewControlInterface));
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.ClearType(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyDuplicateRequested, typeof(WpfHpLayoutPreviewControlInterface));
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.ClearType(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyEditRequested, typeof(WpfHpLayoutPreviewControlInterface));            
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.ClearType(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyDragDrop, typeof(WpfHpLayoutPreviewControlInterface));
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.ClearType(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyItemClicked, typeof(WpfHpLayoutPreviewControlInterface));
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMediator.Instance.ClearType(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.StudyBrowserOutgoingMessages.OnHpSeriesStudyDetermineSelectedItem, typeof(WpfHpLayoutPreviewControlInterface));
        }

        #endregion

        #region DataContext Event Handlers

        /// <summary>
        /// Assigning the current reference does nothing. Assigning a different value unhooks the
        /// old adapter, then stores the new one and hooks it if it is not null.
        /// </summary>
        internal IStudyPresenterAdapter DataContext
        {
            get { return _dataContext; }
            set
            {
                if (value != _dataContext)
                {
                    if (_dataContext != null)
                    {
                        // Runs while _dataContext still holds the old adapter.
                        // DeinitializeCommands reads DataContext rather than its argument, so the
                        // field must not be replaced first.
                        DeinitializeDataContext(_dataContext);
                    }

                    // The field is updated even when value is null; hooking happens only for a
                    // non-null adapter, after the field is set, because InitializeCommands also
                    // reads through DataContext.
                    if ((_dataContext = value) != null)
                    {
                        InitializeDataContext(_dataContext);
                    }
                }
            }
        }

        /// <summary>
        /// PropertyChanging fires before the replacement, so DataContext.HangingProtocol still
        /// returns the outgoing view model here. It is unhooked here, and
        /// OnDataContextPropertyChanged hooks the incoming one. Property names other than
        /// "HangingProtocol" are ignored.
        /// </summary>
        private void OnDataContextPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            string propertyName = e.PropertyName;

            if (propertyName == "HangingProtocol")
            {
                // The old hanging protocol is about to be replaced, so remove all our association with
                // the old one.
                //
                if (DataContext.HangingProtocol != null)
                {
                    DeinitializeHangingProtocol(DataContext.HangingProtocol);
                }
            }
        }

        /// <summary>
        /// Runs after the replacement, so DataContext.HangingProtocol is now the new view model. A
        /// null protocol leaves nothing hooked.
        /// </summary>
        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;

            if (propertyName == "HangingProtocol")
            {
                if (DataContext.HangingProtocol != null)
                {
                    InitializeHangingProtocol(DataContext.HangingProtocol);
                }
            }
        }

        /// <summary>
        /// Mirrors changes to the Layouts collection into _hpLayoutItemViewModels. For a Replace,
        /// both OldItems and NewItems are set, so the old item is removed and the new one is
        /// appended at the end rather than placed by Number. The next full rebuild restores the
        /// order.
        /// </summary>
        private void OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // The foreach casts each item, so an element that is not a
                // PresentationGroupViewModel throws InvalidCastException.
                foreach (PresentationGroupViewModel old in e.OldItems)
                {
                    DisplaySetPresentationGroupRemovedFromHangingProtocol(old);
                }
            }

            if (e.NewItems != null)
            {
                foreach (PresentationGroupViewModel model in e.NewItems)
                {
                    DisplaySetPresentationGroupAddedToHangingProtocol(model);
                }
            }

            // A Reset carries no item lists, so the whole layout list is emptied instead.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllDisplaSetPresentationGroupsRemovedFromHangingProtocol();
            }
        }

        #endregion

        #region Even Handlers

        /// <summary>
        /// Answers a browser query with the hanging protocol's current selected group. DataContext
        /// and its HangingProtocol must both be set when this message arrives.
        /// </summary>
        private void OnHpSeriesStudyDetermineSelectedItem(object obj)
        {
            // GetHashCode tags the message with this control's identity, as every context-mediator
            // message sent here does.
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewContextIncomingMessages.HpSeriesStudyItemSelected, GetHashCode(), this.DataContext.HangingProtocol.SelectedPresentationGroup);
        }

        /// <summary>
        /// Payloads that are not a PresentationGroupViewModel are ignored. Unlike
        /// OnHpSeriesStudyItemClicked, this only relays the selection and leaves IsSelected
        /// untouched.
        /// </summary>
        private void OnSeriesStudyHangingProtocolSelected(object obj)
        {
            var hpvm = obj as PresentationGroupViewModel;
            if (hpvm == null) return;

            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewContextIncomingMessages.HpSeriesStudyItemSelected, GetHashCode(), hpvm);
        }

        /// <summary>
        /// Marks the clicked group selected on the view model first, then relays it, so the view
        /// model and the browser agree on the selection.
        /// </summary>
        private void OnHpSeriesStudyItemClicked(object obj)
        {
            var hpvm = obj as PresentationGroupViewModel;
            if (hpvm == null) return;

            hpvm.IsSelected = true;

            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewContextIncomingMessages.HpSeriesStudyItemSelected, GetHashCode(), hpvm);
        }

        /// <summary>
        /// The create command is the only one given a parameter here, the adapter's DicomFiles; the
        /// other three group commands are executed with null.
        /// </summary>
        private void OnHpSeriesStudyCreateRequested(object obj)
        {
            DataContext.HangingProtocol.CreateDisplaySetPresentationGroupCommand.Execute(DataContext.DicomFiles);


            // Update the hanging protocol manager binary value.

            var manager = SeriesStudyPresenterModule.ModuleServiceProvider.Resolve<Interfaces.IHangingProtocolManagerService>();

            // Only a protocol the manager already holds, looked up by InstanceUid, is written
            // back; otherwise the change lives only in the view model. The explicit cast throws
            // InvalidCastException if Model is not a HangingProtocolDefinition.
            if (manager.Exists(DataContext.HangingProtocol.InstanceUid))
                manager.UpdateHangingProtocol((HangingProtocolDefinition)DataContext.HangingProtocol.Model);

            // Rebuilds the entire layout list rather than patching one item, so the numbers and
            // selection after the command are redrawn from the view model.
            UpdateHpSeriesStudyToBrowser(DataContext.HangingProtocol);

        }

        /// <summary>
        /// Forwards the create command's CanExecute(null) result to the browser as a bool.
        /// InitializeCommands also calls it directly with null arguments to push the starting
        /// state; neither argument is read.
        /// </summary>
        private void OnCreatePresentationGroupCommandCanExecuteChanged(object sender, EventArgs e)
        {
            bool createPresentationGroupsAllowed = DataContext.HangingProtocol.CreateDisplaySetPresentationGroupCommand.CanExecute(null);

            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMessages.HpSeriesStudyAdjustCreateAllowed, createPresentationGroupsAllowed);
        }

        /// <summary>
        /// Runs the remove command with a null parameter, then follows the same write-back and
        /// rebuild steps as create.
        /// </summary>
        private void OnHpSeriesStudyRemoveRequested(object obj)
        {
            DataContext.HangingProtocol.RemoveDisplaySetPresentationGroupCommand.Execute(null);


            // Update the hanging protocol manager binary value.

            var manager = SeriesStudyPresenterModule.ModuleServiceProvider.Resolve<Interfaces.IHangingProtocolManagerService>();

            if (manager.Exists(DataContext.HangingProtocol.InstanceUid))
                manager.UpdateHangingProtocol((HangingProtocolDefinition)DataContext.HangingProtocol.Model);

            UpdateHpSeriesStudyToBrowser(DataContext.HangingProtocol);
        }

        /// <summary>
        /// Same pattern as the create forwarder, sending the remove command's CanExecute(null)
        /// result.
        /// </summary>
        private void OnRemovePresentationGroupCommandCanExecuteChanged(object send, EventArgs e)
        {
            bool removePresentationGroupsAllowed = DataContext.HangingProtocol.RemoveDisplaySetPresentationGroupCommand.CanExecute(null);

            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMessages.HpSeriesStudyAdjustRemoveAllowed, removePresentationGroupsAllowed);
        }

        /// <summary>
        /// Runs the duplicate command with a null parameter, then writes back to the manager if it
        /// holds the protocol and rebuilds.
        /// </summary>
        private void OnHpSeriesStudyDuplicateRequested(object obj)
        {
            DataContext.HangingProtocol.DuplicateDisplaySetPresentationGroupCommand.Execute(null);


            // Update the hanging protocol manager binary value.

            var manager = SeriesStudyPresenterModule.ModuleServiceProvider.Resolve<Interfaces.IHangingProtocolManagerService>();

            if (manager.Exists(DataContext.HangingProtocol.InstanceUid))
                manager.UpdateHangingProtocol((HangingProtocolDefinition)DataContext.HangingProtocol.Model);

            UpdateHpSeriesStudyToBrowser(DataContext.HangingProtocol);
        }

        /// <summary>
        /// Sends the duplicate command's CanExecute(null) result to the browser.
        /// </summary>
        private void OnDuplicatePresentationGroupCommandCanExecuteChanged(object sender, EventArgs e)
        {
            bool duplicatePresentationGroupsAllowed = DataContext.HangingProtocol.DuplicateDisplaySetPresentationGroupCommand.CanExecute(null);

            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMessages.HpSeriesStudyAdjustDuplicateAllowed, duplicatePresentationGroupsAllowed);
        }

        /// <summary>
        /// Runs the edit command with a null parameter, then writes back to the manager if it holds
        /// the protocol and rebuilds.
        /// </summary>
        private void OnHpSeriesStudyEditRequested(object obj)
        {
            DataContext.HangingProtocol.EditDisplaySetPresentationGroupCommand.Execute(null);


            // Update the hanging protocol manager binary value.

            var manager = SeriesStudyPresenterModule.ModuleServiceProvider.Resolve<Interfaces.IHangingProtocolManagerService>();

            if (manager.Exists(DataContext.HangingProtocol.InstanceUid))
                manager.UpdateHangingProtocol((HangingProtocolDefinition)DataContext.HangingProtocol.Model);

            UpdateHpSeriesStudyToBrowser(DataContext.HangingProtocol);
        }

        /// <summary>
        /// Sends the edit command's CanExecute(null) result to the browser.
        /// </summary>
        private void OnEditPresentationGroupCommandCanExecuteChanged(object sender, EventArgs e)
        {
            bool editPresentationGroupsAllowed = DataContext.HangingProtocol.EditDisplaySetPresentationGroupCommand.CanExecute(null);

            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMessages.HpSeriesStudyAdjustEditAllowed, editPresentationGroupsAllowed);
        }

        /// <summary>
        /// The browser sends 1-based layout numbers as [source, target]; any other payload type or
        /// count is ignored.
        /// </summary>
        private void OnHpSeriesStudyDragDrop(object obj)
        {
            // Expect a list holding the source and target numbers, otherwise just return 
            if (!(obj is List<uint>)) return;

            var list = (List<uint>)obj;
            if (list.Count != 2) return;

            // Subtracts 1 to get 0-based indexes: [3, 1] gives sourceIndex 2 and destinationIndex
            // 0. A 0 wraps as uint to uint.MaxValue and casts to -1 in the default unchecked
            // context.
            int sourceIndex      = (int)(list[0] - 1);
            int destinationIndex = (int)(list[1] - 1);

            DoDrapDropHpLayoutCommon(sourceIndex, destinationIndex);
        }

        /// <summary>
        /// Adds 1 back and casts to uint, so each number returns unchanged: 3 becomes 2 and then 3
        /// again, and -1 becomes 0. If CanExecute rejects the parameters, nothing is executed,
        /// written back or sent.
        /// </summary>
        private void DoDrapDropHpLayoutCommon(int sourceIndex, int destinationIndex)
        {

            // Using the source and destination indexes, specify the appropriate reposition command parameters.

            var repositionParams = new Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands.RepositionDisplaySetPresentationGroupCommandParams
            {
                SourceIndex = (uint)(sourceIndex + 1),
                TargetIndex = (uint)(destinationIndex + 1)
            };

            // Check that the reposition command for presentation group can execute using the reposition command parameters, execute it, update the hanging protocol manager binary value and broadcast the updated HP.

            if (DataContext.HangingProtocol.RepositionDisplaySetPresentationGroupCommand.CanExecute(repositionParams))
            {
                // Executed with the same parameter object that CanExecute approved.
                DataContext.HangingProtocol.RepositionDisplaySetPresentationGroupCommand.Execute(repositionParams);


                // Update the hanging protocol manager binary value.

                var manager = SeriesStudyPresenterModule.ModuleServiceProvider.Resolve<Interfaces.IHangingProtocolManagerService>();

                if (manager.Exists(DataContext.HangingProtocol.InstanceUid))
                    manager.UpdateHangingProtocol((HangingProtocolDefinition)DataContext.HangingProtocol.Model);


                // The rebuild sorts by Number, so the browser shows the new order produced by the
                // reposition.
                UpdateHpSeriesStudyToBrowser(DataContext.HangingProtocol);
            }
        }

        #endregion

        #region Data Context Initialization/Deinitialization

        /// <summary>
        /// Hooks the hanging protocol first, which may send column names and rebuild, then
        /// subscribes to property changes, then pushes the starting command states, then registers
        /// messages. It runs after the setter has stored the adapter, so the DataContext reads in
        /// InitializeCommands see this adapter.
        /// </summary>
        private void InitializeDataContext(IStudyPresenterAdapter dataContext)
        {
            if (dataContext.HangingProtocol != null)
            {
                InitializeHangingProtocol(dataContext.HangingProtocol);
            }

            // Property events are subscribed only after the initial hook, so a protocol change
            // during setup is not handled twice.
            dataContext.PropertyChanging += OnDataContextPropertyChanging;
            dataContext.PropertyChanged += OnDataContextPropertyChanged;

            InitializeCommands();

            // Re-registers the messages that DeinitializeDataContext cleared when the previous
            // adapter was released.
            RegisterMessages();
        }

        /// <summary>
        /// Undoes InitializeDataContext: it detaches the property and command handlers, unhooks the
        /// protocol, which empties the list and panels, and finally clears every message
        /// registration.
        /// </summary>
        private void DeinitializeDataContext(IStudyPresenterAdapter dataContext)
        {
            dataContext.PropertyChanging -= OnDataContextPropertyChanging;
            dataContext.PropertyChanged -= OnDataContextPropertyChanged;

            // DeinitializeCommands reads DataContext, which the setter still points at this same
            // adapter.
            DeinitializeCommands();

            if (dataContext.HangingProtocol != null)
            {
                DeinitializeHangingProtocol(dataContext.HangingProtocol);
            }

            ClearRegisteredMessages();
        }

        #endregion

        #region Hanging Protocol Initialization/Deinitialization

        /// <summary>
        /// Hooks a view model only if it differs from _hangingProtocol. Layouts is cast with as, so
        /// a Layouts that does not implement INotifyCollectionChanged gives null, and the += then
        /// throws NullReferenceException.
        /// </summary>
        private void InitializeHangingProtocol(HangingProtocolViewModel hpvm)
        {
            if (_hangingProtocol != hpvm)
            {
                _hangingProtocol = hpvm;

                (hpvm.Layouts as INotifyCollectionChanged).CollectionChanged += OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;

                // Add our column names to the HP Layouts.
                Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMessages.AddColumnNamesHpLayouts, GetHashCode());

                // Sends the full layout list right away so the browser reflects the newly hooked
                // protocol.
                UpdateHpSeriesStudyToBrowser(_hangingProtocol);
                
            }
        }

        /// <summary>
        /// Public handler for the refresh message; it rebuilds from DataContext.HangingProtocol, so
        /// DataContext must be set when the message arrives.
        /// </summary>
        public void OnSeriesStudyHangingProtocolRefresh(object obj)
        {
            UpdateHpSeriesStudyToBrowser(DataContext.HangingProtocol);
        }

        /// <summary>
        /// Detaches the Layouts handler, forgets the current protocol, sends an empty description,
        /// empties the layout list and tells the browser to clear and hide every panel.
        /// </summary>
        private void DeinitializeHangingProtocol(HangingProtocolViewModel hpvm)
        {
            (hpvm.Layouts as INotifyCollectionChanged).CollectionChanged -= OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;

            // Clearing this lets a later InitializeHangingProtocol with the same view model hook
            // it again instead of skipping it.
            _hangingProtocol = null;

            UpdateDescriptionText(null);

            AllDisplaSetPresentationGroupsRemovedFromHangingProtocol();
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewContextIncomingMessages.HpClearAndHideAllPanels, GetHashCode(), null);
            
        }               

        #endregion

        #region Command Registrations

        /// <summary>
        /// Initialize the command addition/removal.
        /// </summary>
        private void InitializeCommands()
        {
            // Each command is checked for null before hooking. Every subscription is followed by a
            // direct call to its handler so the browser gets the current allowed state without
            // waiting for an event.
            if (DataContext != null)
            {
                var hpvm = DataContext.HangingProtocol;
                if (hpvm != null)
                {
                    if (hpvm.CreateDisplaySetPresentationGroupCommand != null)
                    {
                        hpvm.CreateDisplaySetPresentationGroupCommand.CanExecuteChanged += OnCreatePresentationGroupCommandCanExecuteChanged;
                        OnCreatePresentationGroupCommandCanExecuteChanged(null, null);
                    }

                    if (hpvm.RemoveDisplaySetPresentationGroupCommand != null)
                    {
                        hpvm.RemoveDisplaySetPresentationGroupCommand.CanExecuteChanged += OnRemovePresentationGroupCommandCanExecuteChanged;
                        OnRemovePresentationGroupCommandCanExecuteChanged(null, null);
                    }


                    if (hpvm.DuplicateDisplaySetPresentationGroupCommand != null)
                    {
                        hpvm.DuplicateDisplaySetPresentationGroupCommand.CanExecuteChanged += OnDuplicatePresentationGroupCommandCanExecuteChanged;
                        OnDuplicatePresentationGroupCommandCanExecuteChanged(null, null);
                    }


                    if (hpvm.EditDisplaySetPresentationGroupCommand != null)
                    {
                        hpvm.EditDisplaySetPresentationGroupCommand.CanExecuteChanged += OnEditPresentationGroupCommandCanExecuteChanged;
                        OnEditPresentationGroupCommandCanExecuteChanged(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// De-initializes the command addition/removal.
        /// </summary>
        private void DeinitializeCommands()
        {
            // Reads the adapter through DataContext, so it must run while _dataContext still holds
            // the adapter being released, as the setter ensures.
            var hpvm = DataContext.HangingProtocol;
            if (hpvm != null)
            {

                hpvm.CreateDisplaySetPresentationGroupCommand.CanExecuteChanged -= OnCreatePresentationGroupCommandCanExecuteChanged;
                hpvm.RemoveDisplaySetPresentationGroupCommand.CanExecuteChanged -= OnRemovePresentationGroupCommandCanExecuteChanged;
                hpvm.DuplicateDisplaySetPresentationGroupCommand.CanExecuteChanged -= OnDuplicatePresentationGroupCommandCanExecuteChanged;
                hpvm.EditDisplaySetPresentationGroupCommand.CanExecuteChanged -= OnEditPresentationGroupCommandCanExecuteChanged;
            }
        }

        #endregion

        #region Update of Hp

        /// <summary>
        /// Accepts only a SeriesStudyPresenterAdapter; any other payload, including null, is
        /// ignored.
        /// </summary>
        private void OnSetSeriesStudyHangingProtocol(object obj)
        {
            var adapter = obj as SeriesStudyPresenterAdapter;
            if (adapter != null)
            {
                // If the adapter is already the current one, the setter does nothing, so the two
                // steps below are what refresh the browser in that case.
                DataContext = adapter;

                // Added for the case when the HPVM is set before the messages to be get to the editor only sets the context and does not update
                // the HP layouts.
                Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingMessages.AddColumnNamesHpLayouts, GetHashCode());

                UpdateHpSeriesStudyToBrowser(DataContext.HangingProtocol);
            }
        }

        /// <summary>
        /// Updates the Series Study panel with the new hp
        /// </summary>
        /// <param name="hpvm"> The new hanging protocol selected.</param>
        private void UpdateHpSeriesStudyToBrowser(HangingProtocolViewModel hpvm)
        {
            // Any of the four missing values makes this log a warning and return, leaving the list
            // and the panels as they were. Model is cast to HangingProtocolDefinition for the null
            // test, which throws if Model is some other type.
            if (hpvm == null || hpvm.Layouts == null || 
                (HangingProtocolDefinition) hpvm.Model == null || hpvm.SelectedPresentationGroup == null)
            {
                // Each later test requires hpvm to be non-null, so when hpvm itself is null the
                // log reads "hpvm = null", followed by "not null" for the other three.
                Meltavex.Instrumentation.Logging.Default.Warning(String.Format("Update Hp Series Study To Browser method returned because hpvm = {0} or hpvm.Layouts = {1} or hpvm.Model = {2} or hpvm.SelectedPresentationGroup = {3}", hpvm == null ? "null": "not null", hpvm != null && hpvm.Layouts == null ? "null" : "not null", hpvm != null && (HangingProtocolDefinition) hpvm.Model == null ? "null" : "not null",  hpvm != null && hpvm.SelectedPresentationGroup == null ? "null" : "not null"));
                return;
            }

            // Clears first because DisplaySetPresentationGroupAddedToHangingProtocol only appends,
            // so refilling without clearing would duplicate items.
            _hpLayoutItemViewModels.Clear();

            // Panels are cleared before the draw message so the browser never combines old and new
            // layouts.
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewContextIncomingMessages.HpClearAndHideAllPanels, GetHashCode(), null);

            // Sorting by Number makes the list order follow the layout numbers, whatever the order
            // of the Layouts collection.
            foreach (PresentationGroupViewModel model in hpvm.Layouts.OrderBy(o => o.Number))
            {
                DisplaySetPresentationGroupAddedToHangingProtocol(model);
            }

            // The draw message is given the freshly filled list; then the selected group and the
            // description follow in that order.
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewContextIncomingMessages.HpSeriesStudyDrawCollection, GetHashCode(), new Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.HangingProtocolMessages.HPLayoutItemsMessage { HPLayoutItemViewModels = _hpLayoutItemViewModels});
            
            // The selected group was checked to be non-null above, so the browser always receives
            // a group here.
            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewContextIncomingMessages.HpSeriesStudyItemSelected, GetHashCode(), hpvm.SelectedPresentationGroup);

            // Description last; it is built from the model's ToString by UpdateDescriptionText.
            UpdateDescriptionText(hpvm.Model);
        }

        #endregion

        /// <summary>
        /// Subscribes to the PropertyChanged event of each display set and each of its image boxes,
        /// so changes to image boxes or tile sizes trigger a full rebuild. It then appends one
        /// layout item with the group's number, its selection state and its panel image.
        /// </summary>
        private void DisplaySetPresentationGroupAddedToHangingProtocol(PresentationGroupViewModel presentationGroup)
        {

            foreach (var itemsSequence in presentationGroup.DisplaySetsSequence)
            {
                foreach (var iBoxItem in itemsSequence.ImageBoxesSequence)
                {
                    iBoxItem.PropertyChanged += OnImageBoxPropertyChanged;
                }
                itemsSequence.PropertyChanged += OnDisplaySetPropertyChanged; 
            }

            // The item records IsSelected as it is at this moment; a later selection reaches the
            // browser only through the selection messages.
            var hpLayout = new Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts.HPLayoutItemViewModel{ HpSeriesStudyNumber = presentationGroup.Number,
                                                                                                        Selected = presentationGroup.IsSelected,
                                                                                                        HpLayoutPanelImage = TranslateAndSendHpLayoutPanelImageToModel(presentationGroup)};
                _hpLayoutItemViewModels.Add(hpLayout);                   
        }

        /// <summary>
        /// Only a replaced ImageBoxesSequence on a display set triggers a rebuild; other property
        /// names are ignored.
        /// </summary>
        private void OnDisplaySetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ImageBoxesSequence")
            {
                UpdateHpSeriesStudyToBrowser(DataContext.HangingProtocol);
            }
        }

        /// <summary>
        /// Rebuilds from DataContext.HangingProtocol rather than from the sender, so the whole list
        /// is regenerated even though only one image box changed.
        /// </summary>
        private void OnImageBoxPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TileDimensions") // The tile configuration has been changed so recheck to make sure the size is correct
            {
                UpdateHpSeriesStudyToBrowser(DataContext.HangingProtocol);
            }
        }

        /// <summary>
        /// Builds the panel image: one display set entry per display set, each holding one
        /// descriptor per image box and a filter text. The panel image keeps a reference to the
        /// group, which DisplaySetPresentationGroupRemovedFromHangingProtocol later uses for
        /// matching.
        /// </summary>
        private StudyBrowserView.Models.HPLayouts.HPLayoutPanelImage TranslateAndSendHpLayoutPanelImageToModel(PresentationGroupViewModel presentationGroup)
        {
            var hpLayoutPanelImage = new StudyBrowserView.Models.HPLayouts.HPLayoutPanelImage(presentationGroup.Number, presentationGroup) { IsAutoGenerated = presentationGroup.IsAutoGenerated };
 
            // Assigning the information of HPLayout panel image in the Model.

            foreach (var displaySetsItem in presentationGroup.DisplaySetsSequence)
            {
                var hpLayoutImageBoxesSequence = new List<StudyBrowserView.Models.HPLayouts.HPLayoutImageBoxesSequence>();

                foreach (var iBoxSequenceItem in displaySetsItem.ImageBoxesSequence)
                {
                    // Layout and zoom types are stored as enum names, and the zoom type also as a
                    // localized name. The zoom level goes through two resource format strings, and
                    // the frame rate is written with the invariant culture so its decimal
                    // separator does not depend on the user's locale.
                    var hpLayoutImageBoxItem = new StudyBrowserView.Models.HPLayouts.HPLayoutImageBoxesSequence
                    {
                        SpatialPosition = iBoxSequenceItem.SpatialPosition,
                        TiledDimensions = iBoxSequenceItem.TileDimensions,
                        LayoutType = iBoxSequenceItem.LayoutType.ToString(),
                        ZoomType = iBoxSequenceItem.ZoomType.ToString(),
                        ZoomTypeLocale = Meltavex.Applications.PacsViewer.EnumRes.GetEnumLocaleName<Meltavex.Pacs.HangingProtocol.ZoomType>(iBoxSequenceItem.ZoomType),
                        ZoomLevel = String.Format(Meltavex.Applications.PacsViewer.Strings.HPFormatDescription_ZoomX, iBoxSequenceItem.ZoomLevel.ToString(Meltavex.Applications.PacsViewer.Strings.HPFormatDescription_Zero)),
                        RecommendedDisplayFrameRate = iBoxSequenceItem.RecommendedDisplayFrameRate.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        AutoStartCine = iBoxSequenceItem.AutoStartCine
                    };
                    hpLayoutImageBoxesSequence.Add(hpLayoutImageBoxItem);
                }

                // Filters stays empty when the display set has no filter operations. Otherwise it
                // starts with a newline and a heading, then gets one "\n\t{tag} : {value}" line
                // per operation that ignores attribute presence and does not filter by image
                // plane. For example, two such operations give the heading plus two tab-indented
                // lines.
                string filters = string.Empty;
                if (displaySetsItem.Model.FilterOperationsSequence.Any())
                {
                    filters = string.Format("\n{0}", Meltavex.Applications.PacsViewer.Strings.HPFormatDescription_Filters);
                    foreach (FilterOperation filterOperation in displaySetsItem.Model.FilterOperationsSequence)
                    {
                        if (filterOperation.FilterByAttributePresence == Common.DicomData.FilterByAttributePresence.Ignore
                            && !filterOperation.FilterByImagePlane)
                        {
                            // The attribute number is cast to the Tags enum, whose ToString gives
                            // the member name, or the number itself if no member matches. Only the
                            // first value is shown, so each listed operation needs at least one
                            // AttributeValues entry.
                            filters += string.Format("\n\t{0} : {1}", ((Common.DicomData.VrDictionary.Tags)(int)filterOperation.SelectorAttribute.Attribute).ToString(), filterOperation.SelectorAttribute.AttributeValues[0]);
                        }
                    }
                }

                // The heading is included even when no operation passes the test above.
                hpLayoutPanelImage.AddDisplaySetSequence(hpLayoutImageBoxesSequence, filters);
            }

            return hpLayoutPanelImage;
        }

        private void DisplaySetPresentationGroupRemovedFromHangingProtocol(PresentationGroupViewModel presentationGroup)
        {
            // Matches by reference to the panel image's group. SingleOrDefault throws
            // InvalidOperationException if two items match; if none match it returns null, and
            // Remove(null) leaves the list unchanged.
            var layoutItemViewModel = _hpLayoutItemViewModels.SingleOrDefault(x => x.HpLayoutPanelImage.PresentationGroupViewModelObj == presentationGroup);
            _hpLayoutItemViewModels.Remove(layoutItemViewModel);
        }

        private void AllDisplaSetPresentationGroupsRemovedFromHangingProtocol()
        {         
            // Used for a collection Reset and when a protocol is unhooked; it sends nothing
            // itself.
            _hpLayoutItemViewModels.Clear();
        }

        /// <summary>
        /// A non-null protocol gives "Layouts for: " followed by its ToString. For null, an empty
        /// string is still sent as the description.
        /// </summary>
        private void UpdateDescriptionText(SeriesStudyPresenter.Models.HangingProtocol hp)
        {
            string message = string.Empty;
            if (hp != null)
            {
                message = string.Format("Layouts for: {0}", hp);
            }

            Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(Meltavex.Pacs.StudyBrowserView.Messages.Mediators.HangingProtocolViewContextIncomingMessages.HpSeriesStudyUpdateDescriptionText, GetHashCode(), message);
        }
    }
}
