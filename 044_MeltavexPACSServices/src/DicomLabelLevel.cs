using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
  // see Anonymization Service for usage
  // whoever uses this has to do the proper verification
  // of label level relationship, etc.
  [DataContract]
  public enum DicomLabelLevel
  {
    /// <summary>
    /// These are ordered from the broadest level to the narrowest: PATIENT, then STUDY, then
    /// SERIES, then IMAGE.
    /// </summary>
    PATIENT,
    STUDY,
    SERIES,
    IMAGE
  }
}
