/*
 * Six message keys for automation requests aimed at the study browser's filters.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public enum AutomationIncomingMessages
    {
        SwitchFilterTab,
        AddNewAdvancedWorklistTab,
        SetFilterData,
        SetCustomTimeSpan,
        SetCustomBirthDate,
        AutoSearchChanged
    }
}
