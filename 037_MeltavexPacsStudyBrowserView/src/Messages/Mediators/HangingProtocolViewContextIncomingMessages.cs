/*
 * Seven message keys that drive what the hanging protocol panels draw, describe, select and clear,
 * in series/study and mammography variants.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public enum HangingProtocolViewContextIncomingMessages
    {
        HpSeriesStudyDrawCollection,
        HpSeriesStudyUpdateDescriptionText,
        HpSeriesStudyItemSelected,
        HpMammoDrawCollection,
        HpMammoUpdateDescription,
        HpMammoItemSelected,
        HpClearAndHideAllPanels
    }
}
