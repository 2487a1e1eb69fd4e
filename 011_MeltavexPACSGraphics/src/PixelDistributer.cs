/*
 * Sends two notifications to subscribers: one that carries a pixel source when it becomes ready,
 * and one that says pixel delivery has finished. The add and remove accessors of both events swap
 * the backing delegate in a compare-and-exchange loop, so subscriptions made at the same time from
 * several threads are not lost. Callers use SendPixelSourceReady and SendPixelsDone, which build
 * the event arguments and pass them through the protected virtual On methods, where subclasses can
 * hook in. The instance also carries an orientation, created in the constructor, and a region that
 * stays null until it is assigned.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Meltavex.PACS.Graphics
{
    public class PixelDistributer
    {
        /// <summary>
        /// Backing multicast delegate for PixelSourceReady; it is null while nothing is subscribed.
        /// </summary>
        EventHandler<PixelSourceArgs> PixelSourceReadyEvent;

        public event EventHandler<PixelSourceArgs> PixelSourceReady
        {
            add
            {
                // Takes a snapshot and builds the combined delegate from it. If another thread
                // replaced the field in the meantime, CompareExchange returns that newer value,
                // and the loop retries with it until the swap succeeds against an unchanged field.
                EventHandler<PixelSourceArgs> prev = PixelSourceReadyEvent;
				EventHandler<PixelSourceArgs> comp;
                do
                {
					comp = prev;
                    EventHandler<PixelSourceArgs> value2 = (EventHandler<PixelSourceArgs>)Delegate.Combine(comp, value);
                    prev = Interlocked.CompareExchange(ref PixelSourceReadyEvent, value2, comp);
                }
				while (prev != comp);
            }
            remove
            {
                EventHandler<PixelSourceArgs> prev = PixelSourceReadyEvent;
				EventHandler<PixelSourceArgs> comp;
                do
                {
					comp = prev;
                    // Delegate.Remove gives null once the last handler is removed. Removing a
                    // handler that was never added leaves the list as it was.
                    EventHandler<PixelSourceArgs> value2 = (EventHandler<PixelSourceArgs>)Delegate.Remove(comp, value);
                    prev = Interlocked.CompareExchange(ref PixelSourceReadyEvent, value2, comp);
                }
				while (prev != comp);
            }
        }

        EventHandler PixelsDoneEvent;

        public event EventHandler PixelsDone
        {
            add
            {
                // Same lock-free retry pattern as PixelSourceReady, applied to the PixelsDone
                // delegate.
                EventHandler prev = PixelsDoneEvent;
				EventHandler comp;
                do
                {
					comp = prev;
                    EventHandler value2 = (EventHandler)Delegate.Combine(comp, value);
                    prev = Interlocked.CompareExchange(ref PixelsDoneEvent, value2, comp);
                }
				while (prev != comp);
            }
            remove
            {
                EventHandler prev = PixelsDoneEvent;
				EventHandler comp;
                do
                {
					comp = prev;
                    EventHandler value2 = (EventHandler)Delegate.Remove(comp, value);
                    prev = Interlocked.CompareExchange(ref PixelsDoneEvent, value2, comp);
                }
				while (prev != comp);
            }
        }

        #region fields

        PixelOrientation _pixelOrientation;
        PixelRegion _pixelRegion;

        #endregion

        #region ctor

        public PixelDistributer()
        {
            // Only the orientation gets a default here; PixelRegion stays null until a caller sets
            // it.
            PixelOrientation = new PixelOrientation();
        }

        #endregion

        #region properties

        public PixelOrientation PixelOrientation
        {
            get { return _pixelOrientation; }
            set { _pixelOrientation = value; }
        }

        public PixelRegion PixelRegion
        {
            get { return _pixelRegion; }
            set { _pixelRegion = value; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Handlers run synchronously on the calling thread, in the order they subscribed.
        /// </summary>
        protected virtual void OnPixelSourceReady(PixelSourceArgs e)
        {
            if (PixelSourceReadyEvent != null)
            {
                PixelSourceReadyEvent(this, e);
            }
        }

        /// <summary>
        /// Wraps the source in PixelSourceArgs so handlers read it from e.PixelSource.
        /// </summary>
        public void SendPixelSourceReady(IPixelSource pixelSource)
        {
            OnPixelSourceReady(new PixelSourceArgs(pixelSource));
        }

        protected virtual void OnPixelsDone(System.EventArgs e)
        {
            if (PixelsDoneEvent != null)
            {
                PixelsDoneEvent(this, e);
            }
        }

        /// <summary>
        /// Carries no data; subscribers learn only that the sequence has ended.
        /// </summary>
        public void SendPixelsDone()
        {
            OnPixelsDone(new System.EventArgs());
        }

        #endregion
    }
}
