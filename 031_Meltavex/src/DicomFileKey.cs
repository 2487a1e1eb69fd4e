/*
 * Builds a registry key that identifies one DICOM instance, from a DicomFile, a DicomFileModel or
 * a DicomFileDocumentData, through static From methods that call private constructors. Each
 * constructor fills the series UID, the SOP instance UID and the instance number. Equals and
 * GetHashCode both use the same UID fields and instance number, so keys that compare equal also
 * hash alike.
 */
using System;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Interfaces;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

sealed class DicomFileKey : ModelProviderKey
{
    #region Fields

    private Uid _studyInstanceUID;
    private Uid _seriesInstanceUID;
    private Uid _sopInstanceUID;
    private int _instanceNumber = -1;

    #endregion
    #region Methods

    public static ModelProviderKey FromDicomFile(DicomFile obj)
    {
        return new DicomFileKey(obj);
    }
    public static ModelProviderKey FromModel(DicomFileModel obj)
    {
        return new DicomFileKey(obj);
    }
    public static ModelProviderKey FromDocumentData(DicomFileDocumentData obj)
    {
        return new DicomFileKey(obj);
    }

    /// <summary>
    /// Identity short-cuts the check. Otherwise only another DicomFileKey can be equal, and any
    /// other key type or null compares unequal.
    /// </summary>
    public override Boolean Equals(ModelProviderKey obj)
    {
        Boolean equal = ReferenceEquals(this, obj);

        if (!equal)
        {
            DicomFileKey key = obj as DicomFileKey;
            if (key != null)
            {
                equal = _studyInstanceUID == key._studyInstanceUID &&
                        _seriesInstanceUID == key._seriesInstanceUID &&
                        _sopInstanceUID == key._sopInstanceUID &&
                        _instanceNumber == key._instanceNumber;
            }
        }

        return equal;
    }


    public override Int32 GetHashCode()
    {
        // Hashes the text formed by joining the study, series and SOP UIDs and the instance
        // number, with a null UID written as empty text. For example, UIDs A, B, C and instance 7
        // give the text ABC7, which is then hashed.
        return String.Format("{0}{1}{2}{3}",
            _studyInstanceUID==null ? "":(String)_studyInstanceUID,
            _seriesInstanceUID==null ? "":(String)_seriesInstanceUID, 
            _sopInstanceUID == null ? "":(String)_sopInstanceUID,
            _instanceNumber)
            .GetHashCode();
    }

    #endregion
    #region Initialization

    private DicomFileKey(DicomFile df)
    {
        // Both module wrappers read the same data set.
        GeneralSeriesModuleIOD gsm = new GeneralSeriesModuleIOD(df.DataSet);
        SOPCommonModuleIOD scm = new SOPCommonModuleIOD(df.DataSet);

        _seriesInstanceUID = gsm.SeriesInstanceUID;
        _sopInstanceUID = scm.SOPInstanceUID;
        _instanceNumber = scm.InstanceNumber;
    }

    private DicomFileKey(DicomFileModel model)
    {
        GeneralSeriesModuleIOD gsm = model.GetIOD<GeneralSeriesModuleIOD>();
        SOPCommonModuleIOD scm = model.GetIOD<SOPCommonModuleIOD>();

        _seriesInstanceUID = gsm.SeriesInstanceUID;
        _sopInstanceUID = scm.SOPInstanceUID;
        _instanceNumber = scm.InstanceNumber;
    }

    private DicomFileKey(DicomFileDocumentData dfdd)
    {
        _seriesInstanceUID = dfdd.SeriesInstanceUID;
        _sopInstanceUID = dfdd.SOPInstanceUID;
        _instanceNumber = dfdd.InstanceNumber;
    }

    #endregion
}
