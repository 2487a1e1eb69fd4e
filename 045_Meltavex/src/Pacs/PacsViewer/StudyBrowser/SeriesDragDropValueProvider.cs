/*
 * Resolves a dragged series into a display-set view model for the viewer. If the series is already
 * shown in a lightbox of the active workspace, a new instance is made from that display set and
 * its Parent study is used. Otherwise new display-set and study view models are built from the
 * series and patient. The constructor then attaches the display set to the study, along with each
 * of the patient's non-image series. Afterwards only the display set is handed out as the drag
 * value, and only when the requested type matches its runtime type exactly.
 */
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.Documents.Services;
using Meltavex.Pacs.ViewerDependencies;
using System;

namespace Meltavex.Pacs.PacsViewer.StudyBrowser
{
    internal sealed class SeriesDragDropValueProvider : IDragDropValueProvider
    {
        public SeriesDragDropValueProvider(StudyPatientModel patientModel, SeriesModel seriesModel)
        {
            // Both arguments are checked before the viewer is touched, so a null argument fails
            // without side effects.
            if (patientModel == null)
                throw new ArgumentNullException("patientModel");
            if (seriesModel == null)
                throw new ArgumentNullException("seriesModel");
            _patientModel = patientModel;
            _displayset = GetDisplaySetDocumentViewModelFromViewer(seriesModel.SeriesInstanceUID);
            StudyDocumentViewModel studyRef = null;
            // The reuse branch takes the study from the returned display set's Parent.
            if (_displayset != null)
            {
                studyRef = _displayset.Parent;
            }
            else
            {
                _displayset = new DisplaySetDocumentViewModel(seriesModel);
                studyRef = new StudyDocumentViewModel(new PatientStudyItem(patientModel.Datasource, patientModel.ToPatientStudyInfo()));
            }
            // This runs in both branches, so the display set is always attached to studyRef.
            studyRef.AddSeries(_displayset);

            // Add the non display sets on the study ASAP after it is drag dropped, so that they
            // are shown in the Image Navigation widget
            foreach (var series in patientModel.Series)
            {
                // Every series that is not an Image type gets a new dataset view model on each
                // drag; image series are skipped here.
                if (series.SeriesType != Meltavex.PACS.Services.DatasetType.Image)
                {
                    studyRef.AddDatasetSeries(new DatasetSeriesDocumentViewModel(studyRef, series.ToSeriesStudyInfo()));
                }
            }
        }


        #region Implementation of IDragDropValueProvider

        private StudyPatientModel _patientModel;
        private DisplaySetDocumentViewModel _displayset;

        public object ValueHint
        {
            get { return _patientModel.Patient; }
        }

        /// <summary>
        /// Walks the lightboxes of the active workspace in order and skips those with no
        /// display-set list. It returns an instance built from the first display set whose data has
        /// a matching series UID, or null when none matches.
        /// </summary>
        DisplaySetDocumentViewModel GetDisplaySetDocumentViewModelFromViewer(Common.DicomData.Uid seriesInstanceUID)
        {
            var workspace = App.Instance.MainForm.DicomViewer.ActiveWorkspace;

            foreach (var lightBox in workspace.Lightboxes)
            {
                if(null != lightBox.DisplaySetDocumentViewModels)
                {
                    foreach (var displayset in lightBox.DisplaySetDocumentViewModels)
                    {
                        if (displayset.DocumentData != null && displayset.DocumentData.SeriesInstanceUID == seriesInstanceUID)
                        {
                            return displayset.CreateNewInstanceWithRef();
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Returns default(T), which is null for reference types, unless IsValueOfType accepts T.
        /// </summary>
        public T GetValue<T>()
        {
            T retVal = default(T);
            if (IsValueOfType(typeof(T)))
            {
                retVal = (T)(object)_displayset;
            }
            return retVal;
        }

        public bool IsValueOfType(Type t)
        {
            // Exact type equality, so asking for a base class or interface of the display set
            // returns false.
            return _displayset.GetType() == t;
        }

        public bool DraggedFromBrowser { get; set; }

        #endregion
    }
}
