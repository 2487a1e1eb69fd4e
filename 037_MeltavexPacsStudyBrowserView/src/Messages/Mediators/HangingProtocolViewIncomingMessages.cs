/*
 * Message keys for the hanging protocol view. They cover which presenter is visible, whether
 * mammography workflow navigation is enabled, and whether series/study layouts may be created,
 * removed, duplicated or edited. The first eleven members take implicit values from zero.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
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
        HpSeriesStudyEditHpLayoutEnabledChanged,
        // The host's names for messages of this view (the members they equal) and the host's own messages.
        HpSeriesStudyAdjustCreateAllowed = HpSeriesStudyCreateHpLayoutEnabledChanged,
        HpSeriesStudyAdjustDuplicateAllowed = HpSeriesStudyDuplicateHpLayoutEnabledChanged,
        HpSeriesStudyAdjustEditAllowed = HpSeriesStudyEditHpLayoutEnabledChanged,
        HpSeriesStudyAdjustRemoveAllowed = HpSeriesStudyRemoveHpLayoutEnabledChanged,
        IsManageCommandAvailable = HpMammoManageWorkflowEnabledChanged,
        NavigateNextCommand = HpMammoApplyNextEnabledChanged,
        NavigatePreviousCommand = HpMammoApplyPreviousEnabledChanged,
        SwitchToMammoPresenter = HpMammographyVisible,
        SwitchToSeriesPresenter = HpSeriesStudyVisible,
        AddColumnNamesHpLayouts = HpSeriesStudyEditHpLayoutEnabledChanged + 1,
        EnableHPLayoutControls = HpSeriesStudyEditHpLayoutEnabledChanged + 2
    }
}
