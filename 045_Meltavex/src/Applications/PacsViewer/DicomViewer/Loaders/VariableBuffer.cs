/*
 * Preloads DicomViewLoader frames on a low-priority background thread into a queue that Next
 * drains in playback order. Callers set Data and PlaybackMode, call Start, then take frames with
 * Next. Setting either property or calling Reset stops the thread and clears the queue, so Start
 * is needed again afterwards. Each loader pass runs LoadFromBuffer, which loads the frame at a
 * fractional index, enqueues it, may enlarge the target size, and advances the index through
 * CalculateNextQueueIndex. _queueLock guards the queue, and the loader reads the frame source and
 * index under _bufferLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using System.Diagnostics;
using Meltavex.Common.DicomData;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Loaders
{
    public class VariableBuffer : IDisposable
    {
        public delegate void BufferFilledDelegate();
        public delegate void LoadStoppedDelegate();

        /// <summary>
        /// Raised on the loader thread the first time the queue reaches its target size after Reset
        /// or a resetting SetQueueIndex.
        /// </summary>
        public event BufferFilledDelegate BufferFilled;
        /// <summary>
        /// Raised on the loader thread at most once per thread run, when summed load time passes
        /// 2000 ms before the queue has filled.
        /// </summary>
        public event BufferFilledDelegate SlowBufferLoadNotification;

        private Thread _loadThread;
        private bool _isDisposed;
        private ManualResetEvent _exitEvent = new ManualResetEvent(false);
        private object _queueLock = new object();
        private object _bufferLock = new object();
        private bool _signaledBufferFilled;
        private Queue<DicomViewLoader> _queue;
        /// <summary>
        /// Target queue length. It starts at bufferSize and can only grow, in LoadFromBuffer.
        /// </summary>
        private int _queueSize;
        /// <summary>
        /// Fractional position of the next frame to load, rounded when used. With Increment 2.0,
        /// every other frame is loaded.
        /// </summary>
        private float _itemToQueueIndex;
        private CinePlaybackSequencing _playbackMode;
        /// <summary>
        /// Set and cleared only by Sweeping, but it negates the increment in every mode. Reset
        /// leaves it as it is.
        /// </summary>
        private bool _inReverse;
        private ICineable _itemsToBuffer;
        private float _increment;

        /// <summary>
        /// Create a new independent variable buffer
        /// </summary>
        /// <param name="bufferSize">The initial size of the buffer.
        ///     Larger buffers consume more memory, but offer a larger run ahead distance that can be
        ///     traversed withouth loader thread intervention.</param>
        public VariableBuffer(int bufferSize)
        {
            _queueSize = bufferSize;
            _queue = new Queue<DicomViewLoader>(_queueSize);
            _itemsToBuffer = null;

            _itemToQueueIndex = 0;
            Increment = 1.0f;
        }

        public float Increment { get { return _increment; } set { _increment = value; } }

        public ICineable Data
        {
            set
            {
                // The thread is stopped and the queue cleared before the source changes. A null
                // value keeps the previous source.
                CheckState();
                Reset();
                lock (_bufferLock) if (value != null) _itemsToBuffer = value;
            }
        }

        public CinePlaybackSequencing PlaybackMode
        {
            get { return _playbackMode; }
            set { _playbackMode = value; Reset(); }
        }

        public void Start()
        {
            CheckState();
            // A running loader is left alone. The exit event is cleared first so the new thread's
            // wait does not return at once.
            if (_loadThread == null)
            {
                _exitEvent.Reset();
                _loadThread = new Thread(Loader);
                _loadThread.Name = "Buffer loader";
                _loadThread.Priority = ThreadPriority.Lowest;
                _loadThread.IsBackground = true;
                _loadThread.Start();
            }
        }

        public void Stop()
        {
            CheckState();
            if (_loadThread != null)
            {
                _exitEvent.Set();
                // The loader gets up to 10 seconds to notice the exit event and finish its current
                // Load before it is aborted.
                if (!_loadThread.Join(10000))
                {
                    _loadThread.Abort();
                    _loadThread.Join();
                }
            }
            _loadThread = null;
        }

        public DicomViewLoader Next()
        {
            CheckState();
            lock (_queueLock)
            {
                // Returns null when nothing is buffered yet, rather than waiting.
                if (_queue.Count > 0)
                    return _queue.Dequeue();
            }
            return null;
        }

        public void Reset()
        {
            CheckState();
            // Stopping first keeps the old thread from enqueueing a frame for the old position
            // after the clear.
            Stop();
            lock (_queueLock)
            {
                _queue.Clear();
                _itemToQueueIndex = 0;
            }
            _signaledBufferFilled = false;
        }

        public void SetQueueIndex(int index, bool resetqueue)
        {
            CheckState();
            // Accepts 0 through the frame count inclusive. Data must already be set.
            if (index < 0 || index > _itemsToBuffer.GetFramesToLoad().Count)
            {
                throw new IndexOutOfRangeException("index");
            }

            lock (_queueLock)
            {
                // Without resetqueue, frames already queued are served before those from the new
                // index.
                if (resetqueue)
                {
                    _queue.Clear();
                    _signaledBufferFilled = false;
                }
            }
            lock (_bufferLock) _itemToQueueIndex = index;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    Stop();
                    _queue.Clear();
                }
            }
            _isDisposed = true;
        }
        #endregion

        private void Loader()
        {
            bool slowNotificationSignaled = false;
            long totalLoadTime = 0;
            // Starting at 20 ms means the first wait is max(0 - 20, 1) = 1 ms.
            long lastLoadTime = 20;
            try
            {
                bool bufferFilled = false;
                int nextSleepTimeMilliseconds = 0;
                // Each wait is the sleep target minus the last load time, but at least 1 ms. A 3
                // ms load with a 5 ms target waits 2 ms. Setting the exit event ends the loop.
                while (!_exitEvent.WaitOne((int) Math.Max(nextSleepTimeMilliseconds - lastLoadTime, 1)))
                {
                    lastLoadTime = LoadFromBuffer(this, out bufferFilled);                    
                    totalLoadTime += lastLoadTime;
                    if (!bufferFilled && totalLoadTime > 2000 && !slowNotificationSignaled)
                    {
                        if (SlowBufferLoadNotification != null)
                            SlowBufferLoadNotification();
                        slowNotificationSignaled = true;
                    }

                    if (bufferFilled)
                        nextSleepTimeMilliseconds = 5;          //this is just a guess at how fast frames are getting consumed,
                                                                //since the queue is full.
                }
            }
            catch (ThreadAbortException)
            {
                //Swallow, this is a normal part of the exit process, and not actually an exception
            }
        }

        /// <summary>
        /// Performs one step. If the queue is full it reports that; otherwise it loads one frame,
        /// enqueues it and advances the index. It returns the milliseconds spent in Load, or 0 when
        /// nothing was loaded.
        /// </summary>
        private long LoadFromBuffer(VariableBuffer buffer, out bool bufferLoaded)
        {
            Stopwatch timer = new Stopwatch();
            List<DicomViewLoader> framesToLoad;
            bool wasQueueNotFilled = false;
            int queueFilledAmount = 0;
            DicomViewLoader frameToLoad = null;
            bufferLoaded = false;

            if (buffer != null)
            {
                lock (buffer._bufferLock)
                {
                    framesToLoad = buffer._itemsToBuffer.GetFramesToLoad();
                }

                //Determine the current state of the buffer and available frames to load
                lock (buffer._queueLock)
                {
                    wasQueueNotFilled = buffer._queue.Count < buffer._queueSize;
                    queueFilledAmount = buffer._queue.Count;
                }

                //Buffer is filled
                if (queueFilledAmount >= buffer._queueSize)
                {
                    // The flag keeps BufferFilled to one call until Reset or SetQueueIndex clears
                    // it.
                    if (!buffer._signaledBufferFilled && buffer.BufferFilled != null)
                    {
                        buffer.BufferFilled();
                        buffer._signaledBufferFilled = true;
                    }

                    bufferLoaded = true;
                }

                if (wasQueueNotFilled)
                {
                    lock (buffer._bufferLock)
                    {
                        // A rounded index at or past the end of the list loads nothing, but the
                        // index still advances below.
                        if (framesToLoad.Count > 0 && Math.Round(buffer._itemToQueueIndex) < framesToLoad.Count)
                            frameToLoad = framesToLoad[(int) Math.Round(buffer._itemToQueueIndex)];
                    }
                    if (frameToLoad != null)
                    {
                        timer.Start();
                        // Load runs outside both locks so Next and SetQueueIndex are not blocked
                        // by a slow frame.
                        frameToLoad.Load();
                        timer.Stop();
                        lock (buffer._queueLock)
                            buffer._queue.Enqueue(frameToLoad);

                        float elapsed = timer.ElapsedMilliseconds;
                        // Compares playback time at 30 frames per second with the projected load
                        // time. With 300 frames, 50 ms per load and Increment 1: expected is
                        // 10000, load total is 15000, remaining is 5000, and the new size is
                        // round(5000/50) = 100. The size grows only if 100 exceeds it.
                        float expected = 1000.0f*framesToLoad.Count/(buffer.Increment*30.0f);
                        float timeRemaining = framesToLoad.Count*elapsed - expected;
                        if (timeRemaining > 0.0f)
                        {
                            int newQueueSize = (int) Math.Round(timeRemaining/(elapsed* buffer.Increment));
                            if (newQueueSize > buffer._queueSize)
                            {
                                buffer._queueSize = newQueueSize;
                            }
                        }
                    }

                    lock (buffer._bufferLock)
                    {
                        // The index advances after every non-full pass, whether or not a frame was
                        // loaded.
                        buffer._itemToQueueIndex = CalculateNextQueueIndex(buffer._itemToQueueIndex, buffer.Increment, framesToLoad.Count);
                    }
                }
            }
            return timer.ElapsedMilliseconds;
        }

        /// <summary>
        /// Steps the index by increment, negated while sweeping backward, then applies the mode's
        /// end rule against maxValue, the frame count.
        /// </summary>
        private float CalculateNextQueueIndex(float currentIndex, float increment, int maxValue)
        {
            float nextIndex = currentIndex;
            if (_inReverse)
            {
                increment = -increment;
            }
            switch (_playbackMode)
            {
                case CinePlaybackSequencing.Looping:
                    {
                        // With 10 frames, Looping turns 9 + 1 into 0, and in reverse turns 0 - 1
                        // into 9.
                        nextIndex = currentIndex + increment;
                        // Looping wraps past the end back to 0, and below 0 to the last frame.
                        if (Math.Round(nextIndex) >= maxValue)
                        {
                            nextIndex = 0;
                        }
                        if (Math.Round(nextIndex) < 0)
                        {
                            nextIndex = maxValue - 1;
                        }
                        break;
                    }
                case CinePlaybackSequencing.Stop:
                    {
                        nextIndex = currentIndex + increment;
                        // Stop mode moves to the last frame only once the rounded index exceeds
                        // maxValue.
                        if (Math.Round(nextIndex) > maxValue)
                        {
                            nextIndex = maxValue - 1;
                        }
                        break;
                    }
                case CinePlaybackSequencing.Sweeping:
                    {
                        // With 10 frames, 9 + 1 flips to reverse at 9, so the next steps give 8, 7
                        // and so on. Going below 0 flips forward at 0.
                        nextIndex = currentIndex + increment;
                        // Sweeping flips direction at each end and pins the index to that end
                        // frame.
                        if (!_inReverse && Math.Round(nextIndex) >= maxValue)
                        {
                            _inReverse = true;
                            nextIndex = maxValue - 1;
                        }
                        else if (Math.Round(nextIndex) < 0)
                        {
                            _inReverse = false;
                            nextIndex = 0;
                        }
                        break;
                    }
            }
            return nextIndex;
        }

        private void CheckState()
        {
            // Public operations call this first, so using the buffer after Dispose throws.
            if (_isDisposed)
                throw new ObjectDisposedException("Buffer<T>");
        }
    }
}
