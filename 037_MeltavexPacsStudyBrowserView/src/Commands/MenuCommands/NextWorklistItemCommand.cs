/*
 * Enables a menu item for `StudyBrowser_CloseAndOpenNextWorklistItem` only when the latest query
 * results contain a qualifying study. New and updated query results both feed the same handler.
 * That handler recomputes the flag, and `CanExecute` reads it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands
{
    public class NextWorklistItemCommand : ICommand
    {
        /// <summary>
        /// False until the first query result arrives.
        /// </summary>
        private bool _nextWorklistItemAvailable;

        public NextWorklistItemCommand()
        {
            // New and updated results are evaluated the same way. Whichever arrives last decides
            // the flag.
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.NewQueryResultsReceived, PrepareCanExecute);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.UpdatedQueryResultsReceived, PrepareCanExecute);
        }

        private void PrepareCanExecute(object obj)
        {
            // A payload that is not an `IEnumerable<BrowserStudyModel>` leaves the flag unchanged.
            // For example, with statuses {Verified, other}, the flag becomes true; with no
            // results, it becomes false.
            var subjectStudies = obj as IEnumerable<BrowserStudyModel>;

            if (subjectStudies != null)
            {
                // True when at least one study is CheckedOut (assigned) or Verified. An empty result set turns
                // it off.
                _nextWorklistItemAvailable = subjectStudies.
                    Any(
                        study =>
                        study.StatusType == BrowserStudyModel.StatusTypes.CheckedOut ||
                        study.StatusType == BrowserStudyModel.StatusTypes.Verified);
            }
        }

        public bool CanExecute(object parameter)
        {
            return _nextWorklistItemAvailable;
        }

        public void Execute(object parameter)
        {
            // The menu item identifier is a fixed string sent as the payload of
            // `MenuCommandSelected`.
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.MenuCommandSelected, "StudyBrowser_CloseAndOpenNextWorklistItem");
        }


        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
