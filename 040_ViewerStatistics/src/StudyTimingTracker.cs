/*
 * Times how long studies take to open and close, keyed by accession number, and writes each
 * measurement to the statistics log. RegisterHandlers must run first, because it subscribes the
 * private handlers to study events and patient history messages through mediator singletons.
 * OpenStudy starts a stopwatch that the first-image, all-series and all-images handlers read
 * without stopping. Loading patient history pauses that stopwatch and closing the history window
 * resumes it. CloseStudy and StudyClosed time closing the same way, using a separate dictionary.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.PatientHistoryWindow;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.ViewerStatistics.Logging;
using Meltavex.Pacs.ViewerStatistics.Mediators;
using Meltavex.Shared.Messaging;

class StudyTimingTracker
{
    /// <summary>
    /// Nothing is timed until this runs; note that FirstImageVisible is handled by
    /// FirstImageLoaded.
    /// </summary>
    public void RegisterHandlers()
    {
        StudyEventsMediator.Instance.Register(StudyEventsMessages.OpenStudy, OpenStudy);
        StudyEventsMediator.Instance.Register(StudyEventsMessages.AllImagesLoaded, AllImagesLoaded);
        StudyEventsMediator.Instance.Register(StudyEventsMessages.FirstImageVisible, FirstImageLoaded);
        StudyEventsMediator.Instance.Register(StudyEventsMessages.AllSeriesVisible, AllSeriesVisible);			

        StudyEventsMediator.Instance.Register(StudyEventsMessages.CloseStudy, CloseStudy);
        StudyEventsMediator.Instance.Register(StudyEventsMessages.StudyClosed, StudyClosed);												

        PatientHistoryIncomingMediator.Instance.Register(PatientHistoryIncomingMessages.LoadPatientHistory, 0, PatientHistoryLoaded);
        PatientHistoryOutgoingMediator.Instance.Register(PatientHistoryOutgoingMessages.ClosePatientHistoryWindow, ClosePatientHistoryWindow); 
    }

    /// <summary>
    /// Open timers by accession; created only in OpenStudy, then paused and resumed by the patient
    /// history handlers.
    /// </summary>
    private readonly Dictionary<string, Stopwatch> _openStudyDurations = new Dictionary<string, Stopwatch>();

    /// <summary>
    /// Close timers by accession, started by CloseStudy and read by StudyClosed.
    /// </summary>
    private readonly Dictionary<string, Stopwatch> _closeStudyDurations = new Dictionary<string, Stopwatch>();

    private void OpenStudy(object o)
    {
        var model = o as BrowserStudyModel;
        if (model != null)
        {
            // Assigning a new stopwatch replaces any earlier one, so reopening the same accession
            // restarts its timing from zero.
            _openStudyDurations[model.Accession] = new Stopwatch();
            _openStudyDurations[model.Accession].Start();
        }
    }

    private void PatientHistoryLoaded(object o)
    {
        var model = o as LoadPatientHistoryMessage;
        if (model != null && model.Study != null)
        {
            var accession = model.Study.Accession;
            // Accessions not started by OpenStudy are ignored, so a history load alone never
            // creates a timer.
            if (_openStudyDurations.ContainsKey(accession))
            {
                // Stop pauses without resetting, so Elapsed keeps the time accumulated so far.
                _openStudyDurations[accession].Stop();
            }
        }
    }

    private void ClosePatientHistoryWindow(object o)
    {
        var model = o as ClosePatientHistoryMessage;
        // A null or empty accession is skipped before the dictionary lookup.
        if (model != null && !string.IsNullOrEmpty(model.Accession))
        {
            var accession = model.Accession;
            if (_openStudyDurations.ContainsKey(accession))
            {
                // Start resumes the paused stopwatch: 2 s before the history loaded plus 3 s after
                // the window closed gives an Elapsed of 5 s, leaving out the time in between.
                _openStudyDurations[accession].Start();
            }
        }
    }

    private void FirstImageLoaded(object o)
    {
        var model = o as BrowserStudyModel;
        if (model != null)
        {
            if (_openStudyDurations.ContainsKey(model.Accession))
            {
                // Elapsed is read while the stopwatch runs, so each event reports time since
                // OpenStudy; {1} prints a TimeSpan such as 00:00:02.5000000.
                Logger.Instance.Log(MessageTypes.StudyOpenCloseTimes, string.Format("Study with accession {0} took {1} seconds to show first image",
                    model.Accession, _openStudyDurations[model.Accession].Elapsed));
            }
            else
            {
                // Reached when no OpenStudy event was seen for this accession.
                Logger.Instance.Log(MessageTypes.StudyOpenCloseTimes,
                    string.Format("Missing study for first image visible event for study with accession of {0}", model.Accession));
            }
        }
    }

    private void AllSeriesVisible(object o)
    {
        var model = o as BrowserStudyModel;
        if (model != null)
        {
            // Uses the same running open timer; none of the three reading handlers stops it.
            if (_openStudyDurations.ContainsKey(model.Accession))
            {
                Logger.Instance.Log(MessageTypes.StudyOpenCloseTimes, string.Format("Study with accession {0} took {1} seconds to show all series",
                    model.Accession, _openStudyDurations[model.Accession].Elapsed));
            }
            else
            {
                Logger.Instance.Log(MessageTypes.StudyOpenCloseTimes,
                    string.Format("Missing study for all series loaded event for study with accession of {0}",
                    model.Accession));
            }
        }
    }

    private void AllImagesLoaded(object o)
    {
        var model = o as BrowserStudyModel;
        if (model != null)
        {
            if (_openStudyDurations.ContainsKey(model.Accession))
            {
                Logger.Instance.Log(MessageTypes.StudyOpenCloseTimes, string.Format("Study with accession {0} took {1} seconds to open all images",
                    model.Accession, _openStudyDurations[model.Accession].Elapsed));
            }
            else
            {
                Logger.Instance.Log(MessageTypes.StudyOpenCloseTimes,
                    string.Format("Missing study for all images loaded event for study with accession of {0}",
                    model.Accession));
            }
        }
    }

    private void CloseStudy(object o)
    {
        var model = o as BrowserStudyModel;
        if (model != null)
        {
            // Close timing is kept apart from open timing, so an open timer that is still running
            // is untouched.
            _closeStudyDurations[model.Accession] = new Stopwatch();
            _closeStudyDurations[model.Accession].Start();
        }
    }

    private void StudyClosed(object o)
    {
        var model = o as BrowserStudyModel;
        if (model != null)
        {
            if (_closeStudyDurations.ContainsKey(model.Accession))
            {
                // Elapsed spans CloseStudy to StudyClosed, because this timer is never paused.
                Logger.Instance.Log(MessageTypes.StudyOpenCloseTimes, string.Format("Study with accession {0} took {1} seconds to close",
                model.Accession, _closeStudyDurations[model.Accession].Elapsed));
            }
            else
            {
                // Logged when StudyClosed arrives without a preceding CloseStudy for the
                // accession.
                Logger.Instance.Log(MessageTypes.StudyOpenCloseTimes, string.Format("Missed Study Close Event for study with accession of {0}",
                    model.Accession));
            }
        }
    }
}
