/*
 * Carries an authenticated user name alongside an array of preliminary reports as one data
 * contract.
 */
using System;
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services.DTOs
{
  [Serializable]
  [DataContract]
  public class PreliminaryImpressionGroup
  {
    [DataMember]
    public String AuthenticatedUserName;
    [DataMember]
    public PreliminaryReportInfo[] PreliminaryReports;
  }
}
