/*
 * Counts the related studies of a study that are dated on or before it and whose relationship to
 * the primary study carries any of three relationship flags.
 */
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents.Models;
using System.Linq;

namespace Meltavex.Pacs.PacsViewer.Extensions
{
    public static class StudyPatientModelExtensions
    {

        public static uint GetRelatedStudyCount(this StudyPatientModel spm)
        {
            uint priors = 0;

            var orderedRelatedStudies = spm.RelatedStudies.OrderByDescending(o => o.StudyDate);

            var olderStudies = orderedRelatedStudies.Where(o => o.StudyDate <= spm.StudyDate);

            // Taken together, the two flag tests accept a study when OtherStudyForSPS, SamePatient
            // or SpsFromSameAccession is set. Sorting by date does not change the count.
            foreach (StudyPatientModel model in olderStudies)
            {
                //if from same patient or other patient and same accession
                if ((model.PrimaryStudyRelationship.Relationship & (StudyRelationship.OtherStudyForSPS | StudyRelationship.SamePatient)) != 0 ||
                    (model.PrimaryStudyRelationship.Relationship & (StudyRelationship.SpsFromSameAccession | StudyRelationship.OtherStudyForSPS)) != 0)
                {
                    priors++;
                }
            }

            return priors;
        }

    }
}
