/*
 * A WinForms user control edits one hanging protocol view model. It shows the protocol's name, an
 * enabled check box and a combo box for the protocol's number among the enabled protocols. For the
 * tomosynthesis protocol it also shows a play-all-cines check box and a slab thickness spinner.
 * Assigning DataContext unhooks the previous view model, then fills the controls from the new one,
 * adds a PresentationGroupEditControl for each presentation group and subscribes to property
 * changes, so edits flow from controls to view model and view model changes flow back. Clicking
 * the control or its hooked children sets IsSelected, whose change triggers a repaint with a red
 * border, and the owner sets NumberOfEnabledHangingProtocols to resize the combo's item list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.MammographyStudyPresenter.ViewModels;
using Meltavex.Applications.PacsViewer;

namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
    internal class HangingProtocolEditControl : UserControl
    {
        /// <summary>
        /// Number of one-pixel rings Draw3dBorder paints; with 3 the rings are dark, then the
        /// selection color, then dark again.
        /// </summary>
        private static int BorderWidth = 3;
        private HangingProtocolViewModel _dataContext;
        /// <summary>
        /// Cached so the combo items are only rebuilt when the count really changes.
        /// </summary>
        private UInt32 _numberOfEnabledHangingProtocols;
        /// <summary>
        /// Raised while the view model's Number is pushed into the combo, so
        /// OnCboNumberSelectedIndexChanged does not write the same value straight back.
        /// </summary>
        private bool _ignoreEvents;
        private Label _lblName;
        private CheckBox _chkEnabled;
        private FlowLayoutPanel _layoutPanel;
        private ComboBox _cboNumber;
        private CheckBox _playAllCinesCheckBox;
        private Panel _slabPanel;
        private Label _mmLabel;
        private Label _slabLabel;
        private NumericUpDown _slabThickness;
        private ToolTip _toolTip;
        private IContainer components;
        private Panel _controlPanel;

        /// <summary>
        /// Initializes a new instance of the HangingProtocolEditControl class
        /// </summary>
        public HangingProtocolEditControl()
        {
            InitializeComponent();
            // Clicks on child controls do not raise this control's MouseClick, so each child that
            // should select the protocol is hooked separately.
            this._lblName.MouseClick += OnChildControlMouseClick;
            this._chkEnabled.MouseClick += OnChildControlMouseClick;
            this._controlPanel.MouseClick += OnChildControlMouseClick;
            this._layoutPanel.MouseClick += OnChildControlMouseClick;
        }

        /// <summary>
        /// Overridden Control Dispose logic
        /// </summary>
        /// <param name="disposing">True when disposing is requested, false when finalized</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Assigning null runs DeinitializeDataContext, which removes the handlers on the
                // view model and its presentation groups; otherwise those objects would keep
                // referencing and calling into this disposed control.
                this.DataContext = null;
                this._lblName.MouseClick -= OnChildControlMouseClick;
                this._chkEnabled.MouseClick -= OnChildControlMouseClick;
                this._controlPanel.MouseClick -= OnChildControlMouseClick;
                this._layoutPanel.MouseClick -= OnChildControlMouseClick;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The View Model for this view
        /// </summary>
        public HangingProtocolViewModel DataContext
        {
            get { return this._dataContext; }
            set
            {
                // Reassigning the same instance is a no-op, so presentation group controls are not
                // added a second time.
                if (value != this._dataContext)
                {
                    if (this._dataContext != null)
                        this.DeinitializeDataContext(this._dataContext);
                    // Assigns first, then tests; a null value leaves the control in the cleared
                    // state DeinitializeDataContext produced.
                    if (null != (this._dataContext = value))
                        this.InitializeDataContext(this._dataContext);
                }
            }
        }

        /// <summary>
        /// The number of enabled hanging protocols available in the study
        /// </summary>
        public UInt32 NumberOfEnabledHangingProtocols
        {
            get { return this._numberOfEnabledHangingProtocols; }
            set
            {
                if (value != this._numberOfEnabledHangingProtocols)
                {
                    this._numberOfEnabledHangingProtocols = value;
                    this.UpdateNumberOfEnabledHangingProtocols(this._numberOfEnabledHangingProtocols);
                }
            }
        }

        /// <summary>
        /// OnPaint Override
        /// </summary>
        /// <param name="pe">Data for the Paint event</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            // Red marks the selected protocol; an unselected protocol or no view model gives light
            // gray.
            Color border = (null == this.DataContext) ? Color.LightGray : (this.DataContext.IsSelected ? Color.Red : Color.LightGray);

            // Width and Height are reduced by one because DrawLines at Right and Bottom would
            // otherwise fall one pixel outside the client area.
            Rectangle r = new Rectangle(0, 0, (this.Width - 1), (this.Height - 1));

            Draw3dBorder(r, pe.Graphics, border);
        }

        /// <summary>
        /// OnMouseClick override
        /// </summary>
        /// <param name="e">Data for the Click event</param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (null != this.DataContext)
                this.DataContext.IsSelected = true;
        }

        /// <summary>
        /// Handler for child control mouse clicking
        /// </summary>
        /// <param name="sender">The class who fired the event</param>
        /// <param name="e">Data related to the event</param>
        private void OnChildControlMouseClick(object sender, MouseEventArgs e)
        {
            if (null != this.DataContext)
                this.DataContext.IsSelected = true;
        }

        /// <summary>
        /// Handler for View Model property change events
        /// </summary>
        /// <param name="sender">The class who fired the event</param>
        /// <param name="e">Data related to the event</param>
        private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Enabled toggles the group editors and the number combo together.
                case "Enabled":
                    this.DataContextEnabledChanged(sender as HangingProtocolViewModel);
                    break;

                case "Number":
                    this.DataContextNumberChanged(sender as HangingProtocolViewModel);
                    break;

                // Refresh repaints immediately so the border color follows the selection.
                case "IsSelected":
                    this.Refresh();
                    break;
            }
        }

        /// <summary>
        /// Handler for Display Set Presentation Group View Model property change events
        /// </summary>
        /// <param name="sender">The class who fired the event</param>
        /// <param name="e">Data related to the event</param>
        private void OnDisplaySetPresentationGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Enabled":
                    this.DisplaySetPresentationGroupEnabledChanged(sender as DisplaySetPresentationGroupDefinitionViewModel);
                    break;
            }
        }

        /// <summary>
        /// Handler for the Enabled CheckBox's CheckedChanged event
        /// </summary>
        /// <param name="sender">The class who fired the event</param>
        /// <param name="e">Data related to the event</param>
        private void OnChkEnabledCheckedChanged(object sender, EventArgs e)
        {
            // Needs no _ignoreEvents guard because this handler is attached only while a view
            // model is set and detached before the check box is reset.
            if (null != this.DataContext)
                this.DataContext.Enabled = this._chkEnabled.Checked;
        }

        /// <summary>
        /// Handler for the Number ComboBox's SelectedIndexChanged event
        /// </summary>
        /// <param name="sender">The class who fired the event</param>
        /// <param name="e">Data related to the event</param>
        private void OnCboNumberSelectedIndexChanged(object sender, EventArgs e)
        {
            // Combo items are boxed UInt32 values added by UpdateNumberOfEnabledHangingProtocols,
            // which is why the cast is to UInt32.
            if (null != this.DataContext && !this._ignoreEvents)
                this.DataContext.Number = (UInt32)this._cboNumber.SelectedItem;
        }

        /// <summary>
        /// Writes the check state to every image box in every display set of every group, so the
        /// check box acts as one switch for the whole protocol.
        /// </summary>
        private void OnAutoPlayCinesCheckChanged(object sender, EventArgs e)
        {
            foreach (var pg in _dataContext.PresentationGroupsSequence)
            {
                foreach (var dss in pg.DisplaySetsSequence)
                {
                    foreach (var ibs in dss.ImageBoxesSequence)
                    {
                        ibs.AutoStartCine = _playAllCinesCheckBox.Checked;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes one thickness to every image box; the spinner allows 0 to 40 because Maximum is
        /// set to 40 and the default minimum is 0.
        /// </summary>
        private void OnSlabThicknessChanged(object sender, EventArgs e)
        {
            foreach (var pg in _dataContext.PresentationGroupsSequence)
            {
                foreach (var dss in pg.DisplaySetsSequence)
                {
                    foreach (var ibs in dss.ImageBoxesSequence)
                    {
                        ibs.SlabThickness = (int)_slabThickness.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Handles initializing this control for a new View Model - hooks events, adds controls, etc
        /// </summary>
        /// <param name="dataContext">The view model whose information to initialize with</param>
        private void InitializeDataContext(HangingProtocolViewModel dataContext)
        {
            // Initialize Name Label and Enabled CheckBox
            this._lblName.Text = dataContext.Name;
            this._chkEnabled.Enabled = true;
            this._chkEnabled.Checked = dataContext.Enabled;
            this._chkEnabled.CheckedChanged += this.OnChkEnabledCheckedChanged;
            // Hidden by default; only the tomosynthesis branch below shows it.
            this._slabPanel.Enabled = this._slabPanel.Visible = false;

            // The protocol is recognized by comparing its display name with a string resource.
            if (dataContext.Name == Applications.PacsViewer.Strings.MammographyTomosynthesisHangingProtocolName)
            {
                this._playAllCinesCheckBox.Enabled = this._playAllCinesCheckBox.Visible = true;
                // Checked if any image box anywhere auto-starts its cine; the handler is already
                // attached, so a change here fires OnAutoPlayCinesCheckChanged and writes true to
                // every image box.
                this._playAllCinesCheckBox.Checked = dataContext.PresentationGroupsSequence.Any(
                    pg => pg.DisplaySetsSequence.Any(
                        dss => dss.ImageBoxesSequence.Any(
                            ibs => ibs.AutoStartCine)));
                this._slabPanel.Enabled = this._slabPanel.Visible = true;
                // Only the first image box's thickness is read, and only when each level has at
                // least one entry. Setting Value fires OnSlabThicknessChanged and copies that
                // thickness to all boxes. NumericUpDown throws if the stored value is outside 0 to
                // 40.
                var firstPg = dataContext.PresentationGroupsSequence.FirstOrDefault();
                if (firstPg != null)
                {
                    var firstDss = firstPg.DisplaySetsSequence.FirstOrDefault();
                    if (firstDss != null)
                    {
                        var firstIbs = firstDss.ImageBoxesSequence.FirstOrDefault();
                        if (firstIbs != null)
                        {
                            this._slabThickness.Value = firstIbs.SlabThickness;
                        }
                    }
                }
            }

            // Initialize Number State
            this.UpdateNumberOfHangingProtocolsState(dataContext.Enabled);

            // Create PresentationGroup edit controls
            foreach (DisplaySetPresentationGroupDefinitionViewModel pgvm in dataContext.PresentationGroupsSequence)
                this.AddPresentationGroup(pgvm);

            // Subscribed last, after the controls reflect the view model, so set-up does not react
            // to its own changes.
            dataContext.PropertyChanged += OnDataContextPropertyChanged;

            // Repaints the border for the new view model's selection state.
            this.Refresh();
        }

        /// <summary>
        /// Handles un-initializing this control for a new View Model - un-hooks events, removes controls, etc
        /// </summary>
        /// <param name="dataContext">The view model whose information is being removed from this control</param>
        private void DeinitializeDataContext(HangingProtocolViewModel dataContext)
        {
            // Unsubscribed first so changes made during teardown are not handled for a view model
            // that is leaving.
            dataContext.PropertyChanged -= OnDataContextPropertyChanged;

            // De-initalize Name Label and Enabled CheckBox
            this._lblName.Text = String.Empty;
            // Detached before Checked is cleared; otherwise unchecking would set Enabled to false
            // on the outgoing view model.
            this._chkEnabled.CheckedChanged -= this.OnChkEnabledCheckedChanged;
            this._chkEnabled.Checked = false;
            this._chkEnabled.Enabled = false;

            // De-initialize Number State
            this.UpdateNumberOfHangingProtocolsState(false);

            // Remove PresentationGroup Edit Controls
            foreach (var pgvm in dataContext.PresentationGroupsSequence)
                this.RemovePresentationGroup(pgvm);

            this.Refresh();
        }

        private void AddPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            // Each editor receives the protocol's enabled state and the count of enabled groups;
            // for example, three groups with two enabled gives NumberOfPresentationGroups = 2.
            var editControl = new PresentationGroupEditControl()
            {
                Enabled = this.DataContext.Enabled,
                NumberOfPresentationGroups = (UInt32)this.DataContext.PresentationGroupsSequence.Where((o) => o.Enabled).Count(),
                DataContext = pgvm
            };

            editControl.MouseClick += OnChildControlMouseClick;
            this._layoutPanel.Controls.Add(editControl);
            // Lets this control recount enabled groups when any group's Enabled changes.
            pgvm.PropertyChanged += OnDisplaySetPresentationGroupPropertyChanged;
        }

        private void RemovePresentationGroup(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            pgvm.PropertyChanged -= OnDisplaySetPresentationGroupPropertyChanged;
            // Cast throws InvalidCastException if the layout panel holds anything other than
            // PresentationGroupEditControl; the editor is matched by reference to its DataContext.
            var ctrl = this._layoutPanel.Controls.Cast<PresentationGroupEditControl>().SingleOrDefault((o) => o.DataContext == pgvm);
            ctrl.MouseClick -= OnChildControlMouseClick;
            this._layoutPanel.Controls.Remove(ctrl);
        }

        private void DisplaySetPresentationGroupEnabledChanged(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            // Recounts across all groups and updates every editor, not just the one that changed,
            // because they all share the same count.
            UInt32 numOfEnabledPgs = (UInt32)this.DataContext.PresentationGroupsSequence.Where((o) => o.Enabled).Count();
            foreach (PresentationGroupEditControl ctrl in this._layoutPanel.Controls.Cast<PresentationGroupEditControl>())
                ctrl.NumberOfPresentationGroups = numOfEnabledPgs;
        }

        private void DataContextEnabledChanged(HangingProtocolViewModel hpvm)
        {
            // Group editors follow the protocol's enabled state.
            foreach (PresentationGroupEditControl ctrl in this._layoutPanel.Controls.Cast<PresentationGroupEditControl>())
                ctrl.Enabled = hpvm.Enabled;
            this.UpdateNumberOfHangingProtocolsState(hpvm.Enabled);
        }

        private void DataContextNumberChanged(HangingProtocolViewModel hpvm)
        {
            // The flag brackets the assignment so the SelectedIndexChanged it raises is ignored.
            this._ignoreEvents = true;
            this._cboNumber.SelectedItem = hpvm.Number;
            this._ignoreEvents = false;
        }

        private void UpdateNumberOfHangingProtocolsState(bool dataContextEnabled)
        {
            // When enabled, the current Number is selected before the handler is attached, so the
            // initial selection is not written back.
            if (dataContextEnabled == true)
            {
                this._cboNumber.Enabled = true;
                this._cboNumber.SelectedItem = this.DataContext.Number;
                this._cboNumber.SelectedIndexChanged += this.OnCboNumberSelectedIndexChanged;
            }
            else
            {
                // When disabled, the handler is detached before SelectedItem is cleared, so the
                // null selection never reaches OnCboNumberSelectedIndexChanged.
                this._cboNumber.SelectedIndexChanged -= this.OnCboNumberSelectedIndexChanged;
                this._cboNumber.Enabled = false;
                this._cboNumber.SelectedItem = null;
            }
        }

        private void UpdateNumberOfEnabledHangingProtocols(UInt32 numberOfHangingProtocols)
        {
            // UInt32 minus int is computed as long, so a shrink gives a negative diff instead of
            // wrapping. For example, going from 5 items to 2 gives 2 - 5 = -3.
            int diff = (int)(numberOfHangingProtocols - this._cboNumber.Items.Count);

            if (diff > 0)
            {
                // Appends the missing numbers in order, so the items stay 1..N; for example, with
                // 3 items and N = 5, the values 4 and 5 are added.
                for (UInt32 i = (UInt32)this._cboNumber.Items.Count + 1; i <= numberOfHangingProtocols; ++i)
                    this._cboNumber.Items.Add(i);
            }
            else
            {
                // Removes from the end, so with 5 items and N = 2, the items 5, 4 and 3 are
                // dropped and 1..2 remain.
                for (int i = 0; i < Math.Abs(diff); ++i)
                    this._cboNumber.Items.RemoveAt(this._cboNumber.Items.Count - 1);
            }

            // If no item is selected, for example because the selected number was just removed or
            // was not yet present, the view model's Number is reselected without being written
            // back.
            if (null != this.DataContext && this.DataContext.Enabled && this._cboNumber.SelectedItem == null)
                this.DataContextNumberChanged(this.DataContext);
        }

        /// <summary>
        /// Draws a border around the client area
        /// </summary>
        /// <param name="frameBorder">The border to use</param>
        /// <param name="g">The graphics to use</param>
        /// <param name="borderColor">The outermost color of the border</param>
        private void Draw3dBorder(Rectangle frameBorder, Graphics g, Color borderColor)
        {
            // Each pass draws one closed rectangle, then shrinks it by one pixel on every side.
            // With BorderWidth 3, pass 0 is dark, pass 1 uses borderColor and pass 2 is dark, with
            // both dark rings lighter when the control is disabled.
            for (int count = 0; count < HangingProtocolEditControl.BorderWidth; ++count)
            {
                Color penColor = Color.Black;
                if (0 == count)
                {
                    // With a single-ring border, the only ring uses the selection color so
                    // selection stays visible.
                    if (1 == BorderWidth)
                        penColor = borderColor;
                    else
                        penColor = this.Enabled ? SystemColors.ControlDarkDark : SystemColors.ControlDark;
                }
                else if (1 == count)
                    penColor = borderColor;
                else
                    penColor = this.Enabled ? SystemColors.ControlDarkDark : SystemColors.ControlDark;

                Pen p = new Pen(penColor);
                Point[] corners =
                {
                    new Point(frameBorder.X, frameBorder.Y),
                    new Point(frameBorder.Right, frameBorder.Y),
                    new Point(frameBorder.Right, frameBorder.Bottom),
                    new Point(frameBorder.X, frameBorder.Bottom),
                    new Point(frameBorder.X, frameBorder.Y),
                };

                g.DrawLines(p, corners);
                // Moves each edge one pixel inward so the next ring sits just inside this one.
                frameBorder.Inflate(-1, -1);
            }
        }

        /// <summary>
        /// Creates and lays out the child controls
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HangingProtocolEditControl));
            this._controlPanel = new Panel();
            this._slabPanel = new Panel();
            this._mmLabel = new Label();
            this._slabLabel = new Label();
            this._slabThickness = new NumericUpDown();
            this._playAllCinesCheckBox = new CheckBox();
            this._cboNumber = new ComboBox();
            this._chkEnabled = new CheckBox();
            this._lblName = new Label();
            this._layoutPanel = new FlowLayoutPanel();
            this._toolTip = new ToolTip(this.components);
            this._controlPanel.SuspendLayout();
            this._slabPanel.SuspendLayout();
            ((ISupportInitialize)this._slabThickness).BeginInit();
            this.SuspendLayout();

            // _controlPanel
            this._controlPanel.BackColor = SystemColors.ControlDark;
            this._controlPanel.Controls.Add(this._slabPanel);
            this._controlPanel.Controls.Add(this._playAllCinesCheckBox);
            this._controlPanel.Controls.Add(this._cboNumber);
            this._controlPanel.Controls.Add(this._chkEnabled);
            this._controlPanel.Controls.Add(this._lblName);
            resources.ApplyResources(this._controlPanel, "_controlPanel");
            this._controlPanel.Name = "_controlPanel";

            // _slabPanel
            resources.ApplyResources(this._slabPanel, "_slabPanel");
            this._slabPanel.Controls.Add(this._mmLabel);
            this._slabPanel.Controls.Add(this._slabLabel);
            this._slabPanel.Controls.Add(this._slabThickness);
            this._slabPanel.Name = "_slabPanel";
            this._toolTip.SetToolTip(this._slabPanel, resources.GetString("_slabPanel.ToolTip"));

            // _mmLabel
            resources.ApplyResources(this._mmLabel, "_mmLabel");
            this._mmLabel.Name = "_mmLabel";
            this._toolTip.SetToolTip(this._mmLabel, resources.GetString("_mmLabel.ToolTip"));

            // _slabLabel
            resources.ApplyResources(this._slabLabel, "_slabLabel");
            this._slabLabel.Name = "_slabLabel";
            this._toolTip.SetToolTip(this._slabLabel, resources.GetString("_slabLabel.ToolTip"));

            // _slabThickness
            resources.ApplyResources(this._slabThickness, "_slabThickness");
            this._slabThickness.Maximum = new decimal(new int[] { 40, 0, 0, 0 });
            this._slabThickness.Name = "_slabThickness";
            this._toolTip.SetToolTip(this._slabThickness, resources.GetString("_slabThickness.ToolTip"));
            this._slabThickness.ValueChanged += this.OnSlabThicknessChanged;

            // _playAllCinesCheckBox
            resources.ApplyResources(this._playAllCinesCheckBox, "_playAllCinesCheckBox");
            this._playAllCinesCheckBox.Name = "_playAllCinesCheckBox";
            this._toolTip.SetToolTip(this._playAllCinesCheckBox, resources.GetString("_playAllCinesCheckBox.ToolTip"));
            this._playAllCinesCheckBox.UseVisualStyleBackColor = true;
            this._playAllCinesCheckBox.CheckedChanged += this.OnAutoPlayCinesCheckChanged;

            // _cboNumber
            this._cboNumber.FormattingEnabled = true;
            resources.ApplyResources(this._cboNumber, "_cboNumber");
            this._cboNumber.Name = "_cboNumber";

            // _chkEnabled
            resources.ApplyResources(this._chkEnabled, "_chkEnabled");
            this._chkEnabled.Name = "_chkEnabled";
            this._chkEnabled.UseVisualStyleBackColor = true;

            // _lblName
            resources.ApplyResources(this._lblName, "_lblName");
            this._lblName.Name = "_lblName";

            // _layoutPanel
            resources.ApplyResources(this._layoutPanel, "_layoutPanel");
            this._layoutPanel.BackColor = Color.Black;
            this._layoutPanel.Name = "_layoutPanel";

            // HangingProtocolEditControl
            this.BackColor = Color.Black;
            this.Controls.Add(this._layoutPanel);
            this.Controls.Add(this._controlPanel);
            this.Name = "HangingProtocolEditControl";
            resources.ApplyResources(this, "$this");
            this._controlPanel.ResumeLayout(false);
            this._controlPanel.PerformLayout();
            this._slabPanel.ResumeLayout(false);
            this._slabPanel.PerformLayout();
            ((ISupportInitialize)this._slabThickness).EndInit();
            this.ResumeLayout(false);
        }
    }
}
