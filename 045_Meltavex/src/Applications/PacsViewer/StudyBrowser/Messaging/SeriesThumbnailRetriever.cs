/*
 * Supplies series thumbnails for a study when the study browser or patient history asks for them.
 * The handler wraps a BrowserStudyModel in SeriesImagesCallbacks, or accepts a given one, takes a
 * request ID and runs GetSeriesThumbnails on a pool task. The worker clears the shown thumbnails
 * and reads the study's series in a sorted order. For each image series it takes a 120x120 PNG
 * from a static cache keyed by series UID, or requests one from IGraphicProvider and caches it,
 * then reports it through the callbacks. IsLatestRequest is rechecked before each step so a
 * superseded request stops early, and every run that passes the data-source check ends with
 * CleanCache removing entries older than 15 minutes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.SeriesImages;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using App = Meltavex.Pacs.PacsViewer.App;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    public static class SeriesThumbnailRetriever
    {
        /// <summary>
        /// Pairs request IDs from the handler with checks in the worker, per callback Context.
        /// </summary>
        private static readonly RetrieverLocking _LockHelper = new RetrieverLocking();

        /// <summary>
        /// Guards every read and write of _ThumbNailCache, which tasks for different requests reach
        /// concurrently.
        /// </summary>
        private static readonly object _thumbnailLock = new object();
        /// <summary>
        /// Keyed by series UID and shared across studies and requests; entries live until
        /// CleanCache finds them older than 15 minutes.
        /// </summary>
        private static readonly Dictionary<string, SeriesThumbnail> _ThumbNailCache = new Dictionary<string, SeriesThumbnail>();
        /// <summary>
        /// Static and reset for each series, so it is shared by all running tasks; it becomes true
        /// only after NotifyRetrieving, and the per-series catch sends RetrievalFailed only when it
        /// is true.
        /// </summary>
        private static bool _sentRetrievingMessage;

        public static void RegisterForMessages()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.RequestSeriesThumbnails, OnSeriesThumbnailsRequested);
            PatientHistoryOutgoingMediator.Instance.Register(PatientHistoryOutgoingMessages.ThumbnailsRequested, OnSeriesThumbnailsRequested);
        }

        /// <summary>
        /// A BrowserStudyModel gets callbacks routed to StudyBrowserIncomingMediator with context
        /// 1; an object of any other type is ignored.
        /// </summary>
        private static void OnSeriesThumbnailsRequested(object obj)
        {
            var seriesImagesCallback = obj as SeriesImagesCallbacks;

            if (obj is BrowserStudyModel study)
            {
                seriesImagesCallback = new SeriesImagesCallbacks
                {
                    Context = 1,
                    Study = study,
                    ClearThumbnails = results => { StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.NotifyStudyThumbnailChanged, results); },
                    NotifyRetrieving = results => { StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.NotifyStudyThumbnailRetrieving, results); },
                    ThumbnailAvailable = results => { StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ThumbnailAvailable, results); },
                    RetrievalFailed = results => { StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.NotifyStudyThumbnailRetrievalFailed, results); }
                };
            }
            if (seriesImagesCallback != null)
            {
                // Taken on the calling thread so IDs follow message order.
                var requestID = _LockHelper.GenerateRequest(seriesImagesCallback.Context);

                Task.Factory.StartNew(() => { GetSeriesThumbnails(seriesImagesCallback, requestID); });
            }
        }

        private static void GetSeriesThumbnails(SeriesImagesCallbacks seriesImagesCallback, uint requestID)
        {
            var study = seriesImagesCallback.Study;
            var context = seriesImagesCallback.Context;
            // Looked up through App.Instance directly, not DataSourcesHelper; a missing source
            // returns before the try, so no callbacks and no CleanCache.
            var dataSource = App.Instance.DataSources.FindByName(study.Datasource);
            if (dataSource == null)
            {
                return;
            }
            try
            {
                // Sent before the first latest-request check, so even a request already superseded
                // clears the thumbnails.
                seriesImagesCallback.ClearThumbnails(null);

                if (!_LockHelper.IsLatestRequest(context, requestID))
                {
                    return;
                }

                var options = new DatasetGraphicOptions
                {
                    Format = DatasetGraphicFormat.Png,
                    Height = 120,
                    Width = 120
                };

                // Sorting by length before value puts numeric IDs in numeric order: "9", "10",
                // "11" rather than "10", "11", "9".
                var seriesInfos = dataSource.PatientData.ReadSeriesForStudy(study.StudyUID)
                    .Select(info => info.ToBrowserSeriesModel())
                    .OrderBy(x => x.SeriesID.Length)
                    .ThenBy(y => y.SeriesID);
                var grapicProvider = dataSource.GetMeltavexServiceInterface<IGraphicProvider>();
                foreach (var info in seriesInfos)
                {
                    if (!_LockHelper.IsLatestRequest(context, requestID))
                    {
                        return;
                    }
                    // Only image series get thumbnails; all other types are skipped without any
                    // callback.
                    if (info.Type == BrowserSeriesModel.DatasetType.Image)
                    {
                        SeriesThumbnail thumbnail = null;
                        try
                        {
                            _sentRetrievingMessage = false;

                            var containsKey = false;
                            lock (_thumbnailLock)
                            {
                                containsKey = _ThumbNailCache.ContainsKey(info.SeriesUid);
                            }
                            if (containsKey)
                            {
                                lock (_thumbnailLock)
                                {
                                    thumbnail = _ThumbNailCache[info.SeriesUid];
                                }
                            }
                            else
                            {
                                if (!_LockHelper.IsLatestRequest(context, requestID))
                                {
                                    return;
                                }
                                // Sent once for each series that misses the cache; cache hits
                                // deliver without it.
                                seriesImagesCallback.NotifyRetrieving(study);
                                _sentRetrievingMessage = true;

                                if (!_LockHelper.IsLatestRequest(context, requestID))
                                {
                                    return;
                                }
                                // A null reply leaves thumbnail null: nothing is cached, and
                                // ThumbnailAvailable below still receives null.
                                var reply = grapicProvider.CreateSeriesGraphic(info.SeriesUid, options);
                                if (reply != null)
                                {
                                    // The stream is stored in the cache, so every later cache hit
                                    // for this series returns this same stream object.
                                    var image = new MemoryStream(reply, 0, reply.Length)
                                    {
                                        Position = 0
                                    };
                                    thumbnail = new SeriesThumbnail
                                    {
                                        ImageMemoryStream = image,
                                        WhenRetrieved = DateTime.Now,
                                        SeriesModel = new BrowserSeriesModel
                                        {
                                            Description = info.Description,
                                            StudyUid = study.StudyUID,
                                            SeriesUid = info.SeriesUid,
                                            SeriesID = info.SeriesID,
                                            Modality = info.Modality,
                                            ID = info.ID,
                                            IsKeyImages = info.IsKeyImages,
                                            ImageCount = info.ImageCount
                                        }
                                    };
                                    lock (_thumbnailLock)
                                    {
                                        _ThumbNailCache[info.SeriesUid] = thumbnail;
                                    }
                                }
                            }
                            if (!_LockHelper.IsLatestRequest(context, requestID))
                            {
                                return;
                            }
                            // Reached for cache hits and misses alike, with a null thumbnail when
                            // the provider returned nothing.
                            seriesImagesCallback.ThumbnailAvailable(thumbnail);
                        }
                        catch (Exception)
                        {
                            //Send error to the Study Browser
                            if (_sentRetrievingMessage)
                            {
                                // A failure on one series ends only that series; the loop
                                // continues with the next one.
                                seriesImagesCallback.RetrievalFailed(study);

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                dataSource.Logging.Error("Error obtaining related studies", ex, study.GetLoggingContext());
            }
            finally
            {
                // Runs after early returns and errors too, so expiry is checked at the end of each
                // request.
                CleanCache();
            }
        }

        /// <summary>
        /// Removes entries whose age is strictly over 15 minutes: one made at 10:00 is kept at
        /// 10:15 and removed at 10:16. The keys are copied with ToList first because removing from
        /// a Dictionary while enumerating it throws.
        /// </summary>
        private static void CleanCache()
        {
            var now = DateTime.Now;
            lock (_thumbnailLock)
            {
                foreach (var item in _ThumbNailCache.Where(pair => (now - pair.Value.WhenRetrieved) > TimeSpan.FromMinutes(15)).Select(pair => pair.Key).ToList())
                {
                    _ThumbNailCache.Remove(item);
                }
            }
        }
    }
}
