/*
 * Declares filter data that exposes a read-only custom string and converts a given string.
 */
namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData
{
    public interface ICustomFilterData
    {
        string CustomStringValue
        {
            get;
        }

        string ConvertFromStringValue(string customData);
    }
}
