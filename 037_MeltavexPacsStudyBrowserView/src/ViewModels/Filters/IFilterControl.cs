/*
 * Declares one method that takes an untyped object to update studies from a query.
 */
namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters
{
    public interface IFilterControl
    {
        void UpdateStudiesFromQuery(object obj);
    }
}
