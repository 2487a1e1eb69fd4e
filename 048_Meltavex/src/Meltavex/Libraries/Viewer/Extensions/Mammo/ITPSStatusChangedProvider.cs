/*
 * Sets a status transition on a group of studies for a patient, reads studies for a patient or for
 * a single prior study, and reports errors together with their exception.
 */
using System;

namespace Meltavex.Libraries.Viewer.Extensions.Mammo
{
  /// <summary>Reports and reads study status changes.</summary>
  public interface ITPSStatusChangedProvider
  {
    void SetStudyGroupStatus(string[] studyInstanceUIDs, string patientID, string patientGroup, Meltavex.PACS.Services.StudyStatusTransition transitionStatus);

    BELLENOModalityGroup[] GetStudiesForPatient(string patientID);

    BELLENOModalityGroup[] GetModalityGroupForSinglePriorStudy(string studyUID);

    void ReportError(string error, Exception ex);
  }
}
