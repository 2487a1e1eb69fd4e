using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
  [DataContract]
  public enum DestinationType : byte
  {
    /// <summary>
    /// Any = 0 is the default and the value of an unset field.
    /// </summary>
    Any = 0,
    RAS, // for routing at the modality - DicomDestinationInfo
    Network,
    Dicom,
    Archive,
    ClientRequested,
    Folder
  }
}
