/*
 * Shows one study report at a time as a text page, a web page, a PDF or an image, choosing the
 * panel from the kind of message received and, for URL reports, from the downloaded response's
 * Content-Type. The constructor reads the static CreationContext and registers mediator handlers
 * for the study browser, the patient history dialog or the report dialog. It then resets
 * CreationContext to StudyBrowser, so the next instance uses that unless the caller sets it again.
 * Requests go out on ReportViewOutgoingMediator carrying callbacks that reply on
 * ReportViewIncomingMediator under this view's hash code. _lastRequestType records the latest kind
 * of content, and each load-completed handler reveals its panel only while it still matches.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators.ReportView;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Report;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Reports;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using Meltavex.Shared.Messaging;
using Telerik.Windows.Documents.Fixed;

namespace Meltavex.Pacs.StudyBrowserView.Views.Reports
{
    /// <summary> Interaction logic for ReportView.xaml </summary>
    public partial class ReportView
    {
        /// <summary>
        /// Guards the pair of steps "is the WebClient busy, then start or park a download" in
        /// OnReportURLChanged against OnDownloadDataComplete, which reads and clears the parked
        /// request under the same lock.
        /// </summary>
        private readonly object _reportUrlChangedLocker = new object();
        /// <summary>
        /// One client serves every URL download; CancelAsync on it is how a newer result of any
        /// kind drops a download still in flight.
        /// </summary>
        private readonly WebClient                       _webClient = new WebClient();
        private          ReportViewCreationContext       _context;
        /// <summary>
        /// One-shot timer armed when PDF bytes arrive; if no version-verified message stops it
        /// within its interval, the unverified-report warning is shown.
        /// </summary>
        private          Timer                           _versionVerificiationTimer;

        /// <summary>
        /// Kind of content the latest request produced; handlers compare against it so that a late
        /// completion event from an older request does not change what is shown.
        /// </summary>
        private enum LastRequestTypeEnum
        {
            None,
            TextReport,
            WebReport,
            PDFReport,
            Image,
        }

        private LastRequestTypeEnum _lastRequestType;

        /// <summary>
        /// Non-null only while a newer URL pair waits for the busy WebClient to finish;
        /// OnDownloadDataComplete then starts it and clears this field.
        /// </summary>
        private RelatedStudyReportUrls _latestReportRequest;

        public ReportView()
        {
            InitializeComponent();
            WaitAdorner.SetControlInfo("Report View");

            // In the designer the constructor stops here, before any events are hooked, messages
            // are registered or the timer is created.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            ReportBrowser.LoadCompleted += OnReportBrowserLoadCompleted;
            PdfViewer.DocumentChanged += OnPdfViewerDocumentChanged;
            PdfViewer.Mode = Telerik.Windows.Documents.Fixed.UI.FixedDocumentViewerMode.TextSelection;
            _webClient.DownloadDataCompleted += OnDownloadDataComplete;


            // The static is overwritten a few lines below, so it is captured here; the
            // registration methods and request callbacks all read _context, not the static.
            _context = CreationContext;
            if (CreationContext != null)
            {
                // A creation type not listed here registers no message handlers.
                switch (CreationContext.CreationType)
                {
                    case ReportViewCreationType.StudyBrowser:
                        RegisterStudyBrowserMessages();
                        break;
                    case ReportViewCreationType.PatientHistoryDialogView:
                        RegisterPatientHistoryDialogMessages();
                        break;
                    case ReportViewCreationType.ReportDialogView:
                        RegisterReportDialogViewMessages();
                        break;
                }
            }

            // The view model receives the same hash code used for the keyed registrations; with no
            // context, DataContext is not set here.
            if (_context != null)
                DataContext = new ReportViewModel(_context.HashCodeContext);

            // Starts with every report panel hidden and the cover rectangle shown.
            ClearReport(null);

            // Reset to Default.
            CreationContext = new ReportViewCreationContext { CreationType = ReportViewCreationType.StudyBrowser };

            _lastRequestType           = LastRequestTypeEnum.None;
            // AutoReset false makes each Start fire Elapsed at most once, 2500 ms later.
            _versionVerificiationTimer = new Timer { AutoReset = false, Enabled = false, Interval = 2500 };
            _versionVerificiationTimer.Elapsed += VersionVerificiationTimerOnElapsed;
        }

        /// <summary> Used for creating a report view window to view a report using an URL </summary>
        public static ReportViewCreationContext CreationContext { get; set; }

        /// <summary> Registers for messages to communicate with the ReportDialogView. </summary>
        private void RegisterReportDialogViewMessages()
        {
            // Every registration is keyed by HashCodeContext, the same value the callbacks built
            // in RequestReport use when they notify, which pairs replies with this dialog's view.
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.ReportURLAvailable, _context.HashCodeContext, OnReportURLChanged);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.ReportTextChanged, _context.HashCodeContext, OnReportTextChanged);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.PDFReportDataAvailable, _context.HashCodeContext, OnPdfDataAvailable);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.RequestReport, _context.HashCodeContext, RequestReport);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.UnRegisterMessages, _context.HashCodeContext, UnregisterReportViewDialogMessages);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.CancelReport, _context.HashCodeContext, CancelReport);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.ShowUnverifiedReportMessage, _context.HashCodeContext, ShowUnverifiedReportMessage);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.ReportVerisionVerified, _context.HashCodeContext, RemoveUnverifiedReportMessage);
        }

        /// <summary>
        /// obj must be the boxed int hash code; any other value fails the cast. It removes the same
        /// eight keyed handlers, including this one, and then asks the view model to unregister its
        /// own.
        /// </summary>
        private void UnregisterReportViewDialogMessages(object obj)
        {
            var hashcode = (int) obj;
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.ReportURLAvailable, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.ReportTextChanged, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.PDFReportDataAvailable, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.RequestReport, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.UnRegisterMessages, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.CancelReport, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.ShowUnverifiedReportMessage, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.ReportVerisionVerified, hashcode);

            (DataContext as ReportViewModel).UnregisterMessages();
        }


        /// <summary>
        ///     Registers for messages to communicate to and from the StudyBrowser. This allows this report view to communicate
        ///     with other report views.
        /// </summary>
        private void RegisterStudyBrowserMessages()
        {
            // Study browser registrations carry no hash key. Filter changes clear the report, and
            // NewReportURLNeeded switches to the waiting state.
            InternalMediator.Instance.Register(InternalMessages.FilteredStudiesCleared, ClearReport);
            InternalMediator.Instance.Register(InternalMessages.FilterStudySelectedInternal, ClearReport);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ReportURLChanged, OnReportURLChanged);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ReportTextChanged, OnReportTextChanged);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.PDFReportDataAvailable, OnPdfDataAvailable);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.CancelReport, CancelReport);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ShowUnverifiedReportMessage, ShowUnverifiedReportMessage);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.NewReportURLNeeded, OnNewReportURLNeeded);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ReportVersionVerified, RemoveUnverifiedReportMessage);
        }

        /// <summary> Registers for messages to communicate with the PatientHistoryDialogView. </summary>
        private void RegisterPatientHistoryDialogMessages()
        {
            // Same keyed handlers as the report dialog except RequestReport and
            // UnRegisterMessages, which arrive on PatientHistoryInternalMediator instead.
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.ReportURLAvailable, _context.HashCodeContext, OnReportURLChanged);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.ReportTextChanged, _context.HashCodeContext, OnReportTextChanged);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.PDFReportDataAvailable, _context.HashCodeContext, OnPdfDataAvailable);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.CancelReport, _context.HashCodeContext, CancelReport);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.ShowUnverifiedReportMessage, _context.HashCodeContext, ShowUnverifiedReportMessage);
            ReportViewIncomingMediator.Instance.Register(ReportViewIncomingMessages.ReportVerisionVerified, _context.HashCodeContext, RemoveUnverifiedReportMessage);

            PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.StudySelected, _context.HashCodeContext, RequestReport);
            PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.UnRegisterMessages, _context.HashCodeContext, UnregisterPatientHistoryDialogMessages);
        }

        /// <summary>
        /// Same boxed-int requirement as the report dialog variant, but the view model is not asked
        /// to unregister here.
        /// </summary>
        private void UnregisterPatientHistoryDialogMessages(object obj)
        {
            var hashcode = (int) obj;
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.ReportURLAvailable, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.ReportTextChanged, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.PDFReportDataAvailable, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.CancelReport, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.ShowUnverifiedReportMessage, hashcode);
            ReportViewIncomingMediator.Instance.Unregister(ReportViewIncomingMessages.ReportVerisionVerified, hashcode);

            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.StudySelected, hashcode);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.UnRegisterMessages, hashcode);
        }

        /// <summary>
        /// Stops any pending verification warning and shows the waiting state first. Input that is
        /// not a BrowserStudyModel leaves the view in that waiting state with no request sent.
        /// </summary>
        public void RequestReport(object obj)
        {
            _versionVerificiationTimer.Stop();
            OnNewReportURLNeeded(null);

            var browserStudyModel = obj as BrowserStudyModel;
            if (browserStudyModel != null)
            {
                ClearReport(null);
                // Each callback re-posts its result on the incoming mediator under this view's
                // hash code, so replies reach the handlers registered for this dialog rather than
                // being applied directly.
                var reportRequestMessage = new RelatedStudyReport
                {
                    Context = _context.HashCodeContext,
                    Study = browserStudyModel,
                    ReportText = results => ReportViewIncomingMediator.Instance.NotifyColleagues(ReportViewIncomingMessages.ReportTextChanged, _context.HashCodeContext, results),
                    URLResults = results => ReportViewIncomingMediator.Instance.NotifyColleagues(ReportViewIncomingMessages.ReportURLAvailable, _context.HashCodeContext, results),
                    PDFResults = results => ReportViewIncomingMediator.Instance.NotifyColleagues(ReportViewIncomingMessages.PDFReportDataAvailable, _context.HashCodeContext, results),
                    ShowUnverifiedReportMessage = () => ReportViewIncomingMediator.Instance.NotifyColleagues(ReportViewIncomingMessages.ShowUnverifiedReportMessage, _context.HashCodeContext, null),
                    CancelReport =                () => ReportViewIncomingMediator.Instance.NotifyColleagues(ReportViewIncomingMessages.CancelReport, _context.HashCodeContext, null),
                    ReportVerisionVerified =      () => ReportViewIncomingMediator.Instance.NotifyColleagues(ReportViewIncomingMessages.ReportVerisionVerified, _context.HashCodeContext, null),
                };
                // The report is fetched by whichever colleague handles RequestReportURL and calls
                // the callbacks above.
                ReportViewOutgoingMediator.Instance.NotifyColleagues(ReportViewOutgoingMessages.RequestReportURL, reportRequestMessage);
            }
        }

        /// <summary>
        /// Setting None makes any later browser, PDF or image completion event return without
        /// revealing its panel.
        /// </summary>
        private void CancelReport(object obj)
        {
            _versionVerificiationTimer.Stop();
            _webClient.CancelAsync();
            _lastRequestType = LastRequestTypeEnum.None;
            ClearReport(obj);
        }

        /// <summary>
        /// Hides every panel and shows the cover, but leaves the wait adorner as it is; obj is
        /// unused and exists only to match the mediator handler signature.
        /// </summary>
        private void ClearReport(object obj)
        {
            ReportBrowser.Visibility           = Visibility.Hidden;
            PDFGrid.Visibility                 = Visibility.Hidden;
            ReportVersionWarning.Visibility    = Visibility.Hidden;
            ImageGrid.Visibility               = Visibility.Hidden;
            HideBrowserRectangle.Visibility    = Visibility.Visible;
        }

        /// <summary>
        /// Only reveals the browser when the current request is a web report, so a late navigation
        /// from an older request does not show the browser.
        /// </summary>
        private void OnReportBrowserLoadCompleted(object sender, NavigationEventArgs e)
        {
            if (_lastRequestType != LastRequestTypeEnum.WebReport)
                return;
            WaitAdorner.Hide();
            ReportBrowser.Visibility        = Visibility.Visible;
            HideBrowserRectangle.Visibility = Visibility.Hidden;
            PDFGrid.Visibility              = Visibility.Hidden;
            ReportVersionWarning.Visibility = Visibility.Hidden;
            ImageGrid.Visibility            = Visibility.Hidden;
        }

        /// <summary>
        /// Unlike the other reveal handlers, this one leaves ReportVersionWarning alone, so a
        /// warning raised by the verification timer stays visible over the PDF.
        /// </summary>
        private void OnPdfViewerDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            if (_lastRequestType != LastRequestTypeEnum.PDFReport)
                return;
            WaitAdorner.Hide();
            ReportBrowser.Visibility        = Visibility.Hidden;
            HideBrowserRectangle.Visibility = Visibility.Hidden;
            PDFGrid.Visibility              = Visibility.Visible;
            ImageGrid.Visibility            = Visibility.Hidden;
        }

        /// <summary>
        /// Called directly after the image stream has been handed off through OnImageReportOpen,
        /// since no load event is observed here for images.
        /// </summary>
        private void OnImageSourceChanged()
        {
            if (_lastRequestType != LastRequestTypeEnum.Image)
                return;
            WaitAdorner.Hide();
            ReportBrowser.Visibility        = Visibility.Hidden;
            HideBrowserRectangle.Visibility = Visibility.Hidden;
            PDFGrid.Visibility              = Visibility.Hidden;
            ReportVersionWarning.Visibility = Visibility.Hidden;
            ImageGrid.Visibility            = Visibility.Visible;
        }

        /// <summary>
        /// Waiting state: every panel is hidden behind the cover and, outside CD mode, the wait
        /// adorner is shown with 30000 as its argument.
        /// </summary>
        private void OnNewReportURLNeeded(object obj)
        {
            ReportBrowser.Visibility        = Visibility.Hidden;
            PDFGrid.Visibility              = Visibility.Hidden;
            ReportVersionWarning.Visibility = Visibility.Hidden;
            ImageGrid.Visibility            = Visibility.Hidden;
            HideBrowserRectangle.Visibility = Visibility.Visible;

            if (!StudyBrowserViewWindow.IsCdMode)
                WaitAdorner.Show(30000);
        }

        /// <summary>
        /// Non-string input is ignored. Cancelling the download first prevents an in-flight URL
        /// download from later replacing the text.
        /// </summary>
        private void OnReportTextChanged(object obj)
        {
            if (obj is string)
            {
                _webClient.CancelAsync();
                _lastRequestType = LastRequestTypeEnum.TextReport;
                var results = obj as string;
                ReportBrowser.NavigateToString(results);
            }
        }

        /// <summary>
        /// Both URLs are required. FirstUrl is downloaded to learn the content type, and SecondUrl
        /// rides along as user state for the browser. For example, if A arrives and then B while A
        /// is downloading, A is cancelled; if the client is still busy, B is parked, and A's
        /// completion starts B.
        /// </summary>
        private void OnReportURLChanged(object obj)
        {
            var urls = obj as RelatedStudyReportUrls;
            if (urls != null && !string.IsNullOrEmpty(urls.FirstUrl) && !string.IsNullOrEmpty(urls.SecondUrl))
            {
                _lastRequestType = LastRequestTypeEnum.WebReport;
                _webClient.CancelAsync();
                lock (_reportUrlChangedLocker)
                {
                    if (_webClient.IsBusy)
                    {
                        _latestReportRequest = urls;
                        return;
                    }

                    _latestReportRequest = null;
                    // SecondUrl is passed as the user state and comes back in
                    // OnDownloadDataComplete as e.UserState.
                    _webClient.DownloadDataAsync(new Uri(urls.FirstUrl), urls.SecondUrl);
                }
            }
        }

        /// <summary>
        /// The timer and request type are set even when obj is not a byte array, in which case
        /// nothing new is loaded into the viewer.
        /// </summary>
        private void OnPdfDataAvailable(object obj)
        {
            _webClient.CancelAsync();
            WaitAdorner.Hide();
            _versionVerificiationTimer.Start();
            _lastRequestType = LastRequestTypeEnum.PDFReport;
            ReportVersionWarning.Visibility = Visibility.Hidden;
            var results = obj as byte[];
            if (results != null)
            {
                var ms = new MemoryStream(results);

                var docSource = LoadPDFMemoryStream(ms);
                PdfViewer.DocumentSource = docSource;
            }
        }

        /// <summary>
        /// The stream must stay open until the PDF has loaded, so it is disposed in the Loaded
        /// handler. That handler unsubscribes itself and nulls the reference, so disposal runs
        /// once.
        /// </summary>
        private PdfDocumentSource LoadPDFMemoryStream(MemoryStream ms)
        {
            var docSource = new PdfDocumentSource(ms);
            EventHandler onLoaded = null;
            onLoaded = (s, e) =>
            {
                if (ms != null)
                {
                    ms.Dispose();
                    ms = null;
                }

                docSource.Loaded -= onLoaded;
            };
            docSource.Loaded += onLoaded;

            return docSource;
        }

        /// <summary>
        /// A parked newer request takes priority: it is started and this download's result is
        /// discarded without being inspected.
        /// </summary>
        private void OnDownloadDataComplete(object sender, DownloadDataCompletedEventArgs e)
        {
            lock (_reportUrlChangedLocker)
            {
                if (_latestReportRequest != null)
                {
                    _webClient.DownloadDataAsync(new Uri(_latestReportRequest.FirstUrl), _latestReportRequest.SecondUrl);
                    _latestReportRequest = null;
                    return;
                }
            }

            // The non-short-circuit | evaluates both sides. A cancelled download, or one whose
            // request type was replaced by text, PDF data or a cancel, is dropped.
            if (e.Cancelled | (_lastRequestType != LastRequestTypeEnum.WebReport))
                return;

            // results is the SecondUrl passed as user state, not downloaded content.
            var results = e.UserState as string;
            if (results != null)
            {
                try
                {
                    string contentTypeString = null;
                    // Any exception here, including reading e.Result after a failed download, is
                    // swallowed and leaves the view unchanged.
                    var responseHeaders = _webClient.ResponseHeaders;
                    if (responseHeaders != null)
                    {
                        contentTypeString = responseHeaders["Content-Type"];
                    }
                    // This path does not start the verification timer or hide the adorner itself.
                    // The adorner is hidden when the viewer raises DocumentChanged.
                    if (contentTypeString != null && contentTypeString.StartsWith("application/pdf"))
                    {
                        _lastRequestType = LastRequestTypeEnum.PDFReport;
                        ReportVersionWarning.Visibility = Visibility.Hidden;
                        var ms = new MemoryStream(e.Result);
                        var docSource = LoadPDFMemoryStream(ms);
                        PdfViewer.DocumentSource = docSource;
                    }
                    else if (contentTypeString != null && contentTypeString.StartsWith("image/"))
                    {
                        _lastRequestType = LastRequestTypeEnum.Image;
                        // The image bytes are handed to another subscriber through the mediator;
                        // this view only switches to the image panel.
                        ReportViewIncomingMediator.Instance.NotifyColleagues(ReportViewIncomingMessages.OnImageReportOpen, _context.HashCodeContext, new MemoryStream(e.Result));
                        OnImageSourceChanged();
                    }
                    else
                    {
                        // For any other content type, the downloaded bytes are not used. The
                        // browser navigates to SecondUrl, and OnReportBrowserLoadCompleted reveals
                        // it because the type is WebReport.
                        try
                        {
                            _lastRequestType = LastRequestTypeEnum.WebReport;
                            ReportBrowser.Navigate(results);
                        }
                        catch { }
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// obj is ignored; the warning stays until RemoveUnverifiedReportMessage, a clear or a new
        /// request hides it.
        /// </summary>
        private void ShowUnverifiedReportMessage(object obj)
        {
            ReportVersionWarning.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Stopping the timer keeps a verified report from receiving the warning when the interval
        /// elapses.
        /// </summary>
        private void RemoveUnverifiedReportMessage(object obj)
        {
            _versionVerificiationTimer.Stop();
            ReportVersionWarning.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Elapsed runs off the UI thread, so the visibility change is marshalled through the UI
        /// dispatcher.
        /// </summary>
        private void VersionVerificiationTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            MediatorDispatcher.GetUIDDispatcher().BeginInvoke(new Action(() =>
            {
                ShowUnverifiedReportMessage(null);
            }));
            _versionVerificiationTimer.Stop();
        }
    }
}
