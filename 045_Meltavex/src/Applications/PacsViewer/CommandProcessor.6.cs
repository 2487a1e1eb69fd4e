/*
 * Handles the viewer's study-form commands, each acting on whatever lightbox, series, image
 * document, image box or image control is currently active. Most handlers first check that the
 * needed active object exists. They then record the feature name through
 * AnalysisService.TrackFeature, or record UnavailableFeatureUsageAttempt when there is nothing to
 * act on. Annotation and measurement tools are not run here: their handlers pass their own name to
 * ToolManager.ProcessMenuItemClick. Calibration and length measurement share the _calibrating
 * flag, which is set just before the length tool is selected. Export either renders each selected
 * image into a bitmap or writes it as DICOM.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.PACS.Data;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Services;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.WPFCommon;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Used by commands in the user interface, and only be commands in the user interface.
    /// </summary>
    public static partial class CommandProcessor
    {
        public static void StudyForm_CalibrateMeasurement(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_CalibrateMeasurement");

            // With no active image there is nothing to calibrate; the usage was already tracked
            // above, so this exit still counts as a use of the feature.
            if (ActiveImageDocument == null)
            {
                return;
            }

            // Fetch the Active ImageDocument's DICOM Image
            var dicomImage = ActiveImageDocument.ImageView.DicomImage;

            // If the image has a regional calibration OR it has a pixel spacing calibration and the user cannot override its calibration
            // then display a warning message
            if (dicomImage.HasRegionalCalibration || (dicomImage.HasPixelSpacing && !App.Instance.CanOverrideCalibration))
            {
                // Regional calibration blocks the command whatever the permissions are, while
                // plain pixel spacing blocks it only when overriding is not allowed. For example,
                // HasPixelSpacing true, CanOverrideCalibration true and no regional calibration
                // passes on to the optional warning dialog. This exit leaves _calibrating
                // untouched.
                MessageBox.Show(studyForm, Strings.CommandProcessor0067);
                return;
            }

            // Show a warning message if the user has it set on
            if (App.Instance.Preferences.General.ShowCalibrationWarning)
            {
                var result = new CalibrationWarningDialog().ShowDialog(studyForm);
                // Only Cancel stops here; any other result falls through to set _calibrating and
                // then select the length tool. Because of that order, the flag is already true
                // when StudyForm_MeasureLength runs, and every earlier return leaves the flag as
                // it was.
                if (DialogResult.Cancel == result)
                {
                    return;
                }
            }

            // Set the calibrating flag to true such that the next time the ImageView becomes a measurement line annotation that can
            // calibrate it its pixel spacing

            CommandProcessor._calibrating = true;

            // After the warning message is shown, switch to the measure length tool
            CommandProcessor.StudyForm_MeasureLength(studyForm);
        }

        public static void StudyForm_Details(LightBox studyForm)
        {
            // The command needs both an active image document and its view; otherwise only the
            // unavailable-feature attempt is recorded.
            if (ActiveImageDocument != null && ActiveImageDocument.ImageView != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_Details");
                ImageDocumentViewModel imageDocument = null;
                try
                {
                    imageDocument = ActiveImageDocument;
                    // Retrieve is called before CachedFilePath is read below, and any exception it
                    // raises goes to the error dialog in the catch.
                    imageDocument.Retrieve();
                    Process process = new Process();
                    // The program to launch is looked up in the same folder as the running
                    // assembly, not in the current working directory.
                    process.StartInfo.FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Strings.CommandProcessor0064);
                    if (App.Instance.IsCdMode)
                    {
                        // In CD mode the image path is not passed directly: it is read from a
                        // companion file named after the cached file with ".LINK" added.
                        IEnumerable<string> lines = File.ReadLines(imageDocument.ImageView.DicomImage.Model.CachedFilePath + ".LINK");
                        string[] linesarr = lines as string[] ?? lines.ToArray();
                        // An empty link file is turned into an exception so it reaches the catch
                        // and is shown through ShowError like any other failure.
                        if (lines == null || !linesarr.Any())
                        {
                            throw new Exception(); //file corrupted.
                        }
                        // The first link line is appended to the root of the executable's path.
                        // For example, a root of "D:\" and a first line of "DICOM\IMG1" give the
                        // argument "D:\DICOM\IMG1" in quotes, so a path containing spaces stays
                        // one argument.
                        process.StartInfo.Arguments = "\"" + Path.GetPathRoot(process.StartInfo.FileName) + linesarr[0] + "\"";
                    }
                    else
                    {
                        // Outside CD mode the cached file path is passed directly, in quotes for
                        // the same reason.
                        process.StartInfo.Arguments = "\"" + imageDocument.ImageView.DicomImage.Model.CachedFilePath + "\"";
                    }
                    process.Start();
                }
                catch (Exception exception)
                {
                    // A context is passed to ShowError only when an image document was captured;
                    // otherwise null is sent.
                    App.Instance.ShowError(null, Strings.CommandProcessor0042, imageDocument != null  ? imageDocument.GetContext() : null, exception);
                }
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_ExportToFile(LightBox studyForm)
        {
            // The active series and image control are read once, so the whole export uses the same
            // pair even if the active selection changes while the dialog is open.
            var series = ActiveSeriesDocument;
            var imageCtrl = ActiveImageControl;

            // Make sure the user is allowed to export an image to a file.
            App.Instance.Authorize(NovaPacsPermission.ExportLocalFile);

            // If no series is currently active or no image control exists, show a message to the user then return
            if (series == null || imageCtrl == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                App.Instance.ShowMessage(Strings.CommandProcessor0077);
                return;
            }

            // Get all selected/active DICOM images
            var imageDocuments = series.SelectedImageDocuments;

            // If no DICOM images are loaded, show a message to the user then return
            if (imageDocuments.Count == 0)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                App.Instance.ShowMessage(Strings.CommandProcessor0044);
                return;
            }

            // When this preference is on, the images go to DicomEditorIntegrationHelper instead.
            // No save dialog is shown and the remembered filter index is neither read nor updated.
            if (App.Instance.Preferences.General.LaunchDicomEditorOnExportToFile)
            {
                DicomEditorIntegrationHelper.ExportToDicomEditor(imageDocuments);
                return;
            }

            // Prepare the save file dialog
            SaveFileDialog fileDialog = new SaveFileDialog();
            // NameValueCollection keeps insertion order, so AllKeys returns the formats in the
            // order added, and that order becomes the dialog's filter order.
            NameValueCollection filters = new NameValueCollection();
            filters.Add("DICOM (*.dcm)", "*.dcm");	    // 0
            filters.Add("JPEG (*.jpg)", "*.jpg");		// 1
            filters.Add("PNG (*.png)", "*.png");		// 2
            filters.Add("Bitmap (*.bmp)", "*.bmp");		// 3
            filters.Add("GIF (*.gif)", "*.gif");		// 4
            filters.Add("TIFF (*.tif)", "*.tif");		// 5

            StringBuilder filterBuilder = new StringBuilder();
            // Each key and pattern pair is appended with a trailing pipe, producing "DICOM
            // (*.dcm)|*.dcm|JPEG (*.jpg)|*.jpg|..."; the final pipe is trimmed on the next line.
            Array.ForEach(filters.AllKeys, filterKey => filterBuilder.AppendFormat("{0}|{1}|", filterKey, filters[filterKey]));
            fileDialog.Filter = filterBuilder.ToString().TrimEnd('|');
            // The remembered index is reused only while it does not exceed the six filters. For
            // example, a stored 3 is kept, while a stored 9 is replaced by 0.
            fileDialog.FilterIndex = App.Instance.Preferences.General.ExportFileFilterIndex <= filters.AllKeys.Length ? App.Instance.Preferences.General.ExportFileFilterIndex : 0;

            try
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_ExportToFile");
                if (DialogResult.OK == fileDialog.ShowDialog(studyForm))
                {
                    // The chosen filter is remembered only after OK, so a cancelled dialog leaves
                    // the preference unchanged.
                    App.Instance.Preferences.General.ExportFileFilterIndex = fileDialog.FilterIndex;
                    // The extension is lowercased so that a typed ".PNG" still matches the ".dcm"
                    // test and the format switch below.
                    string fileExtension = Path.GetExtension(fileDialog.FileName).ToLower();
                    string fileName = Path.Combine(Path.GetDirectoryName(fileDialog.FileName), Path.GetFileNameWithoutExtension(fileDialog.FileName));
                    // The first image keeps the chosen name and later ones get a numeric suffix.
                    // For example, choosing "scan.png" with three selected images writes scan.png,
                    // scan_1.png and scan_2.png in the same folder.
                    int index = 0;
                    foreach (var imageDocument in imageDocuments)
                    {
                        string outFileName = string.Empty;
                        if (index != 0)
                        {
                            outFileName = string.Format("{0}_{1}{2}", fileName, index, fileExtension);
                        }
                        else
                        {
                            outFileName = string.Format("{0}{1}", fileName, fileExtension);
                        }
                        index++;

                        if (fileExtension == ".dcm")
                        {
                            // DICOM output saves the image data itself; no rendering, zoom or
                            // annotations are involved.
                            imageDocument.ImageView.DicomImage.SaveAs(outFileName);
                        }
                        else
                        {
                            Rectangle destRect = new Rectangle();
                            ZoomProperties zoom = new ZoomProperties()
                            {
                                Type = imageDocument.ImageView.ZoomType,
                                Center = imageDocument.ImageView.ZoomCenter,
                                Level = imageDocument.ImageView.ZoomLevel
                            };
                            // The output size comes from the on-screen control's client rectangle
                            // under the view's current zoom, so the bitmap has the pixel size the
                            // image occupies on screen.
                            imageDocument.ImageView.CalculateDestinationClientRect(imageCtrl.ClientRectangle, out destRect, zoom);
                            // The offset inside the control is dropped so the drawing starts at
                            // the bitmap's top-left corner instead of being shifted or clipped.
                            destRect.X = 0;
                            destRect.Y = 0;
                            using (Bitmap bitmap = new Bitmap(destRect.Width, destRect.Height, PixelFormat.Format24bppRgb))
                            {
                                ImageFormat imageFormat = ImageFormat.Jpeg;
                                using (Graphics graphics = Graphics.FromImage(bitmap))
                                {
                                    GdiGraphicsRenderer renderer = new GdiGraphicsRenderer();
                                    renderer.SetGraphics(graphics);
                                    // SetZoom is applied to the object returned by Clone, not to
                                    // the displayed view. The destination is then recomputed
                                    // against the zero-based rectangle that matches the bitmap.
                                    DicomImageView newView = imageDocument.ImageView.Clone();
                                    newView.SetZoom(zoom.Type, zoom.Level, zoom.Center);
                                    newView.CalculateDestinationClientRect(destRect, out destRect, zoom);
                                    newView.DrawImage(renderer, destRect, null);
                                    newView.DrawFindings(renderer, destRect, destRect, null);
                                    // The scale and overlays are drawn only when annotations are
                                    // not hidden globally, and the same flag is passed for both
                                    // drawing options of the document's own Draw.
                                    if (!DicomImageView.HideAllAnnotationsInAllViews)
                                    {
                                        newView.DrawScale(renderer, destRect, null);
                                        newView.DrawOverlays(renderer, destRect, null, null);
                                    }
                                    imageDocument.Draw(renderer, destRect, destRect, !DicomImageView.HideAllAnnotationsInAllViews, !DicomImageView.HideAllAnnotationsInAllViews);

                                    // The format is chosen only after drawing. An extension
                                    // outside the list, such as ".jpeg" typed by hand, throws
                                    // NotSupportedException, which the catch reports; files
                                    // already written earlier in the loop remain on disk.
                                    switch (fileExtension)
                                    {
                                        case ".jpg":
                                            imageFormat = ImageFormat.Jpeg;
                                            break;
                                        case ".png":
                                            imageFormat = ImageFormat.Png;
                                            break;
                                        case ".bmp":
                                            imageFormat = ImageFormat.Bmp;
                                            break;
                                        case ".gif":
                                            imageFormat = ImageFormat.Gif;
                                            break;
                                        case ".tif":
                                            imageFormat = ImageFormat.Tiff;
                                            break;
                                        default:
                                            throw new NotSupportedException(string.Format(Strings.R_CommandProcessor0081, fileExtension));
                                    }
                                }

                                // The bitmap is saved in the selected format under a name that
                                // already carries the matching extension.
                                bitmap.Save(outFileName, imageFormat);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure in the loop, including DICOM SaveAs errors, ends the export here.
                // The series' datasource is passed only when the series has a parent.
                App.Instance.ShowError(series.Parent == null ? null : series.Parent.Model.DocumentData.Datasource, Strings.CommandProcessor0043, series != null ? series.GetContext() : null, e);
            }            
        }

        public static void StudyForm_SetWinLevel()
        {
            if (ActiveImageBox != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_SetWinLevel");
                // The command is passed by reference, so PerformOperation can alter it; its code
                // and arguments are used exactly as built here.
                ImageBoxCommand command = new ImageBoxCommand(2u, new object[] { false, true });
                ActiveImageBox.PerformOperation(ref command);
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_EqualizeHistogram()
        {
            DisplaySetDocumentViewModel series = ActiveSeriesDocument;
            if (series != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_EqualizeHistogram");
                // A false result from PerformOperationOnImages leads to the lightbox's
                // image-selection warning rather than silently doing nothing.
                if (!series.PerformOperationOnImages(ImageDocumentViewModel.Operation.EQUALIZE_HISTOGRAM, null, false, false))
                {
                    ActiveLightBox.ShowImageSelectionWarning();
                }
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }
        public static void StudyForm_OrthopedicTemplate()
        {
            // Authorization is checked before the study, series or integration point is looked at.
            App.Instance.Authorize(NovaPacsPermission.OrthopedicTemplates);

            StudyDocumentViewModel study = ActiveStudyDocument;
            DisplaySetDocumentViewModel series = ActiveSeriesDocument;
            // A study with no series is treated the same as having no study at all.
            if (study == null || study.SeriesCount == 0)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                App.Instance.ShowMessage(Strings.CommandProcessor0044);
                return;
            }

            // The integration point is chosen using the datasource's own IPAddress. A missing
            // point or an empty template URL stops the command with a message.
            IntegrationPoint point = study.Model.DocumentData.Datasource.GetBestIntegrationPoint(study.Model.DocumentData.Datasource.IPAddress);
            if (point == null || string.IsNullOrEmpty(point.OrthoTemplatesURL))
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                App.Instance.ShowMessage(Strings.CommandProcessor0075);
                return;
            }

            App.Instance.AnalysisService.TrackFeature("StudyForm_OrthopedicTemplate");
            string urlroot = point.OrthoTemplatesURL;
            try
            {
                string queryParamFormat = study.Model.DocumentData.Datasource.GetMeltavexServiceInterface<IOrthopedicTemplateData>().OrthopedicTemplatesParameterFormat;
                // Each bracketed placeholder in the server-supplied format is replaced with study,
                // series, patient, accession or user values. For example, "id=[STUDY]" becomes
                // "id=1.2.3" when the study's InstanceUID is 1.2.3.
                queryParamFormat = queryParamFormat.Replace("[STUDY]", study.Model.InstanceUID).
                                                    Replace("[STUDYUID]", study.Model.DocumentData.StudyInstanceUID).
                                                    Replace("[SERIES]", series.InstanceUID).
                                                    Replace("[PATIENTID]", study.Model.DocumentData.Patient.ID).
                                                    Replace("[PATIENTLNAME]", study.Model.DocumentData.Patient.LastName).
                                                    Replace("[ACCESSION]", study.Model.DocumentData.AccessionNumber).
                                                    Replace("[USER]", study.Model.DocumentData.Datasource.UserName);

                // The final address is built from the resource format string with the URL root and
                // the filled-in parameters, then handed to Process.Start.
                Process.Start(string.Format(Strings.R_CommandProcessor0021, urlroot, queryParamFormat));
            }
            catch (Exception ex)
            {
                // Failures while fetching the parameter format, filling it or launching it are
                // reported against the study's datasource.
                App.Instance.ShowError(study.Model.DocumentData.Datasource, Strings.CommandProcessor0047, study != null ? study.Model.GetContext() : null, ex);
            }
        }

        public static void StudyForm_DiagnosticDetails(LightBox studyForm)
        {
            DisplaySetDocumentViewModel viewing = ActiveSeriesDocument;
            ImageDocumentViewModel imageView = ActiveImageDocument;
            // Both an active series and an active image are required; MissionForm receives the
            // image's DicomImage and is shown modally over the study form.
            if (viewing != null && imageView != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_DiagnosticDetails");
                MissionForm form = new MissionForm(imageView.ImageView.DicomImage);
                form.ShowDialog(studyForm);
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_Smooth()
        {
            LightBox studyForm = ActiveLightBox;
            DisplaySetDocumentViewModel series = ActiveSeriesDocument;
            if (series != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_Smooth");
                // The wait cursor is restored in the finally block, so an exception from one
                // image's filter still puts the original cursor back.
                Cursor oldCursor = studyForm.Cursor;
                studyForm.Cursor = Cursors.WaitCursor;
                try
                {
                    // The filter is applied to each selected image in turn; an empty selection
                    // changes nothing but is still tracked as a use.
                    foreach (ImageDocumentViewModel image in series.SelectedImageDocuments)
                    {
                        image.Smooth();
                    }
                }
                finally
                {
                    studyForm.Cursor = oldCursor;
                }
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_Sharpen()
        {
            LightBox studyForm = ActiveLightBox;
            DisplaySetDocumentViewModel series = ActiveSeriesDocument;
            if (series != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_Sharpen");
                // Same cursor handling and per-image loop as StudyForm_Smooth, applying Sharpen
                // instead.
                Cursor oldCursor = studyForm.Cursor;
                studyForm.Cursor = Cursors.WaitCursor;
                try
                {
                    foreach (ImageDocumentViewModel image in series.SelectedImageDocuments)
                    {
                        image.Sharpen();
                    }
                }
                finally
                {
                    studyForm.Cursor = oldCursor;
                }
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_LocalContrastEnhancement()
        {
            LightBox studyForm = ActiveLightBox;
            DisplaySetDocumentViewModel series = ActiveSeriesDocument;
            if (series != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_LocalContrastEnhancement");
                // Same cursor handling and per-image loop as StudyForm_Smooth, applying
                // LocalContrastEnhancement instead.
                Cursor oldCursor = studyForm.Cursor;
                studyForm.Cursor = Cursors.WaitCursor;
                try
                {
                    foreach (ImageDocumentViewModel image in series.SelectedImageDocuments)
                    {
                        image.LocalContrastEnhancement();
                    }
                }
                finally
                {
                    studyForm.Cursor = oldCursor;
                }
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_CalciumScoring(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_CalciumScoring");
            // Calcium scoring is selected through the tool manager by name, the same way as the
            // drawing tools below.
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_CalciumScoring");
        }

        public static void StudyForm_FlipHorizontal(LightBox studyForm)
        {
            // Only an active image box that implements IImageOrientation can be flipped; any other
            // box, or none, records an unavailable attempt.
            IImageOrientation iio = ActiveImageBox as IImageOrientation;
            if (iio != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_FlipHorizontal");
                iio.FlipImageHorizontal();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_FlipVertical(LightBox studyForm)
        {
            // Same orientation check as StudyForm_FlipHorizontal.
            IImageOrientation iio = ActiveImageBox as IImageOrientation;
            if (iio != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_FlipVertical");
                iio.FlipImageVertical();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_RotateRight(LightBox studyForm)
        {
            // Same orientation check as StudyForm_FlipHorizontal, rotating clockwise.
            IImageOrientation iio = ActiveImageBox as IImageOrientation;
            if (iio != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_RotateRight");
                iio.RotateImageClockwise();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_RotateLeft(LightBox studyForm)
        {
            // Same orientation check as StudyForm_FlipHorizontal, rotating counter-clockwise.
            IImageOrientation iio = ActiveImageBox as IImageOrientation;
            if (iio != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_RotateLeft");
                iio.RotateImageCounterClockwise();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }

        public static void StudyForm_Color(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Color");
            ColorDialog cd = new ColorDialog();
            cd.Color = App.Instance.MainForm.ToolManager.AnnotationPen.Color;
            // The dialog result is not checked. After a cancel, cd.Color still holds the starting
            // pen colour, so the pen and brush are recreated with that same colour.
            cd.ShowDialog(studyForm);
            // Both the pen and the brush are replaced, so outlined and filled annotations share
            // the chosen colour.
            App.Instance.MainForm.ToolManager.AnnotationPen = new Pen(cd.Color);
            App.Instance.MainForm.ToolManager.AnnotationBrush = new SolidBrush(cd.Color);
        }

        public static void StudyForm_Font(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Font");
            FontDialog fd = new FontDialog();
            fd.Font = App.Instance.MainForm.ToolManager.AnnotationFont;
            // As with the colour dialog, the result is ignored; a cancel keeps the starting font
            // because fd.Font was preset from the tool manager.
            fd.ShowDialog(studyForm);
            App.Instance.MainForm.ToolManager.AnnotationFont = fd.Font;
        }

        public static void StudyForm_ResetCursor(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_ResetCursor");
            // The string passed to ProcessMenuItemClick matches the command's name, and the tool
            // manager selects the tool from it.
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_ResetCursor");
        }

        public static void StudyForm_Pen(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Pen");
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_Pen");
        }

        public static void StudyForm_EjectionFractionAnnotation(LightBox studyForm)
        {
            // Unlike the neighbouring tool commands, this one records no feature usage before
            // selecting the tool.
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_EjectionFractionAnnotation");
        }

        public static void StudyForm_Polygon(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Polygon");
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_Polygon");
        }

        public static void StudyForm_Rectangle(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Rectangle");
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_Rectangle");
        }

        public static void StudyForm_Circle(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Circle");
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_Circle");
        }

        public static void StudyForm_Ellipse(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Ellipse");
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_Ellipse");
        }

        public static void StudyForm_Point(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Point");
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_Point");
        }

        public static void StudyForm_Arrow(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Arrow");
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_Arrow");
        }

        public static void StudyForm_Text(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Text");
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_Text");
        }

        public static void StudyForm_Spine(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_Spine");
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_Spine");
        }

        public static void StudyForm_MeasureLength(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_MeasureLength");
            // This is also the tool that StudyForm_CalibrateMeasurement selects after setting
            // _calibrating.
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_MeasureLength");
        }

        public static void StudyForm_MeasureAngle(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_MeasureAngle");
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_MeasureAngle");
        }

        public static void StudyForm_CobbAngle(LightBox studyForm)
        {
            App.Instance.AnalysisService.TrackFeature("StudyForm_CobbAngle");
            App.Instance.MainForm.ToolManager.ProcessMenuItemClick(studyForm, "StudyForm_CobbAngle");
        }

        public static void StudyForm_Record(LightBox studyForm)
        {
            ImageControl imageCtrl = ActiveImageControl;
            // Recording needs an active image control that has an image view.
            if (imageCtrl != null && imageCtrl.ImageView != null)
            {
                App.Instance.AnalysisService.TrackFeature("StudyForm_Record");
                imageCtrl.RecordAnnotation();
            }
            else
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
            }
        }
    }
}
