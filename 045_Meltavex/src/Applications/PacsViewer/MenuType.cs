namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// The groups of the filter fields in the context menu of the filter search control. A field
    /// in no group is listed in the main menu, so Main must stay the default value.
    /// </summary>
    public enum MenuType
    {
        Main,
        Patient,
        Study,
        Facility,
        Doctors,
        Other,
        TeachingFile
    }
}
