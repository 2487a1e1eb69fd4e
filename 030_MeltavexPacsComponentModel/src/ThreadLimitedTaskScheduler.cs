using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace Meltavex.Pacs.ComponentModel
{
    /// <summary>
    /// Allows lower-level threads to an application to be separated
    /// so that a slow-performing thread doesn't limit all other 
    /// tasks.
    /// 
    /// http://blogs.msdn.com/b/pfxteam/archive/2010/09/14/10059616.aspx
    /// </summary>
    public sealed class ThreadLimitedTaskScheduler : TaskScheduler
    {
        // The list of tasks to be executed  
        private BlockingCollection<Task> _tasks;

        /// <summary>
        /// Default and Concurrent use BlockingCollection's own backing queue, so they behave like Queue;
        /// Stack runs the newest task first.
        /// </summary>
        public enum CollectionType
        {
            Default,
            Queue,
            Stack,
            Concurrent
        }

        Thread[] _threads;

        /// <summary>
        /// Threads start immediately and block waiting for tasks; zero threads means queued tasks
        /// never run.
        /// </summary>
        public ThreadLimitedTaskScheduler(uint numThreads, CollectionType type = CollectionType.Default)
        {
            switch (type)
            {
                case CollectionType.Queue:
                    _tasks = new BlockingCollection<Task>(new ConcurrentQueue<Task>());
                    break;
                case CollectionType.Stack:
                    _tasks = new BlockingCollection<Task>(new ConcurrentStack<Task>());
                    break;
                default:
                    _tasks = new BlockingCollection<Task>();
                    break;
            }
            IterateStart(numThreads);
        }

        public void Dispose()
        {
            // Ending adding lets each worker's consuming loop finish once remaining tasks drain,
            // so the joins below return.
            _tasks.CompleteAdding();
            // After this, QueueTask and GetScheduledTasks throw NullReferenceException.
            _tasks = null;

            foreach (Thread t in _threads)
                t.Join();
        }

        // For Debugging/Diagnostic purposes only  
        public override int MaximumConcurrencyLevel
        {
            get { return _threads.Length; }
        }

        // Queues a task to the scheduler.  
        protected override void QueueTask(Task task)
        {
            _tasks.Add(task);
        }


        // For debugging/diagnostic purpose only  
        protected override IEnumerable<Task> GetScheduledTasks()
        {
            // If we've support want to support a debugger, this is the point at 
            // which the blocking collection would need to be disabled for additions
            // and the tasks would be returned from the underlying data store.
            return _tasks.ToArray();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            bool ret = false;


            // If this thread isn't already processing a task, we don't support inlining  
            if (_threads.Contains(Thread.CurrentThread))
            {
                ret = TryExecuteTask(task);
            }
            return ret;
        }

        void IterateStart(uint n)
        {
            _threads = new Thread[n];

            for (int i = 0; i < _threads.Length; i++)
            {
                _threads[i] = new Thread(IterateExecution);
                // Background threads do not keep the process alive if Dispose is never called.
                _threads[i].IsBackground = true;
                _threads[i].Start();
            }
        }

        void IterateExecution()
        {
            foreach (var t in _tasks.GetConsumingEnumerable())
                TryExecuteTask(t);
        }
    }
}
