/*
 * Turns study browser outgoing messages into StudyBrowserMenuCommand log entries. Each of the
 * three handlers casts its payload to the expected type and logs nothing when the cast fails.
 * Logger.Log only queues the text, so these handlers do no file work.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.ViewerStatistics.Logging;

internal class StudyBrowserCommandListener
{
    public void RegisterHandlers()
    {
        StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.OpenSelectedStudies, OnOpenSelectedStudies);
        StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.SelectedStudiesChanged, OnSelectedStudiesChanged);
        StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.SelectedStudiesSeriesChanged, OnSelectedStudiesSeriesChanged);
    }

    private void OnOpenSelectedStudies(object data)
    {
        // This message's payload is expected to be the command text. Any other payload type is
        // ignored.
        var viewerAction = data as string;
        if (viewerAction != null)
        {
            var message = string.Format("Study Browser Command Executed: {0}", viewerAction);
            Logger.Instance.Log(MessageTypes.StudyBrowserMenuCommand, message);
        }

    }

    private void OnSelectedStudiesSeriesChanged(object data)
    {
        var studiesSeries = data as SelectedStudiesSeriesOperation;
        if (studiesSeries != null)
        {
            var builder = new System.Text.StringBuilder();
            // One log entry spans many lines: a header, then one tab-indented line for each study
            // accession, selected series UID and markup series UID, each group under its own
            // heading.
            builder.AppendLine(string.Format("Study Browser Selected Study Command Executed: {0} - Context {1}", studiesSeries.Operation, studiesSeries.ViewContext));
            builder.AppendLine("Studies:");
            foreach (var study in studiesSeries.SelectedStudies)
            {
                builder.AppendLine(string.Format("\tStudy Accession: {0}", study.Accession));
            }

            builder.AppendLine("Series:");
            foreach (var series in studiesSeries.SelectedSeries)
            {
                builder.AppendLine(string.Format("\tSeries UID: {0}", series.SeriesUid));
            }

            builder.AppendLine("Markup Series:");
            foreach (var series in studiesSeries.MarkUpSeries)
            {
                builder.AppendLine(string.Format("\tSeries UID: {0}", series.SeriesUid));
            }
            Logger.Instance.Log(MessageTypes.StudyBrowserMenuCommand, builder.ToString());
        }
    }

    private void OnSelectedStudiesChanged(object data)
    {
        var selectedStudies = data as SelectedStudiesOperation;
        if (selectedStudies != null)
        {
            var builder = new System.Text.StringBuilder();
            // The header matches the series handler's header. Entries from this handler differ
            // only in having no "Studies:", "Series:" or "Markup Series:" headings.
            builder.AppendLine(string.Format("Study Browser Selected Study Command Executed: {0} - Context {1}", selectedStudies.Operation, selectedStudies.ViewContext));
            foreach (var study in selectedStudies.SelectedStudies)
            {
                builder.AppendLine(string.Format("\tStudy Accession: {0}", study.Accession));
            }
            Logger.Instance.Log(MessageTypes.StudyBrowserMenuCommand, builder.ToString());
        }
    }
}
