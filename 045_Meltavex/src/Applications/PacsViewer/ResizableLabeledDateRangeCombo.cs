/*
 * Combines a multi-select combo with a date range: picking the custom entry opens a date/time
 * range dialog, and the chosen range is stored both on that entry and in the control. DateRange
 * holds either explicit start and end times (Custom) or a relative type whose bounds are computed
 * from the clock on every read. AddCustomItem must be called before the custom path can run; until
 * then customItemIndex stays -1 and no valid selection matches it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// A resizable date range wrapper
    /// </summary>
    public class ResizableLabeledDateRangeCombo : ResizableLabeledMultiCombo<ControlItem>
    {
        /// <summary>
        /// Index of the custom entry in the combo items, or -1 before AddCustomItem has run.
        /// </summary>
        private int customItemIndex = -1;
        /// <summary>
        /// Last non-custom selection; it is restored when the custom dialog is cancelled, and -1
        /// means none yet.
        /// </summary>
        private int lastSelectedIndex = -1;
        /// <summary>
        /// Seeds the dialog and is returned by the DateRange property; it is replaced only by a
        /// confirmed dialog or the property setter.
        /// </summary>
        private DateRange comboInitialDateRange;
        private System.ComponentModel.IContainer components;

        #region Public Methods

        public ResizableLabeledDateRangeCombo()
        {
            InitializeComponent();
        }

        public DateRange DateRange
        {
            get { return comboInitialDateRange; }
            set
            {
                comboInitialDateRange = value;

                // Without a custom entry the range is only kept in the field.
                if (customItemIndex == -1)
                {
                    return;
                }

                ((ControlItem)this.ComboBox.Items[customItemIndex]).contextValue = value;
            }
        }

        public void ClearDateRange()
        {
            // Clearing the range is done by selecting every item, not by deselecting.
            ComboBox.SelectAllItem();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResizableLabeledDateTimeRangeCombo));
            this.SuspendLayout();
            // 
            // m_combo
            //             
            resources.ApplyResources(this.m_combo, "m_combo");
            this.m_combo.Sorted = false;
            // 
            // ResizableLabeledDateRangeCombo
            // 
            this.Name = "ResizableLabeledDateRangeCombo";
            this.ResumeLayout(false);
        }
        #endregion

        protected override void OnSelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!ComboBox.SelectedChanged)
            {
                //when the combo closes, it fires selectionchangecommited with nothing changed.
                return;
            }

            // This override replaces the base handler, so it marks the change handled itself
            // before acting on it.
            ComboBox.ChangeHandled();

            if (this.ComboBox.SelectedIndex != -1)
            {
                if (ComboBox.SelectedIndex == customItemIndex)
                {
                    DateTimeRangeForm graphForm = null;
                    // The dialog is seeded only when both bounds are known. A relative range such
                    // as Last3Hours has a start but a null end, so the dialog opens with the
                    // form's own defaults.
                    if (this.comboInitialDateRange != null && this.comboInitialDateRange.start != null && this.comboInitialDateRange.end != null)
                    {
                        graphForm = new DateTimeRangeForm(this.comboInitialDateRange.start.Value, this.comboInitialDateRange.end.Value);
                    }
                    else
                    {
                        graphForm = new DateTimeRangeForm();
                    }

                    if (graphForm.ShowDialog(this) == DialogResult.OK)
                    {
                        // Two separate DateRange objects hold the same bounds: one on the custom
                        // entry, one kept to seed the next dialog.
                        ComboBox.SelectedItem.contextValue = new DateRange(graphForm.Start, graphForm.End);
                        this.comboInitialDateRange = new DateRange(graphForm.Start, graphForm.End);
                    }
                    else
                    {
                        // On cancel the custom entry loses its range, and the selection goes back
                        // to the last ordinary entry, or to index 0 if none was ever chosen.
                        ComboBox.SelectedItem.contextValue = null;

                        if (lastSelectedIndex == -1)
                        {
                            lastSelectedIndex = 0;
                        }

                        this.ComboBox.SelectedIndex = lastSelectedIndex;
                    }
                }
                else
                {
                    // Only ordinary entries are remembered, so a cancel never returns to the
                    // custom entry.
                    lastSelectedIndex = this.ComboBox.SelectedIndex;
                }
            }

            // Raised for every real change, including a custom pick that was cancelled and
            // reverted.
            OnValueChanged(e);
        }

        public void AddCustomItem()
        {
            // Adds the entry once; repeated calls keep the existing index.
            if (customItemIndex == -1)
            {
                this.customItemIndex = this.ComboBox.Items.Add(new ControlItem(Meltavex.PACS.Common.CommonStrings.Custom, null));
            }
        }
        #endregion
    }

    /// <summary>
    /// A date range that is either custom or relative to the current time
    /// </summary>
    public class DateRange
    {
        private DateTime _start;
        private DateTime _end;
        /// <summary>
        /// Custom when built from explicit times or after a bound is assigned; otherwise it is the
        /// relative type that start and end are computed from.
        /// </summary>
        private DateRangeType _type;

        /// <summary>
        /// Leaves the type at the enum's default value and both times at DateTime's default.
        /// </summary>
        public DateRange()
        {
        }

        public DateRange(DateTime start, DateTime end)
        {
            _start = start;
            _end = end;
            _type = DateRangeType.Custom;
        }

        public DateRange(DateRangeType type)
        {
            // Custom ranges need explicit times, so this constructor rejects that type with an
            // exception.
            if (type == DateRangeType.Custom)
            {
                throw new Exception(Strings.R_ResizableLabeledDateRangeCombo0002);
            }
            _type = type;
        }

        public DateRangeType Type
        {
            get { return _type; }
        }

        public DateTime? start
        {
            get
            {
                // Relative starts are computed on each read, so the same object yields later times
                // as the clock advances. Today and Yesterday anchor to midnight, while the hour
                // and day types count back from the current moment. Example: Last3Hours read at
                // 14:20 gives 11:20. None, All and unknown types have no lower bound.
                switch (_type)
                {
                    case DateRangeType.None:
                        return null;
                    case DateRangeType.Custom:
                        return _start;
                    case DateRangeType.Yesterday:
                        return DateTime.Today.AddDays(-1);
                    case DateRangeType.Today:
                        return DateTime.Today;
                    case DateRangeType.Last3Hours:
                        return DateTime.Now.AddHours(-3);
                    case DateRangeType.Last12Hours:
                        return DateTime.Now.AddHours(-12);
                    case DateRangeType.Last18Hours:
                        return DateTime.Now.AddHours(-18);
                    case DateRangeType.Last24Hours:
                        return DateTime.Now.AddHours(-24);
                    case DateRangeType.Last2Days:
                        return DateTime.Now.AddDays(-2);
                    case DateRangeType.Last3Days:
                        return DateTime.Now.AddDays(-3);
                    case DateRangeType.Last7Days:
                        return DateTime.Now.AddDays(-7);
                    case DateRangeType.Last15Days:
                        return DateTime.Now.AddDays(-15);
                    case DateRangeType.Last30Days:
                        return DateTime.Now.AddDays(-30);
                    case DateRangeType.Last90Days:
                        return DateTime.Now.AddDays(-90);
                    case DateRangeType.All:
                        return null;
                    default:
                        return null;
                }
            }
            set
            {
                // Null is rejected with an exception. Any value turns the range into Custom and
                // keeps whatever _end already holds.
                if (!value.HasValue)
                {
                    throw new NullReferenceException(Strings.R_ResizableLabeledDateRangeCombo0003);
                }
                _type = DateRangeType.Custom;
                _start = value.Value;
            }
        }

        public DateTime? end
        {
            get
            {
                // Only Custom and Yesterday have an upper bound, and Yesterday's is today's
                // midnight; every other type returns null, leaving the range open-ended.
                switch (_type)
                {
                    case DateRangeType.None:
                        return null;
                    case DateRangeType.Custom:
                        return _end;
                    case DateRangeType.Yesterday:
                        return DateTime.Today;
                    case DateRangeType.Today:
                    case DateRangeType.Last3Hours:
                    case DateRangeType.Last12Hours:
                    case DateRangeType.Last18Hours:
                    case DateRangeType.Last24Hours:
                    case DateRangeType.Last2Days:
                    case DateRangeType.Last3Days:
                    case DateRangeType.Last7Days:
                    case DateRangeType.Last15Days:
                    case DateRangeType.Last30Days:
                    case DateRangeType.Last90Days:
                    case DateRangeType.All:
                        return null;
                    default:
                        return null;
                }
            }
            set
            {
                // Same rule as start: null throws, and a value switches the type to Custom while
                // keeping the existing _start.
                if (!value.HasValue)
                {
                    throw new NullReferenceException(Strings.R_ResizableLabeledDateRangeCombo0004);
                }
                _type = DateRangeType.Custom;
                _end = value.Value;
            }
        }
    }
}
