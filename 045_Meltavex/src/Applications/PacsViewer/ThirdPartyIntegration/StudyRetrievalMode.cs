namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration
{
    /// <summary>
    /// How studies are retrieved: every study for each patient, or a single prior found by UID.
    /// </summary>
    public enum StudyRetrievalMode
    {
        /// <summary>
        ///     Requests and loads all studies for each patient in the patient set.
        /// </summary>
        AllStudiesForPatient,

        /// <summary>
        ///     Requests and loads a single prior for a patient by study UID and
        ///     any known related studies.
        /// </summary>
        SinglePriorByUID
    }
}
