/*
 * Tracks which images of one study are selected for a teaching file, as a map from series UID to
 * the image UIDs chosen in that series. GetTeachingFileInprogressInfo seeds the map from the
 * datasource's teaching file service. AddRemoveTeachingStudyImage toggles single images and raises
 * TeachingStudyImageDictionaryChanged for each toggle. ImageCount and ContainsSeriesImageUID read
 * the same map, so they reflect whichever of the two last changed it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.PACS.Services;
using Meltavex.Instrumentation;

namespace Meltavex.Applications.PacsViewer.TeachingStudies
{
    public class TeachingStudyImages
    {
        #region Constructors

        StudyDocumentViewModel _study;
        /// <summary>
        /// Created lazily by ImageDictionary and replaced wholesale when in-progress info is
        /// loaded.
        /// </summary>
        Dictionary<string, List<string>> _imageDictionary;

        public TeachingStudyImages(StudyDocumentViewModel study)
        {
            _study = study;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Counts images across all series; for example {S1:[I1,I2], S2:[I3]} gives 3.
        /// </summary>
        public int ImageCount { get { return ImageDictionary.Sum(serie => serie.Value.Count()); } }
        
        public Dictionary<string, List<string>> ImageDictionary
        {
            get { return _imageDictionary ?? (_imageDictionary = new Dictionary<string, List<string>>()); }
        }

        #endregion

        #region Methods

        public bool ContainsSeriesImageUID(string imageUID, string seriesUID)
        {
            // An empty map returns false at once; otherwise the series key must exist before its
            // list is searched.
            return ImageCount > 0 && (ImageDictionary.ContainsKey(seriesUID) && ImageDictionary[seriesUID].Contains(imageUID));
        }

        public void GetTeachingFileInprogressInfo()
        {
            // Cleared first so that every early return below leaves an empty selection rather than
            // one left over from an earlier load.
            ImageDictionary.Clear();

            if (_study == null)
                return; // No Study - No Info

            if (_study.Model.DocumentData.Datasource.Type == Meltavex.PACS.Data.DataSource.SourceType.Offline)
                return; // If we are a local index dont even try for teaching file info, there will be none

            if (!_study.Model.DocumentData.IsStudyOfInterest || !_study.Model.DocumentData.Datasource.SupportsFeature(FeatureListEnum.InprogressTeachingFiles))
                return; // Do not even bother asking the service. It could be someone else is teaching this study or the datasource does not support teaching mode.

            ITeachingFileMapData teachingFileMapDataService = null;
            Meltavex.Pacs.Anonymizer.TeachingFileMapInfo teachingFileMapInfo = null;

            teachingFileMapDataService = _study.Model.DocumentData.Datasource.GetMeltavexServiceInterface<ITeachingFileMapData>();
            if (teachingFileMapDataService != null)
                teachingFileMapInfo = teachingFileMapDataService.GetTeachingFileInfoIfStudyIsInProgress(_study.Model.InstanceUID);

            if (teachingFileMapInfo == null)
                return; //  not in progress (or there was an error)

            // Replaces the field rather than filling it, so no change event fires here; if the
            // service returns null, the next ImageDictionary read creates an empty map.
            _imageDictionary = teachingFileMapInfo.GetInProgressImageDictonary();
        }

        #region NotifyCollectionChanged

        public event NotifyCollectionChangedEventHandler TeachingStudyImageDictionaryChanged;

        void OnImageDictionaryChanged(NotifyCollectionChangedEventArgs e)
        {
            if (TeachingStudyImageDictionaryChanged != null)
                TeachingStudyImageDictionaryChanged(this, e);
        }

        #endregion

        public void AddRemoveTeachingStudyImage(string imageUID, string seriesUID)
        {
            // Two-element payload [seriesUID, imageUID], passed as the changed items of whichever
            // event is raised below.
            var keyValueSeriesImage = new List<string>() { seriesUID, imageUID };
           // Toggle: an image not yet listed is added, creating its series entry if needed, and a
           // listed one is removed. For example, two calls with I1/S1 on an empty map raise Add
           // and then Remove.
           if (!ImageDictionary.ContainsKey(seriesUID))
            {
                ImageDictionary.Add(seriesUID, new List<string>());
                ImageDictionary[seriesUID].Add(imageUID);
                OnImageDictionaryChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, keyValueSeriesImage));
            }
            else if (!ImageDictionary[seriesUID].Contains(imageUID))
            {
                ImageDictionary[seriesUID].Add(imageUID);
                OnImageDictionaryChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, keyValueSeriesImage));  
            }
            else
            {
                ImageDictionary[seriesUID].Remove(imageUID);
                OnImageDictionaryChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, keyValueSeriesImage));  
            }
            // After a removal this keeps the series key from lingering with an empty list, so the
            // map ends as it was before the first add.
            if (ImageDictionary[seriesUID].Count == 0)
                ImageDictionary.Remove(seriesUID);
        }

        #endregion

    }
}
