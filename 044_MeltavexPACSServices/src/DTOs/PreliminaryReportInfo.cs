using System;
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services.DTOs
{
  // Collection of preliminary report information returned from the
  // Server component.  Used by Health Connect to display preliminary
  // report information
  [Serializable]
  [DataContract]
  public class PreliminaryReportInfo
  {
    /// <summary>
    /// These are public fields, not properties; DataMember serializes them the same way.
    /// </summary>
    [DataMember]
    public String StudyUID;
    [DataMember]
    public String PatientGroup;
    [DataMember]
    public String PatientID;
    [DataMember]
    public String CreatedByUserName;
    [DataMember]
    public String Comments;
    [DataMember]
    public String Result;
    [DataMember]
    public DateTime CreatedOnDate;
  }
}
