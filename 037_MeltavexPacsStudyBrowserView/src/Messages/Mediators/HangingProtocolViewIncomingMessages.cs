namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    /// <summary>
    /// Visibility, selection and enabled-state updates for the hanging protocol views.
    /// </summary>
    public enum HangingProtocolViewIncomingMessages
    {
        HpSeriesStudyVisible,
        HpMammographyVisible,
        HpMammoManageWorkflowEnabledChanged,    
        HpMammoApplyPreviousEnabledChanged,
        HpMammoApplyNextEnabledChanged,
        HpMammoItemSelected,
        HpSeriesStudyItemSelected,
        HpSeriesStudyCreateHpLayoutEnabledChanged,
        HpSeriesStudyRemoveHpLayoutEnabledChanged,
        HpSeriesStudyDuplicateHpLayoutEnabledChanged,
        HpSeriesStudyEditHpLayoutEnabledChanged
    }
}
