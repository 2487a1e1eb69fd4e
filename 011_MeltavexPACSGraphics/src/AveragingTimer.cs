using System.Diagnostics;
using System;

namespace Meltavex.PACS.Graphics
{
	/// <summary>
	/// A timer that keeps track of measurements in an averaged and filtered manner to
	/// avoid quirks of the timer itself
	/// </summary>
	public class AveragingTimer
	{
        /// <summary>
        /// Reset on every Start, so Elapsed covers only the current measurement.
        /// </summary>
        private Stopwatch stopwatch;

        private double average;
        private double averageWeight;
        private int count;

        private double highest;
        private double lowest;
        private double last;

        private double total;

        public event EventHandler Stopped;

        protected virtual void OnStopped(EventArgs e) {
            if (Stopped != null) {
                Stopped(this, e);
            }
        }

        /// <summary>
        /// Constructs an averaging timer
        /// </summary>
        /// <param name="averageWeight">How much weight old data has (higher = longer to adapt to new data)</param>
        public AveragingTimer(double averageWeight) {
            // Only weights in 0..1 keep the filter a blend; 0 tracks the last sample, 1 never
            // moves after the first.
            if (averageWeight < 0 || averageWeight > 1) {
                throw new ArgumentException();
            }

            this.averageWeight = averageWeight;
            stopwatch = new Stopwatch();
            average = 0;
            count = 0;
            // Starts at MaxValue so the first measurement always becomes the lowest.
            lowest = double.MaxValue;
            highest = 0;
            last = 0;
            total = 0;
        }

        /// <summary>
        /// The average loading time registered in milliseconds
        /// </summary>
        public double Average
        {
            get { return average; }
        }

        /// <summary>The number of measurements taken so far</summary>
        public int Count
        {
            get { return count; }
        }

        public double Last {
            get {
                return last;
            }
        }

        public TimeSpan Elapsed {
            get {
                return stopwatch.Elapsed;
            }
        }

        public bool IsRunning {
            get {
                return stopwatch.IsRunning;
            }
        }

        public void Start() {
            stopwatch.Reset();
            stopwatch.Start();
        }

        public void Stop() {
            stopwatch.Stop();
            // Ticks over Frequency gives seconds; e.g. 3,000,000 ticks at 10 MHz is 0.3 s, 300 ms.
            var elapsedms = ((double)stopwatch.ElapsedTicks / (double)System.Diagnostics.Stopwatch.Frequency) * 1000;
            // The first sample seeds the average so it doesn't start pulled toward zero.
            if (count == 0) {
                average = elapsedms;
            } else {
                // first order filter
                average = averageWeight * average + (1 - averageWeight) * elapsedms;
            }
            count++;

            if (elapsedms < lowest) {
                lowest = elapsedms;
            }
            if (elapsedms > highest) {
                highest = elapsedms;
            }
            last = elapsedms;
            total += elapsedms;

            // Raised after all statistics are updated, so handlers see this sample included.
            OnStopped(new EventArgs());
        }

        /// <summary>
        /// Signature fits CancelEventArgs events so it can be hooked straight onto them; the cancel
        /// flag is ignored.
        /// </summary>
        public void StartHandler(object sender, System.ComponentModel.CancelEventArgs a) {
            Start();
        }

        public void StopHandler(object sender, EventArgs e) {
            Stop();
        }
	}
}
