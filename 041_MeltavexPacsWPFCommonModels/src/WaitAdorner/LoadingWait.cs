using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Meltavex.WPFCommon.WaitAdorner
{
    /// <summary>
    /// "Loading" overlay laid over a view while it waits for data. Show puts it up and takes it
    /// down again by itself when the timeout passes; Hide takes it down at once.
    /// </summary>
    public class LoadingWait : UserControl
    {
        #region Fields

        private readonly DispatcherTimer _timeoutTimer;
        private string _controlInfo = string.Empty;

        #endregion

        #region Constructor

        public LoadingWait()
        {
            Visibility = Visibility.Collapsed;
            Background = new SolidColorBrush(Color.FromArgb(0x40, 0x80, 0x80, 0x80));
            Content = new TextBlock
                      {
                          Text = "Loading...",
                          HorizontalAlignment = HorizontalAlignment.Center,
                          VerticalAlignment = VerticalAlignment.Center
                      };

            _timeoutTimer = new DispatcherTimer();
            _timeoutTimer.Tick += TimeoutTimerTick;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Names the view the overlay belongs to, for the trace line written on a timeout.
        /// </summary>
        public void SetControlInfo(string controlInfo)
        {
            _controlInfo = controlInfo ?? string.Empty;
        }

        /// <summary>
        /// Shows the overlay; it hides itself after timeoutMilliseconds unless Hide or Show comes first.
        /// </summary>
        public void Show(int timeoutMilliseconds)
        {
            _timeoutTimer.Stop();
            Visibility = Visibility.Visible;
            if (timeoutMilliseconds > 0)
            {
                _timeoutTimer.Interval = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                _timeoutTimer.Start();
            }
        }

        public void Hide()
        {
            _timeoutTimer.Stop();
            Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Private Methods

        private void TimeoutTimerTick(object sender, EventArgs e)
        {
            Trace.WriteLine(string.Format("Wait indicator of {0} timed out after {1} ms.", _controlInfo, _timeoutTimer.Interval.TotalMilliseconds));
            Hide();
        }

        #endregion
    }
}
