/*
 * Caches one PresentationStateManager per study UID so that presentation state files are fetched
 * and wrapped only once while a study stays in use. On a miss, GetPresentationStateManager pulls
 * the files through the retriever delegate given to the constructor and stores a new manager. It
 * also stamps the access time on every hit. A timer started in the constructor fires every minute
 * and drops entries whose stamp is more than a minute old. Both paths share the dictionary under a
 * lock on that dictionary, because the timer callback runs on a separate thread.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class PresentationStateManagerCache
    {
        private Dictionary<string, PSCache> _psManagerCache = new Dictionary<string, PSCache>();

        private System.Timers.Timer _expirationTimer = new System.Timers.Timer();

        private PRRetrieverDelegate _getPRDicomFiles;

        public PresentationStateManagerCache(PRRetrieverDelegate getPRDicomFiles)
        {
            _getPRDicomFiles = getPRDicomFiles;
            // With a 60-second tick and a one-minute age limit, an entry last read at 0:00 can
            // survive until about 2:00, since the tick at 1:00 may see an age just under a minute.
            _expirationTimer.Interval = 60 * 1000;
            _expirationTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerElapsed);
            _expirationTimer.Start();
        }

        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (_psManagerCache)
            {
                List<string> keysToRemove = new List<string>();
                // Keys are gathered first and removed in a second loop, because removing from a
                // Dictionary while enumerating it throws.
                foreach (string key in _psManagerCache.Keys)
                {
                    if ((DateTime.Now - _psManagerCache[key].AccessedTime) > (new TimeSpan(0, 1, 0)))
                    {
                        keysToRemove.Add(key);
                    }
                }

                foreach (string key in keysToRemove)
                {
                    _psManagerCache.Remove(key);
                }
            }
        }

        public PresentationStateManager GetPresentationStateManager(string studyUID)
        {
            lock (_psManagerCache)
            {
                if (_psManagerCache.ContainsKey(studyUID))
                {
                    _psManagerCache[studyUID].AccessedTime = DateTime.Now;
                    return _psManagerCache[studyUID].PSManager;
                }
            }

            // The retriever runs outside the lock, so a slow fetch does not block other studies or
            // the expiry timer.
            List<DicomFile> psFilesUsed = new List<DicomFile>();
            if (_getPRDicomFiles != null)
            {
                foreach (DicomFile prFile in _getPRDicomFiles(studyUID))
                {
                    psFilesUsed.Add(prFile);
                }
            } 

            lock (_psManagerCache)
            {
                // A second thread may have added the same study while this one was fetching. The
                // first stored manager wins and is returned, and this thread's files are
                // discarded.
                if (!_psManagerCache.ContainsKey(studyUID))
                {
                    var psManager = new PresentationStateManager(psFilesUsed, CreateDicomFile);
                    _psManagerCache.Add(studyUID, new PSCache { PSManager = psManager, AccessedTime = DateTime.Now });
                }
                return _psManagerCache[studyUID].PSManager;
            }
        }

        private DicomFile CreateDicomFile(AbstractSyntax sopClass)
        {
            return null;
        }

        private class PSCache
        {
            public PresentationStateManager PSManager;

            public DateTime AccessedTime;
        }

        public delegate IEnumerable<DicomFile> PRRetrieverDelegate(string uid);
    }
}
