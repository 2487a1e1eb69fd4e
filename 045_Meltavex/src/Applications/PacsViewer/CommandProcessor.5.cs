/*
 * Maps viewer menu and toolbar commands onto the active lightbox, image box, series document or
 * image document. Most handlers follow one pattern: they check that the object they need exists
 * (and sometimes that it is a particular image box type), record the command's name through
 * App.Instance.AnalysisService, and perform the action; when the object is missing they record
 * UnavailableFeatureUsageAttempt instead. The handlers read shared static state of the class, such
 * as ActiveImageBox, ActiveSeriesDocument and ActiveImageDocument, rather than their parameters.
 * The numbered window/level presets are handed to ApplyWLPreset and SetWLPreset. Auto window/level
 * combines computed values with modality-keyed adjustments kept in preferences, and
 * StudyForm_AdjustAutoWinLevel adds entries to those adjustments.
 */
using System;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Applications.PacsViewer.Dialogs;
using static Meltavex.Libraries.Dicom.DicomDataset;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer
{
    public static partial class CommandProcessor
    {
        #region Exam Form Commands

        /// <summary>
        /// Acts on the lightbox passed in rather than the active one, so the caller must supply a
        /// non-null lightbox; the feature is recorded before the split is added.
        /// </summary>
        public static void StudyForm_SeriesSplitHorizontal(LightBox lightBox)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SeriesSplitHorizontal");
            lightBox.AddSeriesHorizontalSplit();
        }
        public static void StudyForm_SeriesSplitVertical(LightBox lightBox)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SeriesSplitVertical");
            lightBox.AddSeriesVerticalSplit();
        }
        /// <summary>
        /// The command object is passed by ref, so the image box's PerformOperation can change it.
        /// The usage event is recorded only when an image box is active.
        /// </summary>
        public static void StudyForm_ChooseImageLayout(LightBox lightBox)
        {
            if (lightBox.ActiveImageBox != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_ChooseImageLayout");
                ImageBoxCommand command = new ImageBoxCommand(1u, null);
                lightBox.ActiveImageBox.PerformOperation(ref command);
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }

        }
        /// <summary>
        /// The new view is built from the active series document but added to the lightbox passed
        /// in, which need not be the active lightbox.
        /// </summary>
        public static void StudyForm_CreateNewView(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_CreateNewView");
            studyForm.CreateNewSeriesView(ActiveSeriesDocument);
        }
        /// <summary>
        /// Subtraction is offered only when the active image box is a TiledImageBox; any other
        /// image box type, or no image box, is recorded as an unavailable attempt.
        /// </summary>
        public static void StudyForm_Subtract()
        {
            if (ActiveImageBox != null)
            {
                if (ActiveImageBox is TiledImageBox)
                {
                    App.Instance.AnalysisService.TrackFeature("StudyForm_Subtract");
                    TiledImageBox ib = ActiveImageBox as TiledImageBox;
                    // The wait cursor is set on the image box itself for the duration of the
                    // synchronous SubtractImage call, then reset to the default.
                    ib.Cursor = Cursors.WaitCursor;
                    ib.SubtractImage(ActiveImageDocument, "");
                    ib.Cursor = Cursors.Default;
                }
                else
                {
                    App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                }
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }
        /// <summary>
        /// Uses the same TiledImageBox gate as subtraction. Init must run before ShowDialog,
        /// because the modal dialog reads the image document and image box it was given.
        /// </summary>
        public static void StudyForm_AdvancedAnalysis()
        {
            if (ActiveImageBox != null)
            {
                if (ActiveImageBox is TiledImageBox)
                {
                    App.Instance.AnalysisService.TrackFeature("StudyForm_AdvancedAnalysis");
                    ImageComputationDialog dlg = new ImageComputationDialog();
                    dlg.Init(ActiveImageDocument, ActiveImageBox);
                    dlg.ShowDialog();
                }
                else
                {
                    App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                }
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }
        /// <summary>
        /// The feature is recorded once the TiledImageBox check passes, even if the control's
        /// document later turns out not to be a DicomImageDocumentViewModel, in which case nothing
        /// else happens.
        /// </summary>
        public static void StudyForm_SubtractMultiFrame()
        {
            if (ActiveImageBox != null)
            {
                if (ActiveImageBox is TiledImageBox)
                {
                    App.Instance.AnalysisService.TrackFeature("StudyForm_SubtractMultiFrame");
                    // ActiveImageControl is used without a null check, so it must be set whenever
                    // a TiledImageBox is active.
                    ImageControl ctrl = ActiveImageControl;
                    DicomImageDocumentViewModel vm = ctrl.Document as DicomImageDocumentViewModel;
                    if (vm != null)
                    {
                        ctrl.Cursor = Cursors.WaitCursor;
                        vm.SubtractMultiFrame(true);
                        ctrl.Cursor = Cursors.Default;
                    }
                }
                else
                {
                    App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                }
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }

        /// <summary>
        /// Unlike its neighbours, this handler records no usage event and relies on ActiveLightBox
        /// being non-null.
        /// </summary>
        public static void StudyForm_MREjectionFraction()
        {
            ActiveLightBox.ShowMREjectionFractionForm();
        }
        public static void StudyForm_QLVA()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_QLVA");
            ActiveLightBox.ShowQLVAForm();
        }

        public static void StudyForm_QCA()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_QCA");
            ActiveLightBox.ShowQCAForm();
        }

        public static void StudyForm_RoiOverTime()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_RoiOverTime");
            ActiveLightBox.ShowRoiOverTime();
        }

        public static void StudyForm_RoiFlowVolume()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_RoiFlowVolume");
            ActiveLightBox.ShowRoiFlowVolume();
        }

        /// <summary>
        /// Setting ColorMapName on the active series document is the whole action; no check is made
        /// on the name passed in.
        /// </summary>
        public static void StudyForm_Colorize(string colorMapName)
        {
            if (ActiveSeriesDocument != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_Colorize");
                ActiveSeriesDocument.ColorMapName = colorMapName;
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }
        #endregion

        #region Study Browser Commands
        public static void StudyBrowser_ChangeStudyPriority(PatientStudyItem[] studyItems, StudyPriority priority)
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_ChangeStudyPriority");
        }

        #endregion
        /// <summary>
        /// The four sort handlers differ only in which of the two tags is given to the comparer
        /// first and in its boolean flag, which is true for the ascending variants. Without an
        /// active series document they record an unavailable attempt and return without sorting.
        /// </summary>
        public static void StudyForm_ByImageNumberAscending(LightBox studyForm)
        {

            var series = ActiveSeriesDocument;
            if (series == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }

            App.Instance.AnalysisService.TrackFeature("StudyForm_ByImageNumberAscending");
            series.SortImages(
                    new ImageDocumentViewModel.Comparer(Tag.INSTANCE_NUMBER, Tag.SLICE_LOCATION, true));
        }
        public static void StudyForm_ByImageNumberDescending(LightBox studyForm)
        {

            var series = ActiveSeriesDocument;
            if (series == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            App.Instance.AnalysisService.TrackFeature("StudyForm_ByImageNumberDescending");
            series.SortImages(
                    new ImageDocumentViewModel.Comparer(Tag.INSTANCE_NUMBER, Tag.SLICE_LOCATION, false));
        }
        public static void StudyForm_BySliceLocationAscending(LightBox studyForm)
        {

            var series = ActiveSeriesDocument;
            if (series == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }

            App.Instance.AnalysisService.TrackFeature("StudyForm_BySliceLocationAscending");
            series.SortImages(
                    new ImageDocumentViewModel.Comparer(Tag.SLICE_LOCATION, Tag.INSTANCE_NUMBER, true));
        }
        public static void StudyForm_BySliceLocationDescending(LightBox studyForm)
        {

            var series = ActiveSeriesDocument;
            if (series == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            App.Instance.AnalysisService.TrackFeature("StudyForm_BySliceLocationDescending");
            series.SortImages(
                    new ImageDocumentViewModel.Comparer(Tag.SLICE_LOCATION, Tag.INSTANCE_NUMBER, false));
        }

        #region Exam Form Window/Level Commands
        /// <summary>
        /// Presets are numbered 1 to 12. Each of these handlers passes its own number and the
        /// lightbox to ApplyWLPreset after recording a feature name that carries the same number.
        /// </summary>
        public static void StudyForm_WLPreset1(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset1");
            ApplyWLPreset(studyForm, 1);
        }
        public static void StudyForm_WLPreset2(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset2");
            ApplyWLPreset(studyForm, 2);
        }
        public static void StudyForm_WLPreset3(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset3");
            ApplyWLPreset(studyForm, 3);
        }
        public static void StudyForm_WLPreset4(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset4");
            ApplyWLPreset(studyForm, 4);
        }
        public static void StudyForm_WLPreset5(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset5");
            ApplyWLPreset(studyForm, 5);
        }
        public static void StudyForm_WLPreset6(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset6");
            ApplyWLPreset(studyForm, 6);
        }
        public static void StudyForm_WLPreset7(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset7");
            ApplyWLPreset(studyForm, 7);
        }
        public static void StudyForm_WLPreset8(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset8");
            ApplyWLPreset(studyForm, 8);
        }
        public static void StudyForm_WLPreset9(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset9");
            ApplyWLPreset(studyForm, 9);
        }
        public static void StudyForm_WLPreset10(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset10");
            ApplyWLPreset(studyForm, 10);
        }
        public static void StudyForm_WLPreset11(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset11");
            ApplyWLPreset(studyForm, 11);
        }
        public static void StudyForm_WLPreset12(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_WLPreset12");
            ApplyWLPreset(studyForm, 12);
        }
        /// <summary>
        /// These mirror the ApplyWLPreset handlers, passing the same numbers 1 to 12 to
        /// SetWLPreset, so preset N is both applied and set through the same index.
        /// </summary>
        public static void StudyForm_SetWLPreset1(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset1");
            SetWLPreset(studyForm, 1);
        }
        public static void StudyForm_SetWLPreset2(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset2");
            SetWLPreset(studyForm, 2);
        }
        public static void StudyForm_SetWLPreset3(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset3");
            SetWLPreset(studyForm, 3);
        }
        public static void StudyForm_SetWLPreset4(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset4");
            SetWLPreset(studyForm, 4);
        }
        public static void StudyForm_SetWLPreset5(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset5");
            SetWLPreset(studyForm, 5);
        }
        public static void StudyForm_SetWLPreset6(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset6");
            SetWLPreset(studyForm, 6);
        }
        public static void StudyForm_SetWLPreset7(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset7");
            SetWLPreset(studyForm, 7);
        }
        public static void StudyForm_SetWLPreset8(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset8");
            SetWLPreset(studyForm, 8);
        }
        public static void StudyForm_SetWLPreset9(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset9");
            SetWLPreset(studyForm, 9);
        }
        public static void StudyForm_SetWLPreset10(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset10");
            SetWLPreset(studyForm, 10);
        }
        public static void StudyForm_SetWLPreset11(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset11");
            SetWLPreset(studyForm, 11);
        }
        public static void StudyForm_SetWLPreset12(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_SetWLPreset12");
            SetWLPreset(studyForm, 12);
        }
        public static void StudyForm_AutoWindowLevel()
        {
            // Automatically recalculate the window/level for the current image.  If a stored preset for the window/level
            // is found, then the window/level will be set to that value.  Otherwise, the image will be examined and auto adujusted.
            var aic = ActiveImageBox;
            // An NR3dImageBox uses its own auto window/level and returns early, so it does not
            // need an active image document or the preference adjustments.
            if (aic is NR3dImageBox)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_AutoWindowLevel");
                NR3dImageBox nr3dIB = aic as NR3dImageBox;
                if (nr3dIB != null)
                    nr3dIB.ApplyAutoWindowLevel();
                return;
            }
            // For other image boxes the work is done on an image document; without one, the
            // command is recorded as unavailable.
            var imageDocument = ActiveImageDocument;

            if (imageDocument == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }

            App.Instance.AnalysisService.TrackFeature("StudyForm_AutoWindowLevel");
            // If the parent series has selected images, the first selected image replaces the
            // active one as the image to adjust.
            var selection = imageDocument.Parent.SelectedImageDocuments;
            if (selection.Count > 0)
                imageDocument = selection[0];

            // This image's window level
            imageDocument.ImageView.CalculateWindowLevel();

            // The adjustments come from application preferences and are keyed by modality together
            // with window width and center.
            var adjustments = App.Instance.Preferences.WinLevel.WinLevelAdjustments;

            // The starting width and center are the values just calculated for this one image.
            var winWidth = imageDocument.ImageView.WindowWidth;
            var winCenter = imageDocument.ImageView.WindowCenter;

            // If we have a series doc, use the values from that
            var seriesDocument = ActiveSeriesDocument;
            // When the active series document can supply median window/level values, those replace
            // the single-image values; when GetMedianWindowLevelValues returns false, the image's
            // own values are kept.
            if (seriesDocument != null)
            {
                int newCenter, newWidth;
                if (seriesDocument.GetMedianWindowLevelValues(out newWidth, out newCenter))
                {
                    winWidth = newWidth;
                    winCenter = newCenter;
                }
            }

            var modality = imageDocument.Parent.DocumentData.Modality; // just in case this is subtract, make the information slightly more relevant to the image
            // Subtracted images are looked up under the modality "SUB" rather than the series
            // modality, so their adjustments are kept apart from those of the unsubtracted images.
            if (imageDocument.ImageView.Subtracted)
                modality = "SUB";

            // If a stored adjustment is closest to the computed values for this modality, its
            // adjusted level and window replace them. If none is found, the computed width and
            // center stay on the image.
            var adjust = adjustments.FindClosestAdjustment(modality, winWidth, winCenter);
            if (adjust != null)
            {
                imageDocument.ImageView.WindowCenter = adjust.AdjustedLevel;
                imageDocument.ImageView.WindowWidth = adjust.AdjustedWindow;
            }
            // The chosen image is passed to its parent's SET_WIN_LEVEL operation, so the final
            // values are applied through the series and not only to this image view.
            imageDocument.Parent.PerformOperationOnImages(ImageDocumentViewModel.Operation.SET_WIN_LEVEL, imageDocument, false, false);
        }
        /// <summary>
        /// Recomputes window/level for every display set in the active study. The wait cursor is
        /// restored in finally, whether or not the recalculation fails.
        /// </summary>
        public static void StudyForm_AutoWindowLevelAll()
        {
            Cursor.Current = Cursors.WaitCursor;
            App.Instance.AnalysisService.TrackFeature("StudyForm_AutoWindowLevelAll");
            var activeStudyDoc = ActiveStudyDocument;
            var lightbox = App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
            try
            {
                // ApplyToAll is cleared on the lightbox's display sets and on each study display
                // set before that set recalculates window/level for all of its images.
                foreach (var view in lightbox.DisplaySetDocumentViewModels)
                    view.ApplyToAll = false;
                foreach (DisplaySetDocumentViewModel doc in activeStudyDoc)
                {
                    doc.ApplyToAll = false;
                    doc.CalculateWindowLevelAllImages();
                }
            }
            catch (Exception ex)
            {
                // Any exception raised inside the loops, including one from a null active study
                // document, is shown in an error box instead of propagating to the caller.
                ErrorBox.Show(Strings.ErrorApplyingWindowLevel, ex, Strings.WindowLevelError);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Without an active image document this handler does nothing and records no usage event.
        /// </summary>
        public static void StudyFormGetWinLevelInfo()
        {
            var imageDocument = ActiveImageDocument;
            if (imageDocument != null)
            {
                WinLevelStats dlg = new WinLevelStats();
                dlg.StartPosition = FormStartPosition.CenterParent;
                // Window/level info is computed only when it is missing, so info that is already
                // cached is shown as it is.
                if (imageDocument.ImageView.WindowLevelInfo == null)
                    imageDocument.ImageView.UpdateWindowLevelInfo();
                dlg.SetText(imageDocument.ImageView.WindowLevelInfo);
                // The stats window is modeless and owned by the active lightbox of the active
                // workspace.
                dlg.Show(App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox);
            }
        }

        public static void StudyFormShowImageBoxStats()
        {
            // The dialog is built from and owned by the active lightbox and shown modeless, so
            // several can be open at once.
            ImageBoxStatsDialog imageStatsDialog = new ImageBoxStatsDialog(ActiveLightBox);
            imageStatsDialog.Show(ActiveLightBox);
        }

        /// <summary>
        /// Only users with the ChangeWindowLevelSettings permission may proceed; anyone else is
        /// recorded as an unauthorized attempt. The handler stores a pairing between the
        /// automatically computed window/level and the user's current one, under the image's
        /// modality.
        /// </summary>
        public static void StudyForm_AdjustAutoWinLevel()
        {
            if (App.Instance.IsAuthorized(NovaPacsPermission.ChangeWindowLevelSettings))
            {
                var imageDocument = ActiveImageDocument;
                if (imageDocument == null)
                {
                    App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                    return;
                }
                App.Instance.AnalysisService.TrackFeature("StudyForm_AdjustAutoWinLevel");

                var modality = imageDocument.Parent.DocumentData.Modality;
                if (imageDocument.ImageView.Subtracted)
                    modality = "SUB";

                // The user's current values are saved first, because the fallback calculation
                // below overwrites the image's window width and center.
                var oldCenter = imageDocument.ImageView.WindowCenter;
                var oldWidth = imageDocument.ImageView.WindowWidth;

                int calcWidth;
                int calcCenter;

                // ActiveSeriesDocument must be non-null here, as it is used without a check. If no
                // median is available, the single image's window/level is calculated and read back
                // instead.
                if (!ActiveSeriesDocument.GetMedianWindowLevelValues(out calcWidth, out calcCenter))
                {
                    imageDocument.ImageView.CalculateWindowLevel();
                    calcWidth = imageDocument.ImageView.WindowWidth;
                    calcCenter = imageDocument.ImageView.WindowCenter;
                }
                // Reset it back (ugh)
                imageDocument.ImageView.WindowCenter = oldCenter;
                imageDocument.ImageView.WindowWidth = oldWidth;

                // Example: on a CT image that the user set to width 350 and center 50, where the
                // auto calculation gives 400 and 40, the call adds ("CT", 400, 40, 350, 50).
                // StudyForm_AutoWindowLevel looks entries up by modality and computed values
                // through FindClosestAdjustment.
                var adjustments = App.Instance.Preferences.WinLevel.WinLevelAdjustments;
                adjustments.Add(modality, calcWidth, calcCenter, oldWidth, oldCenter);
                // The confirmation message is a localized format string with the modality
                // inserted, shown with the active lightbox as owner.
                MessageBox.Show(ActiveLightBox, String.Format(Strings.CommandProcessor0040, modality));
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnauthorizedFeatureUsageAttempt);
            }
        }
        #endregion

        #region Exam Form Zoom/Invert Commands
        /// <summary>
        /// Toggles magnify mode on the active workspace. The toolbar check state is not changed
        /// here.
        /// </summary>
        public static void StudyForm_MagnifyMode(LightBox lightBox)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_MagnifyMode");
            App.Instance.MainForm.DicomViewer.ActiveWorkspace.MagnifyMode = !App.Instance.MainForm.DicomViewer.ActiveWorkspace.MagnifyMode;
        }
        /// <summary>
        /// Changing the glass size also switches magnify mode on and checks the
        /// StudyForm_MagnifyMode toolbar button, so the button matches the workspace state.
        /// </summary>
        public static void StudyForm_MagnifyGlassSize(LightBox lightBox)
        {
            var ws = App.Instance.MainForm.DicomViewer.ActiveWorkspace;
            if (ws == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }

            App.Instance.AnalysisService.TrackFeature("StudyForm_MagnifyGlassSize");
            ws.ChangeMagnifyGlassSize();
            App.Instance.MainForm.DicomViewer.ActiveWorkspace.MagnifyMode = true;
            App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(true, "StudyForm_MagnifyMode");
        }
        /// <summary>
        /// magnifyUp is passed straight to the workspace. As with the glass size command, magnify
        /// mode is forced on and the toolbar button is checked.
        /// </summary>
        public static void StudyForm_Magnify(bool magnifyUp)
        {
            var ws = App.Instance.MainForm.DicomViewer.ActiveWorkspace;
            if (ws == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            App.Instance.AnalysisService.TrackFeature("StudyForm_Magnify");
            ws.MagnifyImage(magnifyUp);
            App.Instance.MainForm.DicomViewer.ActiveWorkspace.MagnifyMode = true;
            App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(true, "StudyForm_MagnifyMode");
        }
        /// <summary>
        /// The zoom, layout and reload handlers differ only in the numeric code of the
        /// ImageBoxCommand; the active image box's PerformOperation interprets that code.
        /// </summary>
        public static void StudyForm_ZoomNone(LightBox studyForm)
        {
            if (ActiveImageBox != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_ZoomNone");
                ImageBoxCommand command = new ImageBoxCommand(0u, null);
                ActiveImageBox.PerformOperation(ref command);
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }
        /// <summary>
        /// Same pattern as StudyForm_ZoomNone with a different command code; the lightbox argument
        /// is ignored in favour of the active image box.
        /// </summary>
        internal static void StudyForm_ZoomToFit(LightBox studyForm)
        {
            if (ActiveImageBox != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_ZoomToFit");
                ImageBoxCommand command = new ImageBoxCommand(12u, null);
                ActiveImageBox.PerformOperation(ref command);
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }
        /// <summary>
        /// Same pattern again: the command code goes to the active image box, and with no active
        /// image box an unavailable attempt is recorded.
        /// </summary>
        internal static void StudyForm_ZoomToFill(LightBox studyForm)
        {
            if (ActiveImageBox != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_ZoomToFill");
                ImageBoxCommand command = new ImageBoxCommand(13u, null);
                ActiveImageBox.PerformOperation(ref command);
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }
        /// <summary>
        /// Flips the zoom map preference and copies the new value to the toolbar check state. Every
        /// lightbox in the active workspace is then invalidated, together with its child controls,
        /// so that each one repaints with the new setting.
        /// </summary>
        internal static void StudyForm_ZoomMap()
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_ZoomMap");
            App.Instance.Preferences.General.ZoomMapEnabled = !App.Instance.Preferences.General.ZoomMapEnabled;
            App.Instance.Preferences.Tool.StudyForm_CustomToolBar.SetToolCheckState(App.Instance.Preferences.General.ZoomMapEnabled, "StudyForm_ZoomMap");

            foreach (LightBox lightbox in App.Instance.MainForm.DicomViewer.ActiveWorkspace.Lightboxes)
            {
                lightbox.Invalidate(true);
            }
        }
        /// <summary>
        /// Any image box that implements IWindowLevel can invert; a null or non-implementing image
        /// box makes the cast yield null, which is recorded as unavailable.
        /// </summary>
        public static void StudyForm_Invert(LightBox studyForm)
        {
            IWindowLevel iwl = ActiveImageBox as IWindowLevel;
            if (iwl != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_Invert");
                iwl.InvertWindowLevel();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }
        /// <summary>
        /// Reload uses the same ImageBoxCommand pattern as the zoom handlers, acting on the active
        /// image box rather than on the lightbox passed in.
        /// </summary>
        public static void StudyForm_Reload(LightBox studyForm)
        {
            if (ActiveImageBox != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_Reload");
                ImageBoxCommand command = new ImageBoxCommand(4u, null);
                ActiveImageBox.PerformOperation(ref command);
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }
        #endregion

    }
}
