/*
 * Delivers change notifications from drawing models to listeners, with optional global suspension
 * and a delayed idle follow-up after rapid changes. Fire builds a ChangeSignalArgs and either
 * raises Fired at once or, while any suspension is active, queues this signal once with only its
 * newest args. ResumeEvents replays the queue when the last nested suspension ends. A fire marked
 * rapid also arms a 500 ms WinForms timer that raises a second, non-rapid event once no rapid fire
 * has happened for over 500 ms. The suspension counter, queue and last-rapid time are static, so
 * they are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ChangeSignal
    {
        /// <summary>
        /// Time of the most recent rapid fire from any instance. It is static, so rapid fires on
        /// one signal also hold back the idle event of every other signal.
        /// </summary>
        private static DateTime _lastDelay = DateTime.MinValue;
        protected Timer _timer = new Timer();
        /// <summary>
        /// Pending idle follow-up. A new public Fire clears it, and the timer tick consumes it.
        /// </summary>
        protected ChangeSignalArgs _idleArgs;
        /// <summary>
        /// Each suspended signal appears at most once here, because Fire checks Contains before it
        /// enqueues.
        /// </summary>
        private static Queue<ChangeSignal> _suspendedSignals = new Queue<ChangeSignal>();
        /// <summary>
        /// Nesting depth of suspension. Two SuspendEvents calls need two ResumeEvents calls before
        /// events flow again.
        /// </summary>
        private static int _suspended = 0;
        private static object _suspendLock = new object();
        protected bool _timerSetup;
        /// <summary>
        /// Only the newest args survive a suspension. Earlier fires during the same suspension are
        /// overwritten and never raised.
        /// </summary>
        protected ChangeSignalArgs _suspendedArgs;
        protected IChangeSignalOwner _owner;

        public ChangeSignal(IChangeSignalOwner owner)
            => this._owner = owner;

        public event EventHandler<ChangeSignalArgs> Fired;

        /// <summary>
        /// Each get starts a new suspension, which is meant for a using block; disposing the
        /// returned object resumes.
        /// </summary>
        public static IDisposable SuspendedBlock
        {
            get => new ChangeSignal.SuspendAndResume();
        }

        public static void SuspendEvents()
        {
            lock (ChangeSignal._suspendLock)
                ChangeSignal._suspended++;
        }

        public static bool Suspended
        {
            get
            {
                lock (ChangeSignal._suspendLock)
                    return ChangeSignal._suspended > 0;
            }
        }

        public static void ResumeEvents()
        {
            // Monitor locks are reentrant, so the nested Suspended check and the replayed Fire
            // calls can take the same lock again on this thread.
            lock (ChangeSignal._suspendLock)
            {
                --ChangeSignal._suspended;
                if (ChangeSignal.Suspended)
                    return;
                // Replay happens only when the counter reaches zero. Each queued signal then
                // raises its stored args directly, bypassing the suspension check.
                while (ChangeSignal._suspendedSignals.Count > 0)
                {
                    ChangeSignal changeSignal = ChangeSignal._suspendedSignals.Dequeue();
                    if (changeSignal != null)
                        changeSignal.Fire(changeSignal._suspendedArgs);
                }
            }
        }

        protected virtual void OnFired(ChangeSignalArgs e)
        {
            if (this.Fired == null)
                return;
            this.Fired((object)this, e);
        }

        /// <summary>
        /// Shorthand with no stage, no draw type and no pixel info.
        /// </summary>
        public virtual void Fire(IDrawingContainer drawingContainer = null, bool rapid = false) => this.Fire(drawingContainer, rapid, DrawStage.Stage0_None, DrawType.None);

        public virtual void Fire(IDrawingContainer drawingContainer, bool rapid, DrawStage drawStage, DrawType drawType, PixelInfo pixelInfo = null)
        {
            // A new change replaces any pending idle follow-up. A rapid fire sets a fresh one in
            // the protected Fire.
            this._idleArgs = (ChangeSignalArgs)null;
            // FirstTime is true for the immediate event and false only for the idle follow-up
            // built later.
            ChangeSignalArgs e = new ChangeSignalArgs(drawingContainer, this._owner, true, rapid, drawStage, drawType, pixelInfo);
            lock (ChangeSignal._suspendLock)
            {
                if (ChangeSignal.Suspended)
                {
                    this._suspendedArgs = e;
                    if (ChangeSignal._suspendedSignals.Contains(this))
                        return;
                    ChangeSignal._suspendedSignals.Enqueue(this);
                }
                else
                    this.Fire(e);
            }
        }

        /// <summary>
        /// Example: rapid fires at 0 ms and 300 ms arm the timer once. A tick at 500 ms sees 200 ms
        /// elapsed and waits. A tick at 1000 ms sees 700 ms and raises the idle args with FirstTime
        /// and Rapid both false.
        /// </summary>
        protected virtual void Fire(ChangeSignalArgs e)
        {
            this.OnFired(e);
            if (!e.Rapid)
                return;
            this._idleArgs = new ChangeSignalArgs(e.DrawingContainer, e.Owner, false, false);
            ChangeSignal._lastDelay = DateTime.Now;
            // The tick handler is attached only once. _timerSetup stays true until the tick
            // detaches it.
            if (this._timerSetup)
                return;
            this._timer.Interval = 500;
            this._timer.Tick += new EventHandler(this._timer_Tick);
            this._timer.Start();
            this._timerSetup = true;
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            if ((DateTime.Now - ChangeSignal._lastDelay).TotalMilliseconds <= 500.0)
                return;
            // Detaching the handler and clearing the flag lets the next rapid Fire attach it again
            // and restart the timer.
            this._timer.Tick -= new EventHandler(this._timer_Tick);
            this._timerSetup = false;
            if (this._idleArgs == null)
                return;
            this.OnFired(this._idleArgs);
            this._idleArgs = (ChangeSignalArgs)null;
        }

        private class SuspendAndResume : IDisposable
        {
            private bool _disposed;

            public SuspendAndResume() => ChangeSignal.SuspendEvents();

            /// <summary>
            /// The _disposed guard makes a second Dispose harmless, so one block never decrements
            /// the counter twice.
            /// </summary>
            public void Dispose()
            {
                if (this._disposed)
                    return;
                this._disposed = true;
                ChangeSignal.ResumeEvents();
            }
        }
    }
}
