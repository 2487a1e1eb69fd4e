/*
 * Anonymizes a study's images for a teaching file and saves them, together with copies of their
 * annotations, under the target patient and study given in the TeachingFileMapInfo, then records
 * the teaching-file map. AnonymizeAndUploadToServer drives the whole flow. It picks the images,
 * builds the anonymized patient and physician names, and starts a fresh presentation-state
 * manager. It then anonymizes and saves each image and clones its annotations onto the new
 * instance UIDs. Finally it saves the presentation states, updates the map and disposes the
 * anonymized files. The UID maps and the list of anonymized files are instance fields shared by
 * these steps.
 */
namespace Meltavex.Applications.PacsViewer.Services.Application
{
    using System.Collections.Generic;
    using System.Linq;
    using Meltavex.Applications.PacsViewer.DicomViewer;
    using Meltavex.Applications.PacsViewer.Interfaces;
    using Meltavex.Common.DicomData;
    using Meltavex.Common.DicomData.Iod;
    using Meltavex.Common.DicomData.MeltavexIODs;
    using Meltavex.Libraries.Dicom;
    using Meltavex.Pacs.Anonymizer;
    using Meltavex.Pacs.AutomationHost;
    using Meltavex.Pacs.ViewerDicomImaging;
    using Annotation = Meltavex.Pacs.ViewerDicomImaging.Annotation;
    using IAnnotationManager = Meltavex.Pacs.ViewerDicomImaging.IAnnotationManager;
    using PresentationStateManager = Meltavex.Pacs.ViewerDicomImaging.PresentationStateManager;
    using DicomFile = Meltavex.Common.DicomData.DicomFile;

    internal partial class StudyAnonymizerService : IStudyAnonymizer
    {
        #region Fields

        private IAnonymizer _anonymizer = null;
        private PresentationStateManager _prManager;
        private IAnnotationFileCreator _annotationFileCreator;

        #endregion Fields

        #region Delegates

        /// <summary>
        /// Has the same signature as AnonymizeAndUploadToServer, so that method can be bound to it.
        /// </summary>
        public delegate string AnonymizeAndUploadToServerDelegate(StudyDocumentViewModel study, TeachingFileMapInfo tfmi, string patientFirstName, string patientLastName, string studyDescription, string createdFirstName, string createdLastName, bool includeAllImages);

        /// <summary>
        /// Has the same signature as InsertUpdateTeachingFileMap, so that method can be bound to
        /// it.
        /// </summary>
        public delegate void InsertUpdateTeachingFileMapDelegate(StudyDocumentViewModel study, TeachingFileMapInfo tfmi);

        #endregion Delegates

        #region Methods

