using System;
using System.Windows.Forms;

using Meltavex.Libraries.WindowsControls;

using System.Drawing;
using Meltavex.Applications.PacsViewer;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// A panel that supports laying out of controls in tiled layouts
    /// </summary>
    internal sealed class TiledImageDisplayPanel : Panel
    {
        /// <summary>
        /// Requested grid size; the _actual fields hold the values used by the last layout pass.
        /// </summary>
        private uint _rows = 1;
        private uint _columns = 1;
        private uint _actualRows = 1;
        private uint _actualColumns = 1;
        private bool _smartLayout = false;
        private double _aspectRatio = 1d;
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the TiledImageDisplayPanel panel.
        /// </summary>
        public TiledImageDisplayPanel(uint rows, uint columns)
        {
            // The constructor does not check for zero; a zero here makes the division in
            // CalculateControlSizes fail.
            SetLayout(rows, columns);
        }

        /// <summary>
        /// Gets or sets the aspect ratio of the cells
        /// </summary>
        public double AspectRatio
        {
            get { return _aspectRatio; }
            set
            {
                // The ratio is only stored; the layout code shown here never reads it.
                if (value <= 0)
                {
                    throw new InvalidOperationException(Strings.R_TiledImageDisplayPanel0001);
                }

                _aspectRatio = value;

                if (this.SmartLayout)
                {
                    this.CreateSizeAndPositionControls();
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of columns in the tiled panel
        /// </summary>
        public uint Columns
        {
            get { return _columns; }
            set
            {
                if (value == 0)
                {
                    throw new InvalidOperationException(Strings.R_TiledImageDisplayPanel0001);
                }
                else
                {
                    _columns = value;
                    this.CreateSizeAndPositionControls();
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of rows in the tiles panel
        /// </summary>
        public uint Rows
        {
            get { return _rows; }
            set
            {
                if (value == 0)
                {
                    throw new InvalidOperationException(Strings.R_TiledImageDisplayPanel0001);
                }
                else
                {
                    _rows = value;
                    this.CreateSizeAndPositionControls();
                }
            }
        }

        /// <summary>
        /// Gets or sets the smart layout property.  When set, the controls are recreated as well as repositioned
        /// when the panel is resized or the aspect ratio changes.
        /// </summary>
        public bool SmartLayout
        {
            get { return _smartLayout; }
            set
            {
                _smartLayout = value;
                this.CreateSizeAndPositionControls();
            }
        }

        /// <summary>
        /// Sets the dimensions of the tiled display panel.  
        /// </summary>
        /// <param name="rows">The number of rows to display.</param>
        /// <param name="columns">The number of columns to display.</param>
        public void SetLayout(uint rows, uint columns)
        {
            _rows = rows;
            _columns = columns;
            this.CreateSizeAndPositionControls();
        }

        /// <summary>
        /// Handles the base class's resize event and re-calculates and positions all sub controls.
        /// </summary>
        protected override void OnResize(EventArgs eventargs)
        {
            // Call the base class first to do its resize handling.
            base.OnResize(eventargs);

            // SmartLayout also adds or removes controls on resize; otherwise only the existing
            // controls are moved.
            if (this.SmartLayout)
            {
                this.CreateSizeAndPositionControls();
            }
            else
            {
                Size controlSize = this.CalculateControlSizes();
                this.SizeAndPositionControls(controlSize);
            }
        }

        /// <summary>
        /// Calcualtes the sizes for controls in the tiled control
        /// </summary>
        /// <returns>The control size for all the controls.</returns>
        private Size CalculateControlSizes()
        {
            Size controlSize = new Size();
            _actualColumns = this.Columns;
            _actualRows = this.Rows;

            // Determine the size of each control.
            controlSize.Width = this.Width / (int)_actualColumns;
            controlSize.Height = this.Height / (int)_actualRows;
            return controlSize;
        }

        /// <summary>
        /// Brings the number of created controls in line with the number needed to display the tiled format.
        /// </summary>
        private void CreateSizeAndPositionControls()
        {
            // Calculate sizes
            Size controlSize = this.CalculateControlSizes();

            // Delete extra controls till the count is correct.
            if (this.Controls.Count > _actualRows * _actualColumns)
            {
                // Trims from the end, so the first controls keep their place and their content.
                int lastItemIndex = this.Controls.Count - 1;
                while (this.Controls.Count > _actualRows * _actualColumns)
                {
                    // Every child is assumed to be an ImageControl; any other control makes the
                    // cast null and Dispose throws.
                    ImageControl control = (this.Controls[lastItemIndex] as ImageControl);
                    this.Controls.RemoveAt(lastItemIndex);
                    control.Dispose();
                    lastItemIndex--;
                }
            }

            // Add controls till the count is correct.
            while (this.Controls.Count < _actualRows * _actualColumns)
            {
                // New tiles start with no image.
                ImageControl newControl = new ImageControl(null);
                this.Controls.Add(newControl);
            }

            this.SizeAndPositionControls(controlSize);
        }

        protected override void Dispose(bool disposing)
        {
            // The flag stops the children from being disposed twice.
            if (disposing && (_disposed == false))
            {
                _disposed = true;
                for (int i = this.Controls.Count - 1; i >= 0; --i)
                {
                    ImageControl control = this.Controls[i] as ImageControl;
                    this.Controls.RemoveAt(i);
                    control.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes and positions controls.
        /// </summary>
        /// <param name="controlSize">The size of each control.</param>
        private void SizeAndPositionControls(Size controlSize)
        {
            // A panel smaller than one pixel per cell throws, including when it is minimized or
            // shown before it is first sized.
            if ((controlSize.Width <= 0) || (controlSize.Height <= 0))
            {
                throw new InvalidOperationException(Strings.R_TiledImageDisplayPanel0002);
            }

            // Position each one.
            int top = 0;
            int control_index = 0;
            // Left-over pixels go one each to the first rows: a height of 101 over 3 rows gives
            // 34, 34 and 33.
            int total_extra_height = this.Height - (controlSize.Height * (int)_actualRows);
            for (int row = 0; row < _actualRows; row++)
            {
                int left = 0;
                // Recomputed for every row, so the first columns of each row take one extra pixel
                // each.
                int total_extra_width = this.Width - (controlSize.Width * (int)_actualColumns);
                int extra_height = (total_extra_height-- > 0 ? 1 : 0);
                for (int col = 0; col < _actualColumns; col++)
                {
                    int extra_width = (total_extra_width-- > 0 ? 1 : 0);
                    // Assumes the control count equals rows times columns, which
                    // CreateSizeAndPositionControls keeps.
                    this.Controls[control_index++].Bounds = new Rectangle(left, top, controlSize.Width + extra_width, controlSize.Height + extra_height);
                    left += controlSize.Width + extra_width;
                }
                top += (controlSize.Height + extra_height);
            }
        }
    }
}
