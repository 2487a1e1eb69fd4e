namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Names of the values that other programs hand to the viewer and its tools: command-line
    /// keys (used by name, via ToString()) and the [NAME] placeholders of custom tool parameters.
    /// </summary>
    public enum IntegrationParameters
    {
        // Command-line keys
        Accession,
        AccessionNumber,
        AuthenticationTicket,
        BypassUserAgreement,
        Command_Line_License,
        DatasourceName,
        Directory,
        HostName,
        HostPort,
        MaintenanceTicket,
        MeltavexExternalPassword,
        MeltavexExternalUserId,
        PatientGroup,
        PatientID,
        PatientId,
        PatientUID,
        RetrieveServerURI,
        RetrieveServicePort,
        RunWithoutAuthenticationUser,
        RunWithoutAuthenticationUserLimitedUseToken,
        StudyInstanceUID,
        StudyInstanceUid,
        StudyUID,
        Ticket,
        WorkingDir,

        // Custom tool placeholders
        ACCESSION,
        CURRENT_IMAGE_NUMBER,
        CURRENT_IMAGE_SERIES_UID,
        CUSTOM1,
        CUSTOM2,
        CUSTOM3,
        DATE,
        LOCATION_OF_IMAGE_FILES,
        LOCATION_OF_LIST_FILES,
        MODALITY,
        PATIENT_GROUP,
        PATIENT_ID,
        PRIMARY_ARCHIVE_PASSWORD,
        RELATED_IMAGE_FILE_PATH,
        RELATED_IMAGE_SOP_UID,
        RELATED_SERIES_UID,
        SECONDARY_CAPTURED_IMAGES_PATH,
        SERIES_RELATED_ANONYMOUS_URL_WITH_KEY,
        SOURCE_IMAGE_PATH,
        STUDY_RELATED_UID,
        TICKET,
        USERNAME,
        USER_FOLDER_PATH
    }
}
