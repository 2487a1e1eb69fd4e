using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Pop-up picker of film layouts. The owner fills it with the layouts the printer offers
    /// (AddImageFormat takes columns, then rows), shows it at the pointer, and gets FormatChosen
    /// (rows, then columns) when one is clicked; the picker hides itself after a choice or when
    /// it loses focus. Each layout is drawn as a small film of the current orientation.
    /// </summary>
    public class TilingImageFormatDialog : Form
    {
        public delegate void FormatChosenHandler(TilingImageFormatDialog sender, uint numRows, uint numColumns);

        public event FormatChosenHandler FormatChosen;

        private readonly FlowLayoutPanel _formatsPanel;
        private bool _portrait = true;

        public TilingImageFormatDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            _formatsPanel = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, MaximumSize = new Size(300, 0) };
            Controls.Add(_formatsPanel);
        }

        /// <summary>
        /// Whether the layouts are drawn on an upright film; setting it redraws them.
        /// </summary>
        public bool Portrait
        {
            get { return _portrait; }
            set
            {
                _portrait = value;
                foreach (Control button in _formatsPanel.Controls)
                    button.Size = FilmSize;
                _formatsPanel.Invalidate(true);
            }
        }

        private Size FilmSize
        {
            get { return _portrait ? new Size(40, 48) : new Size(48, 40); }
        }

        public void ClearImageFormats()
        {
            foreach (Control button in _formatsPanel.Controls)
                button.Dispose();
            _formatsPanel.Controls.Clear();
        }

        public void AddImageFormat(uint numColumns, uint numRows)
        {
            var button = new Button { Size = FilmSize, Tag = new Size((int)numColumns, (int)numRows), FlatStyle = FlatStyle.Flat };
            button.Paint += OnFormatPaint;
            button.Click += OnFormatClick;
            _formatsPanel.Controls.Add(button);
        }

        private void OnFormatPaint(object sender, PaintEventArgs e)
        {
            var button = (Button)sender;
            var layout = (Size)button.Tag;
            Rectangle film = Rectangle.Inflate(button.ClientRectangle, -4, -4);
            float cellWidth = film.Width / (float)layout.Width;
            float cellHeight = film.Height / (float)layout.Height;

            for (int column = 0; column < layout.Width; column++)
            {
                for (int row = 0; row < layout.Height; row++)
                {
                    e.Graphics.DrawRectangle(Pens.Black, film.X + column * cellWidth, film.Y + row * cellHeight, cellWidth - 1, cellHeight - 1);
                }
            }
        }

        private void OnFormatClick(object sender, EventArgs e)
        {
            var layout = (Size)((Button)sender).Tag;
            Hide();

            if (FormatChosen != null)
                FormatChosen(this, (uint)layout.Height, (uint)layout.Width);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            Hide();
        }
    }
}
