/*
 * Serves the study browser's request for a custom date range. A TimeSpanMessage is dispatched by
 * its FilterType: TimeFrames goes to HandleTimeSpan and BirthDate goes to HandleBirthDate, while
 * any other type is ignored without reverting. Both handlers run the same steps. Each shows a
 * DateTimeRangeForm modally over the study browser window, prefilled with the message's previous
 * range if it has one. It reverts through the message's callback unless the result is OK, and
 * otherwise stores the chosen Start and End as a CustomTimeSpan on the filter list.
 */
using System.Windows;
using System.Windows.Forms;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using StudyBrowserMessages = Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes;
using Meltavex.Applications.PacsViewer.StudyBrowser.Util;
using Datasource = Meltavex.PACS.Data.DataSource;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Filters
{
    public static class CustomTimeFrameRetriever
    {
        public static void RegisterForMessages()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.OpenTimeSpanForm, OnTimeSpanRequested);
        }

        private static void OnTimeSpanRequested(object obj)
        {
            if (obj is StudyBrowserMessages.Filters.TimeSpanMessage)
            {
                StudyBrowserMessages.Filters.TimeSpanMessage timeSpanMessage = obj as StudyBrowserMessages.Filters.TimeSpanMessage;
                // The reply copies FilterType and the FilterList reference, so SetCustomData in
                // the handlers acts on the same list that came with the request, while the
                // incoming message keeps its old CustomTimeSpan.
                StudyBrowserMessages.Filters.TimeSpanMessage returnTimeSpanMessage = new StudyBrowserMessages.Filters.TimeSpanMessage()
                {
                    FilterType = timeSpanMessage.FilterType,
                    FilterList = timeSpanMessage.FilterList
                };

                if (timeSpanMessage.FilterType == StudyBrowserMessages.Filters.StudyFilterType.TimeFrames)
                {
                    HandleTimeSpan(timeSpanMessage, returnTimeSpanMessage);
                }
                else if (timeSpanMessage.FilterType == StudyBrowserMessages.Filters.StudyFilterType.BirthDate)
                {
                    HandleBirthDate(timeSpanMessage, returnTimeSpanMessage);
                }
            }
        }

        private static void HandleBirthDate(StudyBrowserMessages.Filters.TimeSpanMessage timeSpanMessage, StudyBrowserMessages.Filters.TimeSpanMessage returnTimeSpanMessage)
        {
            DateTimeRangeForm form = null;
            // A null CustomTimeSpan means no range was chosen before, so the form opens with its
            // own defaults; otherwise the previous start and end are shown for editing.
            if (timeSpanMessage.CustomTimeSpan == null)
            {
                form = new DateTimeRangeForm();
            }
            else
            {
                form = new DateTimeRangeForm(timeSpanMessage.CustomTimeSpan.StartDateTime, timeSpanMessage.CustomTimeSpan.EndDateTime);
            }

            // On any result other than OK, the request message's RevertSettingCallback undoes the
            // selection and no custom data is set.
            if (System.Windows.Forms.DialogResult.OK != form.ShowDialog(App.Instance.StudyBrowser.GetWin32Window()))
            {
                timeSpanMessage.RevertSettingCallback();
                return;
            }

            var customFilter = new StudyBrowserMessages.Filters.CustomFilterData.CustomTimeSpan()
            {
                StartDateTime = form.Start,
                EndDateTime = form.End,
            };
            returnTimeSpanMessage.CustomTimeSpan = customFilter;
            // The new range is attached to the reply before being handed to the filter list
            // together with the copied filter type, here BirthDate.
            returnTimeSpanMessage.FilterList.SetCustomData(returnTimeSpanMessage.CustomTimeSpan, returnTimeSpanMessage.FilterType);
        }

        /// <summary>
        /// Same steps as HandleBirthDate, reached for the TimeFrames filter type, so the resulting
        /// CustomTimeSpan is stored under that type.
        /// </summary>
        private static void HandleTimeSpan(StudyBrowserMessages.Filters.TimeSpanMessage timeSpanMessage, StudyBrowserMessages.Filters.TimeSpanMessage returnTimeSpanMessage)
        {
            DateTimeRangeForm form = null;
            if (timeSpanMessage.CustomTimeSpan == null)
            {
                form = new DateTimeRangeForm();
            }
            else
            {
                form = new DateTimeRangeForm(timeSpanMessage.CustomTimeSpan.StartDateTime, timeSpanMessage.CustomTimeSpan.EndDateTime);
            }

            if (System.Windows.Forms.DialogResult.OK != form.ShowDialog(App.Instance.StudyBrowser.GetWin32Window()))
            {
                timeSpanMessage.RevertSettingCallback();
                return;
            }

            var customFilter = new StudyBrowserMessages.Filters.CustomFilterData.CustomTimeSpan()
            {
                StartDateTime = form.Start,
                EndDateTime = form.End,
            };
            returnTimeSpanMessage.CustomTimeSpan = customFilter;
            returnTimeSpanMessage.FilterList.SetCustomData(returnTimeSpanMessage.CustomTimeSpan, returnTimeSpanMessage.FilterType);
        }
    }
}
