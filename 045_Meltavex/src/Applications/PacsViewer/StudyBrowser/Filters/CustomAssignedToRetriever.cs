/*
 * Handles the study browser's request to open the assigned-to form. It shows a UserFilterForm
 * modally over the study browser window, prefilled with the message's user name if there is one.
 * On any result other than OK it calls the message's RevertSettingCallback; on OK it stores the
 * chosen name as custom data on the message's filter list.
 */
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Applications.PacsViewer.StudyBrowser.Util;
using StudyBrowserMessages = Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Filters
{
    public static class CustomAssignedToRetriever
    {
        public static void RegisterForMessages()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.OpenAssignedToForm, OnCustomAssignedToRequested);
        }

        private static void OnCustomAssignedToRequested(object obj)
        {
            if (obj is StudyBrowserMessages.Filters.AssignedToMessage)
            {
                StudyBrowserMessages.Filters.AssignedToMessage assignedToMessage = obj as StudyBrowserMessages.Filters.AssignedToMessage;

                UserFilterForm filterForm = null;
                // A null or empty UserName leaves the form at its own defaults, so only a real
                // name is prefilled.
                if (!string.IsNullOrEmpty(assignedToMessage.UserName))
                {
                    filterForm = new UserFilterForm { UserName = assignedToMessage.UserName };
                }
                else
                {
                    filterForm = new UserFilterForm();
                }

                // Any result other than OK, including Cancel, undoes the setting through the
                // message's own callback and leaves the filter list untouched.
                if (System.Windows.Forms.DialogResult.OK != filterForm.ShowDialog(App.Instance.StudyBrowser.GetWin32Window()))
                {
                    assignedToMessage.RevertSettingCallback();
                    return;
                }

                StudyBrowserMessages.Filters.CustomFilterData.CustomAssignedTo assignedToValue = new StudyBrowserMessages.Filters.CustomFilterData.CustomAssignedTo()
                {
                    UserName = filterForm.UserName,
                };

                // FilterType tells the filter list which filter the CustomAssignedTo value belongs
                // to.
                assignedToMessage.FilterList.SetCustomData(assignedToValue, assignedToMessage.FilterType);
            }
        }
    }
}
