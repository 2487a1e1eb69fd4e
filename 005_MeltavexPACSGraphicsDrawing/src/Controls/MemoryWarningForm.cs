/*
 * Shows graphics, shared and whole-series memory sizes in megabytes and lets the user pick a
 * divisor. Each change to the divisor recomputes the divided series size and a scaled
 * depth-to-width ratio. Callers set the memory and ratio properties before the form is shown, and
 * OnLoad runs the first calculation. The divided size turns red when it exceeds graphics memory,
 * and the ratio turns red from 3 upward. Reset returns the divisor to the last value assigned
 * through Multiple.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public partial class MemoryWarningForm : Form
    {
        public MemoryWarningForm()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            UpdateCalculations();
        }

        /// <summary>
        /// The setter also records the value that Reset returns to. NumericUpDown rejects values
        /// below its minimum of 1 with an ArgumentOutOfRangeException. A changed value raises
        /// ValueChanged, which recalculates.
        /// </summary>
        public int Multiple
        {
            get
            {
                return (int) numericUpDownMultiple.Value;
            }
            set
            {
                _defaultMultiple = value;
                numericUpDownMultiple.Value = value;
            }
        }

        public long MemoryGraphics
        {
            set
            {
                _memoryGraphics = value;
                textBoxGraphicsMemory.Text = FormatMemory(value);
            }
        }

        public long MemoryShared
        {
            set
            {
                _memoryShared = value;
                textBoxSharedMemory.Text = FormatMemory(value);
            }
        }

        public long MemoryRequired
        {
            set
            {
                _memoryRequired = value;
                textBoxWholeSeries.Text = FormatMemory(value);
            }
        }

        public double DepthDivWidth
        {
            set
            {
                _depthDivWidth = value;
            }
        }

        /// <summary>
        /// Integer division truncates to whole megabytes, so 3,145,727 bytes shows as 2.
        /// </summary>
        private string FormatMemory(long bytes)
        {
            long megabytes = bytes/(1024*1024);
            return megabytes.ToString();
        }

        /// <summary>
        /// The control's minimum of 1 keeps the division defined. Example: 600 MB required with
        /// multiple 2 gives 300 MB, which is red against 256 MB of graphics memory; a depth/width
        /// of 1.6 times 2 gives 3.2, which is also red.
        /// </summary>
        private void UpdateCalculations()
        {
            var multiple = (int)numericUpDownMultiple.Value;
            long resultMemory = _memoryRequired / multiple;
            var ratio = _depthDivWidth * multiple;

            textBoxResultSeries.Text = FormatMemory(resultMemory);
            textBoxRatio.Text = string.Format("{0:0.0}", ratio);
            labelResultSeries.ForeColor = (resultMemory <= _memoryGraphics) ? System.Drawing.Color.Black : System.Drawing.Color.Red;
            labelRatio.ForeColor = (ratio < 3) ? System.Drawing.Color.Black : System.Drawing.Color.Red;
        }


        private long _memoryGraphics;
        private long _memoryShared;
        private long _memoryRequired;
        private double _depthDivWidth;
        private int _defaultMultiple;

        /// <summary>
        /// Setting Value raises ValueChanged only when the value changes, so the explicit call
        /// still refreshes when the value is already at the default.
        /// </summary>
        private void buttonReset_Click(object sender, EventArgs e)
        {
            numericUpDownMultiple.Value = _defaultMultiple;
            UpdateCalculations();
        }

        private void numericUpDownMultiple_ValueChanged(object sender, EventArgs e)
        {
            UpdateCalculations();
        }
    }
}
