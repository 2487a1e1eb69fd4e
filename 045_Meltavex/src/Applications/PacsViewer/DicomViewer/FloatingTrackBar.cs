/*
 * Puts one TrackBar, docked to fill, in a borderless, topmost form that has no taskbar button. The
 * track bar's range, tick and step settings are passed straight through as properties. Callers
 * listen to ValueChanged, whose sender is this form rather than the inner TrackBar.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// A borderless pop-up window holding one track bar. It is shown next to the label the user
    /// clicked and hides itself when it loses the focus.
    /// </summary>
    public class FloatingTrackBar : Form
    {
        private readonly TrackBar _trackBar;

        public event EventHandler ValueChanged;

        /// <summary>
        /// Docking to fill makes the track bar follow whatever size the caller gives the form.
        /// </summary>
        public FloatingTrackBar()
        {
            _trackBar = new TrackBar();
            _trackBar.Dock = DockStyle.Fill;
            _trackBar.ValueChanged += OnTrackBarValueChanged;

            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Controls.Add(_trackBar);
        }

        public Orientation Orientation
        {
            get { return _trackBar.Orientation; }
            set { _trackBar.Orientation = value; }
        }

        public int Minimum
        {
            get { return _trackBar.Minimum; }
            set { _trackBar.Minimum = value; }
        }

        public int Maximum
        {
            get { return _trackBar.Maximum; }
            set { _trackBar.Maximum = value; }
        }

        /// <summary>
        /// TrackBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so set the
        /// range before the value.
        /// </summary>
        public int Value
        {
            get { return _trackBar.Value; }
            set { _trackBar.Value = value; }
        }

        public int TickFrequency
        {
            get { return _trackBar.TickFrequency; }
            set { _trackBar.TickFrequency = value; }
        }

        public TickStyle TickStyle
        {
            get { return _trackBar.TickStyle; }
            set { _trackBar.TickStyle = value; }
        }

        public int SmallChange
        {
            get { return _trackBar.SmallChange; }
            set { _trackBar.SmallChange = value; }
        }

        public int LargeChange
        {
            get { return _trackBar.LargeChange; }
            set { _trackBar.LargeChange = value; }
        }

        /// <summary>
        /// The form is hidden rather than closed, so the instance, its settings and its handlers
        /// survive and it can be shown again.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            this.Hide();
        }

        private void OnTrackBarValueChanged(object sender, EventArgs e)
        {
            // The delegate is copied to a local before the null test. Without the copy, a handler
            // removed on another thread between the test and the call would cause a
            // NullReferenceException.
            EventHandler handler = ValueChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