        /// <summary>
        /// Returns tfmi.TargetStudyUID, the study every anonymized image and presentation state is
        /// saved under.
        /// </summary>
        public string AnonymizeAndUploadToServer(StudyDocumentViewModel study, TeachingFileMapInfo tfmi, string patientFirstName, string patientLastName, string studyDescription, string createdFirstName, string createdLastName, bool includeAllImages)
        {
            if (null == _anonymizer)
            {
                // The anonymizer host is loaded on the first call only and reused by later calls
                // on the same instance.
                _anonymizer = AssemblyInterfaceLoader.LoadHost<IAnonymizer>("Anonymizer.Server.Dll");
            }
            List<ImageDocumentViewModel> images = new List<ImageDocumentViewModel>();
            if (true == includeAllImages)
            {
                foreach (DisplaySetDocumentViewModel displaySetVM in study)
                {
                    foreach (ImageDocumentViewModel imageVM in displaySetVM.GetImageList())
                    {
                        images.Add(imageVM);
                    }
                }
            }
            else
            {
                // Keeps only series whose InstanceUID is a key of the teaching study's
                // ImageDictionary. The next query then keeps only images listed under that key. A
                // series that is missing from the dictionary adds nothing.
                var displaySetImages = from series in study.Cast<DisplaySetDocumentViewModel>().Where(series => study.TeachingStudy.ImageDictionary.ContainsKey(series.InstanceUID))
                                       from image in series.GetImageList()
                                       select new
                                       {
                                           series,
                                           image
                                       };
                var imagesToAdd = from a in displaySetImages
                                  where study.TeachingStudy.ImageDictionary[a.series.InstanceUID].Contains(a.image.InstanceUID)
                                  select a.image;

                images.AddRange(imagesToAdd);
            }
            // Physician name element with the PN value representation, filled from the creator's
            // first and last name.
            PersonName physicianName = new PersonName(new Element(0x00081060u, VR.PN));
            physicianName.GivenName = createdFirstName;
            physicianName.FamilyName = createdLastName;
            PersonName patientName = new PersonName(new Element((uint)VrDictionary.Tags.PatientsName, VR.PN));
            // An empty or null first name becomes "Anonymous" and an empty last name becomes
            // "Patient".
            patientName.GivenName = (string.IsNullOrEmpty(patientFirstName) ? "Anonymous" : patientFirstName);
            patientName.FamilyName = (string.IsNullOrEmpty(patientLastName) ? "Patient" : patientLastName);
            // The study ID is the local time to the second as 14 digits. Every image and
            // presentation state from this call shares it.
            string studyID = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            // Must run before the loop, because the loop adds annotations through the
            // AnnotationManager that this call creates.
            PrepareAnnotationManager(study, tfmi, patientName, physicianName, studyDescription, studyID, true);
            foreach (ImageDocumentViewModel imageVM in images)
            {
                var df = imageVM.ImageView.DicomImage.Model.DicomFile;
                var dataset = df.DataSet;
                var nrSeries = new NRGeneralSeriesModuleIOD(dataset);
                // The first image of an original series creates its new series UID. Later images
                // of that series reuse it, so they stay grouped in one anonymized series.
                if (false == _seriesUIDMap.ContainsKey(nrSeries.SeriesInstanceUID))
                {
                    _seriesUIDMap[nrSeries.SeriesInstanceUID] = DicomDataset.GenerateUID();
                }
                string newSeriesUID = _seriesUIDMap[nrSeries.SeriesInstanceUID];

                string anonymizedImageUID = DicomDataset.GenerateUID();
                // Each image gets a fresh UID. The map keeps the UID first recorded for an
                // instance, and the annotation copies below are keyed by that mapped value.
                if (false == _instanceUIDMap.ContainsKey(imageVM.InstanceUID))
                {
                    _instanceUIDMap[imageVM.InstanceUID] = anonymizedImageUID;
                }
                DicomFile anonymizedImage = _anonymizer.AnonymizeImage(new Pacs.Anonymizer.AnonymizeImageObject()
                {
                    DicomFileToAnonymize = df,
                    AnonymizedStudyUID = tfmi.TargetStudyUID,
                    AnonymizedStudyID = studyID,
                    AnonymizedSeriesUID = newSeriesUID,
                    AnonymizedImageUID = anonymizedImageUID,
                    AnonymizedPatientID = tfmi.TargetPatientID,
                    AnonymizedPatientGroup = "TeachingFile",
                    AnonymizedPatientName = patientName,
                    AnonymizedPhysicianName = physicianName,
                    AnonymizedStudyDescription = studyDescription,
                    LUTWindowCenter = imageVM.ImageView.WindowCenter,
                    LUTWindowWidth = imageVM.ImageView.WindowWidth,
                    IsTeachingFile = true
                });
                // Kept so CleanUp can dispose each anonymized file after it has been saved.
                _dicomFiles.Add(anonymizedImage);
                var sop = new NRSOPCommonModuleIOD(anonymizedImage.DataSet);
                var series = new NRGeneralSeriesModuleIOD(anonymizedImage.DataSet);
                // Saved under the "TeachingFile" group with the target patient and study, using
                // the modality, series UID and instance number read back from the anonymized
                // dataset.
                study.Model.DocumentData.Datasource.PatientData.SaveDicomFile("TeachingFile", tfmi.TargetPatientID, tfmi.TargetStudyUID, series.Modality, series.SeriesInstanceUID, sop.InstanceNumber, anonymizedImage);
                foreach (Annotation annotation in study.AnnotationManager.GetAnnotations(imageVM.ImageView.DicomImage, imageVM.ImageView.OriginalFrameNumber))
                {
                    // The clone points at a document built from the original DicomFile. It is
                    // registered under the anonymized instance UID and the original SOP class UID.
                    Annotation clonedAnnotation = annotation.Clone();
                    clonedAnnotation.Image = new ImageDicomFileDocumentViewModel(new Pacs.Documents.ImageDicomFileDocument(df));
                    AnnotationManager.AddAnnotation(clonedAnnotation, new Meltavex.Common.DicomData.Uid(_instanceUIDMap[imageVM.InstanceUID]), imageVM.GetIOD<NRSOPCommonModuleIOD>().SOPClassUID, imageVM.FrameNumber, false);
                }
            }
            // Runs after the loop so the presentation states hold every cloned annotation before
            // they are written.
            SaveAnnotations(study, tfmi);
            // OptionalSettings is cleared before the map is stored.
            tfmi.OptionalSettings = null;
            InsertUpdateTeachingFileMap(study, tfmi);
            // Disposes the anonymized files and drops the manager, so AnnotationManager is null
            // until the next PrepareAnnotationManager.
            CleanUp();
            return tfmi.TargetStudyUID;
        }

