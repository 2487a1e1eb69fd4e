using System;
using System.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing.Wpf
{
    /// <summary>
    /// Progress of a background job for a progress window: a percentage and a status text, and a
    /// Cancelled event the window raises to stop the job.
    /// </summary>
    public class ProgressViewModel : ViewModelBase
    {
        private int _value;
        private string _text = String.Empty;

        public event EventHandler Cancelled;

        public int Value
        {
            get { return _value; }
        }

        public string Text
        {
            get { return _text; }
        }

        public void UpdateValue(int value, string text)
        {
            _value = value;
            _text = text ?? String.Empty;
            OnPropertyChanged("Value");
            OnPropertyChanged("Text");
        }

        public void Cancel()
        {
            EventHandler handler = Cancelled;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A worker whose reported progress (percentage and a text as user state) shows here, and
        /// which Cancel stops.
        /// </summary>
        public BackgroundWorker CreateBackgroundWorker()
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.ProgressChanged += (s, e) => UpdateValue(e.ProgressPercentage, e.UserState == null ? null : e.UserState.ToString());
            Cancelled += (s, e) =>
            {
                if (worker.IsBusy)
                {
                    worker.CancelAsync();
                }
            };
            return worker;
        }
    }
}
