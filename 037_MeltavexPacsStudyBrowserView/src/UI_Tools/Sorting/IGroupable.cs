/*
 * Internal contract for types that carry a readable and settable GroupName string.
 */
namespace Meltavex.Pacs.StudyBrowserView.UI_Tools.Sorting
{
    interface IGroupable
    {
        string GroupName
        {
            get;
            set;
        }
    }
}
