using System.Collections.Generic;
using System.Linq;
using Meltavex.HealthInformation;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    /// <summary>
    /// Fills the procedure codes of related studies from their DICOM details, and ranks each study
    /// by how its codes relate to the primary study's mapped procedure codes.
    /// </summary>
    public static class ProcedureCodeHelper
    {
        /// <summary>
        /// Reads the DICOM details of the studies and sets each study's ProcedureCodes (comma
        /// separated). Returns the details by study UID, or null when the archive returned none.
        /// </summary>
        public static Dictionary<string, DicomDetailsForHP> FillInProcedureCodeData(List<BrowserStudyModel> studies,
            Meltavex.PACS.Data.UnitTestHelpers.ClientPatientDataHelper patientDataHelper)
        {
            var details = patientDataHelper.ReadDicomDetailsForStudies(studies.Select(s => s.StudyUID));
            if (details == null || details.Count == 0)
            {
                return null;
            }

            var result = new Dictionary<string, DicomDetailsForHP>();
            foreach (var detail in details.Where(d => d != null && d.StudyUID != null && !string.IsNullOrEmpty(d.DicomDetails)))
            {
                result[detail.StudyUID] = DicomDetailsForHP.DeSerializeWithJSON(detail.DicomDetails);
            }

            foreach (var study in studies)
            {
                DicomDetailsForHP dicomDetails;
                if (study.StudyUID != null && result.TryGetValue(study.StudyUID, out dicomDetails) && dicomDetails != null)
                {
                    study.ProcedureCodes = string.Join(",", dicomDetails.ProcedureCodes.Select(c => c.Code));
                }
            }
            return result;
        }

        /// <summary>
        /// Maps the primary study's procedure codes through the archive's procedure code
        /// relationships, sets the primary's RelatedProcedureCodes, and gives every study the
        /// priority of its best related code (-1 when none relates).
        /// </summary>
        public static void FillInProcedureCodePriority(BrowserStudyModel primaryStudy, List<BrowserStudyModel> studies,
            Dictionary<string, DicomDetailsForHP> dicomDetails, DataSource dataSource, IReadProcedureCodeRelationships viewerRulesService)
        {
            string primaryCodes = primaryStudy.ProcedureCodes;
            DicomDetailsForHP primaryDetails;
            if (string.IsNullOrEmpty(primaryCodes) && primaryStudy.StudyUID != null &&
                dicomDetails.TryGetValue(primaryStudy.StudyUID, out primaryDetails) && primaryDetails != null)
            {
                primaryCodes = string.Join(",", primaryDetails.ProcedureCodes.Select(c => c.Code));
            }
            if (string.IsNullOrEmpty(primaryCodes) || viewerRulesService == null)
            {
                return;
            }

            var mappedCodes = viewerRulesService.GetProcedureCodeRelationships(primaryCodes.Split(','));
            if (mappedCodes == null)
            {
                return;
            }
            primaryStudy.RelatedProcedureCodes = string.Join(",", mappedCodes.Select(m => m.RelatedProcedureCode).Distinct());

            foreach (var study in studies)
            {
                study.ProcedureCodePriority = StudiesHelper.GetProcedureCodeRelationship(mappedCodes,
                    string.IsNullOrEmpty(study.ProcedureCodes) ? null : study.ProcedureCodes.Split(','));
            }
        }
    }
}
