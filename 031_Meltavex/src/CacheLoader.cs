/*
 * Exposes action methods that each take an untyped argument, check that its runtime type is
 * exactly the expected parameter struct, and then call into a DataSource's patient data or service
 * interfaces. Image loading tries a local DICOM cache first. The cache path comes from
 * DicomFileSystem, built from patient group, patient ID, study UID, modality, series UID and
 * instance number. An outdated or unreadable cached file is deleted where possible, and the image
 * is then read from the data source either as a whole file or through the chunk call.
 * EnsureCachedFile writes a copy of a given file into that same cache layout. The other actions
 * read study details, procedure code relations, a patient's other studies, series models and a
 * series thumbnail.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using Meltavex.Common.Configuration;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.HealthInformation;
using Meltavex.Instrumentation;
using Meltavex.Libraries;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.Documents.Resources;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using static Meltavex.PACS.Services.DicomDetailsForHP;
using Strings = Meltavex.Pacs.Documents.Resources.Strings;

internal static class CacheLoader
{
  #region Action : EnsureCachedFile

  /// <summary>
  /// Returns the cache path whether or not the file already existed. Only when nothing exists at
  /// that path is a copy handed to ClientPatientData.CacheImage. That call gets the same group name
  /// and the same five dataset values that GetCachedFilePath uses.
  /// </summary>
  public static string EnsureCachedFile(object args)
  {
    // The check compares exact runtime types. A null argument and any other type both throw
    // ArgumentException, and the message carries an empty type name for null.
    if (args == null || args.GetType() != typeof(FileCacheArgs))
    {
      throw new ArgumentException(string.Format(Strings.InvalidActionArgumentType, (args == null) ? string.Empty : args.GetType().Name)); // INTL_IGNORE
    }

    FileCacheArgs sdf_execParams = (FileCacheArgs)args;

    string cachedFilePath = GetCachedFilePath(sdf_execParams.SourceFile, sdf_execParams.DataSourceName);
    if (!File.Exists(cachedFilePath))
    {
      // The cached DicomFile is built from cloned metadata elements and a cloned dataset, not from
      // the caller's SourceFile object itself.
      DicomFile sourceFileCopy = new DicomFile()
      {
        MetaData = new MetaDataIod(sdf_execParams.SourceFile.MetaData.BaseElementList.Clone()),
        DataSet = sdf_execParams.SourceFile.DataSet.Clone()
      };

      var sopIOD = new SOPCommonModuleIOD(sourceFileCopy.DataSet);
      var studyIOD = new GeneralStudyModuleIOD(sourceFileCopy.DataSet);
      var seriesIOD = new GeneralSeriesModuleIOD(sourceFileCopy.DataSet);
      var patientIOD = new NRPatientModuleIOD(sourceFileCopy.DataSet);
      // An empty or whitespace DataSourceName falls back to the dataset's patient group. This rule
      // must match GetCachedFilePath, or the existence check and the write would use different
      // folders.
      string groupName = string.IsNullOrWhiteSpace(sdf_execParams.DataSourceName) ? patientIOD.PatientGroup : sdf_execParams.DataSourceName;
      ClientPatientData.CacheImage(sourceFileCopy, groupName, patientIOD.PatientID, studyIOD.StudyInstanceUID, seriesIOD.Modality, seriesIOD.SeriesInstanceUID, sopIOD.InstanceNumber, true);
    }
    return cachedFilePath;
  }

  /// <summary>
  /// The folder comes from group, patient ID and study UID, and the file name from modality, series
  /// UID and instance number. For example, with an empty dataSourceName and PatientGroup "G1", the
  /// folder is the one DicomFileSystem creates for "G1".
  /// </summary>
  private static string GetCachedFilePath(DicomFile dicomFile, string dataSourceName)
  {
    var sopIOD = new SOPCommonModuleIOD(dicomFile.DataSet);
    var studyIOD = new GeneralStudyModuleIOD(dicomFile.DataSet);
    var seriesIOD = new GeneralSeriesModuleIOD(dicomFile.DataSet);
    var patientIOD = new NRPatientModuleIOD(dicomFile.DataSet);

    string groupName = string.IsNullOrWhiteSpace(dataSourceName) ? patientIOD.PatientGroup : dataSourceName;
    var folder = DicomFileSystem.Instance.CreateCacheFolderName(groupName, patientIOD.PatientID, studyIOD.StudyInstanceUID);
    var fileName = DicomFileSystem.Instance.CreateFileName(seriesIOD.Modality, seriesIOD.SeriesInstanceUID, sopIOD.InstanceNumber);

    return Path.Combine(folder, fileName);
  }

  #endregion

  #region Action : GetDicomFile

  /// <summary>
  /// Tries the cache first and falls back to the data source only when the cache returns null. Any
  /// exception is rethrown with the accumulated progress text as its message and the real cause as
  /// the inner exception.
  /// </summary>
  public static DicomFile GetDicomFile(object args)
  {
    if (args == null || args.GetType() != typeof(ImageRequest))
    {
      throw new ArgumentException(string.Format(Strings.InvalidActionArgumentType, (args == null) ? string.Empty : args.GetType().Name)); // INTL_IGNORE
    }

    ImageRequest gdfparams = (ImageRequest)args;

    DicomFile output = null;

    string localLogText = "";
    try
    {
      if ((output = GetCachedDicomFile(gdfparams)) == null)
      {
        localLogText += string.Format("File not found in cache. {0}", gdfparams.DataSource.StreamImages ? "Streaming images" : "Normal loading");
        // The choice between streaming and whole-file reading uses DataSource.StreamImages, even
        // when the read itself later goes to an override data source.
        if (gdfparams.DataSource.StreamImages)
        {
          output = GetNonCachedFile_StreamingData(gdfparams);
          localLogText += "successfully streamed image data";
        }
        else
        {
          output = GetNonCachedFile(gdfparams);
          localLogText += "successfully retrieved image data";
        }
      }
    }
    catch (Exception exc)
    {
      throw new Exception(localLogText, exc);
    }
    return output;
  }

  /// <summary>
  /// Gets a DICOM file from the cache if it is available.
  /// </summary>
  /// <returns>DICOM file if available from the cache, otherwise <c>null</c>.</returns>
  private static DicomFile GetCachedDicomFile(ImageRequest gdfparams)
  {
    // The license check only decides whether warnings and verbose messages are logged. It does not
    // change how the cache is read.
    var isAuthorized_DocumentFeatures = gdfparams.DataSource.License.IsAuthorized(Feature.DocumentsOnly);

    DicomFile o = null;
    bool abort = false;
    string logText = "";
    // Then see if this file is in the cache.
    string fileName = GetCachedFileName(gdfparams);
    // An empty name or a missing file skips straight to the "not in cache" log and the null
    // result.
    if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
    {
      try
      {
        NRSOPCommonModuleIOD nrSopCommonModule;
        o = DicomFile.FromFile(fileName);
        logText += "Successfully opened file from cache.";

        nrSopCommonModule = new NRSOPCommonModuleIOD(o.DataSet);
        // A cached file whose MeltavexFileVersion is lower than the requested FileVersion is
        // treated as outdated. For example, cached 3 with requested 4 closes, disposes and deletes
        // the file and returns null. Cached 4 with requested 4 returns the opened file.
        if (nrSopCommonModule.MeltavexFileVersion < gdfparams.FileVersion)
        {
          // Close and Dispose come before File.Delete. Each step appends to logText, so if a later
          // step throws, the wrapped exception shows how far the sequence got.
          o.Close();
          logText += " Successfully closed file.";

          o.Dispose();
          logText += " Successfully disposed file.";

          o = null;
          File.Delete(fileName);
          logText += " Successfully deleted file.";


          if (isAuthorized_DocumentFeatures)
          {
            Logging.Default.Warning("Cached file version is older than server version.  Must retrieve file from datasource.", "", new DatasetContext()
            {
              InstanceNumber = gdfparams.ImageNumber,
              Modality = gdfparams.SeriesModality,
              SOPInstanceUID = gdfparams.InstanceUID,
              SeriesUID = gdfparams.SeriesUID,
              StudyUID = gdfparams.StudyUID,
              PatientID = gdfparams.PatientID,
              PatientGroup = gdfparams.PatientGroup
            });
          }
        }
        // Returns either the opened file or null after an outdated file was removed. This path
        // never reaches the "not in cache" verbose log below.
        return o;
      }
      catch (IOException ioe)
      {
        // Setting abort makes the finally block log the failure and try to delete the cache file.
        abort = true;
        logText += " IOException - file is in use.";
        throw new Exception(logText, ioe);
      }
      catch (UnauthorizedAccessException uae)
      {
        abort = true;
        logText += " UnauthorizedAccessException.";
        // Separates the case where the cache path names a directory from a file-level access
        // problem.
        if (!File.Exists(fileName) && Directory.Exists(fileName))
        {
          logText += " Path is a directory.  This path should be a file.";
        }
        else
        {
          try
          {
            // GetAttributes can itself throw UnauthorizedAccessException. That case is caught just
            // below and recorded as a permission problem.
            if ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
              logText += " File is readonly.";
            }
          }
          catch (UnauthorizedAccessException)
          {
            logText += " User doesn't have permission to access to the file.";
          }
        }
        throw new Exception(logText, uae);

      }
      catch (Exception exc)
      {
        abort = true;
        throw new Exception(logText, exc);
      }
      finally
      {
        // The finally block runs on success too, but it only cleans up when abort was set. Cleanup
        // errors are swallowed so the exception already being thrown is the one the caller sees.
        try
        {
          if (abort)
          {
            if (isAuthorized_DocumentFeatures)
            {
              Logging.Default.Warning("Error occurred when opening file from cache. Must retrieve it from server.", "", new DatasetContext()
              {
                InstanceNumber = gdfparams.ImageNumber,
                Modality = gdfparams.SeriesModality,
                SOPInstanceUID = gdfparams.InstanceUID,
                SeriesUID = gdfparams.SeriesUID,
                StudyUID = gdfparams.StudyUID,
                PatientID = gdfparams.PatientID,
                PatientGroup = gdfparams.PatientGroup
              });
            }

            // o is non-null here only if the failure happened after DicomFile.FromFile succeeded.
            if (o != null)
            {
              o.Dispose();
              o = null;
            }

            // Removing the unreadable cache file means the next request for this image misses the
            // cache and goes to the data source.
            File.Delete(fileName);
          }
        }
        catch
        {
          ; // We tried to clean up the file, but it didn't work so we can only continue with the process
        }
      }
    }
    // Reached only when the cache file name was empty or no file existed at that path.
    if (isAuthorized_DocumentFeatures)
    {
      Logging.Default.Verbose("File not in cache. Must retrieve it from server.", "", new DatasetContext()
      {
        InstanceNumber = gdfparams.ImageNumber,
        Modality = gdfparams.SeriesModality,
        SOPInstanceUID = gdfparams.InstanceUID,
        SeriesUID = gdfparams.SeriesUID,
        StudyUID = gdfparams.StudyUID,
        PatientID = gdfparams.PatientID,
        PatientGroup = gdfparams.PatientGroup
      });
    }

    return null;
  }

  /// <summary>
  /// Builds the same folder and file naming as GetCachedFilePath, but from request fields.
  /// PatientGroup is used as given, with no fallback.
  /// </summary>
  private static string GetCachedFileName(ImageRequest gdfparams)
  {
    return Path.Combine(DicomFileSystem.Instance.CreateCacheFolderName(gdfparams.PatientGroup, gdfparams.PatientID, gdfparams.StudyUID),
                        DicomFileSystem.Instance.CreateFileName(gdfparams.SeriesModality, gdfparams.SeriesUID, gdfparams.ImageNumber));
  }

  /// <summary>
  /// Gets a DICOM file from a datasource if it is not available in the cache.
  /// </summary>
  /// <returns>DICOM file if available from a datasource - otherwise <c>null</c>.</returns>
  private static DicomFile GetNonCachedFile(ImageRequest gdfparams)
  {
    return DataSourceFileToDicomFile(FileDataWithDatasource(gdfparams));
  }

  /// <summary>
  /// Gets a stream for the file from the datasource and reconstructs a DICOM file from it.
  /// </summary>
  /// <returns>DICOM file from data source.</returns>
  private static DicomFile GetNonCachedFile_StreamingData(ImageRequest gdfparams)
  {
    return DataSourceFileToDicomFile(StreamingFileWithDatasource(gdfparams));
  }

  /// <summary>
  /// The override data source is used only when UseDatasourceOverride is true, the override is
  /// non-null, and its status is not Flushed. Otherwise the request's DataSource is read. The out
  /// value from ReadImageFile is discarded.
  /// </summary>
  private static byte[] FileDataWithDatasource(ImageRequest gdfparams)
  {
    bool noren;
    DataSource dataSource =
      gdfparams.UseDatasourceOverride && gdfparams.DatasourceOverride != null &&
        (gdfparams.DatasourceOverride.Status != DataSourceStatus.Flushed)
      ? gdfparams.DatasourceOverride
      : gdfparams.DataSource;

    return dataSource.PatientData.ReadImageFile(new DicomDatasetIdentifier()
    {
      PatientGroup = gdfparams.PatientGroup,
      PatientID = gdfparams.PatientID,
      StudyUID = gdfparams.StudyUID,
      SeriesModality = gdfparams.SeriesModality,
      SeriesUID = gdfparams.SeriesUID,
      ImageNum = gdfparams.ImageNumber,
      InstanceUID = gdfparams.InstanceUID
    }, out noren);
  }

  /// <summary>
  /// Uses the same override selection as FileDataWithDatasource, but asks GetImageChunk for the
  /// data instead of ReadImageFile.
  /// </summary>
  private static byte[] StreamingFileWithDatasource(ImageRequest gdfparams)
  {
    DataSource dataSource =
      gdfparams.UseDatasourceOverride && gdfparams.DatasourceOverride != null &&
        (gdfparams.DatasourceOverride.Status != DataSourceStatus.Flushed)
      ? gdfparams.DatasourceOverride
      : gdfparams.DataSource;

    return dataSource.PatientData.GetImageChunk(new DicomDatasetIdentifier()
    {
      PatientGroup = gdfparams.PatientGroup,
      PatientID = gdfparams.PatientID,
      StudyUID = gdfparams.StudyUID,
      SeriesModality = gdfparams.SeriesModality,
      SeriesUID = gdfparams.SeriesUID,
      ImageNum = gdfparams.ImageNumber,
      InstanceUID = gdfparams.InstanceUID
    }, /*chunkStart */ 0, /*chunkLength*/ 0);
  }

  /// <summary>
  /// Reconstructs a DICOM file from a data source file.
  /// </summary>
  /// <param name="dataSourceFile">Data source file.</param>
  /// <returns>DICOM file.</returns>
  private static DicomFile DataSourceFileToDicomFile(byte[] dataSourceFile)
  {
    // The stream wraps the returned array read-only, with its buffer publicly visible, and is
    // disposed once FromStream returns. A null array throws when its Length is read.
    using (MemoryStream fileData = new MemoryStream(dataSourceFile, 0, dataSourceFile.Length, false, true))
    {
      return DicomFile.FromStream(fileData);
    }
  }

  #endregion

  #region Action : GetStudyDetails

  public static StudyDicomDetails GetStudyDetails(object args)
  {
    if (args == null || args.GetType() != typeof(StudyDetailsArgs))
    {
      throw new ArgumentException(string.Format(Strings.InvalidActionArgumentType, (args == null) ? string.Empty : args.GetType().Name)); // INTL_IGNORE
    }

    StudyDetailsArgs gsdd_execParams = (StudyDetailsArgs)args;

    // Only one study UID is requested, so at most the first returned details object is used. A
    // null or empty result gives null.
    var studyDicomDetails = gsdd_execParams.DataSource.PatientData.ReadDicomDetailsForStudies(new[] { gsdd_execParams.StudyId.AsString });
    if (studyDicomDetails != null && studyDicomDetails.Count() > 0)
    {
      return studyDicomDetails.ElementAt(0);
    }

    return null;
  }

  #endregion

  #region Action : LoadProcedureCodeRelations

  public static IEnumerable<ProcedureCodeRelationshipInfo> LoadProcedureCodeRelations(object args)
  {
    if (args == null || args.GetType() != typeof(ProcedureCodeArgs))
    {
      throw new ArgumentException(string.Format(Strings.InvalidActionArgumentType, (args == null) ? string.Empty : args.GetType().Name)); // INTL_IGNORE
    }

    ProcedureCodeArgs gpcr_execParams = (ProcedureCodeArgs)args;

    // Gather the relationships.
    IEnumerable<ProcedureCodeRelationshipInfo> codes = null;
    // When the data source offers no IReadProcedureCodeRelationships service, the method returns
    // null rather than an empty sequence.
    var hpDecisionSystem = gpcr_execParams.DataSource.GetMeltavexServiceInterface<IReadProcedureCodeRelationships>();
    if (hpDecisionSystem != null)
    {
      // Only the Code value of each DicomCode is sent to the service.
      codes = hpDecisionSystem.GetProcedureCodeRelationships(gpcr_execParams.Codes.Select(icecode => icecode.Code).ToArray());
    }

    return codes;
  }

  #endregion

  #region Action : GetStudyPatients

  public static IEnumerable<StudyPatientModel> GetStudyPatients(object args)
  {
    if (args == null || args.GetType() != typeof(StudyPatientArgs))
    {
      throw new ArgumentException(string.Format(Strings.InvalidActionArgumentType, (args == null) ? string.Empty : args.GetType().Name)); // INTL_IGNORE
    }

    StudyPatientArgs rsbp_execParams = (StudyPatientArgs)args;


    // The identifier comes from the selector's patient and is used unchanged for every data source
    // queried.
    var patientIdentifier = new PatientIdentifier()
    {
      PatientID = rsbp_execParams.AdvancedStudySelector.Patient.ID,
      PatientGroup = rsbp_execParams.AdvancedStudySelector.Patient.PatientGroup
    };

    // Decide which datasources to use.
    IEnumerable<DataSource> dataSources;
    // The multi-source list is used only when the selector's own data source enables multi-source
    // matching and the list is non-null. Otherwise only that one data source is queried.
    if (rsbp_execParams.AdvancedStudySelector.Datasource.MultiSourcePatientMatchingEnabled
      && rsbp_execParams.AdvancedStudySelector.MultiSourcePatientMatchingDatasources != null)
    {
      dataSources = rsbp_execParams.AdvancedStudySelector.MultiSourcePatientMatchingDatasources;
    }
    else
    {
      dataSources = new[] { rsbp_execParams.AdvancedStudySelector.Datasource };
    }

    // Accumulate studies from all datasources.
    List<StudyPatientModel> output = new List<StudyPatientModel>();
    foreach (DataSource dataSource in dataSources)
    {
      // The lazy query captures currentDataSource. AddRange enumerates the query within the same
      // iteration, so each model is tagged with the data source it was read from.
      DataSource currentDataSource = dataSource;

      // Read studies from the datasource.
      IEnumerable<StudyPatientModel> studiesFromDataSource =
        from PatientStudyInfo info in currentDataSource.PatientData.ReadPatientStudiesForPatient(patientIdentifier)
        where info.StudyUID != (string)rsbp_execParams.AdvancedStudySelector.StudyInstanceUID
        select ToStudyPatientModel(info, currentDataSource);

      // Results are appended in data source order. The same study returned by two sources appears
      // twice.
      output.AddRange(studiesFromDataSource);
    }
    return output;
  }

  private static StudyPatientModel ToStudyPatientModel(PatientStudyInfo info, DataSource dataSource)
  {
    var studyModel = info.ToStudyPatientModel();
    studyModel.Datasource = dataSource;
    return studyModel;
  }

  #endregion

  #region Action : GetSeriesModels

  public static IEnumerable<SeriesModel> GetSeriesModels(object args)
  {
    if (args == null || args.GetType() != typeof(SeriesArgs))
    {
      throw new ArgumentException(string.Format(Strings.InvalidActionArgumentType, (args == null) ? string.Empty : args.GetType().Name)); // INTL_IGNORE
    }
    SeriesArgs gibs_execParams = (SeriesArgs)args;



    var seriesInfos = gibs_execParams.Datasource.PatientData.ReadSeriesForStudy((string)gibs_execParams.StudyUID);
    // Select is lazy, so ToSeriesModel runs only when the caller enumerates the result. Each
    // enumeration creates new model objects.
    var models = seriesInfos.Select(info =>
                                    {
                                      var m = info.ToSeriesModel();
                                      m.Datasource = gibs_execParams.Datasource;
                                      return m;
                                    });
    return models;
  }

  #endregion

  #region Action : CreateSeriesImage

  public static Image CreateSeriesImage(object args)
  {
    if (args == null || args.GetType() != typeof(GraphicArgs))
    {
      throw new ArgumentException(string.Format(Strings.InvalidActionArgumentType, (args == null) ? string.Empty : args.GetType().Name)); // INTL_IGNORE
    }
    GraphicArgs gst_execParams = (GraphicArgs)args;

    Image thumbnail = null;

    // Asks for a PNG at the requested pixel size.
    DatasetGraphicOptions o = new DatasetGraphicOptions()
    {
      Format = DatasetGraphicFormat.Png,
      Height = gst_execParams.Size.Height,
      Width = gst_execParams.Size.Width
    };
    var provider = gst_execParams.Datasource.GetMeltavexServiceInterface<IGraphicProvider>();
    var data = provider.CreateSeriesGraphic((string)gst_execParams.SeriesUID, o);

    // A null byte array from the provider yields a null image rather than an exception.
    if (data != null)
    {
      // Image.FromStream needs its stream to stay open for the image's lifetime, which is why the
      // MemoryStream is not disposed here.
      thumbnail = Image.FromStream(new MemoryStream(data, 0, data.Length) { Position = 0 });
    }

    return thumbnail;
  }

  #endregion

  #region Parameters

  public struct FileCacheArgs
  {
    public DataSource SourceDataSource { get; set; }
    public DicomFile SourceFile { get; set; }
    public string DataSourceName { get; set; }
  }

  /// <summary>
  /// FileVersion is the lowest cached file version GetCachedDicomFile accepts. The identifying
  /// fields both key the cache path and form the DicomDatasetIdentifier sent to the data source.
  /// </summary>
  public struct ImageRequest
  {
    public bool UseDatasourceOverride { get; set; }
    public DataSource DatasourceOverride { get; set; }
    public int FileVersion { get; set; }
    public DataSource DataSource { get; set; }
    public int ImageNumber { get; set; }
    public string SeriesModality { get; set; }
    public string PatientGroup { get; set; }
    public string PatientID { get; set; }
    public string SeriesUID { get; set; }
    public string InstanceUID { get; set; }
    public string StudyUID { get; set; }
  }

  public struct StudyDetailsArgs
  {
    public DataSource DataSource { get; set; }
    public Uid StudyId { get; set; }
  }

  public struct ProcedureCodeArgs
  {
    public DataSource DataSource { get; set; }
    public IEnumerable<DicomCode> Codes { get; set; }
  }

  /// <summary>
  /// The selector supplies the patient, the primary data source, the optional multi-source list and
  /// the study UID that GetStudyPatients excludes.
  /// </summary>
  public struct StudyPatientArgs
  {
    public StudyPatientModel AdvancedStudySelector { get; set; }
  }

  public struct SeriesArgs
  {
    public Uid StudyUID { get; set; }
    public DataSource Datasource { get; set; }
  }

  /// <summary>
  /// Size gives the height and width of the PNG requested from the data source's graphic provider.
  /// </summary>
  public struct GraphicArgs
  {
    public Uid SeriesUID { get; set; }
    public Size Size { get; set; }
    public DataSource Datasource { get; set; }
  }

  #endregion
}
