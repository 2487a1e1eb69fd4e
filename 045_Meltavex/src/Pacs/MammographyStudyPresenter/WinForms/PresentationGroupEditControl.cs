/*
 * Shows one presentation group definition as a preview above a bottom strip that holds an Enabled
 * check box and a combo box of group numbers, and keeps both in step with the view model in
 * DataContext. Assigning DataContext wires up the check box, the combo box, the model's
 * PropertyChanged and the preview, and it unwires the previous model first.
 * NumberOfPresentationGroups fills the combo box with the numbers 1 to N. Mouse clicks on any
 * child are re-raised as this control's own MouseClick in its client coordinates, and the control
 * resizes itself whenever its parent does.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
    internal sealed partial class PresentationGroupEditControl : UserControl
    {
        private Control _parent;
        private DisplaySetPresentationGroupDefinitionViewModel _dataContext;
        private uint _numberOfPresentationGroups;
        /// <summary>
        /// Set while a model change is pushed into the combo box, so the resulting
        /// SelectedIndexChanged is not written back to the model.
        /// </summary>
        private bool _ignoreEvents;

        public PresentationGroupEditControl()
        {
            InitializeComponent();

            // Each child forwards its clicks here, so a click anywhere on the tile reaches
            // subscribers to this control's MouseClick.
            _controlPanel.MouseClick += OnChildControlMouseClick;
            _previewControl.MouseClick += OnChildControlMouseClick;
            _chkEnabled.MouseClick += OnChildControlMouseClick;
            _cboNumberOfPresentationgGroups.MouseClick += OnChildControlMouseClick;

            // Overrides the designer's border width of 3, so the embedded preview draws no frame.
            _previewControl.BorderWidth = 0;
        }

        protected override void Dispose(bool disposing)
        {
            // The click handlers wired in the constructor are detached only during managed
            // disposal.
            if (disposing)
            {
                _controlPanel.MouseClick -= OnChildControlMouseClick;
                _previewControl.MouseClick -= OnChildControlMouseClick;
                _chkEnabled.MouseClick -= OnChildControlMouseClick;
                _cboNumberOfPresentationgGroups.MouseClick -= OnChildControlMouseClick;
            }

            base.Dispose(disposing);
        }

        #region Properties

        public DisplaySetPresentationGroupDefinitionViewModel DataContext
        {
            get
            {
                return (_dataContext);
            }
            set
            {
                // The old model is deinitialized before the new one is stored and initialized.
                // Assigning the same instance does nothing, and assigning null only clears.
                if (value != _dataContext)
                {
                    if (_dataContext != null)
                    {
                        DeinitializeDataContext(_dataContext);
                    }

                    if ((_dataContext = value) != null)
                    {
                        InitializeDataContext(_dataContext);
                    }
                }
            }
        }

        public uint NumberOfPresentationGroups
        {
            get
            {
                return (_numberOfPresentationGroups);
            }
            set
            {
                // An unchanged value skips rebuilding the combo box items.
                if (value != _numberOfPresentationGroups)
                {
                    _numberOfPresentationGroups = value;
                    UpdateNumberOfPresentationGroups(_numberOfPresentationGroups);
                }
            }
        }

        #endregion

        #region Methods

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // The handler moves from the old parent to the new one, so only the current parent's
            // resizes drive SizeToParent. The size is applied at once on attach.
            if (_parent != null)
            {
                _parent.SizeChanged -= OnParentSizeChanged;
            }

            if ((_parent = Parent) != null)
            {
                _parent.SizeChanged += OnParentSizeChanged;
                SizeToParent();
            }
        }

        private void OnParentSizeChanged(object sender, EventArgs e)
        {
            SizeToParent();
        }

        private void OnChildControlMouseClick(object sender, MouseEventArgs e)
        {
            // Child coordinates are mapped through screen space into this control's client space
            // before the click is re-raised.
            Point point = ClientPointFromChildPoint(sender as Control, e.X, e.Y);
            MouseEventArgs mouseEvent = new MouseEventArgs(e.Button, e.Clicks, point.X, point.Y, e.Delta);
            OnMouseClick(mouseEvent);
        }

        private void OnChkEnabledCheckedChanged(object sender, EventArgs e)
        {
            // Checking the box writes Enabled to the model and enables the combo box with the
            // model's Number. Unchecking it detaches and clears the combo box.
            if (DataContext != null)
            {
                DataContext.Enabled = _chkEnabled.Checked;
                UpdateNumberOfPresentationGroupsState(_chkEnabled.Checked);
            }
        }

        private void OnCboNumberSelectedIndexChanged(object sender, EventArgs e)
        {
            if ((DataContext != null) && !_ignoreEvents)
            {
                // The items are boxed uint values, so the selection unboxes straight to the
                // model's Number.
                DataContext.Number = (uint)_cboNumberOfPresentationgGroups.SelectedItem;
            }
        }

        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only Number changes are mirrored. Enabled is read at initialization and
                // afterwards driven from the check box.
                case "Number":
                    DataContextNumberChanged(sender as DisplaySetPresentationGroupDefinitionViewModel);
                    break;
            }
        }

        private void InitializeDataContext(DisplaySetPresentationGroupDefinitionViewModel dataContext)
        {
            // The check box is set from the model before its handler is attached, so
            // initialization does not write Enabled back to the model.
            _chkEnabled.Enabled = true;
            _chkEnabled.Checked = DataContext.Enabled;
            _chkEnabled.CheckedChanged += OnChkEnabledCheckedChanged;

            UpdateNumberOfPresentationGroupsState(dataContext.Enabled);

            dataContext.PropertyChanged += OnDataContextPropertyChanged;
            _previewControl.DataContext = dataContext;
        }

        private void DeinitializeDataContext(DisplaySetPresentationGroupDefinitionViewModel dataContext)
        {
            // The handler is detached before the check box is reset, so clearing the box does not
            // set the model's Enabled to false.
            _chkEnabled.CheckedChanged -= OnChkEnabledCheckedChanged;
            _chkEnabled.Enabled = false;
            _chkEnabled.Checked = false;

            UpdateNumberOfPresentationGroupsState(false);

            dataContext.PropertyChanged -= OnDataContextPropertyChanged;
            _previewControl.DataContext = null;
        }

        private void SizeToParent()
        {
            // Height is 112, or 94 when the parent FlowLayoutPanel shows a horizontal scroll bar.
            // Width is 280 when there is no model or the first spatial position width is not above
            // 0.125, and 140 otherwise; for example, a width of 0.1 gives a 280 by 112 tile.
            int height = 112;
            FlowLayoutPanel flowLayoutPanel = Parent as FlowLayoutPanel;

            if ((flowLayoutPanel != null) && flowLayoutPanel.HorizontalScroll.Visible)
            {
                height = 94;
            }

            bool doubleWidth = DataContext == null || !(DataContext.GetFirstSpatialPositionWidth > 0.125);

            Size = new Size(140 + (doubleWidth ? 140 : 0), height);
        }

        private void DataContextNumberChanged(DisplaySetPresentationGroupDefinitionViewModel presentationGroup)
        {
            _ignoreEvents = true;
            _cboNumberOfPresentationgGroups.SelectedItem = presentationGroup.Number;
            _ignoreEvents = false;
        }

        private void UpdateNumberOfPresentationGroupsState(bool dataContextEnabled)
        {
            // When enabling, the selection is set before the handler is attached, so restoring the
            // model's Number does not echo back. When disabling, the handler is removed first, so
            // clearing the selection leaves the model untouched.
            if (dataContextEnabled)
            {
                _cboNumberOfPresentationgGroups.Enabled = true;
                _cboNumberOfPresentationgGroups.SelectedItem = DataContext.Number;
                _cboNumberOfPresentationgGroups.SelectedIndexChanged += OnCboNumberSelectedIndexChanged;
            }
            else
            {
                _cboNumberOfPresentationgGroups.SelectedIndexChanged -= OnCboNumberSelectedIndexChanged;
                _cboNumberOfPresentationgGroups.Enabled = false;
                _cboNumberOfPresentationgGroups.SelectedItem = null;
            }
        }

        private void UpdateNumberOfPresentationGroups(uint numberOfPresentationGroups)
        {
            // The difference is computed in long, so subtracting the item count from a uint cannot
            // wrap. With items 1 and 2, a count of 4 appends 3 and 4, a count of 1 removes the
            // last item and leaves 1, and zero removes all.
            int difference = (int)((long)numberOfPresentationGroups - _cboNumberOfPresentationgGroups.Items.Count);

            if (difference > 0)
            {
                for (uint number = (uint)(_cboNumberOfPresentationgGroups.Items.Count + 1); number <= numberOfPresentationGroups; number++)
                {
                    _cboNumberOfPresentationgGroups.Items.Add(number);
                }
            }
            else
            {
                for (int i = 0; i < Math.Abs(difference); i++)
                {
                    _cboNumberOfPresentationgGroups.Items.RemoveAt(_cboNumberOfPresentationgGroups.Items.Count - 1);
                }
            }

            // If the resized list has no selection while the model is enabled, the model's Number
            // is reselected without being written back.
            if ((DataContext != null) && DataContext.Enabled && (_cboNumberOfPresentationgGroups.SelectedItem == null))
            {
                DataContextNumberChanged(DataContext);
            }
        }

        private Point ClientPointFromChildPoint(Control child, int x, int y)
        {
            Point screenPoint = child.PointToScreen(new Point(x, y));
            Point clientPoint = PointToClient(screenPoint);

            return (clientPoint);
        }

        #endregion
    }
}
