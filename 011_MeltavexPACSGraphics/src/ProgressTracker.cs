using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// Tracks the complete progress of an operation, including suboperations, to report a single linear progress and enable cancellation. Thread-safe.
    /// </summary>
    public class ProgressTracker : IProgressTracker
    {
        /// <summary>
        /// Minimum gap in milliseconds between two progress reports from the root tracker.
        /// </summary>
        public const double UpdateMS = 250; // update at 4hz max
        // used for cancellation
        protected CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        public CancellationTokenSource CancellationSource { get { return _cancellationTokenSource; } }

        Func<bool> _shouldCancel = null;
        Action<double, string> _reportProgress = null;
        
        string _operation;
        ProgressTracker _parentTracker = null;
        DateTime _nextUpdateTime = DateTime.MinValue;
        
        // aggregated pending/done items - how much has this tracker done, out of the total work which needs to be done
        // doesn't include sub trackers
        // if _workTotal == _workDone, or _progressFraction >= 1 this tracker thinks it's done.
        long _workTotal = 0;
        long _workDone = 0;
        
        // maintains consistency between these progress metrics so that the chain of propigation works out to be correct:
        // _portionOfParent: how much of parent tracker will this tracker be considred to take up, when computing the parent's progress?
        // _ownPortion: how much of this tracker is still done directly by it, i.e. not handed to child trackers.
        // _progressFraction: the progress that this tracker directly computes (without including sub progress trackers)
        // _reportedProgress: the accumulated progress of this tracker, including its children; the topmost tracker reports it.
        // notes: progress is a fraction from 0 to 1.
        double _portionOfParent = 1; // how much of the progress to tell our parent we have - initially, we got 100% of our parents work, so it is 1
        /// <summary>
        /// Invariant: _ownPortion plus the weights handed to children is 1, so the whole tracker's
        /// progress is _ownPortion * _progressFraction plus each child's weighted progress.
        /// </summary>
        double _ownPortion = 1; // initially, this tracker does all of its own work, so it is 1
        object _progressLock = new object();
        double _progressFraction = 0;
        double _reportedProgress = 0; // progress is a fraction from 0 to 1

        #region Initialization

        public ProgressTracker(string operation, Func<bool> shouldCancel = null, Action<double,string> reportProgress = null)
        {
            _operation = operation;
            _shouldCancel = shouldCancel;
            _reportProgress = reportProgress;
        }
        
        public ProgressTracker(string operation, System.ComponentModel.BackgroundWorker worker)
        {
            _operation = operation;
            _shouldCancel = () => worker.CancellationPending;
            // Fractions are scaled to whole percent, for example 0.456 reports 46.
            _reportProgress = (d, str) => { int progress = (int)Math.Round(100 * d); worker.ReportProgress(progress, str);  };
        }
        #endregion
        
        #region IProgressTracker Members
        /// <summary>
        /// This sets progress directly on this tracker, as though it was working directly.
        /// Throws OperationCanceledException if cancelled.
        /// </summary>
        public void SetProgress(double frac)
        {
            CheckCancel();
            if (Double.IsNaN(frac)) { frac = 0; }
            // NaN counts as 0 and the value is clamped, so a stray value cannot move the total
            // past the range.
            frac = Math.Max(0, Math.Min(1, frac)); // clamp to 0-1
            
            double delta = 0;
            lock (_progressLock)
            {
                // Only this tracker's own share moves, for example _ownPortion 0.6 going from 0.5
                // to 0.75 gives a delta of 0.15.
                delta = _ownPortion * (frac - _progressFraction);
                _progressFraction = frac;
            }

            PropigateProgress(delta);
        }

        /// <summary>
        /// This reports progress on some done work on this tracker, as though it was working directly.
        /// Throws OperationCanceledException if cancelled.
        /// </summary>
        /// <param name="items"></param>
        public void AddDone(int items)
        {
            CheckCancel();
            if (items == 0) { return; }

            double delta;
            lock (_progressLock)
            {
                double before = _progressFraction;
                
                _workDone += items;
                
                // Finishing more than announced raises the total to match, capping the fraction at
                // 1 instead of exceeding it.
                if (_workTotal < _workDone) {
                    _workTotal = _workDone; // this tracker makes no sense anymore; we've done more than promised to do, so just adjust
                }

                // Division by zero cannot happen here: items is not zero, so the total is at least
                // the done count, unless the counts are negative.
                _progressFraction = (double)_workDone / (double)_workTotal; // newly computed progress fraction

                delta = _ownPortion * (_progressFraction - before);
            }

            PropigateProgress(delta);
        }

        /// <summary>
        /// Adds to the amount of work left to do, making our percent done appear lower, since we did no items.
        /// Throws OperationCanceledException if cancelled.
        /// </summary>
        public void AddWork(int items)
        {
            CheckCancel();
            if (items == 0) { return; }

            double delta;
            lock (_progressLock)
            {
                double before = _progressFraction;

                _workTotal += items;
                // Adding work before any is done keeps the fraction 0; with nothing done and the
                // total brought to 0 by negative items this gives NaN, which PropigateProgress
                // ignores.
                _progressFraction = (double)_workDone / (double)_workTotal;
                
                delta = _ownPortion * (_progressFraction - before);
            }

            PropigateProgress(delta);
        }

        /// <summary>
        /// Asks the tracker to unwind its stack and stop the operation. Throws OperationCanceledException if cancelled.
        /// </summary>
        protected void CheckCancel()
        {
            if (_shouldCancel != null && _shouldCancel())
                throw new OperationCanceledException();
        }

        /// <summary>
        /// This creates a new progress tracker as a child of this progress tracker, with the specified weight.
        /// Throws OperationCanceledException if cancelled.
        /// </summary>
        public IProgressTracker NewChild(string operation, double weight)
        {
            CheckCancel();
            // The child shares the parent's cancel check, report callback and token source, so
            // cancelling any tracker in the tree stops the whole chain.
            ProgressTracker new_child = new ProgressTracker(operation, _shouldCancel, _reportProgress);
            new_child._cancellationTokenSource = this._cancellationTokenSource;
            new_child._parentTracker = this;
            new_child._portionOfParent = weight;
            lock (_progressLock)
            {
                double total_before = _progressFraction * this._ownPortion;
                // Child weights are not checked; weights adding up to more than 1 make _ownPortion
                // negative and throw off the totals.
                this._ownPortion -= weight; // these items are taken away from our percent completion fraction.
                
                // the portion given to the child no longer counts towards our own progress,
                // so the change of our own contribution is propigated.
                double total_after = _progressFraction * this._ownPortion;
                // This is called while this tracker's lock is held; the lock is re-entrant, so
                // taking it again inside PropigateProgress is allowed.
                PropigateProgress(total_after - total_before);
            }
            return new_child;
        }
        #endregion

        /// <summary>
        /// this propigates change in the progress fraction for the tracker directly to parents recursively (all the way up to the root/top tracker), 
        /// so that everytracker's progress reflects all the work done by their children.
        /// </summary>
        protected void PropigateProgress(double delta)
        {
            if (delta == 0 || Double.IsNaN(delta)) { return; } // no change, so nothing to propigate
            
            for (ProgressTracker tr = this; tr != null; tr = tr._parentTracker) {
                lock (tr._progressLock) {
                    tr._reportedProgress += delta;
                    // Scaling by each level's portion turns a child change into the parent's
                    // units, for example 0.5 in a child of weight 0.2 adds 0.1 to the parent.
                    delta *= tr._portionOfParent; // this is the change that parent is to actually propigate
                    if (tr._parentTracker == null) // topmost tracker is toplevel
                    {
                        // do reporting of progress here, only on the topmost tracker
                        if (tr._reportProgress != null && DateTime.UtcNow > tr._nextUpdateTime) // only propigate at most every UpdateMS
                        {
                            tr._nextUpdateTime = DateTime.UtcNow.AddMilliseconds(UpdateMS);
                            // The delegate and operation name come from the tracker that started
                            // the change, not the root; children are created with the same
                            // delegate.
                            _reportProgress(Util.Clamp01(tr._reportedProgress), _operation);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A progress tracker implementation that ignores all commands, it should have identical performance to an IProgressTracker impl; it should just not be needed anywhere thats checked for null.
    /// </summary>
    public class DummyProgressTracker : IProgressTracker
    {
        // used for cancellation
        protected CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        public CancellationTokenSource CancellationSource { get { return _cancellationTokenSource; } }
        
        Func<bool> _shouldCancel = null;

        #region Initialization

        public DummyProgressTracker(Func<bool> shouldCancel = null)
        {
            _shouldCancel = shouldCancel;
        }
        #endregion

        protected void CheckCancel()
        {
            if (_shouldCancel != null && _shouldCancel())
                throw new OperationCanceledException();
        }

        #region IProgressTracker Members
        public void AddDone(int items)
        {
            CheckCancel();
        }

        public void AddWork(int items)
        {
            CheckCancel();
        }

        public IProgressTracker NewChild(string operation, double weight)
        {
            CheckCancel();
            return new DummyProgressTracker(_shouldCancel) { _cancellationTokenSource = this._cancellationTokenSource };
        }

        public void SetProgress(double frac)
        {
            CheckCancel();
        }
        #endregion
    }
    
    /// <summary>
    /// Using the FX4 Parallel.ForEach, and the system indexed for(i) loop with Parallel.For, we have an easier way to hook into the tracker, since the Parallel.Foo versions both do not return until all the items have been processed, allowing us to incomplex the progress tracking logic.
    /// </summary>
    public static class ProgressTrackerExtensions
    {
        /// <summary>
        /// Tracker.ParallelForEach(list, item => {item.Work();})
        /// </summary>
        public static ParallelLoopResult ParallelForEach<TSource>(this IProgressTracker tracker, IEnumerable<TSource> source, Action<TSource> body, double weight = 1, string operation = "")
        {
            ParallelOptions options = new ParallelOptions
            {
                CancellationToken = tracker.CancellationSource.Token
            };

            IProgressTracker parallelTracker = tracker.NewChild(operation, weight);
            // Count() enumerates the source once more before the loop, so a one-shot sequence
            // would come up empty in Parallel.ForEach.
            parallelTracker.AddWork(source.Count());

            return Parallel.ForEach(source, options, (item) =>
            {
                // The body runs before the cancel check, so cancellation is seen only after an
                // item finishes and the token is not passed to body.
                body(item);
                try
                {
                    parallelTracker.AddDone(1);
                }
                catch (OperationCanceledException)
                {
                    // Turns the tracker's cancel into a token cancel, so Parallel.ForEach stops
                    // scheduling and throws OperationCanceledException to the caller.
                    parallelTracker.CancellationSource.Cancel(throwOnFirstException: true);
                }
            });
        }

        /// <summary>
        /// Tracker.ParallelFor(0, list.Length, i => {list[i].Work();})
        /// </summary>
        public static ParallelLoopResult ParallelFor(this IProgressTracker tracker, int fromInclusive, int toExclusive, Action<int> body, double weight = 1, string operation = "")
        {
            ParallelOptions options = new ParallelOptions
            {
                CancellationToken = tracker.CancellationSource.Token
            };
            IProgressTracker parallelTracker = tracker.NewChild(operation, weight);
            // Taken as the number of iterations; a range with toExclusive at or below
            // fromInclusive adds no work or negative work.
            parallelTracker.AddWork(toExclusive - fromInclusive);

            return Parallel.For(fromInclusive, toExclusive, options, (item) =>
            {
                body(item);
                try
                {
                    parallelTracker.AddDone(1);
                }
                catch (OperationCanceledException)
                {
                    parallelTracker.CancellationSource.Cancel(throwOnFirstException: true);
                }
            });
        }
    }
}
