/*
 * Attribute presence filter; Ignore is zero and the default.
 */
namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    public enum FilterByAttributePresence
    {
        Ignore,
        Present,
        Absent,
    }
}
