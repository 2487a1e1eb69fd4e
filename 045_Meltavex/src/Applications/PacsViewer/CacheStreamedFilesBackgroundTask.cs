/*
 * Saves queued DICOM images on a background thread so that QueueImage returns at once. QueueImage
 * appends under a lock and signals an auto-reset event. Work waits on that event or the inherited
 * exit event, then drains the queue one image at a time.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Applications.PacsViewer
{
    public class CacheStreamedFilesBackgroundTask : BackgroundTask
    {
        /// <summary>
        /// Several QueueImage calls before the worker wakes collapse into one signal, so Work
        /// drains until the queue is empty.
        /// </summary>
        private AutoResetEvent newImageEvent = new AutoResetEvent(false);
        private ArrayList queue = new ArrayList();


        public CacheStreamedFilesBackgroundTask() : base("CacheStreamedFilesBackgroundTask")
        {
        }


        public void QueueImage(DicomImage image)
        {
            lock (queue)
            {
                queue.Add(image);
            }
            newImageEvent.Set();
        }


        /// <summary>
        /// Actual work done on background thread.
        /// </summary>
        protected override void Work()
        {
            WaitHandle[] handles = new WaitHandle[] { exitEvent, newImageEvent };
            // exitEvent is first in the array, so a Stop ends the loop and a new-image signal
            // keeps it going.
            while (WaitHandle.WaitAny(handles) != 0)
            {
                // This read is only a hint; it is refreshed under the lock after each removal.
                int count = queue.Count;
                while (count > 0)
                {
                    // Polled between images so that Stop takes effect in the middle of a drain.
                    if (exitEvent.WaitOne(0, false))
                    {
                        break;
                    }
                    DicomImage image = null;
                    lock (queue)
                    {
                        if (queue.Count > 0)
                        {
                            image = (DicomImage)queue[0];
                            queue.RemoveAt(0);
                        }
                        count = queue.Count;
                    }
                    if (image == null)
                    {
                        continue;
                    }
                    try
                    {
                        image.Save();
                    }
                    catch (Exception ex)
                    {
                        OnErrorOccurred(Strings.R_CacheStreamedFilesBackgroundTask0001, ex);
                        lock (queue)
                        {
                            // A failed image goes to the back of the queue and is retried after
                            // the others.
                            queue.Add(image);
                            count = queue.Count;
                            Thread.Sleep(100);
                        }
                    }
                }
            }
        }
    }
}
