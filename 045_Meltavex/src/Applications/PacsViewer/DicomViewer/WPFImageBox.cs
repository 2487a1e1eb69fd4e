/*
 * Hosts a WPF viewer inside a WinForms image box, so that a display set holding an encapsulated
 * document (a still image, PDF, word-processing file, movie or other type) is shown by a matching
 * viewer. When a display set is attached, the box subscribes to its collection changes and
 * inspects the first DICOM file, either at once or when items arrive; that one file decides the
 * viewer for the whole set. A file with pixel data but no encapsulated document switches the data
 * context to the tiled layout instead of building a viewer. Key-up events raised inside the hosted
 * WPF view are turned back into WinForms key messages and sent through this box's command-key
 * handling.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Pacs.AutomationHost;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.WPFImageBoxViews;
using Meltavex.Pacs.WPFImageBoxViews.Interfaces;
using Meltavex.Pacs.WPFImageBoxViews.ViewModels;
using Meltavex.Pacs.WPFImageBoxViews.Views;
using Meltavex.Shared.Messaging;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

            namespace Meltavex.Applications.PacsViewer.DicomViewer
            {
                internal class WPFImageBox : ImageBoxControl
                {
                    /// <summary>
                    /// Created in InitializeComponent and docked to fill the box; its Child is
                    /// replaced by a new viewer each time DetermineDocumentDisplayType builds one,
                    /// and it is read again when the display set is cleared.
                    /// </summary>
                    private ElementHost _wpfViewHost;

                    public WPFImageBox()
                    {
                        InitializeComponent();
                    }

                    public override SeriesViewMode ViewMode
                    {
                        // Returns the document mode as a constant, including after the layout has
                        // been switched to tiled for a pixel-only file.
                        get { return SeriesViewMode.Doc; }
                    }

                    /// <summary>
                    /// Image box commands are accepted and ignored; this box performs no operation
                    /// for any command.
                    /// </summary>
                    public override void PerformOperation(ref ImageBoxCommand command)
                    {
                    }

                    /// <summary>
                    /// OnHostedWPFViewKeyUp calls this with the translated key, so key-ups from the
                    /// WPF view reach the same base handling as native WinForms keys.
                    /// </summary>
                    protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
                    {
                        return base.ProcessCmdKey(ref msg, keyData);
                    }

                    protected override void OnDisplaySetChanging(DisplaySetDocumentViewModel currentView)
                    {
                        base.OnDisplaySetChanging(currentView);

                        if (currentView != null)
                        {
                            // Unsubscribing from the outgoing view stops a display set that is no
                            // longer shown from re-running detection and replacing the hosted
                            // viewer.
                            currentView.CollectionChanged -= CurrentViewOnCollectionChanged;
                        }
                    }

                    private void CurrentViewOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
                    {
                        // Removals and resets carry no NewItems and are ignored; when several
                        // items arrive together, only the first is inspected.
                        if (notifyCollectionChangedEventArgs.NewItems != null && notifyCollectionChangedEventArgs.NewItems.Count > 0)
                        {
                            // Assume that if they have one object the entire series is encapsulated documents or images.
                            var dicomFile = notifyCollectionChangedEventArgs.NewItems[0] as ImageDicomFileDocument;
                            DetermineDocumentDisplayType(dicomFile);
                        }
                    }

                    protected override void OnDisplaySetChanged(DisplaySetDocumentViewModel newView)
                    {
                        base.OnDisplaySetChanged(newView);

                        if (newView != null)
                        {
                            // Subscribing before looking at existing files means an empty display
                            // set still gets a viewer when its first file is added.
                            newView.CollectionChanged += CurrentViewOnCollectionChanged;
                            if (newView.DicomFiles.Any())
                            {
                                // A first file that is not an ImageDicomFileDocument becomes null
                                // through the cast, and DetermineDocumentDisplayType then leaves
                                // the current viewer in place.
                                var dicomFile = newView.DicomFiles.FirstOrDefault() as ImageDicomFileDocument;
                                DetermineDocumentDisplayType(dicomFile);
                            }
                        }
                        else
                        {
                            // With no display set, a hosted child that implements
                            // IEncapsulatedDocumentViewer is told to drop its data; the child
                            // itself stays in the host.
                            var wpfDocView = _wpfViewHost.Child as IEncapsulatedDocumentViewer;
                            if (wpfDocView != null)
                            {
                                wpfDocView.ClearData();
                            }
                        }
                    }

                    /// <summary>
                    /// Picks, fills and installs the viewer for one file; a null file changes
                    /// nothing.
                    /// </summary>
                    private void DetermineDocumentDisplayType(ImageDicomFileDocument dicomFile)
                    {
                        if (dicomFile != null)
                        {
                            var encapsulatedDocumentIOD = dicomFile.GetIOD<EncapsulatedDocumentModuleIOD>();

                            // HACK!
                            // Encapsulated Documents may contain pixel data that serve only as a poster for them if the app doesn't support their type.
                            // If there is pixel data, and no Encapsulated data, we want the default image display to be used: set the tiled image layout.
                            var tag = dicomFile.GetIOD<ImagePixelModuleIOD>();
                            if (tag.HasPixelData && encapsulatedDocumentIOD.EncapsulatedDocument == null)
                            {
                                var vm = DataContext;
                                if (vm != null)
                                {
                                    vm.LayoutType = Common.DicomData.ImageBoxLayoutType.Tiled;
                                }

                                // Only the data context's layout changes here: no viewer is built
                                // and the hosted child is left as it was.
                                return;
                            }

                            // The WPF image box controls only support images and PDF documents
                            var documentMimeType = encapsulatedDocumentIOD.MIMETypeOfEncapsulatedDocument.ToLower();
                            IEncapsulatedDocumentViewer wpfDocView = null;
                            // The MIME type was lower-cased above, so a value such as
                            // "Application/PDF" still matches the PDF case; any type not listed
                            // falls to the default view.
                            switch (documentMimeType)
                            {
                                case "image/jpeg":
                                case "image/png":
                                case "image/gif":
                                case "image/tiff":
                                    wpfDocView = new GraphicImageView();
                                    break;
                                case "application/pdf":
                                    wpfDocView = new PdfImageView();
                                    break;
                                case "application/msword":
                                case "application/vnd.openxmlformats-officedocument.wordprocessingml.document":
                                    wpfDocView = new RichTextView();
                                    break;
                                case "video/mp4":
                                case "video/mpeg":
                                case "video/x-msvideo":
                                    wpfDocView = new MovieView();
                                    break;
                                default:
                                    var defaultView = new DefaultView();
                                    // The default view receives the unmatched MIME type through
                                    // its view model, but only when that view model is a
                                    // DefaultViewModel.
                                    var vm = defaultView.DataContext as DefaultViewModel;
                                    if (vm != null)
                                    {
                                        vm.MimeType = documentMimeType;
                                    }
                                    wpfDocView = defaultView;
                                    break;
                            }

                            try
                            {
                                // An exception raised while the document is assigned is caught
                                // below, so a bad document produces a default view carrying an
                                // error message instead of propagating out of the display set
                                // change.
                                wpfDocView.DocumentStream = encapsulatedDocumentIOD.EncapsulatedDocument;
                            }
                            catch (Exception ex)
                            {
                                var errorMessage = Strings.ErrorLoadingDocument;
                                // A zip-format InvalidDataException gets the more specific
                                // invalid-format message; every other exception gets the generic
                                // loading error.
                                if (ex is Telerik.Windows.Zip.InvalidDataException)
                                {
                                    errorMessage = Strings.DocumentFormatIsInvalid;
                                }
                                // The MIME type is stored in the exception's Data so the logged
                                // error records which kind of document failed.
                                ex.Data["MimeType"] = documentMimeType;

                                Meltavex.Instrumentation.Logging.Default.Error(errorMessage, Meltavex.Instrumentation.ErrorSeverity.High, ex);
                                var defaultView = new DefaultView();
                                defaultView.SetDefaultViewMessage(errorMessage);
                                wpfDocView = defaultView;
                            }

                            // Each viewer chosen above must also be a WPF UIElement for this cast
                            // to succeed; the key-up handler is attached to every new child, since
                            // the previous child has just been replaced.
                            _wpfViewHost.Child = (UIElement)wpfDocView;
                            _wpfViewHost.Child.KeyUp += OnHostedWPFViewKeyUp;

                            // The automation and statistics notices go out only when this box, its
                            // parent and its grandparent's visibility allow it, so building a
                            // viewer for a hidden box raises no notices.
                            if (Visible && Parent != null && Parent.Parent != null && Parent.Parent.Visible)
                            {
                                // This causes data to be loaded.
                                PACSViewerSingleMessageAutomationMediator.Instance.NotifyColleagues(AutomationMessages.ControlViewModelHasDataChanged, Parent.Parent);

                                // Notify disply set is shown.
                                var studyVm = App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox.ActiveStudy;
                                // The first-image-visible event is built from the active study's
                                // accession number, study UID and modality; without that document
                                // data no event is sent.
                                if (studyVm != null && studyVm.Model != null && studyVm.Model.DocumentData != null)
                                {
                                    Meltavex.Pacs.ViewerStatistics.Mediators.StudyEventsMediator.Instance.NotifyColleagues(Meltavex.Pacs.ViewerStatistics.Mediators.StudyEventsMessages.FirstImageVisible, new Meltavex.Pacs.StudyBrowserView.Models.Studies.BrowserStudyModel() { Accession = studyVm.Model.DocumentData.AccessionNumber, StudyUID = (string)studyVm.Model.DocumentData.StudyInstanceUID, Modality = studyVm.Model.DocumentData.Modality });
                                }
                            }
                            //Bug 17285 - WPF, when forward & back is pressed lose a capture
                            //    The WPF media elements capture the key when on them.  The current
                            //    work is done by working with the control and not any message.
                            //    Capture the WPF key event and pass it on to the underlying
                            //    control as the correct message.
                        }
                    }

                    private void OnHostedWPFViewKeyUp(object sender, KeyEventArgs args)
                    {
                        // The WPF Key is mapped to its Win32 virtual-key code, whose values the
                        // WinForms Keys enum shares, and wrapped in a window message that carries
                        // the key in WParam, so ProcessCmdKey receives what a native key message
                        // would give it.
                        var keyData = (System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(args.Key);
                        var msg = new System.Windows.Forms.Message { WParam = (IntPtr)(int)keyData, Msg = 0x0101 };
                        ProcessCmdKey(ref msg, keyData);
                    }

                    /// <summary>
                    /// Builds the host with no child; layout is suspended while the host is
                    /// configured and added, then resumed without forcing an immediate layout pass.
                    /// </summary>
                    private void InitializeComponent()
                    {
                        _wpfViewHost = new System.Windows.Forms.Integration.ElementHost();
                        SuspendLayout();

                        _wpfViewHost.Dock = System.Windows.Forms.DockStyle.Fill;
                        _wpfViewHost.Location = new System.Drawing.Point(0, 0);
                        _wpfViewHost.Name = "_wpfViewHost";
                        _wpfViewHost.Size = new System.Drawing.Size(150, 150);
                        _wpfViewHost.TabIndex = 0;
                        _wpfViewHost.Text = "wpfViewHost";

                        _wpfViewHost.Child = null;
                        Controls.Add(_wpfViewHost);
                        Name = "WPFImageBox";
                        ResumeLayout(false);
                    }
                }

            }
