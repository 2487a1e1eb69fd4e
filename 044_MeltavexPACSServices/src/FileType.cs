using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
  /// <summary>
  /// No values are assigned explicitly, so reordering members changes their numeric values.
  /// </summary>
  [DataContract]
  public enum FileType
  {
    LicenseAgreement,
    SiteLogo,
    CalciumScoringReportTemplate,
    EjectionFractionReportTemplate,
    StudyCategorizationXML
  }
}
