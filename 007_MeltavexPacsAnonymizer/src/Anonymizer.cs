/*
 * Copies a stored study into a teaching-file study that has fresh identifiers and replaced patient
 * and physician names, and also wraps the per-file anonymization done while datasets are being
 * stored. AnonymizeStudyUidToTeachingStudy checks that the study and its series exist, then hands
 * the work to a background task running AnonymizeStudyToTeachingFileWorker. The worker reads the
 * dataset list, builds an anonymized copy of each image through AnonymizeImage, stores it through
 * the patient data manager, carries annotations over to new presentation states, then stores those
 * and saves the teaching-file map. The data manager, study map manager and transformations are
 * created on first access and then reused by the same instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Instrumentation;
using Meltavex.PACS.Services;
using Meltavex.PACS.Services.Implementation;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Pacs.Anonymizer
{
    public class Anonymizer : IAnonymizer
    {
        #region Local Variables
        /// <summary>
        /// Set only by the constructors and read back through AnonymizingFromImageProcessor; it is
        /// false when the parameterless constructor is used.
        /// </summary>
        private readonly bool _anonymizeFromImageProcessor;
        /// <summary>
        /// Static, so one lock is shared by every Anonymizer instance and the transforms in
        /// AnonymizeFromStoreDatasets run one at a time across all of them.
        /// </summary>
        private static readonly object _AnonymizationLock = new object();

        private PatientDataManager _patientDataManager;
        private AnonymizedStudyMapManager _anonymizedStudyMapManager;
        private AnonymizerTransformations _anonymizerTransformations;
        #endregion

        #region Properties
        public AnonymizerTransformations CurrentAnonymizerTransformations
        {
            // Created on the first read and returned on every later read, so all calls on this
            // instance share one transformations object.
            get { return _anonymizerTransformations ?? (_anonymizerTransformations = new AnonymizerTransformations()); }
        }

        public bool AnonymizingFromImageProcessor
        {
            get { return _anonymizeFromImageProcessor; }
        }

        public AnonymizedStudyMapManager AnonymizerData
        {
            get { return _anonymizedStudyMapManager ?? (_anonymizedStudyMapManager = new AnonymizedStudyMapManager()); }
        }
        #endregion

        #region Constructor and Methods

        public Anonymizer()
        {
            _anonymizeFromImageProcessor = false;
        }

        public Anonymizer(bool anonymizeFromImageProcessor)
        {
            _anonymizeFromImageProcessor = anonymizeFromImageProcessor;
        }

        private PatientDataManager DataManager
        {
            get { return _patientDataManager ?? (_patientDataManager = new PatientDataManager()); }
        }

        /// <summary>
        /// Only the existence checks run on the caller's thread; the anonymization itself runs
        /// later on a task, so returning from here says nothing about whether the copy succeeded.
        /// </summary>
        public void AnonymizeStudyUidToTeachingStudy(String studyUid, TeachingFileMapInfo tfmi)
        {
            if (DataManager == null)
            {
                Logging.Default.Error("Anonymization could not properly inititalize, Operation aborted", ErrorSeverity.Retry);
                return;
            }

            // A missing study, or a study with zero series, is rejected here with a warning before
            // any task is started.
            var studyInfo = DataManager.ReadStudy(studyUid);
            var seriesStudyInfo = DataManager.ReadSeriesForStudy(studyUid);
            if (studyInfo == null || seriesStudyInfo == null || seriesStudyInfo.Count == 0)
            {
                Logging.Default.Warning(string.Format("Study UID {0} could not be anonymized because it does not exist or has no series", studyUid));
                return;
            }
            Logging.Default.Notify(string.Format("Begin anonymization of study: {0} for Teaching file", studyUid));

            // The task is not awaited; the worker catches and logs its own exceptions.
            Task.Factory.StartNew(() => AnonymizeStudyToTeachingFileWorker(studyInfo, seriesStudyInfo, tfmi));
        }

        public void UpdateTeachingFileMap(TeachingFileMapInfo tfmi)
        {
            var tfdm = new TeachingFileDataManager();
            tfdm.InsertUpdateTeachingFile(tfmi);
        }

        /// <summary>
        /// Creates one new teaching-file study from the chosen images, using the target study UID
        /// and patient ID from tfmInfo and generating new series and image UIDs.
        /// </summary>
        private void AnonymizeStudyToTeachingFileWorker(StudyInfo studyInfo, List<SeriesStudyInfo> seriesStudyInfo, TeachingFileMapInfo tfmInfo)
        {
            if (tfmInfo == null)
            {
                Logging.Default.Warning("No Teaching File Map Info provided for anonymization, aborting thread process");
                return; 
            }
             

            Stopwatch af = new Stopwatch();
            af.Start();
             


            var seriesImageDictionary = tfmInfo.GetInProgressImageDictonary();
            // When IncludeAllImages is set or there is no in-progress dictionary, every dataset of
            // every series is taken; otherwise only instances listed under their own series UID
            // are taken.
            bool teachingFolderContainsAllImages = tfmInfo.IncludeAllImages || seriesImageDictionary == null;

            //Values from the client
            PersonName physicianPN = new PersonName(new Element(0x80050u, VR.PN));
            // Empty client names fall back to the fixed defaults, so the physician name becomes
            // Anonymous Physician and the patient name Anonymous Patient.
            physicianPN.GivenName = String.IsNullOrEmpty(tfmInfo.CreatedFirstName) ? "Anonymous" : tfmInfo.CreatedFirstName;
            physicianPN.FamilyName = String.IsNullOrEmpty(tfmInfo.CreatedLastName) ? "Physician" : tfmInfo.CreatedLastName;
               
            PersonName namePN = new PersonName(new Element(0x100010u, VR.PN));
            namePN.GivenName = String.IsNullOrEmpty(tfmInfo.AnonymizedFirstName) ? "Anonymous" : tfmInfo.AnonymizedFirstName;
            namePN.FamilyName = String.IsNullOrEmpty(tfmInfo.AnonymizedLastName) ? "Patient" : tfmInfo.AnonymizedLastName;

            //Values from the study
            var patInfo = DataManager.ReadPatient(new PatientIdentifier { PatientID = studyInfo.PatientID, PatientGroup = studyInfo.PatientGroup });

            // A 14-digit timestamp of the current local time to the second, so two runs started in
            // the same second get the same StudyID.
            var studyID = DateTime.Now.ToString("yyyyMMddHHmmss");
            try
            {
                var tfdm = new TeachingFileDataManager();
                var seriesUIDMap = new Dictionary<string, string>();
                var imageUIDMap = new Dictionary<string, string>();
                var prCreator = new AnnotationFileCreator
                {
                    AnonymizedPatientID = tfmInfo.TargetPatientID,
                    AnonymizedStudyUID = tfmInfo.TargetStudyUID,
                    PatientName = namePN,
                    OriginalBirthDate = patInfo.BirthTime ?? DateTime.Now,
                    StudyDate = studyInfo.StudyDate,
                    StudyDescription = tfmInfo.StudyDescription,
                    StudyID = studyID,
                    PatientGroup = "TeachingFile",
                    PhysicianPN = physicianPN,
                    IsTeachingFile = true
                };
                // This manager starts with no existing presentation states and collects the cloned
                // annotations for the new study; Save must run before prCreator.PresentationStates
                // is read below.
                IAnnotationManager presentationStateManager = new PresentationStateManager(null, prCreator.CreateDicomFile);
                List<DicomFile> anonymizedFiles = new List<DicomFile>();

                //Try to read all the data sets in advance to avoid any I/O concurrency issues.
                var datasetList = new List<DatasetsSeriesInfo>();

                foreach (var serInfo in seriesStudyInfo)
                {
                    if (teachingFolderContainsAllImages)
                    {
                        datasetList.AddRange(DataManager.ReadDatasets(serInfo.SeriesUID));
                    }
                    else
                    {
                        // A series absent from the dictionary contributes no datasets at all.
                        datasetList.AddRange(DataManager.ReadDatasets(serInfo.SeriesUID)
                                .Where(
                                    datasetInfo =>
                                    seriesImageDictionary.ContainsKey(serInfo.SeriesUID) &&
                                    seriesImageDictionary[serInfo.SeriesUID].Contains(datasetInfo.InstanceUID)));
                    }
                }


                var dsIdentifier = new DicomDatasetIdentifier
                {
                    StudyUID = studyInfo.StudyUID,
                    PatientGroup = studyInfo.PatientGroup,
                    PatientID = studyInfo.PatientID,
                };
                // Numbers images within each new series; it is reset whenever a series UID is seen
                // for the first time.
                int imageCount = 0;//Count of anonymized images
                 
                foreach (var dsInfo in datasetList)
                { 
                    
                    
                    dsIdentifier.SeriesUID = dsInfo.SeriesUID;
                    dsIdentifier.ImageNum = dsInfo.InstanceNumber;
                    dsIdentifier.InstanceUID = dsInfo.InstanceUID;
                    // A series UID that matches no entry, or several entries, throws here and ends
                    // the whole run through the outer catch.
                    dsIdentifier.SeriesModality = seriesStudyInfo.SingleOrDefault(x => x.SeriesUID == dsInfo.SeriesUID).Modality;

                    if (dsIdentifier.SeriesModality == "PR")
                    {
                        // Presentation-state datasets are not copied as images; their annotations
                        // are carried over per image further down.
                        continue;//Pull the Presentation State under the images;
                    }
                    var dataset = DicomFile.FromStream(new MemoryStream(DatasetProvider.Current.GetDataset(dsIdentifier)));
                    var serIod = new NRGeneralSeriesModuleIOD(dataset.DataSet);
                    var img = new GeneralImageModuleIOD(dataset.DataSet);
                    // The burned-in annotation check applies only when all images are included, so
                    // images picked individually are kept even if flagged.
                    if (teachingFolderContainsAllImages && img.HasBurnedInAnnotation && img.BurnedInAnnotation)
                    {
                        Logging.Default.Warning(string.Format("Image UID {0} was found to have BurnedInAnnotation and will be skipped.", dsInfo.InstanceUID));
                        continue; //Skip this image
                    }
                    if (!seriesUIDMap.ContainsKey(serIod.SeriesInstanceUID))
                    {
                        // Keyed by the series UID read from the dataset itself; the new UID is
                        // generated once per original series.
                        seriesUIDMap[serIod.SeriesInstanceUID] = Meltavex.Libraries.Dicom.DicomDataset.GenerateUID();
                        imageCount = 0;
                    }
                    var anonymizedSeriesUID = seriesUIDMap[serIod.SeriesInstanceUID];
                    var anonymizedImageUID = string.Format("{0}.{1}", anonymizedSeriesUID, ++imageCount);
                    // If an instance UID repeats, its first mapping is kept, and the annotations
                    // below are attached to that first new UID.
                    if (!imageUIDMap.ContainsKey(dsInfo.InstanceUID))
                    {
                        imageUIDMap[dsInfo.InstanceUID] = anonymizedImageUID;
                    }
                    var anonymizedStudyAndSeriesInfo = new AnonymizeImageObject
                            {
                                DicomFileToAnonymize = dataset,
                                AnonymizedStudyUID = tfmInfo.TargetStudyUID,
                                AnonymizedStudyID = studyID,
                                AnonymizedSeriesUID = anonymizedSeriesUID,
                                AnonymizedImageUID = anonymizedImageUID,
                                AnonymizedPatientID = tfmInfo.TargetPatientID,
                                AnonymizedPatientGroup = "TeachingFile",
                                AnonymizedPatientName = namePN,
                                AnonymizedPhysicianName = physicianPN,
                                AnonymizedStudyDescription = tfmInfo.StudyDescription,
                                IsTeachingFile = true
                            };
                    // AnonymizeImage works on a clone, so dataset keeps its original values; the
                    // result is kept in anonymizedFiles until it is disposed at the end.
                    var df = AnonymizeImage(anonymizedStudyAndSeriesInfo);
                    anonymizedFiles.Add(df);

                    //Store the file into the local database.
                    var df2 = new NRSOPCommonModuleIOD(df.DataSet);
                    // The anonymized file is written to a temporary path, handed to the data
                    // manager to store, and the temporary file is then deleted.
                    var tempFileName = Path.GetTempFileName();
                    df.SaveAs(tempFileName);
                    DataManager.StoreFilename(tempFileName, false);
                    File.Delete(tempFileName);


                    // A new manager is built for each image from all presentation states of the
                    // original study, and only the annotations for this one instance are
                    // requested.
                    IAnnotationManager prm = new PresentationStateManager(GraphicProvider.RetrievePRsForStudy(studyInfo.StudyUID), prCreator.CreateDicomFile);
                    var orgSeriesUid = new Uid(dsInfo.SeriesUID);
                    List<Uid> imageUids = new List<Uid>();
                    imageUids.Add(new Uid(dsInfo.InstanceUID));
                    foreach (var annotation in prm.Get3DAnnotations(orgSeriesUid, imageUids))
                    {
                        // Each clone is pointed at the anonymized file and registered under the
                        // new image UID with the anonymized file's SOP class, so the original
                        // annotation objects are left unchanged.
                        var cloneAnn = annotation.Clone();
                        cloneAnn.Dicomfile = df;
                        presentationStateManager.AddAnnotation(cloneAnn, new Uid(imageUIDMap[dsInfo.InstanceUID]), df2.SOPClassUID, annotation.FrameNumber, false);
                    }

                    Logging.Default.Notify(string.Format("Server anonymized Teaching file ImageUID {0} completed; Elapse time: {1}", anonymizedImageUID, af.Elapsed.ToString()));
                     
                }
                // Saving produces the presentation-state files through prCreator.CreateDicomFile,
                // which are then stored the same way as the images.
                presentationStateManager.Save();

                foreach (var pr in prCreator.PresentationStates)
                {
                    var tempFileName = Path.GetTempFileName();
                    pr.SaveAs(tempFileName);
                    DataManager.StoreFilename(tempFileName, false);
                    File.Delete(tempFileName);
                }

                // Optional settings are cleared before the map is saved as part of the teaching
                // file.
                tfmInfo.OptionalSettings = null;
                tfdm.InsertUpdateTeachingFile(tfmInfo);
                
                var counter = anonymizedFiles.Count;
                foreach (var df in anonymizedFiles)
                    df.Dispose();

                af.Stop();

                Logging.Default.Notify(
                    string.Format(
                        "Completed anonymization of study: {0} to Teaching File Study : {1} with {2} images (elapsed time: {3}).",
                        studyInfo.StudyUID, tfmInfo.TargetStudyUID, teachingFolderContainsAllImages ? "All " + counter : counter.ToString(), af.Elapsed.ToString()));
            }
            catch (Exception ee)
            {
                // Any failure ends the run here; images already stored remain stored and the
                // teaching-file map is not saved.
                Logging.Default.Error(
                    string.Format("Anonymization teaching file worker thread encountered an exception for study UID {0}",
                                  studyInfo.StudyUID), ErrorSeverity.Retry, ee);
            }
        }

        /// <summary>
        /// Returns a new DicomFile built from clones of the source meta data and dataset, with
        /// private data scrubbed and the study, series, patient and instance fields replaced by the
        /// values in anonymizeImageObj.
        /// </summary>
        public DicomFile AnonymizeImage(AnonymizeImageObject anonymizeImageObj)
        {
            // Read from the source dataset, so the series description and number are copied from
            // the original rather than from the scrubbed clone.
            var seriesIod = new NRGeneralSeriesModuleIOD(anonymizeImageObj.DicomFileToAnonymize.DataSet);
            // Counts completed stages so the wrapped exception can say where it failed; for
            // example, a failure while setting the patient fields reports step 6.
            int step = 0;
            try
            {
                step++;
                var anonDicomFile = new DicomFile
                {
                    MetaData = new MetaDataIod(anonymizeImageObj.DicomFileToAnonymize.MetaData.BaseElementList.Clone()),
                    DataSet = anonymizeImageObj.DicomFileToAnonymize.DataSet.Clone()
                };

                step++;

                var studyIod = new GeneralStudyModuleIOD(anonDicomFile.DataSet);
                var nrPatIod = new NRPatientModuleIOD(anonDicomFile.DataSet);
                var nrSeriesIod = new NRGeneralSeriesModuleIOD(anonDicomFile.DataSet);
                var nrSopCommonIod = new NRSOPCommonModuleIOD(anonDicomFile.DataSet);
                var nrVoiIod = new NRVOILUTModuleIOD(anonDicomFile.DataSet);
                var nrNovGeneralData = new MeltavexGeneralDataIod(anonDicomFile.DataSet);

                step++;

                // scrub out the private data. we do this outside of the iods to make sure it isn't missed.
                AnonymizerTools.ScrubDataset(anonDicomFile);
                step++;

                studyIod.StudyInstanceUID = new Uid(anonymizeImageObj.AnonymizedStudyUID);
                studyIod.StudyDescription = anonymizeImageObj.AnonymizedStudyDescription;
                studyIod.StudyID = anonymizeImageObj.AnonymizedStudyID;
                // The physician name is appended to whatever list of reading physicians is left
                // after scrubbing.
                studyIod.NameOfPhysiciansReadingStudy.Add(anonymizeImageObj.AnonymizedPhysicianName);

                step++;
                nrSeriesIod.SeriesInstanceUID = new Uid(anonymizeImageObj.AnonymizedSeriesUID);
                nrSeriesIod.SeriesDescription = seriesIod.SeriesDescription;
                if (seriesIod.HasSeriesNumber)
                {
                    nrSeriesIod.SeriesNumber = seriesIod.SeriesNumber;
                }
                step++;

                nrPatIod.PatientID = anonymizeImageObj.AnonymizedPatientID;
                nrPatIod.PatientGroup = anonymizeImageObj.AnonymizedPatientGroup;
                nrPatIod.PatientName = anonymizeImageObj.AnonymizedPatientName;
                // OriginalPatient is also set to the anonymized name.
                nrPatIod.OriginalPatient = anonymizeImageObj.AnonymizedPatientName;
                // The birth date is replaced by the AnonymizerTools result computed from the value
                // currently in the clone.
                nrPatIod.PatientBirthDate = AnonymizerTools.AnonymizeBirthDate(nrPatIod.PatientBirthDate);

                step++;

                nrSopCommonIod.SOPInstanceUID = new Uid(anonymizeImageObj.AnonymizedImageUID);
                nrSopCommonIod.TeachingFileFlag = anonymizeImageObj.IsTeachingFile;
                step++;
                // Window values are added only when supplied; the teaching-file worker never sets
                // them.
                if (anonymizeImageObj.LUTWindowCenter.HasValue)
                    nrVoiIod.MeltavexWindowCenter.Add((decimal) anonymizeImageObj.LUTWindowCenter.Value);
                if (anonymizeImageObj.LUTWindowWidth.HasValue)
                    nrVoiIod.MeltavexWindowWidth.Add((decimal) anonymizeImageObj.LUTWindowWidth.Value);
                step++;
                // Marks the copy as anonymized in the product-specific data.
                nrNovGeneralData.IsAnonymized = true;

                return anonDicomFile;
            }
            catch (Exception ee)
            {
                // The original exception is kept as the inner exception, so its stack trace is not
                // lost.
                throw new Exception(string.Format("Expection {0} in Anonymize image after step {1}", ee.Message, step), ee);
            }
        }


        /// <summary>
        /// Applies the configured transformation to df in place under the shared lock and returns
        /// the same object it was given.
        /// </summary>
        public Meltavex.Libraries.Dicom.DicomFile AnonymizeFromStoreDatasets(Meltavex.Libraries.Dicom.DicomFile df, String fileName)
        {
            try
            {
                lock (_AnonymizationLock)
                {
                    CurrentAnonymizerTransformations.ProcessAnonymizationTransform(df, fileName);
                }
            }
            catch (Exception error)
            {
                // On failure the file is closed and the error logged before the exception is
                // rethrown to the caller.
                df.Close();
                Logging.Default.Error("Anonymization during image processing encountered an exception, study not anonymized.", ErrorSeverity.Retry, error);
                throw;
            }
            return df;
        }
        #endregion
    }
}
