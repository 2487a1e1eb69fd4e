/*
 * Enumerates the study fields and options a filter can target. Values count up by one from None.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters
{
    public enum StudyFilterType
    {
        /// <summary>
        /// None is fixed at 0, so a default StudyFilterType value equals None and DataSources is 1.
        /// </summary>
        None = 0,
        DataSources,
        TimeFrames,
        Modalities,
        Radiologist,
        ReferringPhysician,
        Statuses,
        PatientGroup,
        Institution,
        StudyID,
        PatientId,
        LastName,
        FirstName,
        AnatomicalArea,
        AccessionNumber,
        HasKeyImages,
        IsTeachingFile,
        Custom1,
        Custom2,
        Custom3,
        HasReport,
        HasNotes,
        ProcedureStatus,
        Priority,
        Facilities,
        BirthDate,
        CurrentUser,
        AssignedTo,
        Physician,
        PathologicEntity,
        OrganSystem,
        AnatomicLocation,
        PathologicCategory,
        Difficulty,
        Quality,
        IsStudyOfInterest,
        NumberOfStudies,
        AutoLoadStudyResults,
        SavedFilters,
        PreliminaryReadResult,
        IsAssigned,
        /// <summary>
        /// Last member, valued 41. Appending below keeps every earlier value unchanged, while
        /// inserting above shifts all later ones.
        /// </summary>
        StudyLastStatusUpdate
    }
}
