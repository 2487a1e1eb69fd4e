/*
 * Turns image click and drag events into annotations and runs study-level commands, as part of a
 * static command processor. Drag tools forward to AnnotateDragAnnotation with an annotation type,
 * a radiologist tool and a cursor file name. Click tools go through AnnotateClickAnnotation, which
 * keeps adding clicked points to the image's active annotation until it is valid. Spine labeling
 * and calcium scoring hand off to ActiveLightBox. The study commands toggle the study-of-interest
 * flag, create or update teaching files through an anonymizer, and assign study passwords,
 * reporting outcomes in dialogs. Pen, brush, font and tool purpose are shared state read from
 * App.Instance.MainForm.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.Anonymizer;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.PACS.Services.DTOs;
using Meltavex.Libraries.Viewer.Extensions.Audio;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer.Services.Application;
using static Meltavex.Instrumentation.Logging;
using PointF = System.Drawing.PointF;

namespace Meltavex.Applications.PacsViewer
{
    public static partial class CommandProcessor
    {
        /// <summary>
        /// Returns the display-set document of the active image box, or null when no image box is
        /// active.
        /// </summary>
        public static DisplaySetDocumentViewModel ActiveSeriesDocument
        {
            get
            {
                DisplaySetDocumentViewModel displaySetViewModel = null;
                if (ActiveImageBox != null)
                {
                    displaySetViewModel = ActiveImageBox.DisplaySetDocument;
                }
                return displaySetViewModel;
            }
        }

        /// <summary>
        /// Shared by every click tool: returns null when the sender is not an ImageControl or text
        /// entry is cancelled. Otherwise it returns the annotation that received the point, which
        /// may still be incomplete. For example, repeated MeasureAngle clicks add points to the
        /// same active annotation until IsValid reports true, and only then is it marked completed.
        /// </summary>
        public static Annotation AnnotateClickAnnotation(DicomImageControl sender, DicomImageControl.ClickEventArgs e, AnnotationType type)
        {
            if (sender == null || e == null || !(sender is ImageControl))
            {
                return null;
            }

            ImageControl imageControl = sender as ImageControl;
            // Stays empty for every type except Text, so non-text annotations get no text
            // assigned.
            string text = "";
            if (type == AnnotationType.Text)
            {
                AnnotationTextForm annotationForm = new AnnotationTextForm();
                // Modality is a static property on the form, so it is set before ShowDialog for
                // the dialog to see the current study's modality.
                AnnotationTextForm.Modality = ((ImageDocumentViewModel) imageControl.Document).Parent.DocumentData.Modality;                
                // Cancelling the dialog or entering empty text aborts before any annotation is
                // created or changed.
                if (DialogResult.OK == annotationForm.ShowDialog(imageControl.FindForm()) &&
                    annotationForm.TextValue.Length > 0) text = annotationForm.TextValue;
                else return null;
            }
            var annotationManager = imageControl.ImageView.DicomImage.AnnotationManager;
            // The active annotation is keyed by the instance UID used for annotations plus the
            // original frame number, so each frame of a multi-frame image has its own.
            var ann = annotationManager.GetActiveAnnotation(imageControl.ImageView.DicomImage.InstanceUidForAnnotations, imageControl.ImageView.OriginalFrameNumber);
            // A new annotation starts when none is active or the active one is of another type, so
            // switching tools never adds points to an unrelated annotation.
            if (ann == null || ann.AnnotationType != type)
            {                
                string userName = imageControl.GetImageUserName();
                Workspace activeWorkspace = App.Instance.MainForm.DicomViewer.ActiveWorkspace;                
                // Drawn with the tool manager's current pen, brush and font and tagged with the
                // workspace's current tool purpose and the image's user name.
                ann = Annotation.CreateAnnotation(type, activeWorkspace.CurrentToolPurpose,
                    userName, App.Instance.MainForm.ToolManager.AnnotationPen,
                    App.Instance.MainForm.ToolManager.AnnotationBrush,
                    App.Instance.MainForm.ToolManager.AnnotationFont, imageControl.ImageView.DicomImage,
                    imageControl.ImageView.FrameNumber);
                // Registered as active before the first point is added, so the next click on this
                // frame finds and extends it.
                annotationManager.SetActiveAnnotation(imageControl.ImageView.DicomImage.InstanceUidForAnnotations, imageControl.ImageView.OriginalFrameNumber, ann);                                
                // Persisted only when the user holds the ClinicalAnnotation permission;
                // Coordinates annotations are never saved, whatever the permission.
                ann.SaveAnnotation = App.Instance.IsAuthorized(NovaPacsPermission.ClinicalAnnotation) && !(type == AnnotationType.Coordinates);                

            }
            // The click arrives in control coordinates and is converted to image space, so stored
            // points do not depend on the current zoom or pan.
            ann.AddPoint(imageControl.ImageView.ConvertPointToImageSpace(e.Point));
            // The text is assigned after every click, so a reused text annotation has its text
            // replaced by the latest dialog entry.
            if (ann is AnnotationText)
            {
                (ann as AnnotationText).Text = text;
            }
            // A valid annotation is finalized on the view; a partial one only triggers a repaint
            // so its points drawn so far stay visible.
            if (ann.IsValid())
            {
                imageControl.ImageView.SetAnnotationInProgressAsCompleted();
            }
            else
            {
                imageControl.Invalidate();
            }
            return ann;
        }


        /// <summary>
        /// Builds a voice annotation from a recorded audio file and the mouse positions captured
        /// during recording; nothing happens if the control, its view, the file name or the
        /// positions are null.
        /// </summary>
        public static void AnnotationVoice(ImageControl imageControl, string fileName, AudioAndMousePosition[] positions)
        {
            if(imageControl != null && imageControl.ImageView != null && fileName != null && positions != null)
            {
                string userName = imageControl.GetImageUserName();
                var voice = (AnnotationVoice) Annotation.CreateAnnotation(AnnotationType.Voice, userName, App.Instance.MainForm.ToolManager.AnnotationPen, App.Instance.MainForm.ToolManager.AnnotationBrush, App.Instance.MainForm.ToolManager.AnnotationFont);
                // Same permission rule as click annotations: saved only with ClinicalAnnotation
                // permission.
                voice.SaveAnnotation = App.Instance.IsAuthorized(NovaPacsPermission.ClinicalAnnotation);

                // Two parallel arrays of equal length: index i pairs a mouse position with the
                // audio offset at which it was recorded.
                PointF[] sp = new PointF[positions.Length];
                int[] sa = new int[positions.Length];
                for(int i=0; i<positions.Length; i++)
                {
                    sp[i] = positions[i].mousePosition;
                    sa[i] = positions[i].audioPosition;
                }

                byte[] buffer = null;
                // The whole file is read into memory; any failure, such as a missing file, falls
                // back to an empty buffer, so the annotation is still added without audio.
                try
                {
                    FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                    long size = fs.Length;
                    buffer = new byte[size];
                    BinaryReader br = new BinaryReader(fs);
                    br.Read(buffer, 0, (int)size);
                    fs.Close();
                }
                catch
                {
                    buffer = new byte[0];
                }
                
                voice.SynchronizedMousePositions = sp;
                voice.SynchronizedAudioPositions = sa;
                voice.AudioData = buffer;
                // Marked complete directly, since a voice annotation is not built up point by
                // point like the click tools.
                voice.Complete = true;
                
                // Added with the SOP class UID read from the image's NRSOPCommonModuleIOD and a
                // multi-frame flag that is true only when the image originally had more than one
                // frame.
                imageControl.ImageView.DicomImage.AnnotationManager.AddAnnotation(voice, imageControl.ImageView.DicomImage.InstanceUidForAnnotations, ((ImageDicomFileDocument)imageControl.ImageView.DicomImage.Model).GetIOD<NRSOPCommonModuleIOD>().SOPClassUID, imageControl.ImageView.OriginalFrameNumber, (imageControl.ImageView.DicomImage.OriginalNumberOfFrames > 1));
            }
        }

        /// <summary>
        /// Each drag handler below only picks the annotation type, the radiologist tool and the
        /// cursor file name, and leaves creation and point handling to AnnotateDragAnnotation.
        /// </summary>
        public static Annotation AnnotationDragCalciumScore(DicomImageControl image,
            DicomImageControl.DragOpEventArgs e, DragSubOp subOp)
        {
            return AnnotateDragAnnotation(image, e, subOp, AnnotationType.CalciumScore,
                RadiologistTool.CalciumScoring, "calciumScoring.cur");
        }
            
        /// <summary>
        /// The as cast yields null instead of throwing when the returned annotation is not an
        /// AnnotationEjectionFraction.
        /// </summary>
        public static AnnotationEjectionFraction AnnotateDragEjectionFraction(DicomImageControl sender,
            DicomImageControl.DragOpEventArgs e, DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.EjectionFraction,
                RadiologistTool.AnnotateEjectionFraction, "pen.cur") as AnnotationEjectionFraction;
        }

        public static Annotation AnnotationDragRoiPolygon(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.ROIPolygon,
                RadiologistTool.AnnotateROIPolygon,
                "roi_polygon.cur");
        }

        public static Annotation AnnotateDragRoiCircle(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.ROICircle, RadiologistTool.AnnotateROICircle,
                "roi_circle.cur");
        }

        public static Annotation AnnotateDragRoiRect(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.ROIRectangle,
                RadiologistTool.AnnotateROIRectangle, "roi_rect.cur");
        }

        public static Annotation AnnotateDragRoiEllipse(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.ROIEllipse,
                RadiologistTool.AnnotateROIEllipse, "roi_ellipse.cur");
        }

        public static Annotation AnnotateDragPen(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.Pen, RadiologistTool.AnnotatePen, "pen.cur");
        }

        public static Annotation AnnotateDragPolygon(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.Polygon, RadiologistTool.AnnotatePolygon,
                "polygon.cur");
        }

        public static Annotation AnnotateMeasure(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.MeasureLength, RadiologistTool.AnnotateMeasure, "measure.cur");
        }

        public static Annotation AnnotateMeasurePath(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.MeasurePath, RadiologistTool.AnnotateMeasurePath, "measure.cur");
        }

        public static Annotation AnnotateMeasureArea(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.MeasureArea, RadiologistTool.AnnotateMeasureArea, "measure.cur");
        }

        public static Annotation AnnotateMeasureGraph(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.MeasureGraph, RadiologistTool.AnnotateMeasureGraph, "measure.cur");
        }

        public static Annotation AnnotateMeasureVolume(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.MeasureVolume, RadiologistTool.AnnotateMeasureVolume, "measure.cur");
        }
        /// <summary>
        /// Measure point is placed with a single click rather than a drag, so it uses the click
        /// path.
        /// </summary>
        public static Annotation AnnotateMeasurePoint(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
        {
            return AnnotateClickAnnotation(sender, e, AnnotationType.MeasurePoint);
        }
        
        public static Annotation AnnotateDragCircle(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.Circle, RadiologistTool.AnnotateCircle,
                "circle.cur");
        }

        public static Annotation AnnotateDragRect(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.Rectangle, RadiologistTool.AnnotateRectangle,
                "rect.cur");
        }

        public static Annotation AnnotateDragEllipse(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.Ellipse, RadiologistTool.AnnotateEllipse,
                "ellipse.cur");
        }

        public static Annotation AnnotateDragArrow(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.Arrow, RadiologistTool.AnnotateArrow,
                "arrow.cur");
        }

        public static Annotation AnnotateText(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
        {
            return AnnotateClickAnnotation(sender, e, AnnotationType.Text);
        }


        /// <summary>
        /// Spine labeling clicks are handled entirely by the active lightbox.
        /// </summary>
        public static void AnnotateSpine(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
        {
            ActiveLightBox.AnnotateSpine(sender, e);
        }

        public static void AnnotateDragSpine(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            // Creates or extends the spine label through the shared drag path, then lets the
            // lightbox apply its spine-specific handling to the same annotation and event.
            AnnotationSpineLabel ann = (AnnotationSpineLabel) AnnotateDragAnnotation(sender, e, subOp,
                AnnotationType.SpineLabeling, RadiologistTool.SpineLabeling, "arrow.cur");
            ActiveLightBox.AnnotateDragSpine(ann, sender, e, subOp);
        }

        /// <summary>
        /// Start and end calls bracket the lightbox's spine labeling mode; the drag and click spine
        /// handlers are meant to run between them.
        /// </summary>
        public static void StartSpineLabeling()
        {
            ActiveLightBox.StartSpineLabeling();
        }

        public static void EndSpineLabeling()
        {
            ActiveLightBox.EndSpineLabeling();
        }

        /// <summary>
        /// Same pattern for calcium scoring, which AnnotationDragCalciumScore feeds while the mode
        /// is active.
        /// </summary>
        public static void StartCalciumScoring()
        {
            ActiveLightBox.StartCalciumScoring();
        }

        public static void EndCalciumScoring()
        {
            ActiveLightBox.EndCalciumScoring();
        }

        public static Annotation AnnotatePoint(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
        {
            return AnnotateClickAnnotation(sender, e, AnnotationType.Point);
        }

        /// <summary>
        /// Goes through the click path, where Coordinates annotations always get SaveAnnotation set
        /// to false.
        /// </summary>
        public static Annotation AnnotateCoordinates(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
        {
            return AnnotateClickAnnotation(sender, e, AnnotationType.Coordinates);
        }

        public static Annotation AnnotateROIPoint(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
        {
            return AnnotateClickAnnotation(sender, e, AnnotationType.ROIPoint);
        }

        /// <summary>
        /// Angle measurement is reachable both by clicks and by dragging, and both build the same
        /// MeasureAngle annotation type.
        /// </summary>
        public static Annotation AnnotateClickMeasureAngle(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
        {
            return AnnotateClickAnnotation(sender, e, AnnotationType.MeasureAngle);
        }

        public static Annotation AnnotateDragMeasureAngle(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.MeasureAngle, RadiologistTool.AnnotateMeasureAngle,
                "measureangle.cur");
        }

        public static Annotation AnnotateDragCobbAngle(DicomImageControl sender, DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp)
        {
            return AnnotateDragAnnotation(sender, e, subOp, AnnotationType.CobbAngle, RadiologistTool.AnnotateCobbAngle,
                "cobbangle.cur");
        }

        /**
         * ReverseCrossLocalize
         * @param[in] sender - The image that detected the event
         * @param[in] e - The click event
         * Converts the clicked point to patient coordinates and synchronizes the
         * other viewports of the hanging protocol to that point.
         */
        public static void ReverseCrossLocalize(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
        {
           
            ImageControl imageControl = (ImageControl)sender;
            PointF imagePoint = imageControl.ImageView.ConvertPointToImageSpace(e.Point);
            // Image-space coordinates are truncated to whole pixels before the patient-space
            // conversion; for example, 12.7, 8.2 becomes 12, 8.
            Point point = new Point((int)imagePoint.X, (int)imagePoint.Y);
            Vector3D patientPoint = imageControl.ImageView.DicomImage.PatientPointFromImagePoint(point);
            
            // Other viewports in the series control's hanging-protocol slot manager are
            // synchronized to the computed patient point.
            App.Instance.MainForm.SyncWithImage((ImageDocumentViewModel)imageControl.Document, imageControl.ID, false, patientPoint, imageControl.SeriesControl.HangingProtocol.SlotManager);

            ImageBoxCommand localizeCommand = new ImageBoxCommand(5u, null);
            // The command is passed by reference, so PerformOperation may replace or change it.
            imageControl.SeriesControl.PerformOperation(ref localizeCommand);
        }

        public static void AddToKeyImages(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
        {
            ImageControl imageControl = (ImageControl) sender;
            // The image is added only when the series control's caption does not contain the
            // resource string Strings.R_CommandProcessor0087.
            if (!imageControl.SeriesControl.Text.Contains(Strings.R_CommandProcessor0087))
            {
                ActiveLightBox.AddToKeyImages(new List<ImageDocumentViewModel>{imageControl.Document as ImageDocumentViewModel});
            }
        }

        public static void AddNotificationRecord(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
        {
            // Uses the current screen cursor position at handling time rather than the point
            // carried by the click event.
            var cursorPos = Cursor.Position;
            ActiveLightBox.AddStudyFindingRecord(cursorPos, ActiveStudyDocument);
        }

        //
        // Study-level commands
        //
        private static void ProcessStudyOfInterest(DicomViewer.StudyDocumentViewModel study, bool openedFromBrowser)
        {
            // Toggles the study-of-interest flag, saves it through the study's data source and
            // tells the user the new state.
            bool flag = false;
            StudyFlagsInfo newFlags = null;

            if (study == null) return;

            // The new value is the inverse of the current one, so each call toggles the flag.
            flag = !study.Model.DocumentData.IsStudyOfInterest;

            try
            {
                // write flags
                newFlags = new StudyFlagsInfo();
                newFlags.IsStudyOfInterest = flag;

                // The data source is updated before the in-memory flag, so if the update throws,
                // the local state keeps its old value.
                study.Model.DocumentData.Datasource.PatientData.UpdateStudyFlags(study.Model.DocumentData.StudyInstanceUID, newFlags);
                study.Model.DocumentData.IsStudyOfInterest = flag;
                // The message box is owned by the active lightbox when opened from the viewer, or
                // by the browser's parent window when opened from the browser.
                var window = !openedFromBrowser ? App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox as IWin32Window : App.Instance.BrowserParentWindow;
                MessageBox.Show(window, 
                    string.Format((flag)? Strings.StudyOfInterest_Flagged: Strings.StudyOfInterest_UnFlagged, Environment.NewLine, study));
                // Notifies the filter colleagues so views showing study flags can refresh.
                FilterMediator.Instance.NotifyColleagues(FilterMessages.UpdateStudyFlags, null);
            }
            catch (Exception ex)
            {
                // Remoting, not-supported and serialization errors are not logged; every other
                // exception is logged before the message is shown.
                if (!(ex is System.Runtime.Remoting.RemotingException ||
                      ex is NotSupportedException ||
                      ex is System.Runtime.Serialization.SerializationException))
                {
                    Default.Error("An error occurred attempting to flag Study of Interest", ex);
                }
                // In every failure case the user gets the same study-of-interest not-available
                // message.
                App.Instance.ShowError(null, string.Format(Strings.StudyOfInterest_NotAvailable, Environment.NewLine, study), null, null);
            }
        }

        /// <summary>
        /// Shows the teaching file dialog and, on OK, either updates an existing teaching file map
        /// or anonymizes the study into a new teaching study.
        /// </summary>
        private static void ProcessTeachingFile(StudyDocumentViewModel study, bool openedFromBrowser, bool calledOnClosing)
        {
            TeachingFileDlg dlg = new TeachingFileDlg(study, openedFromBrowser);
            IWin32Window window = null;

            window = !openedFromBrowser ? App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox as IWin32Window : App.Instance.BrowserParentWindow;

            try
            {
                // Nothing is processed unless the dialog returns OK, though the finally block
                // still sends the flag update notification.
                if (dlg.TryShow(window) == System.Windows.Forms.DialogResult.OK)
                {
                    IStudyAnonymizer anonymizer = App.Instance.ServiceProvider.Resolve<IStudyAnonymizer>();
                    IAnonymizer nsrAnonymizer = null;

                    // When the data source supports anonymization services, its remote IAnonymizer
                    // is used; otherwise the work runs through the locally resolved
                    // IStudyAnonymizer.
                    if (study.Model.DocumentData.Datasource.SupportsFeature(FeatureListEnum.AnonymizationServices))
                        nsrAnonymizer = study.Model.DocumentData.Datasource.GetMeltavexServiceInterface<IAnonymizer>();

                    string teachingFileStudyUid = string.Empty;

                    TeachingFileMapInfo currentTeachingFileMapInfo = dlg.CurrentTeachingFileMapInfo;

                    // The map is only updated when the dialog state is InsertUpdateMap, or when
                    // there is some change and the call is not on closing, not from the browser
                    // and not including all images. Every other case creates a new anonymized
                    // teaching study.
                    if (((calledOnClosing == false && openedFromBrowser == false && dlg.IncludeAllImagesFromStudy == false && dlg.TeachingFileState != TeachingFileStates.NoChange)
                        || dlg.TeachingFileState == TeachingFileStates.InsertUpdateMap))
                    {
                        if (nsrAnonymizer != null)
                            nsrAnonymizer.UpdateTeachingFileMap(currentTeachingFileMapInfo);
                        else
                        {
                            StudyAnonymizerService.InsertUpdateTeachingFileMapDelegate mapChangedDelegate = anonymizer.InsertUpdateTeachingFileMap;
                            // BeginInvoke runs the update on a pool thread while the modal status
                            // form waits on its wait handle; EndInvoke then rethrows any worker
                            // exception into the catch below.
                            IAsyncResult asyncAnonymize = mapChangedDelegate.BeginInvoke(study, currentTeachingFileMapInfo, null, null);
                            using (AsyncStatusForm statusForm = new AsyncStatusForm(Strings.TFEditTitle, Strings.TFUpdateMessage, asyncAnonymize.AsyncWaitHandle))
                            {
                                statusForm.ShowDialog();
                                mapChangedDelegate.EndInvoke(asyncAnonymize);
                                Trace.WriteLine("StudyForm_TeachingFile: Updated teaching file: " + teachingFileStudyUid);
                            }
                        }
                    }
                    else
                    {
                        if (nsrAnonymizer != null)
                            nsrAnonymizer.AnonymizeStudyUidToTeachingStudy(study.Model.InstanceUID, currentTeachingFileMapInfo);
                        else
                        {
                            StudyAnonymizerService.AnonymizeAndUploadToServerDelegate anonymizeAndSaveImages = anonymizer.AnonymizeAndUploadToServer;
                            // The dialog's names, description, creator names and
                            // include-all-images choice are passed to the anonymizer, which
                            // returns the new teaching study UID.
                            IAsyncResult asyncAnonymize = anonymizeAndSaveImages.BeginInvoke(study, currentTeachingFileMapInfo, dlg.FirstName, dlg.LastName, dlg.StudyDescription, dlg.CreatedFirstName, dlg.CreatedLastName, dlg.IncludeAllImagesFromStudy, null, null);
                            using (AsyncStatusForm statusForm = new AsyncStatusForm(Strings.TFTitle, Strings.TFMessage, asyncAnonymize.AsyncWaitHandle))
                            {
                                statusForm.ShowDialog();
                                teachingFileStudyUid = anonymizeAndSaveImages.EndInvoke(asyncAnonymize);
                                Trace.WriteLine("StudyForm_TeachingFile: Created new teaching file: " + teachingFileStudyUid);
                            }

                            // A null UID means no images were selected, which is reported to the
                            // user as an error rather than thrown.
                            if (teachingFileStudyUid == null)
                            {
                                App.Instance.ShowError(null, Strings.TFNoImagesSelected, null, null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialog, the anonymizers or EndInvoke are logged and shown with
                // the exception, then the method returns.
                Default.Error(Strings.TFCreationError, ex);
                App.Instance.ShowError(null, Strings.TFCreationError, null, ex);
                return;
            }
            finally
            {
                // Runs on success, cancel and error alike, so filter views always refresh their
                // study flags.
                FilterMediator.Instance.NotifyColleagues(FilterMessages.UpdateStudyFlags, null);
            }
        }
        /// <summary>
        ///     Assigns an access password to a study.
        /// </summary>
        public static void AssignPassword(IWin32Window parent, DataSource source, string studyUID,
            string studyDisplayName)
        {
            // Returns silently when there is no study UID or no data source, before any form is
            // shown.
            if (studyUID == null || studyUID.Length <= 0 || source == null) return;
            var spForm = new StudyPasswordForm(studyDisplayName);
            // The proposed expiration defaults to one day from now; the user may change it in the
            // form.
            spForm.Expiration = DateTime.Now + TimeSpan.FromDays(1);
            if (DialogResult.OK != spForm.ShowDialog(parent)) return;

            try
            {
                // The password and expiration are stored through the data source's patient data
                // for this study UID.
                source.PatientData.InsertStudyPassword(studyUID, spForm.Password, spForm.Expiration);
                // The confirmation formats the expiration as separate month, day and year values
                // along with the study name and password.
                MessageBox.Show(parent, String.Format(Strings.CommandProcessor0049, 
                    studyDisplayName, spForm.Password, spForm.Expiration.Month, spForm.Expiration.Day, spForm.Expiration.Year), "");
            }
            catch (Exception ex)
            {
                // Any failure while storing is shown to the user through ErrorBox with the
                // exception; nothing is rethrown.
                ErrorBox.Show(parent, Strings.CommandProcessor0070,
                    ex, Strings.CommandProcessor0071);
            }

        }
    }
}
