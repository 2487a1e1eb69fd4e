using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Items are not handed out automatically; each tick raises RequestDequeue and listeners must
    /// call Dequeue themselves.
    /// </summary>
    public class TimedQueue<T>
    {
        //events
        public delegate void RequestDequeueDelegate();

        //fields
        private Timer _timer = new Timer();
        private Queue<T> _queue;



        public TimedQueue(int queueTime)
        {
            _queue = new Queue<T>();
            SetupTimer(queueTime);
        }

        public TimedQueue(int queueTime, IEnumerable<T> collection)
        {
            _queue = new Queue<T>(collection);
            SetupTimer(queueTime);
        }

        public TimedQueue(int queueTime, int capacity)
        {
            _queue = new Queue<T>(capacity);
            SetupTimer(queueTime);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _queue.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// removes the current queue
        /// </summary>
        public void Clear()
        {
            _queue.Clear();
        }

        /// <summary>
        /// returns true if object is queued
        /// </summary>
        /// <param name="item">object being looked for</param>
        /// <returns></returns>
        public bool Contains(T item)
        {
            return _queue.Contains(item);
        }

        /// <summary>
        /// removes the first object of the queue and returns it
        /// </summary>
        /// <returns></returns>
        public T Dequeue()
        {
            // Throws InvalidOperationException on an empty queue; the timer keeps running in that
            // case.
            T result = _queue.Dequeue();
            // Stops the timer once the last item is taken, so ticks stop when nothing is waiting;
            // Clear does not stop it.
            if(_queue.Count==0)
            {
                _timer.Stop();
            }
            return result;
        }

        /// <summary>
        /// enqueues an item and starts the timer if its not already ticking
        /// </summary>
        /// <param name="item"></param>
        public void Enqueue(T item)
        {
            _queue.Enqueue(item);

            // Only the first enqueue into an idle timer starts it, so adding items never restarts
            // the interval.
            if(!_timer.Enabled)
            {
                _timer.Start();
            }
        }

        /// <summary>
        /// returns the item from the front of the queue
        /// </summary>
        /// <returns>the item</returns>
        public T Peek()
        {
            return _queue.Peek();
        }

        /// <summary>
        /// returns number of items queued
        /// </summary>
        public int Count
        {
            get { return _queue.Count; }
        }

        private void TimesUp(object o, EventArgs args)
        {
            // Ticks on an empty queue or with no listener are ignored; a listener that never
            // dequeues gets asked again every interval.
            if (_queue.Count > 0 && RequestDequeue != null)
            {
                RequestDequeue();
            }
        }

        /// <summary>
        /// requests dequeue
        /// </summary>
        public event RequestDequeueDelegate RequestDequeue;

        private void SetupTimer(int queueTime)
        {
            // The interval is in milliseconds and must be positive, e.g. 500 raises a request
            // about twice a second. A Windows Forms timer ticks on the UI thread.
            _timer.Interval = queueTime;
            _timer.Tick += TimesUp;
        }
    }
}
