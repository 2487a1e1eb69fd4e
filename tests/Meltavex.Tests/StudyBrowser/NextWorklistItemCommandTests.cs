/*
 * Checks that NextWorklistItemCommand enables or disables itself from the query results published
 * on the shared StudyBrowserIncomingMediator, and that an update replaces the earlier results.
 */
using Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Xunit;

namespace Meltavex.Tests.StudyBrowser
{
    public class NextWorklistItemCommandTests
    {
        [Fact]
        public void OnlyResultsWithACheckedOutOrVerifiedStudyEnableTheCommand()
        {
            // The command is created before any message is sent, and the test relies on it seeing
            // both notifications.
            var command = new NextWorklistItemCommand();
            var mediator = StudyBrowserIncomingMediator.Instance;

            mediator.NotifyColleagues(StudyBrowserIncomingMessages.NewQueryResultsReceived,
                new[] { new BrowserStudyModel { StatusType = BrowserStudyModel.StatusTypes.CheckedOut } }, false);
            Assert.True(command.CanExecute(null));

            // The update holds only a New study, so CanExecute must turn false even though a
            // checked-out study arrived earlier.
            mediator.NotifyColleagues(StudyBrowserIncomingMessages.UpdatedQueryResultsReceived,
                new[] { new BrowserStudyModel { StatusType = BrowserStudyModel.StatusTypes.New } }, false);
            Assert.False(command.CanExecute(null));
        }
    }
}
