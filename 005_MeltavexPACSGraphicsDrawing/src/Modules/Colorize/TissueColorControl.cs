/*
 * Keeps a local copy of the map's bands in a binding list that the grid edits. Grid edits, added
 * or deleted rows, and colors picked in the dialog all go through ApplyBands, which hands the map
 * a fresh list and then raises ColorMapChanged. The name box is only read and written through
 * NameOfMap, and this control never copies it onto the map.
 */
namespace Meltavex.PACS.Graphics.Drawing.Modules.Colorize
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Edits the bands of a tissue color map in a grid (name, range, included, opacity, color);
    /// every change is written back to the map and raises ColorMapChanged. Double-clicking a color
    /// cell picks the color.
    /// </summary>
    public class TissueColorControl : UserControl
    {
        private readonly ColorMapTissues _colorMap;
        private readonly BindingList<ColorBand> _bands;
        private readonly DataGridView _grid;
        private readonly TextBox _name;

        public event EventHandler ColorMapChanged;

        public TissueColorControl(ColorMapTissues colorMap)
        {
            _colorMap = colorMap;
            // The grid edits this copy, not the map's own list. With no map or no settings it
            // starts empty, and ApplyBands then writes nothing back.
            _bands = new BindingList<ColorBand>(colorMap != null && colorMap.Settings != null ? colorMap.Settings.ToList() : new System.Collections.Generic.List<ColorBand>());

            _name = new TextBox { Dock = DockStyle.Top, Text = colorMap != null ? colorMap.Name : String.Empty };

            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = true,
                AllowUserToDeleteRows = true,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            _grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Name", HeaderText = "Name" });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Min", HeaderText = "Min" });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Max", HeaderText = "Max" });
            _grid.Columns.Add(new DataGridViewCheckBoxColumn { DataPropertyName = "Include", HeaderText = "Include" });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Opacity", HeaderText = "Opacity" });
            // This column has no DataPropertyName, so it holds no data; CellFormatting paints each
            // cell with the band's color.
            var colorColumn = new DataGridViewTextBoxColumn { HeaderText = "Color", ReadOnly = true };
            _grid.Columns.Add(colorColumn);
            _grid.DataSource = _bands;
            _grid.CellFormatting += (s, e) =>
            {
                // The upper bound skips the grid's extra new-row line, which AllowUserToAddRows
                // puts after the last band.
                if (e.ColumnIndex == colorColumn.Index && e.RowIndex >= 0 && e.RowIndex < _bands.Count)
                {
                    e.CellStyle.BackColor = _bands[e.RowIndex].Color;
                    // Blank text leaves only the background color showing.
                    e.Value = String.Empty;
                }
            };
            _grid.CellDoubleClick += (s, e) =>
            {
                if (e.ColumnIndex != colorColumn.Index || e.RowIndex < 0 || e.RowIndex >= _bands.Count)
                    return;
                using (var dialog = new ColorDialog { Color = _bands[e.RowIndex].Color })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        _bands[e.RowIndex].Color = dialog.Color;
                        // Repaints the row so CellFormatting shows the new color before the map is
                        // updated.
                        _grid.InvalidateRow(e.RowIndex);
                        ApplyBands();
                    }
                }
            };
            // Any add, delete or cell edit made through the grid writes the whole list back.
            _bands.ListChanged += (s, e) => ApplyBands();

            // WinForms docks the control added last first, so the name box takes the top and the
            // grid fills the rest.
            Controls.Add(_grid);
            Controls.Add(_name);
        }

        /// <summary>
        /// The name the edited map is saved under.
        /// </summary>
        public string NameOfMap
        {
            get { return _name.Text; }
            set { _name.Text = value; }
        }

        /// <summary>
        /// Writes the bands back; setting Settings makes the map rebuild its table.
        /// </summary>
        private void ApplyBands()
        {
            if (_colorMap == null)
                return;
            // ToList gives the map its own snapshot, so later edits reach the map only through the
            // next ApplyBands.
            _colorMap.Settings = _bands.ToList();
            EventHandler handler = ColorMapChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
