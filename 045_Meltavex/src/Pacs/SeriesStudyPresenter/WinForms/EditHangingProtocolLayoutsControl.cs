/*
 * Shows a hanging protocol's presentation groups as two rows of preview tiles, one for
 * single-study and one for multi-study layouts, and keeps them in step with a
 * HangingProtocolViewModel. Setting DataContext binds four link labels to the view model's create,
 * remove, duplicate and edit commands, builds one tile per group pair in each panel, and
 * subscribes to the group collection; clearing it reverses each step. Each pair adds one tile to
 * each panel in the same order, so a tile's index in one panel matches its partner's index in the
 * other, and drag-drop reordering relies on this by moving both. IsDirty is raised by binding, by
 * collection changes and by group property changes other than selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Forms;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands;

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms {

    public partial class EditHangingProtocolLayoutsControl : UserControl {

        /// <summary>
        /// The panels exist only after InitializeComponent, so the drag handlers are attached
        /// afterwards; the designer has already set AllowDrop on both panels.
        /// </summary>
        public EditHangingProtocolLayoutsControl() {

            this.InitializeComponent();

            this._singleStudyLayoutPanel.DragOver += this.OnSingleStudyLayoutPreviewPanelDragOver;
            this._singleStudyLayoutPanel.DragDrop += this.OnSingleStudyLayoutPreviewPanelDragDrop;
            this._multiStudyLayoutPanel.DragOver += this.OnMultiStudyLayoutPreviewPanelDragOver;
            this._multiStudyLayoutPanel.DragDrop += this.OnMultiStudyLayoutPreviewPanelDragDrop;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {

                // Setting DataContext to null runs DeInitializeDataContext, which detaches from
                // the view model's collection and command events and disposes every tile, so the
                // view model no longer references this control through those handlers.
                this.DataContext = null;
                this._singleStudyLayoutPanel.DragOver -= this.OnSingleStudyLayoutPreviewPanelDragOver;
                this._singleStudyLayoutPanel.DragDrop -= this.OnSingleStudyLayoutPreviewPanelDragDrop;
                this._multiStudyLayoutPanel.DragOver -= this.OnMultiStudyLayoutPreviewPanelDragOver;
                this._multiStudyLayoutPanel.DragDrop -= this.OnMultiStudyLayoutPreviewPanelDragDrop;
                if (this.components != null) {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The view model that supplies the commands and presentation groups shown by this control;
        /// null means nothing is bound, the links are blank and disabled, and both panels are
        /// empty.
        /// </summary>
        internal HangingProtocolViewModel DataContext {
            get {
                return this._dataContext;
            }
            set {
                // Assigning the instance already bound does nothing, so the tiles are not torn
                // down and rebuilt.
                if (value != this._dataContext) {
                    if (this._dataContext != null) {
                        // This runs before the field changes because DeinitializeCommands reads
                        // this.DataContext to detach from the old commands; in the same way
                        // InitializeCommands reads it after the assignment below to attach to the
                        // new ones.
                        this.DeInitializeDataContext(this._dataContext);
                    }

                    this._dataContext = value;

                    if (this._dataContext != null) {
                        this.InitializeDataContext(this._dataContext);
                    }
                }
            }
        }

        /// <summary>
        /// Becomes true when a view model is bound, when groups are added, removed or reset, or
        /// when a group property other than IsSelected changes; nothing in this class sets it back
        /// to false.
        /// </summary>
        public bool IsDirty {
            get;
            private set;
        }
        #region Event handlers

        /// <summary>
        /// Old items are handled before new ones, so a Replace removes the old pair's tiles and
        /// appends the new pair's tiles at the end of both panels rather than at the replaced
        /// position.
        /// </summary>
        private void OnDataContextPresentationGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {

            // Added or removed pairs of view models to or from the data context.
            if (e.OldItems != null) {
                foreach (PresentationGroupPairViewModel presentationGroup in e.OldItems) {
                    this.PresentationGroupRemovedFromDataContext(presentationGroup);
                }
            }
            if (e.NewItems != null) {
                foreach (PresentationGroupPairViewModel presentationGroup in e.NewItems) {
                    this.PresentationGroupAddedToDataContext(presentationGroup);
                }
            }

            // A Reset removes every tile from both panels.
            if (e.Action == NotifyCollectionChangedAction.Reset) {
                this.AllPresentationGroupsRemovedFromDataContext();
            }
            this.IsDirty = true;
        }

        /// <summary>
        /// Each link click runs its view model command with a null parameter; whether the link is
        /// enabled follows CanExecute through the matching CanExecuteChanged handler.
        /// </summary>
        private void OnCreateNewPresentationGroupActivated(object sender, EventArgs e) {
            this.DataContext.CreateDisplaySetPresentationGroupCommand.Execute(null);
        }

        private void OnCreateNewPresentationGroupCommandCanExecuteChanged(object sender, EventArgs e) {
            this._lnkCreatePresentationGroup.Enabled = this.DataContext.CreateDisplaySetPresentationGroupCommand.CanExecute(null);
        }

        private void OnRemovePresentationGroupActivated(object sender, EventArgs e) {
            this.DataContext.RemoveDisplaySetPresentationGroupCommand.Execute(null);
        }

        private void OnRemovePresentationGroupCommandCanExecuteChanged(object send, EventArgs e) {
            this._lnkRemovePresentationGroup.Enabled = this.DataContext.RemoveDisplaySetPresentationGroupCommand.CanExecute(null);
        }

        private void OnDuplicatePresentationGroupActivated(object sender, EventArgs e) {
            this.DataContext.DuplicateDisplaySetPresentationGroupCommand.Execute(null);
        }

        private void OnDuplicatePresentationGroupCommandCanExecuteChanged(object sender, EventArgs e) {
            this._lnkDuplicatePresentationGroup.Enabled = this.DataContext.DuplicateDisplaySetPresentationGroupCommand.CanExecute(null);
        }

        private void OnEditPresentationGroupActivated(object sender, EventArgs e) {
            this.DataContext.EditDisplaySetPresentationGroupCommand.Execute(null);
        }

        /// <summary>
        /// The edit command also gates both tile panels; a disabled panel passes no mouse input to
        /// its tiles, so they cannot be dragged or double-clicked while editing is not allowed.
        /// </summary>
        private void OnEditPresentationGroupCommandCanExecuteChanged(object sender, EventArgs e) {
            var canExecute = this.DataContext.EditDisplaySetPresentationGroupCommand.CanExecute(null);
            this._lnkEditPresentationGroup.Enabled = canExecute;
            this._singleStudyLayoutPanel.Enabled = canExecute;
            this._multiStudyLayoutPanel.Enabled = canExecute;
        }

        /// <summary>
        /// The mode is chosen by which panel hosts the clicked tile: a tile in the single-study
        /// panel sets InMultiLightboxMode to false, any other tile sets it to true, and the edit
        /// command then runs against that mode.
        /// </summary>
        private void OnPreviewControlDoubleClicked(object sender, EventArgs e) {
            var control = sender as DisplaySetPresentationGroupPreviewControl;
            if (this._singleStudyLayoutPanel.Controls.Contains(control)) {
                this.DataContext.InMultiLightboxMode = false;
            } else {
                this.DataContext.InMultiLightboxMode = true;
            }

            var model = control.DataContext;

            this.DataContext.EditDisplaySetPresentationGroupCommand.Execute(null);
        }

        /// <summary>
        /// Pressing Escape during a drag cancels it.
        /// </summary>
        private void OnLayoutPreviewPanelQueryContinueDrag(object sender, QueryContinueDragEventArgs e) {
            if (e.EscapePressed) {
                e.Action = DragAction.Cancel;
            }
        }

        /// <summary>
        /// e.X and e.Y are screen coordinates, so they are converted to the panel's client
        /// coordinates before the hit test; Move is offered only when a preview tile is being
        /// dragged over another preview tile, and the None effect elsewhere refuses the drop.
        /// </summary>
        private void OnSingleStudyLayoutPreviewPanelDragOver(object sender, DragEventArgs e) {
            // Assume we can't accept what's being dragged around.
            e.Effect = DragDropEffects.None;

            if (e.Data.GetDataPresent(typeof(DisplaySetPresentationGroupPreviewControl))) {
                var controlDraggedAt = this._singleStudyLayoutPanel.PointToClient(new Point(e.X, e.Y));
                var childAtLocation = this._singleStudyLayoutPanel.GetChildAtPoint(controlDraggedAt);

                if (childAtLocation is DisplaySetPresentationGroupPreviewControl) {
                    e.Effect = DragDropEffects.Move;
                }
            }
        }

        /// <summary>
        /// Drops a dragged tile onto the tile under the pointer, moving it to that tile's position
        /// in both panels and in the view model.
        /// </summary>
        private void OnSingleStudyLayoutPreviewPanelDragDrop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(DisplaySetPresentationGroupPreviewControl))) {
                var draggedControl = (DisplaySetPresentationGroupPreviewControl)e.Data.GetData(typeof(DisplaySetPresentationGroupPreviewControl));
                var dropLocation = this._singleStudyLayoutPanel.PointToClient(new Point(e.X, e.Y));
                var controlToSwapPositionWith = (DisplaySetPresentationGroupPreviewControl)this._singleStudyLayoutPanel.GetChildAtPoint(dropLocation);

                int index = 0;
                int target = 0;

                // Both indexes are zero-based positions within the single-study panel's child
                // collection.
                index = this._singleStudyLayoutPanel.Controls.IndexOf(draggedControl);
                target = this._singleStudyLayoutPanel.Controls.IndexOf(controlToSwapPositionWith);

                // The reposition command takes one-based positions; dragging the first tile onto
                // the third gives index 0 and target 2, sent as SourceIndex 1 and TargetIndex 3.
                var reposition = new RepositionDisplaySetPresentationGroupCommandParams {
                    SourceIndex = (uint)index + 1,
                    TargetIndex = (uint)target + 1
                };

                if (this.DataContext.RepositionDisplaySetPresentationGroupCommand.CanExecute(reposition)) {
                    // SetChildIndex moves the tile at index to target and shifts the tiles in
                    // between, so with tiles A, B, C moving index 0 to 2 yields B, C, A; the
                    // multi-study panel is moved with the same indexes so each pair's tiles stay
                    // at matching positions.
                    this._singleStudyLayoutPanel.Controls.SetChildIndex(this._singleStudyLayoutPanel.Controls[index], target);
                    this._multiStudyLayoutPanel.Controls.SetChildIndex(this._multiStudyLayoutPanel.Controls[index], target);
                    // The panels are reordered first, then the command reorders the groups in the
                    // view model.
                    this.DataContext.RepositionDisplaySetPresentationGroupCommand.Execute(reposition);
                }
            }
        }

        /// <summary>
        /// Same acceptance rule as the single-study panel: Move only when a preview tile is dragged
        /// over another preview tile in this panel.
        /// </summary>
        private void OnMultiStudyLayoutPreviewPanelDragOver(object sender, DragEventArgs e) {
            // Assume we can't accept what's being dragged around.
            e.Effect = DragDropEffects.None;

            if (e.Data.GetDataPresent(typeof(DisplaySetPresentationGroupPreviewControl))) {
                var controlDraggedAt = this._multiStudyLayoutPanel.PointToClient(new Point(e.X, e.Y));
                var childAtLocation = this._multiStudyLayoutPanel.GetChildAtPoint(controlDraggedAt);

                if (childAtLocation is DisplaySetPresentationGroupPreviewControl) {
                    e.Effect = DragDropEffects.Move;
                }
            }
        }

        /// <summary>
        /// Mirrors the single-study drop: positions are read from the multi-study panel, converted
        /// to one-based command parameters, and both panels are moved with the same indexes before
        /// the command runs.
        /// </summary>
        private void OnMultiStudyLayoutPreviewPanelDragDrop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(typeof(DisplaySetPresentationGroupPreviewControl))) {
                var draggedControl = (DisplaySetPresentationGroupPreviewControl)e.Data.GetData(typeof(DisplaySetPresentationGroupPreviewControl));
                var dropLocation = this._multiStudyLayoutPanel.PointToClient(new Point(e.X, e.Y));
                var controlToSwapPositionWith = (DisplaySetPresentationGroupPreviewControl)this._multiStudyLayoutPanel.GetChildAtPoint(dropLocation);

                int index =0;
                int target = 0;

                index = this._multiStudyLayoutPanel.Controls.IndexOf(draggedControl);
                target = this._multiStudyLayoutPanel.Controls.IndexOf(controlToSwapPositionWith);

                var reposition = new Pacs.HangingProtocolStudyPresenter.Commands.RepositionDisplaySetPresentationGroupCommandParams {
                    SourceIndex = (uint)index + 1,
                    TargetIndex = (uint)target + 1
                };

                if (this.DataContext.RepositionDisplaySetPresentationGroupCommand.CanExecute(reposition)) {
                    this._multiStudyLayoutPanel.Controls.SetChildIndex(this._multiStudyLayoutPanel.Controls[index], target);
                    this._singleStudyLayoutPanel.Controls.SetChildIndex(this._singleStudyLayoutPanel.Controls[index], target);
                    this.DataContext.RepositionDisplaySetPresentationGroupCommand.Execute(reposition);
                }
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// The bound view model; it is only assigned through the DataContext setter so that event
        /// subscriptions are attached and detached in pairs.
        /// </summary>
        private HangingProtocolViewModel _dataContext;
        private LinkLabel _lnkDuplicatePresentationGroup;
        private LinkLabel _lnkRemovePresentationGroup;
        private LinkLabel _lnkCreatePresentationGroup;
        private LinkLabel _lnkEditPresentationGroup;
        #endregion
        #region Event handling support

        /// <summary>
        /// InitializeCommands reads this.DataContext, which the setter has already assigned; tiles
        /// are then created in ascending Number order, and the collection subscription is added
        /// only after the loop so existing groups are not added a second time by the handler.
        /// </summary>
        private void InitializeDataContext(HangingProtocolViewModel dataContext) {

            this.InitializeCommands();
            foreach (var presentationGroup in dataContext.PresentationGroups.OrderBy(o => o.Number)) {
                this.PresentationGroupAddedToDataContext(presentationGroup);
            }

            ((INotifyCollectionChanged)dataContext.PresentationGroups).CollectionChanged += this.OnDataContextPresentationGroupsCollectionChanged;
            // Binding a view model counts as a change.
            this.IsDirty = true;
        }

        /// <summary>
        /// Detaches from the collection and the commands, then disposes all tiles; the groups in
        /// the view model itself are left as they are.
        /// </summary>
        private void DeInitializeDataContext(HangingProtocolViewModel dataContext) {
            ((INotifyCollectionChanged)dataContext.PresentationGroups).CollectionChanged -= this.OnDataContextPresentationGroupsCollectionChanged;
            this.DeinitializeCommands();

            this.AllPresentationGroupsRemovedFromDataContext();
        }

        /// <summary>
        /// For each of the four commands the link subscribes to CanExecuteChanged, takes its Name
        /// as its text and its current CanExecute as its enabled state.
        /// </summary>
        private void InitializeCommands() {
            bool canExecute = false;
            var dataContext = this.DataContext;

            dataContext.CreateDisplaySetPresentationGroupCommand.CanExecuteChanged += this.OnCreateNewPresentationGroupCommandCanExecuteChanged;
            canExecute = dataContext.CreateDisplaySetPresentationGroupCommand.CanExecute(null);
            this._lnkCreatePresentationGroup.Text = dataContext.CreateDisplaySetPresentationGroupCommand.Name;
            this._lnkCreatePresentationGroup.Enabled = canExecute;

            dataContext.RemoveDisplaySetPresentationGroupCommand.CanExecuteChanged += this.OnRemovePresentationGroupCommandCanExecuteChanged;
            canExecute = dataContext.RemoveDisplaySetPresentationGroupCommand.CanExecute(null);
            this._lnkRemovePresentationGroup.Text = dataContext.RemoveDisplaySetPresentationGroupCommand.Name;
            this._lnkRemovePresentationGroup.Enabled = canExecute;

            dataContext.DuplicateDisplaySetPresentationGroupCommand.CanExecuteChanged += this.OnDuplicatePresentationGroupCommandCanExecuteChanged;
            canExecute = dataContext.DuplicateDisplaySetPresentationGroupCommand.CanExecute(null);
            this._lnkDuplicatePresentationGroup.Text = dataContext.DuplicateDisplaySetPresentationGroupCommand.Name;
            this._lnkDuplicatePresentationGroup.Enabled = canExecute;

            dataContext.EditDisplaySetPresentationGroupCommand.CanExecuteChanged += this.OnEditPresentationGroupCommandCanExecuteChanged;
            canExecute = dataContext.EditDisplaySetPresentationGroupCommand.CanExecute(null);
            this._lnkEditPresentationGroup.Text = dataContext.EditDisplaySetPresentationGroupCommand.Name;
            this._lnkEditPresentationGroup.Enabled = canExecute;

            // canExecute here holds the edit command's value, the last one assigned, and it
            // decides both the panels' enabled state and the choice between the normal and
            // no-permission title strings; the titles are set only here, not when the edit
            // command's CanExecute later changes.
            this._singleStudyLayoutPanel.Enabled = canExecute;
            this._multiStudyLayoutPanel.Enabled = canExecute;

            this._singleStudyLayoutsTitleLabel.Text = canExecute
                ? Meltavex.Applications.PacsViewer.Strings.SingleStudyLayoutDefault
                : Meltavex.Applications.PacsViewer.Strings.SingleStudyLayoutDefaultNoPermission;
            this._multiStudyLayoutsTitleLabel.Text = canExecute
                ? Meltavex.Applications.PacsViewer.Strings.MultiStudyLayoutsComparison
                : Meltavex.Applications.PacsViewer.Strings.MultiStudyLayoutsComparisonNoPermission;
        }

        /// <summary>
        /// Detaches from the same four commands and leaves each link blank and disabled while no
        /// view model is bound.
        /// </summary>
        private void DeinitializeCommands() {
            var dataContext = this.DataContext;

            dataContext.CreateDisplaySetPresentationGroupCommand.CanExecuteChanged -= this.OnCreateNewPresentationGroupCommandCanExecuteChanged;
            this._lnkCreatePresentationGroup.Text = string.Empty;
            this._lnkCreatePresentationGroup.Enabled = false;

            dataContext.RemoveDisplaySetPresentationGroupCommand.CanExecuteChanged -= this.OnRemovePresentationGroupCommandCanExecuteChanged;
            this._lnkRemovePresentationGroup.Text = string.Empty;
            this._lnkRemovePresentationGroup.Enabled = false;

            dataContext.DuplicateDisplaySetPresentationGroupCommand.CanExecuteChanged -= this.OnDuplicatePresentationGroupCommandCanExecuteChanged;
            this._lnkDuplicatePresentationGroup.Text = string.Empty;
            this._lnkDuplicatePresentationGroup.Enabled = false;

            dataContext.EditDisplaySetPresentationGroupCommand.CanExecuteChanged -= this.OnEditPresentationGroupCommandCanExecuteChanged;
            this._lnkEditPresentationGroup.Text = string.Empty;
            this._lnkEditPresentationGroup.Enabled = false;
        }


        /// <summary>
        /// Each group pair gets two tiles, one per panel, both appended at the end, so panel order
        /// follows the order pairs were added; on binding that is ascending Number.
        /// </summary>
        private void PresentationGroupAddedToDataContext(PresentationGroupPairViewModel presentationGroup) {

            var presentationGroupPreviewControl = new DisplaySetPresentationGroupPreviewControl {
                DataContext = presentationGroup.SingleLightboxPresentationGroup,
                Cursor = Cursors.Hand
            };
            presentationGroupPreviewControl.DoubleClick += this.OnPreviewControlDoubleClicked;
            this._singleStudyLayoutPanel.Controls.Add(presentationGroupPreviewControl);

            var multiLightboxPreviewControl = new DisplaySetPresentationGroupPreviewControl {
                DataContext = presentationGroup.MultiLightboxPresentationGroup,
                Cursor = Cursors.Hand
            };
            multiLightboxPreviewControl.DoubleClick += this.OnPreviewControlDoubleClicked;
            this._multiStudyLayoutPanel.Controls.Add(multiLightboxPreviewControl);

            // Both groups of the pair are watched so that editing either one marks the control
            // dirty.
            presentationGroup.SingleLightboxPresentationGroup.PropertyChanged += this.OnPresentationGroupPropertyChanged;
            presentationGroup.MultiLightboxPresentationGroup.PropertyChanged += this.OnPresentationGroupPropertyChanged;
        }

        /// <summary>
        /// Selection changes are excluded so that clicking or selecting a tile does not count as an
        /// edit; any other property name, including null or empty, sets IsDirty.
        /// </summary>
        private void OnPresentationGroupPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName != "IsSelected") {
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Tiles are matched by reference against the pair's group objects, and only the first
        /// matching tile in each panel is removed, unhooked and disposed.
        /// </summary>
        private void PresentationGroupRemovedFromDataContext(Meltavex.Pacs.SeriesStudyPresenter.ViewModels.PresentationGroupPairViewModel presentationGroup) {

            foreach (DisplaySetPresentationGroupPreviewControl presentationGroupView in this._singleStudyLayoutPanel.Controls) {
                if (presentationGroupView.DataContext == presentationGroup.SingleLightboxPresentationGroup) {
                    this._singleStudyLayoutPanel.Controls.Remove(presentationGroupView);
                    presentationGroupView.DoubleClick -= this.OnPreviewControlDoubleClicked;
                    presentationGroupView.Dispose();

                    // we can't remove controls as we are iterating them.
                    break;
                }
            }

            foreach (DisplaySetPresentationGroupPreviewControl presentationGroupView in this._multiStudyLayoutPanel.Controls) {
                if (presentationGroupView.DataContext == presentationGroup.MultiLightboxPresentationGroup) {
                    this._multiStudyLayoutPanel.Controls.Remove(presentationGroupView);
                    presentationGroupView.DoubleClick -= this.OnPreviewControlDoubleClicked;
                    presentationGroupView.Dispose();

                    // we can't remove controls as we are iterating them.
                    break;
                }
            }

            // Detaches the dirty-tracking handlers added when the pair was shown.
            presentationGroup.SingleLightboxPresentationGroup.PropertyChanged -= this.OnPresentationGroupPropertyChanged;
            presentationGroup.MultiLightboxPresentationGroup.PropertyChanged -= this.OnPresentationGroupPropertyChanged;
        }

        private void AllPresentationGroupsRemovedFromDataContext() {
            // The tiles are copied to a list before Clear so they can still be unhooked and
            // disposed after the panel's collection has been emptied.
            var singleLightboxPreviewControls = this._singleStudyLayoutPanel.Controls.Cast<DisplaySetPresentationGroupPreviewControl>().ToList();
            this._singleStudyLayoutPanel.Controls.Clear();
            foreach (var control in singleLightboxPreviewControls) {
                control.DoubleClick -= this.OnPreviewControlDoubleClicked;
                control.Dispose();
            }

            // The multi-study panel is cleared in the same way, leaving both panels empty.
            var multiLightboxPreviewControls = this._multiStudyLayoutPanel.Controls.Cast<DisplaySetPresentationGroupPreviewControl>().ToList();
            this._multiStudyLayoutPanel.Controls.Clear();
            foreach (var control in multiLightboxPreviewControls) {
                control.DoubleClick -= this.OnPreviewControlDoubleClicked;
                control.Dispose();
            }
        }

        #endregion
    }
}
