/*
 * Picks prior studies of a patient to show beside a current study, and classifies how two studies
 * relate. The prior-study finders keep studies dated on or before the current one, excluding its
 * UID, and sort them newest first. They then bucket them by whether the modality matches and how
 * StringHelper.CloseEnough judges the anatomical areas, and fill the result bucket by bucket up to
 * the requested count. GetStudyRelationship combines the private Has* checks into flags.
 * GetProcedureCodeRelationship ranks shared procedure codes by their mapped priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Utilities;
using Meltavex.HealthInformation;
using Meltavex.Integration.RIS;

namespace Meltavex.PACS.Services
{
    public static class StudiesHelper
    {
        /// <summary>
        /// Difference limit passed to StringHelper.CloseEnough in every anatomical-area comparison
        /// in this class.
        /// </summary>
        private const int MaxDiffs = 3;

        /// <summary>
        /// Looks up the current study by UID in the same table, then searches with its modality,
        /// area and date using the similar matching of the overload below. A null or empty table,
        /// or a UID not in it, gives an empty list rather than null.
        /// </summary>
        public static List<PatientStudyInfo> FindOlderRelatedStudies(List<PatientStudyInfo> studiesTable, string studyUID, 
                                                                    int priorStudiesCount)
        {
            if (studiesTable != null && studiesTable.Count >= 1)
            {
                IEnumerable<PatientStudyInfo> currents = studiesTable.Where(study => study.StudyUID == studyUID);
                if (currents.Count() > 0)
                    return FindOlderRelatedStudies(studiesTable, currents.First().StudyUID, currents.First().Modality,
                                                    currents.First().AnatomicalArea, currents.First().StudyDate, 
                                                    priorStudiesCount);
            }
            return new List<PatientStudyInfo>();
        }

        /// <summary>
        /// Self is returned alone when == reports the two PatientData values equal. Otherwise each
        /// passing check adds its own flag, so several flags can be set at once. A null argument
        /// gives None.
        /// </summary>
        public static StudyRelationship GetStudyRelationship(RelatedPatientStudyInfo primaryStudy, RelatedPatientStudyInfo secondaryStudy)
        {
            StudyRelationship studyRelationship = StudyRelationship.None;
            if (primaryStudy != null && secondaryStudy != null)
            {
                if (primaryStudy.PatientData == secondaryStudy.PatientData)
                {
                    studyRelationship = StudyRelationship.Self;
                }
                else
                {
                    if (HasSameModality(primaryStudy, secondaryStudy))
                        studyRelationship |= StudyRelationship.SameModality;
                    if (HasSameProcedureCode(primaryStudy, secondaryStudy))
                        studyRelationship |= StudyRelationship.SameProcedure;
                    if (HasRelatedProcedureCode(primaryStudy, secondaryStudy))
                        studyRelationship |= StudyRelationship.RelatedProcedure;
                    if (HasSimilarStudyDescription(primaryStudy, secondaryStudy))
                        studyRelationship |= StudyRelationship.SimilarStudyDescription;
                    if (HasSamePatient(primaryStudy, secondaryStudy))
                        studyRelationship |= StudyRelationship.SamePatient;
                }
            }

            return studyRelationship;
        }

        /// <summary>
        /// Returns -1 when either input is null or they share no code. Otherwise each shared code
        /// is looked up by its first entry in mappedProcedureCodes, and the lowest Priority wins.
        /// For example, mapped A with priority 2 and B with priority 1, checked against codes A and
        /// B, gives 1.
        /// </summary>
        public static int GetProcedureCodeRelationship(IEnumerable<ProcedureCodeRelationshipInfo> mappedProcedureCodes,
            IEnumerable<string> procedureCodes)
        {
            int procedureCodeRelationship = -1;
            if (mappedProcedureCodes != null && procedureCodes != null)
            {
                IEnumerable<string> commonCodes = mappedProcedureCodes.Select(o => o.ProcedureCode).Intersect(procedureCodes);
                if (commonCodes.Count() > 0)
                    procedureCodeRelationship = commonCodes.Min(o => mappedProcedureCodes.First(p => string.Equals(p.ProcedureCode, o)).Priority);
            }
            return procedureCodeRelationship;
        }

        /// <summary>
        /// Equal top-level modalities decide at once. Otherwise the secondary study's DICOM
        /// modality list is searched for the primary's modality, and then the two DICOM lists are
        /// intersected. With no DICOM details on the secondary study, the answer is false.
        /// </summary>
        private static bool HasSameModality(RelatedPatientStudyInfo primaryStudy, RelatedPatientStudyInfo secondaryStudy)
        {
            bool hasSameModality = false;
            if (primaryStudy.PatientData.Modality == secondaryStudy.PatientData.Modality)
            {
                hasSameModality = true;
                return hasSameModality;
            }

            if (secondaryStudy.DicomDetails != null)
            {
                hasSameModality = secondaryStudy.DicomDetails.Modalities.Contains(primaryStudy.PatientData.Modality);
                if (!hasSameModality && primaryStudy.DicomDetails != null)
                {
                    hasSameModality = primaryStudy.DicomDetails.Modalities.Intersect(
                        secondaryStudy.DicomDetails.Modalities).Count() > 0;
                }
            }

            return hasSameModality;
        }

        /// <summary>
        /// Needs DICOM details on both studies, or the result is false. Two empty code lists count
        /// as the same procedure. One empty list against a non-empty one does not, because their
        /// intersection is empty.
        /// </summary>
        private static bool HasSameProcedureCode(RelatedPatientStudyInfo primaryStudy, RelatedPatientStudyInfo secondaryStudy)
        {
            bool hasSameProcedureCode = false;
            if (primaryStudy.DicomDetails != null && secondaryStudy.DicomDetails != null)
            {
                var primaryCodes = primaryStudy.DicomDetails.ProcedureCodes.Select(o => o.Code);
                var secondaryCodes =secondaryStudy.DicomDetails.ProcedureCodes.Select(o => o.Code);
                if (primaryCodes.Count() == 0 && secondaryCodes.Count() == 0)
                {
                    hasSameProcedureCode = true;
                }
                else
                {
                    hasSameProcedureCode = primaryCodes.Intersect(
                        secondaryCodes).Count() > 0;
                }
            }
            return hasSameProcedureCode;
        }

        /// <summary>
        /// One-directional: the primary's mapped RelatedProcedureCode values are compared with the
        /// secondary's DICOM procedure codes, so swapping the arguments can change the result.
        /// </summary>
        private static bool HasRelatedProcedureCode(RelatedPatientStudyInfo primaryStudy, RelatedPatientStudyInfo secondaryStudy)
        {
            bool hasRelatedProcedureCode = false;
            if (primaryStudy.MappedProcedureCodes != null && secondaryStudy.DicomDetails != null)
            {
                var secondaryCodes = secondaryStudy.DicomDetails.ProcedureCodes.Select(o => o.Code);
                hasRelatedProcedureCode = primaryStudy.MappedProcedureCodes.Select(o => o.RelatedProcedureCode).Intersect(secondaryCodes).Count() > 0;
            }
            return hasRelatedProcedureCode;
        }

        /// <summary>
        /// Compares the AnatomicalArea fields. Only CloseEnough's return value is used; the flag it
        /// fills through ref is ignored here.
        /// </summary>
        private static bool HasSimilarStudyDescription(RelatedPatientStudyInfo primaryStudy, RelatedPatientStudyInfo secondaryStudy)
        {
            bool hasSimilarStudyDescription = false;
            return StringHelper.CloseEnough(primaryStudy.PatientData.AnatomicalArea, 
                                            secondaryStudy.PatientData.AnatomicalArea, 
                                            MaxDiffs, ref hasSimilarStudyDescription); 
        }

        /// <summary>
        /// Comparison is case-insensitive through ToUpper on both sides, and patient ID and patient
        /// group must both match.
        /// </summary>
        private static bool HasSamePatient(RelatedPatientStudyInfo primaryStudy, RelatedPatientStudyInfo secondaryStudy)
        {
            return primaryStudy.PatientData.PatientID.ToUpper().Equals(secondaryStudy.PatientData.PatientID.ToUpper()) &&
                primaryStudy.PatientData.PatientGroup.ToUpper().Equals(secondaryStudy.PatientData.PatientGroup.ToUpper());
        }

        /// <summary>
        /// Dispatches on useExactMatching; its default of false selects the two-bucket similar
        /// search.
        /// </summary>
        public static List<PatientStudyInfo> FindOlderRelatedStudies(List<PatientStudyInfo> studiesTable, string studyUID,
                                                                string modality, string anatomicalArea,
                                                                DateTime studyDate, int priorStudiesCount,
                                                                bool useExactMatching = false)
        {
            if (useExactMatching)
                return FindOlderRelatedStudiesExact(studiesTable, studyUID, modality, anatomicalArea,
                                                    studyDate, priorStudiesCount);
            return FindOlderRelatedStudiesSimilar(studiesTable, studyUID, modality, anatomicalArea,
                                                studyDate, priorStudiesCount);
        }

        /// <summary>
        /// A study enters a bucket only when CloseEnough returns true. The flag it writes through
        /// ref then splits close areas from far ones.
        /// </summary>
        public static List<PatientStudyInfo> FindOlderRelatedStudiesExact(List<PatientStudyInfo> studiesTable, string studyUID,
                                                                string modality, string anatomicalArea,
                                                                DateTime studyDate, int priorStudiesCount)
        {
            bool areAreasClose = false;
            List<PatientStudyInfo> olderStudies = new List<PatientStudyInfo>();

            List<PatientStudyInfo> sameModalityCloseAreas = new List<PatientStudyInfo>();
            List<PatientStudyInfo> sameModalityFarAreas = new List<PatientStudyInfo>();
            List<PatientStudyInfo> diffModalityCloseAreas = new List<PatientStudyInfo>();
            List<PatientStudyInfo> diffModalityFarAreas = new List<PatientStudyInfo>();

            if (studiesTable != null && studiesTable.Count > 0)
            {
                // Studies dated after the current one, and the current study itself, are left out.
                // The newest-first order carries into each bucket.
                foreach (PatientStudyInfo study in studiesTable
                                                    .Where(study => study.StudyDate <= studyDate && study.StudyUID != studyUID)
                                                    .OrderByDescending(study => study.StudyDate))
                {
                    if (StringHelper.CloseEnough(study.AnatomicalArea, anatomicalArea, MaxDiffs,
                                                ref areAreasClose))
                    {
                        if (study.Modality == modality)
                        {
                            if (areAreasClose)
                                sameModalityCloseAreas.Add(study);
                            else
                                sameModalityFarAreas.Add(study);
                        }
                        else
                        {
                            if (areAreasClose)
                                diffModalityCloseAreas.Add(study);
                            else
                                diffModalityFarAreas.Add(study);
                        }
                    }
                }
            }

            // Buckets are drained in priority order: same modality and close area, same modality
            // and far area, other modality and close area, other modality and far area. Example
            // with priorStudiesCount 3, two same-close studies and four other-close studies: the
            // result holds both same-close studies, then the newest other-close one.
            foreach (PatientStudyInfo study in sameModalityCloseAreas)
            {
                olderStudies.Add(study);
                // The count check follows the add. A count of zero or less therefore still returns
                // one study when this bucket is non-empty, while the later buckets are skipped by
                // their guards.
                if (olderStudies.Count >= priorStudiesCount)
                    break;
            }

            if (olderStudies.Count < priorStudiesCount)
            {
                foreach (PatientStudyInfo study in sameModalityFarAreas)
                {
                    olderStudies.Add(study);
                    if (olderStudies.Count >= priorStudiesCount)
                        break;
                }
            }

            if (olderStudies.Count < priorStudiesCount)
            {
                foreach (PatientStudyInfo study in diffModalityCloseAreas)
                {
                    olderStudies.Add(study);
                    if (olderStudies.Count >= priorStudiesCount)
                        break;
                }
            }

            if (olderStudies.Count < priorStudiesCount)
            {
                foreach (PatientStudyInfo study in diffModalityFarAreas)
                {
                    olderStudies.Add(study);
                    if (olderStudies.Count >= priorStudiesCount)
                        break;
                }
            }

            return olderStudies;
        }

        /// <summary>
        /// Follows the same flow as the exact search but with only two buckets. The ref flag is
        /// ignored, so any study CloseEnough accepts is ranked only by whether its modality
        /// matches.
        /// </summary>
        public static List<PatientStudyInfo> FindOlderRelatedStudiesSimilar(List<PatientStudyInfo> studiesTable, string studyUID,
                                                                string modality, string anatomicalArea,
                                                                DateTime studyDate, int priorStudiesCount)
        {
            bool areAreasClose = false;
            List<PatientStudyInfo> olderStudies = new List<PatientStudyInfo>();

            List<PatientStudyInfo> sameModalityCloseAreas = new List<PatientStudyInfo>();
            List<PatientStudyInfo> diffModalityCloseAreas = new List<PatientStudyInfo>();

            if (studiesTable != null && studiesTable.Count > 0)
            {
                foreach (PatientStudyInfo study in studiesTable
                                                    .Where(study => study.StudyDate <= studyDate && study.StudyUID != studyUID)
                                                    .OrderByDescending(study => study.StudyDate))
                {
                    if (StringHelper.CloseEnough(study.AnatomicalArea, anatomicalArea, MaxDiffs,
                                                ref areAreasClose))
                    {
                        if (study.Modality == modality)
                        {
                            sameModalityCloseAreas.Add(study);
                        }
                        else
                        {
                            diffModalityCloseAreas.Add(study);
                        }
                    }
                }
            }

            foreach (PatientStudyInfo study in sameModalityCloseAreas)
            {
                olderStudies.Add(study);
                if (olderStudies.Count >= priorStudiesCount)
                    break;
            }

            // Other-modality studies only fill whatever the same-modality bucket left short of
            // priorStudiesCount.
            if (olderStudies.Count < priorStudiesCount)
            {
                foreach (PatientStudyInfo study in diffModalityCloseAreas)
                {
                    olderStudies.Add(study);
                    if (olderStudies.Count >= priorStudiesCount)
                        break;
                }
            }

            return olderStudies;
        }


        /// <summary>
        /// Returns studies in the closed window from studyDate minus maxAge up to studyDate,
        /// excluding studyUID, newest first, with no modality or area test. Example: a current
        /// study on day 100 with maxAge of 30 days keeps studies from days 70 through 100. A null
        /// or empty table gives an empty list.
        /// </summary>
        public static List<PatientStudyInfo> GetOlderStudies(List<PatientStudyInfo> studiesTable, string studyUID, DateTime studyDate, TimeSpan maxAge)
        {
            List<PatientStudyInfo> olderStudies = new List<PatientStudyInfo>();
            if (studiesTable != null && studiesTable.Count > 0)
            {
                olderStudies = studiesTable.Where(study => (study.StudyDate <= studyDate) &&
                                                            (study.StudyDate >= (studyDate - maxAge)) &&
                                                             (study.StudyUID != studyUID)
                                                            )
                                                            .OrderByDescending(study => study.StudyDate)
                                                            .ToList();
            }
            return olderStudies;

        }
    }
}
