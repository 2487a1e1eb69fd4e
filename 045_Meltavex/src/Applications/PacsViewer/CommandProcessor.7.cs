/*
 * Runs viewer commands for the study form and turns mouse drags on an image into annotations, all
 * against the shared active image control, image box, series, study and lightbox. Most commands
 * first record their use with AnalysisService.TrackFeature. Many of them record
 * CommandProcessor.UnavailableFeatureUsageAttempt instead when the active object they need is
 * missing, and then do nothing. Voice annotations are played by writing their audio to a temporary
 * WAV file and handing it, with paired audio and mouse positions, to the image control.
 * AnnotateDragAnnotation is called once per drag phase (begin, move, end) and keeps the annotation
 * being drawn as the active annotation of the image frame between those calls.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


using Microsoft.Practices.Unity;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.Viewer.Extensions;
using Meltavex.Libraries.Viewer.Extensions.Audio;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.StudyBrowserView;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Common.Configuration;
using Meltavex.PACS.Services;
using static Meltavex.Instrumentation.Logging;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;

namespace Meltavex.Applications.PacsViewer
{
    public static partial class CommandProcessor
    {
        /// <summary>
        /// Counts voice annotations from two sources: the overlay views of the active image, and
        /// the annotations of the current frame. With none, nothing plays. With exactly one, that
        /// one plays at once. With two or more, a picker dialog lets the user choose.
        /// </summary>
        public static void StudyForm_Play(LightBox studyForm)
        {
            // Stays null when no voice annotation exists or the picker is cancelled, and the
            // playback block below is then skipped.
            AnnotationVoice audioToPlay = null;
            ImageControl imageControl = ActiveImageControl;

            // Playback needs both the active image control and the active image document with its
            // view; without them the attempt is logged as unavailable.
            if (null == imageControl || null == ActiveImageDocument || null == ActiveImageDocument.ImageView)
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
                return;
            }

            ImageDocumentViewModel vm = ActiveImageDocument;

            App.Instance.AnalysisService.TrackFeature("StudyForm_Play");
            int audioCount = 0;
            AnnotationVoice lastAudio = null;
            // Overlay annotations come first. lastAudio ends up as the last voice annotation seen,
            // but it is used only when the total count is exactly one.
            foreach (DicomImageView.OverlayView view in vm.ImageView.OverlayViews)
                foreach (Annotation a in view.Annotations)
                {
                    if (a.AnnotationType == AnnotationType.Voice)
                    {
                        ++audioCount;
                        lastAudio = a as AnnotationVoice;
                    }
                }

            // Frame annotations are added to the same count. For example, one voice note in an
            // overlay plus one on frame 0 gives audioCount 2, so the picker is shown rather than
            // playing either note.
            foreach (Annotation a in vm.ImageView.DicomImage.AnnotationManager.GetAnnotations(
                    vm.ImageView.DicomImage,
                    vm.ImageView.FrameNumber))
            {
                if (a.AnnotationType == AnnotationType.Voice)
                {
                    ++audioCount;
                    lastAudio = a as AnnotationVoice;
                }
            }

            // With exactly one voice annotation found, lastAudio is that annotation, so no choice
            // is needed.
            if (1 == audioCount)
            {
                audioToPlay = lastAudio;
            }
            else if (1 < audioCount)
            {
                // The picker gets the whole view model. Its SelectedAnnotation is read only when
                // the dialog returns OK, so Cancel leaves audioToPlay null.
                AudioPlayerPickerForm form = new AudioPlayerPickerForm(vm);
                if (System.Windows.Forms.DialogResult.OK == form.ShowDialog(studyForm))
                    audioToPlay = form.SelectedAnnotation;
            }

            if (null != audioToPlay)
            {
                try
                {
                    // Appending ".wav" to the path from GetTempFileName gives a new path, which
                    // OpenWrite creates as the audio file.
                    string wavFileName = System.IO.Path.GetTempFileName() + ".wav";
                    // The using block closes the stream before playback starts, so all bytes are
                    // flushed when the control opens the file.
                    using (System.IO.Stream writeStream = System.IO.File.OpenWrite(wavFileName))
                        writeStream.Write(audioToPlay.AudioData, 0, audioToPlay.AudioData.Length);

                    // The empty default means that when the position arrays cannot be paired, the
                    // audio still plays, just with no mouse movement synchronized to it.
                    AudioAndMousePosition[] positions = new AudioAndMousePosition[0];

                    // Positions are paired only when both arrays have the same length. For
                    // example, 4 audio and 4 mouse positions give 4 pairs, while 4 and 3 leave the
                    // array empty.
                    if (audioToPlay.SynchronizedAudioPositions.Length == audioToPlay.SynchronizedMousePositions.Length)
                        positions = new AudioAndMousePosition[audioToPlay.SynchronizedAudioPositions.Length];

                    // Element i of the audio positions is matched with element i of the mouse
                    // positions, so pairing depends on both arrays being in the same order.
                    for (int i = 0; i < positions.Length; ++i)
                    {
                        positions[i] = new AudioAndMousePosition();
                        positions[i].audioPosition = audioToPlay.SynchronizedAudioPositions[i];
                        positions[i].mousePosition = audioToPlay.SynchronizedMousePositions[i];
                    }

                    // Playback uses the file path written above and the paired positions, which
                    // may be an empty array.
                    imageControl.PlayAnnotation(wavFileName, positions);
                }
                catch (Exception exc)
                {
                    // Any failure while writing the file or starting playback is shown in an error
                    // box owned by the study form, rather than being thrown to the caller.
                    ErrorBox.Show(
                        studyForm,
                        Strings.CommandProcessor0065,
                        exc,
                        Strings.CommandProcessor0066);
                }
            }
        }

        /// <summary>
        /// Only records the command's use; nothing here stops playback.
        /// </summary>
        public static void StudyForm_Stop(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Stop");
        }

        public static void StudyForm_HideAll(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_HideAll");
            // The flag is static on DicomImageView, so one toggle hides or shows annotations in
            // every view at once.
            DicomImageView.HideAllAnnotationsInAllViews = !DicomImageView.HideAllAnnotationsInAllViews;
        }

        public static void StudyForm_ShowScale(LightBox studyForm)
        {
            // With no active series, the scale toggle does nothing and, unlike most commands here,
            // records no usage at all.
            DisplaySetDocumentViewModel vm = ActiveSeriesDocument;
            if (null != vm)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_ShowScale");
                vm.ShowScale = !vm.ShowScale;
            }
        }

        public static void StudyForm_Erase()
        {
            DisplaySetDocumentViewModel vm = ActiveSeriesDocument;
            if (null != vm)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_Erase");
                // Erases only the image documents currently selected in the active series; the
                // other images keep their annotations.
                foreach (ImageDocumentViewModel imageVm in vm.SelectedImageDocuments)
                    imageVm.ImageView.EraseAnnotations();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_EraseAll()
        {
            DisplaySetDocumentViewModel vm = ActiveSeriesDocument;
            if (null != vm)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_EraseAll");
                // Enumerates every item of the series view model. The cast expects each item to be
                // an ImageDocumentViewModel, and any other item type throws InvalidCastException.
                foreach (object o in vm)
                {
                    ImageDocumentViewModel imageVm = (ImageDocumentViewModel)o;

                    imageVm.ImageView.EraseAnnotations();
                }
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        /// <summary>
        /// Usage is recorded whenever an image view exists, even if there is nothing to undo.
        /// CanUndoAnnotation guards the call so an empty undo stack is left alone.
        /// AnnotateDragAnnotation also calls this method to remove a calibration line once it has
        /// been used.
        /// </summary>
        public static void StudyForm_Undo(LightBox studyForm)
        {
            if (null != ActiveImageDocument && null != ActiveImageDocument.ImageView)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_Undo");
                if (ActiveImageDocument.ImageView.CanUndoAnnotation())
                    ActiveImageDocument.ImageView.UndoAnnotation();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        /// <summary>
        /// Mirrors Undo: the CanRedoAnnotation check prevents redoing when the redo stack is empty.
        /// </summary>
        public static void StudyForm_Redo(LightBox studyForm)
        {
            if (null != ActiveImageDocument && null != ActiveImageDocument.ImageView)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_Redo");
                if (ActiveImageDocument.ImageView.CanRedoAnnotation())
                    ActiveImageDocument.ImageView.RedoAnnotation();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_History(LightBox studyForm)
        {
            if (null != ActiveImageControl && null != ActiveImageControl.Document)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_History");
                // The history dialog receives both the active image control and the active study
                // document.
                AnnotationHistoryForm form = new AnnotationHistoryForm(ActiveImageControl, ActiveStudyDocument);

                // The dialog is modal. The control is invalidated only after it closes, so any
                // annotation changes made in the dialog are repainted.
                form.ShowDialog(studyForm);
                ActiveImageControl.Invalidate();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_EchocardiogramMeasurements(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_EchocardiogramMeasurements");
            // Unlike most commands here, this one has no null check, so it relies on the caller
            // passing a valid study form.
            studyForm.EchocardiogramMeasurements();
        }

        public static void StudyForm_NextWorkspace()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_NextWorkspace");
            // Workspace switching goes through the main form's viewer and needs no active
            // document.
            App.Instance.MainForm.DicomViewer.ShowNextWorkspace();
        }

        public static void StudyForm_PreviousWorkspace()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_PreviousWorkspace");
            App.Instance.MainForm.DicomViewer.ShowPreviousWorkspace();
        }

        public static void StudyForm_NextStudy()
        {
            // Study navigation needs only an active lightbox, which decides which study comes
            // next.
            if (null != ActiveLightBox)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_NextStudy");
                ActiveLightBox.BringNextStudyToFront();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_PreviousStudy()
        {
            if (null != ActiveLightBox)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_PreviousStudy");
                ActiveLightBox.BringPreviousStudyToFront();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_NextSeries()
        {
            // Both an active lightbox and an active image box are required, although only the
            // lightbox performs the navigation.
            if (null != ActiveLightBox && null != ActiveImageBox)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_NextSeries");
                ActiveLightBox.NavigateToNextSeries();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_PreviousSeries()
        {
            if (null != ActiveLightBox && null != ActiveImageBox)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_PreviousSeries");
                ActiveLightBox.NavigateToPreviousSeries();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_FirstImage()
        {
            // The "as" cast yields null both when no image box is active and when the active box
            // does not implement INavigable, and either case is logged as unavailable. The
            // navigation commands below use the same pattern.
            INavigable nav = ActiveImageBox as INavigable;
            if (nav != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_FirstImage");
                nav.MoveFirst();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_LastImage()
        {
            INavigable nav = ActiveImageBox as INavigable;
            if (nav != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_LastImage");
                nav.MoveLast();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_NextImage()
        {
            INavigable nav = ActiveImageBox as INavigable;
            if (nav != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_NextImage");
                nav.NextItem();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_NextPage()
        {
            INavigable nav = ActiveImageBox as INavigable;

            if (nav != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_NextPage");
                // Moves by a page, as opposed to NextItem, which moves by a single image.
                nav.NextPage();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_PreviousImage()
        {
            INavigable nav = ActiveImageBox as INavigable;
            if (nav != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_PreviousImage");
                nav.PreviousItem();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_PreviousPage()
        {
            INavigable nav = ActiveImageBox as INavigable;
            if (nav != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_PreviousPage");
                nav.PreviousPage();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(CommandProcessor.UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_ShowStudyBrowser(bool trackUsage)
        {
            // The trackUsage flag lets callers open the browser without it being counted as a use
            // of this feature.
            if (trackUsage)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_ShowStudyBrowser");
            }
                
            App.Instance.MainForm.ShowStudyBrowser();
        }

        public static void StudyForm_Instructions()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Instructions");
            InstructionsDialog form = new InstructionsDialog();
            // The instructions dialog is modeless and owned by the active lightbox, so the user
            // can keep working while it is open.
            form.Show(ActiveLightBox);
        }

        public static void StudyForm_UserManual()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_UserManual");
            ShowUserManual();
        }

        public static void StudyForm_WhatsNew()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WhatsNew");
            DisplayWhatsNew();
        }

        public static void StudyForm_CustomTools()
        {
            // Only records usage; this command performs no other action.
            App.Instance.AnalysisService.TrackFeature("StudyForm_CustomTools");
        }

        public static void StudyForm_About()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_About");
            // The licensed name is resolved from the Unity service container. The icon is loaded
            // from the embedded resource "App.ico", looked up relative to the CommandProcessor
            // type.
            AboutForm form = new AboutForm(
                App.Instance.ServiceProvider.Resolve<ILicenseManager>().Name,
                new Bitmap(typeof(CommandProcessor), "App.ico"));

            form.ShowDialog(ActiveLightBox);
        }

        internal static void StudyForm_CustomizeToolbar()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_CustomizeToolbar");
            // Toolbar customization is delegated to the custom toolbar object held in the user's
            // tool preferences.
            App.Instance.Preferences.Tool.StudyForm_CustomToolBar.Customize();
        }

        /// <summary>
        /// The prefix of itemName selects where the study and series data come from. Items from the
        /// study browser use the browser's selection. Items from the study form use the active
        /// study and series documents. With any other prefix, both values stay null. ExecuteTool is
        /// called in every case except a study browser item whose selection is not exactly one
        /// study.
        /// </summary>
        public static void ProcessToolConfigurationMenuItem(
            string itemName,
            PatientStudyItem[] selectedStudies,
            Meltavex.PACS.Services.SeriesStudyInfo[] selectedSeries)
        {
            // Procedure can only work with one study or displayset at a time.
            ToolConfigurationProcessor.StudyData studyData = null;
            ToolConfigurationProcessor.SeriesData seriesData = null;
            
            // The prefix is compared with the enum name. An item named "StudyBrowserTools"
            // followed by anything is therefore treated as a browser tool.
            if (itemName.StartsWith(ViewerType.StudyBrowserTools.ToString()))
            {
                // A null array counts as zero studies. Zero or two or more selected studies show
                // an error and return before any tool runs.
                if ((null == selectedStudies ? 0 : selectedStudies.Length) != 1)
                {
                    Meltavex.Libraries.WindowsControls.ErrorBox.Show(
                        Strings.ToolConfiguration008,
                        null,
                        Strings.ToolConfiguration002);
                    return;
                }

                // After the check above, this always holds, and the single selected study supplies
                // the study data.
                if (null != selectedStudies && 0 < selectedStudies.Length)
                {
                    PatientStudyItem item = selectedStudies[0];
                    
                    studyData = new ToolConfigurationProcessor.StudyData(
                        item.DataSource,
                        item.Data.Modality,
                        item.Data.PatientGroup,
                        item.Data.PatientID,
                        item.Data.StudyUID,
                        item.Data.Accession,
                        item.Data.StudyDate,
                        item.Data.Custom1,
                        item.Data.Custom2,
                        item.Data.Custom3);
                }
                
                // Series data is built only when at least one series is selected. Only the first
                // selected series is used.
                if (null != selectedStudies && 0 < selectedStudies.Length && null != selectedSeries && 0 < selectedSeries.Length)
                {
                    // A temporary display set view model is built around the selected study and
                    // series, only to read the modality, instance UID and selected image documents
                    // from it.
                    DisplaySetDocumentViewModel dvm = new DisplaySetDocumentViewModel(
                        new StudyDocumentViewModel(selectedStudies[0]),
                        selectedSeries[0]);

                   seriesData = new ToolConfigurationProcessor.SeriesData(
                       dvm.DocumentData.Modality,
                       dvm.InstanceUID,
                       dvm.SelectedImageDocuments.ToArray());
                }
            }
            else if (itemName.StartsWith(ViewerType.StudyFormTools.ToString()))
            {
                // Either the study data or the series data may stay null here, when no study or
                // series document is active, and ExecuteTool then receives null for it.
                if (null != ActiveStudyDocument)
                {
                    studyData = new ToolConfigurationProcessor.StudyData(
                        ActiveStudyDocument.Model.DocumentData.Datasource,
                        ActiveStudyDocument.Model.DocumentData.Modality,
                        ActiveStudyDocument.Model.DocumentData.Patient.PatientGroup,
                        ActiveStudyDocument.Model.DocumentData.Patient.ID,
                        ActiveStudyDocument.Model.InstanceUID,
                        ActiveStudyDocument.Model.DocumentData.AccessionNumber,
                        ActiveStudyDocument.Model.DocumentData.StudyDate,
                        ActiveStudyDocument.Model.DocumentData.Custom01,
                        ActiveStudyDocument.Model.DocumentData.Custom02,
                        ActiveStudyDocument.Model.DocumentData.Custom03);
                }
                    
                if (null != ActiveSeriesDocument)
                {
                    seriesData = new ToolConfigurationProcessor.SeriesData(
                        ActiveSeriesDocument.DocumentData.Modality,
                        ActiveSeriesDocument.InstanceUID,
                        ActiveSeriesDocument.SelectedImageDocuments.ToArray());
                }
            }
            
            // The tool runs with whatever data was gathered above, which can be null for either
            // part.
            ToolConfigurationProcessor.ExecuteTool(itemName, studyData, seriesData);
        }

        public static void SelectActiveImage()
        {
            if (null != ActiveImageBox)
            {
                // Builds a SelectImage command with no argument. PerformOperation takes it by ref,
                // and with no active image box nothing happens. The next two methods follow the
                // same pattern with other command codes.
                ImageBoxCommand command = new ImageBoxCommand((uint)ImageBoxCommands.SelectImage, null);

                ActiveImageBox.PerformOperation(ref command);
            }
        }

        public static void ToggleActiveImageSelection()
        {
            if (null != ActiveImageBox)
            {
                ImageBoxCommand command = new ImageBoxCommand((uint)ImageBoxCommands.SelectToggleImage, null);

                ActiveImageBox.PerformOperation(ref command);
            }
        }

        public static void SelectFromLastSelectedImage()
        {
            if (null != ActiveImageBox)
            {
                ImageBoxCommand command = new ImageBoxCommand((uint)ImageBoxCommands.SelectFromLastSelectedImage, null);

                ActiveImageBox.PerformOperation(ref command);
            }
        }

        public static void ImageControlContextMenu(DicomImageControl sender, DicomImageControl.ClickEventArgs e)
        {
            // The SendOrBurn command is sent to the active image box. The sender is used only to
            // check that it is an ImageControl, and the click arguments are not read.
            if (sender is ImageControl && null != ActiveImageBox)
            {
                ImageBoxCommand command = new ImageBoxCommand((uint)ImageBoxCommands.SendOrBurn, null);

                ActiveImageBox.PerformOperation(ref command);
            }
        }

        public static ImageDocumentViewModel GetActiveImageDocument()
        {
            return ActiveImageDocument;
        }

        /// <summary>
        /// Handles one drag phase for the given annotation type and returns the annotation being
        /// drawn, or null when the input is unusable or creation failed. Between calls, the
        /// annotation lives as the active annotation of the image's instance UID and original
        /// frame, so a later phase picks up the same object.
        /// </summary>
        public static Annotation AnnotateDragAnnotation(
            DicomImageControl dicomImageControl,
            DicomImageControl.DragOpEventArgs e,
            DragSubOp subOp,
            AnnotationType type,
            RadiologistTool tool,
            string cursor)
        {
            // A missing control or missing event arguments end the drag step without creating
            // anything.
            if ( null==dicomImageControl
                || null==e)
                return null;

            if ( ! (dicomImageControl is ImageControl))
                return null;

            ImageControl imageControl = dicomImageControl as ImageControl;

            Rectangle sourceRect = imageControl.ImageView.SourceRect;

            // A source rectangle with zero width or height means there is no image area to draw
            // on, so no annotation is created.
            if (0 == sourceRect.Height || 0 == sourceRect.Width)
                return null;

            // The transform is cloned once per call, so the invalidation rectangles taken before
            // and after a point is dragged are computed with the same transform.
            Matrix invalidateTransform = imageControl.ImageView.ImageToClientTransformer.Clone();

            string username = imageControl.GetImageUserName();
            IDicomImageView ctrlView = imageControl.ImageView;
            IAnnotationManager annotator = imageControl.ImageView.DicomImage.AnnotationManager;

            if (DragSubOp.DragBegin == subOp)
            {
                // When the workspace's current tool is not the requested tool, the cursor button
                // is reset. An unfinished annotation of a different type is then dropped, while
                // one of the same type is kept so it can be continued.
                if (App.Instance.MainForm.DicomViewer.ActiveWorkspace.CurrentTool != tool)
                {
                    App.Instance.MainForm.ToolManager.ProcessMenuItemClick(null, "resetCursorButton");

                    Annotation a = annotator.GetActiveAnnotation(
                        ctrlView.DicomImage.InstanceUidForAnnotations,
                        ctrlView.OriginalFrameNumber);

                    if (null == a || a.AnnotationType != type)
                    {
                        // Stop ongoing annotation if annotation is different.
                        annotator.SetActiveAnnotation(
                            ctrlView.DicomImage.InstanceUidForAnnotations,
                            ctrlView.OriginalFrameNumber,
                            null);
                    }
                }

                imageControl.Cursor = Resources.Bitmaps.GetCursor(cursor);
            }

            // If an annotation is already in progress for this frame, it is reused. This is how
            // annotations that need several drags collect their points.
            Annotation newAnnotation = annotator.GetActiveAnnotation(
                ctrlView.DicomImage.InstanceUidForAnnotations,
                ctrlView.OriginalFrameNumber);

            if (null == newAnnotation)
            {
                Workspace workspace = App.Instance.MainForm.DicomViewer.ActiveWorkspace;
                // A new annotation takes the workspace's current tool purpose and the tool
                // manager's pen, brush and font. It is registered as active at once, so later move
                // and end phases find it.
                newAnnotation = Annotation.CreateAnnotation(
                    type,
                    workspace.CurrentToolPurpose,
                    username,
                    App.Instance.MainForm.ToolManager.AnnotationPen,
                    App.Instance.MainForm.ToolManager.AnnotationBrush,
                    App.Instance.MainForm.ToolManager.AnnotationFont,
                    imageControl.ImageView.DicomImage,
                    imageControl.ImageView.FrameNumber);

                annotator.SetActiveAnnotation(
                    ctrlView.DicomImage.InstanceUidForAnnotations,
                    ctrlView.OriginalFrameNumber,
                    newAnnotation);

                // Whether the annotation is saved depends on the user's Annotate permission. It is
                // still drawn either way.
                newAnnotation.SaveAnnotation = App.Instance.IsAuthorized(NovaPacsPermission.Annotate);
            }

            try
            {
                // Points are added only when the pointer is inside the image rectangle. Presses
                // outside the image add nothing, and dragging continues without a start point.
                if (DragSubOp.DragBegin == subOp)
                {
                    if (imageControl.ImageRectangle.Contains(e.Point))
                        newAnnotation.AddPoint(ctrlView.ConvertPointToImageSpace(e.Point));
                }
                else if (DragSubOp.DragMove == subOp)
                {
                    if (imageControl.ImageRectangle.Contains(e.Point))
                    {
                        // Both the rectangle before the move and the one after it are invalidated,
                        // so the old outline is erased and the new one drawn.
                        Rectangle oldRect = newAnnotation.GetInvalidateRect(invalidateTransform);
                        newAnnotation.DragPoint(ctrlView.ConvertPointToImageSpace(e.Point));
                        Rectangle newRect = newAnnotation.GetInvalidateRect(invalidateTransform);

                        imageControl.Invalidate(oldRect);
                        imageControl.Invalidate(newRect);
                    }
                }
                else if (DragSubOp.DragEnd == subOp)
                {
                    // At drag end the final point is recorded only inside the image. Completion is
                    // still checked afterwards, so an annotation that is valid but unfinished
                    // stays active for the next drag.
                    if (imageControl.ImageRectangle.Contains(e.Point))
                        newAnnotation.LastPoint(ctrlView.ConvertPointToImageSpace(e.Point));

                    if (newAnnotation.IsValid() && newAnnotation.IsFinished())
                    {
                        // The calibrating flag is cleared before the dialog opens, so only this
                        // one measure line is used for calibration and later lines are normal
                        // measurements.
                        if (_calibrating && newAnnotation is AnnotationMeasureLength)
                        {
                            _calibrating = false;
                            AnnotationMeasureLength newLine = newAnnotation as AnnotationMeasureLength;

                            CalibrationDialog calibrator = new CalibrationDialog();
                            if (DialogResult.OK
                                == calibrator.ShowDialog(
                                    App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox))
                            {
                                // Starts at 1 and is read from the NUMBER_OF_FRAMES tag. A value
                                // above 1 marks the image as multi-frame.
                                int nMagFrame = 1;
                                imageControl.ImageView.DicomImage.GetInteger(ImageDicomFileDocumentViewModel.Tag.NUMBER_OF_FRAMES, ref nMagFrame);

                                // Calibration scope comes from the dialog and the frame count.
                                // "Apply to series" covers every image in the active series. A
                                // multi-frame image (for example 30 frames) covers its control's
                                // display set. Otherwise only this image is calibrated. Each case
                                // uses the same line endpoints and the same millimetre length.
                                if (calibrator.ApplyToSeries)
                                {
                                    foreach (ImageDocumentViewModel imageVm in ActiveSeriesDocument)
                                        imageVm.ImageView.DicomImage.CalibrateImage(
                                            newLine.StartPoint,
                                            newLine.EndPoint,
                                            calibrator.MM);
                                }
                                else if (nMagFrame > 1)
                                {
                                    foreach (ImageDocumentViewModel imageVm in imageControl.SeriesControl.DisplaySetDocument)
                                        imageVm.ImageView.DicomImage.CalibrateImage(
                                            newLine.StartPoint,
                                            newLine.EndPoint,
                                            calibrator.MM);
                                }
                                else
                                {
                                    imageControl.ImageView.DicomImage.CalibrateImage(
                                        newLine.StartPoint,
                                        newLine.EndPoint,
                                        calibrator.MM);
                                }
                            }

                            // Undo calibration line after it's been used.
                            StudyForm_Undo(ActiveLightBox);
                        }

                        // The in-progress annotation is marked completed so the next drag creates
                        // a new one, and the cursor goes back to the selected tool's cursor.
                        imageControl.ImageView.SetAnnotationInProgressAsCompleted();
                        imageControl.Cursor = App.Instance.MainForm.ToolManager.SelectedToolCursor;
                    }
                }
            }
            catch (Exception exc)
            {
                // On failure the half-built annotation is disposed and cleared from the frame's
                // active slot, so the next drag starts fresh, and null is returned.
                newAnnotation.Dispose();
                newAnnotation = null;
                
                annotator.SetActiveAnnotation(
                    ctrlView.DicomImage.InstanceUidForAnnotations,
                    ctrlView.OriginalFrameNumber,
                    null);

                // The error is reported against the primary archive, with the annotation type in
                // the logging context.
                App.Instance.ShowError(
                    App.Instance.DataSources.PrimaryArchive,
                    Strings.R_CommandProcessor0088,
                    new Meltavex.Instrumentation.Logging.Context(
                        Strings.R_CommandProcessor0089,
                        type.ToString()),
                    exc);
            }

            // Returns the annotation in progress or just completed, or null after a failure.
            return newAnnotation;
        }
    }
}
