/*
 * Builds a hanging protocol's display name from the modalities and study descriptions of its study
 * type definitions. Each value is gathered into a comma-joined list, skipping blank values and
 * values already contained in that list. The result is formatted as "modality (description)",
 * except when the combined modality is exactly DOC or ECG. The name is then written back to the
 * protocol.
 */
using Meltavex.Pacs.SeriesStudyPresenter.Models;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.SeriesStudyPresenter.Extensions
{
    internal static class HangingProtocolExtensions
    {
        /// <summary>
        /// Generate a name for the hanging protocol based on the study modality and description
        /// for all the studies found in the study definition.
        /// </summary>
        /// <param name="lhs"> The hanging protocol. </param>
        public static void GenerateName(this Models.HangingProtocol lhs)
        {
            string name = string.Empty;
            
            // With no definitions, none of the building below runs and the name stays empty.
            if (lhs.DefinitionSequence.Count > 0)
            {
                string modality = null;
                string description = null;

                foreach (StudyTypeDefinition study in lhs.DefinitionSequence)
                {
                    //
                    // Get Modality.
                    //

                    if (false == string.IsNullOrWhiteSpace(study.Modality))
                    {
                        if (string.IsNullOrEmpty(modality))
                        {
                            modality = study.Modality;
                        }
                        else if (false == modality.Contains(study.Modality))
                        {
                            // The duplicate test searches the joined string for a substring. After
                            // "CT, MR", a later "MR" is skipped, and so is any value that appears
                            // inside an earlier one.
                            modality = string.Join(", ", modality, study.Modality);
                        }
                    }

                    //
                    // Get Description.
                    //

                    if (false == string.IsNullOrWhiteSpace(study.StudyDescription))
                    {
                        if (string.IsNullOrEmpty(description))
                        {
                            description = study.StudyDescription;
                        }
                        else if (false == description.Contains(study.StudyDescription))
                        {
                            // Descriptions use the same substring test as modalities, so a
                            // description contained in one already gathered is not appended again.
                            description = string.Join(", ", description, study.StudyDescription);
                        }
                    }
                }

                //
                // Set the name based on if there is a description and modality.
                //

                if (modality == "DOC")
                {
                    // This applies only when DOC is the sole modality gathered. A combined value
                    // such as "DOC, CT" falls through to the general format.
                    name = "DOC";
                }
                else if (modality == "ECG")
                {
                    name = "ECG";
                }
                else
                {
                    // Either part may be empty. Modality "CT, MR" with description "Chest" gives
                    // "CT, MR (Chest)". With no description it gives "CT, MR " with a trailing
                    // space, and with neither it gives a single space.
                    name = string.Format("{0} {1}",
                        (string.IsNullOrWhiteSpace(modality) == false) ? modality : string.Empty,
                        (string.IsNullOrWhiteSpace(description) == false) ? "(" + description + ")" : string.Empty);
                }
            }

            // The name is assigned even when empty, so any previous name is replaced.
            lhs.Name = name;
        }
    }
}
