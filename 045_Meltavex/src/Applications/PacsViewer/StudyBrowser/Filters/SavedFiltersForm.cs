/*
 * Opens the saved-filter editor when the study browser asks for it and turns the user's edits into
 * filter messages: names to delete go out as DeleteSavedFilters, and a non-empty name to add goes
 * out as AddSavedFilter.
 */
using System.Windows;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Applications.PacsViewer.StudyBrowser.Util;

using StudyBrowserMessages = Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes;
using StudyBrowserViewModels = Meltavex.Pacs.StudyBrowserView.ViewModels;
using FilterMessages = Meltavex.Pacs.StudyBrowserView.Messages.Mediators.FilterMessages;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Filters
{
    public static class SavedFiltersForm
    {
        public static void RegisterForMessages()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.OpenFilterEditor, OnEditFiltersRequested);
        }

        private static void OnEditFiltersRequested(object obj)
        {
            var filterEditorForm = new WorkListEditorForm();

            string[] selectedList = null;

            // Only a string array payload is passed to the form, through its Delete property.
            if (obj is string[])
            {
                selectedList = obj as string[];
                filterEditorForm.Delete = selectedList;
            }

            // Changes are sent only on OK and only when the request carried a string array;
            // otherwise the dialog closes without effect. Delete is read back after the dialog, so
            // the names sent are whatever the form holds then.
            if (System.Windows.Forms.DialogResult.OK == filterEditorForm.ShowDialog(App.Instance.StudyBrowser.GetWin32Window()) && selectedList != null)
            {
                string[] itemsToDelete = filterEditorForm.Delete;
                if (itemsToDelete != null && itemsToDelete.Length > 0)
                {
                    FilterMediator.Instance.NotifyColleagues(FilterMessages.DeleteSavedFilters, itemsToDelete);
                }

                if (!string.IsNullOrEmpty(filterEditorForm.Add))
                {
                    FilterMediator.Instance.NotifyColleagues(FilterMessages.AddSavedFilter, filterEditorForm.Add);
                }
            }
        }
    }
}