        /// <summary>
        /// Synchronously inserts or updates the teaching file map.
        /// </summary>
        /// <param name="study"></param>
        /// <param name="tfmi"></param>
        public void InsertUpdateTeachingFileMap(StudyDocumentViewModel study, TeachingFileMapInfo tfmi)
        {
            var tfm = study.Model.DocumentData.Datasource.GetMeltavexServiceInterface<Meltavex.PACS.Services.ITeachingFileMapData>();
            tfm.InsertUpdateTeachingFile(tfmi);
        }

        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Exposes the current presentation-state manager through its interface. It is null before
        /// the first upload and after CleanUp.
        /// </summary>
        private IAnnotationManager AnnotationManager
        {
            get { return _prManager; }
        }

        /// <summary>
        /// Starts a new annotation manager whose presentation states carry the anonymized patient
        /// and study, built by a fresh annotation file creator.
        /// </summary>
        private void PrepareAnnotationManager(StudyDocumentViewModel study, TeachingFileMapInfo tfmi, PersonName patientName, PersonName physicianName, string studyDescription, string studyID, bool isTeachingFile)
        {
            var creator = new AnnotationFileCreator();
            creator.SetParameters(tfmi.TargetPatientID, tfmi.TargetStudyUID, patientName, study.Model.DocumentData.Patient.DateOfBirth,
                study.Model.DocumentData.StudyDate, studyDescription, studyID, "TeachingFile", physicianName, isTeachingFile);
            _annotationFileCreator = creator;
            // Each presentation-state file is created by this creator, and SaveAnnotations later
            // reads the presentation states back from the same creator.
            _prManager = new PresentationStateManager(null, creator.CreateDicomFile);
        }

        /// <summary>
        /// Map original series and instance UIDs to the UIDs generated for their anonymized copies.
        /// </summary>
        private Dictionary<string, string> _seriesUIDMap = new Dictionary<string, string>();
        private Dictionary<string, string> _instanceUIDMap = new Dictionary<string, string>();

        private void SaveAnnotations(StudyDocumentViewModel study, TeachingFileMapInfo tfmi)
        {
            // Save is called first, and then each presentation state held by the creator is
            // written under the same teaching-file patient and study as the images.
            AnnotationManager.Save();
            foreach (var prDcm in _annotationFileCreator.PresentationStates)
            {
                var series = new Meltavex.Common.DicomData.Iod.GeneralSeriesModuleIOD(prDcm.DataSet);
                var sop = new NRSOPCommonModuleIOD(prDcm.DataSet);
                study.Model.DocumentData.Datasource.PatientData.SaveDicomFile("TeachingFile", tfmi.TargetPatientID, tfmi.TargetStudyUID, series.Modality, series.SeriesInstanceUID, sop.InstanceNumber, prDcm);
            }
        }

        private List<DicomFile> _dicomFiles = new List<DicomFile>();

        private void CleanUp()
        {
            _prManager = null;
            foreach (DicomFile df in _dicomFiles)
            {
                df.Dispose();
            }
        }
        #endregion Private Methods
    }
}
