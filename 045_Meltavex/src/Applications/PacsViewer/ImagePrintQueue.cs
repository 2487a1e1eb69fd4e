/*
 * Gathers image documents to print from a viewer's light box into a list that callers read by
 * index. The abstract base owns that list and the data source and disposes every queued document.
 * StudyFormImagePrintQueue fills the list once, in its constructor, choosing display sets and
 * images by a SelectionOption and optionally splitting multi-frame DICOM images into one document
 * per frame. Each queued entry is a new ImageDocumentViewModel made from the on-screen one and set
 * to fit its area, so the queue's documents are new instances, not the viewer's own.
 */
using Meltavex.Instrumentation;
using Meltavex.Dicom;
#region Using Statements

using System;
using System.Collections;
using Meltavex.Pacs.ViewerDicomImaging;
using System.Collections.Generic;

#endregion

namespace Meltavex.Applications.PacsViewer
{
    public abstract class ImagePrintQueue : IDisposable
    {
        private Meltavex.PACS.Data.DataSource dataSource;

        #region Public Methods

        /// <summary>
        /// StudyFormImagePrintQueue fills its list in the constructor and leaves this empty.
        /// </summary>
        public abstract void InitializeQueue();

        #endregion

        #region Public Properties

        public int ImageCount { get { return _imageList.Count; } }

        public Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel this[int idx]
        {
            get
            {
                // Throws IndexOutOfRangeException outside 0 to ImageCount-1.
                if (idx < 0 || idx >= this._imageList.Count)
                    throw new IndexOutOfRangeException(Strings.ImagePrintQueue0001);

                return (Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel)_imageList[idx];
            }
        }

        public Meltavex.PACS.Data.DataSource DataSource
        {
            get
            {
                return dataSource;
            }
        }

        #endregion

        /// <summary>
        /// Holds ImageDocumentViewModel entries only; the indexer and Dispose cast each one back.
        /// 100 is an initial capacity, not a limit.
        /// </summary>
        protected System.Collections.ArrayList _imageList = new System.Collections.ArrayList(100);

        protected ImagePrintQueue(Meltavex.PACS.Data.DataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        /// <summary>
        /// Disposes each queued document as a Model and then empties the list, so ImageCount is 0
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach (object image in _imageList)
            {
                (image as Meltavex.Common.ComponentModel.Model).Dispose();
            }
            _imageList.Clear();
        }
    }

    public class StudyFormImagePrintQueue : ImagePrintQueue
    {
        Meltavex.Applications.PacsViewer.DicomViewer.LightBox studyForm;
        SelectionOption option;

        /// <summary>
        /// SELECTED_ options take only the selected images; _ACTIVE_SERIES options use the active
        /// image box's display set, and _ACTIVE_STUDY options use every display set of the active
        /// study.
        /// </summary>
        public enum SelectionOption
        {
            ALL_ACTIVE_SERIES,
            SELECTED_ACTIVE_SERIES,
            ALL_ACTIVE_STUDY,
            SELECTED_ACTIVE_STUDY
        };

        bool _printFrames;

        #region Public Methods

        public StudyFormImagePrintQueue(Meltavex.Applications.PacsViewer.DicomViewer.LightBox form, SelectionOption option, 
            Meltavex.PACS.Data.DataSource dataSource, bool printFrames) : base(dataSource)
        {
            studyForm = form;
            this.option = option;
            _printFrames = printFrames;

            // The queue is filled here, so it is complete as soon as the object exists.
            GetImagesFromForm();
        }

        #endregion

        #region Public Methods

        public override void InitializeQueue()
        {
        }

        #endregion

        #region Private Methods

        void GetImagesFromForm()
        {
            // True for both SELECTED_ options; it switches from the full image list to the
            // selected images.
            bool activeSeriesOnly = (option == SelectionOption.SELECTED_ACTIVE_SERIES ||
                                     option == SelectionOption.SELECTED_ACTIVE_STUDY);

            ArrayList displaysets = new ArrayList();
            if (option == SelectionOption.ALL_ACTIVE_SERIES || option == SelectionOption.SELECTED_ACTIVE_SERIES)
            {
                // With no active image box or display set, no display set is added and the queue
                // stays empty.
                if (studyForm.ActiveImageBox != null && studyForm.ActiveImageBox.DisplaySetDocument != null)
                    displaysets.Add(studyForm.ActiveImageBox.DisplaySetDocument);
            }
            else
            {
                foreach (Meltavex.Applications.PacsViewer.DicomViewer.DisplaySetDocumentViewModel displayset in studyForm.ActiveStudy)
                {
                    displaysets.Add(displayset);
                }
            }

            foreach (Meltavex.Applications.PacsViewer.DicomViewer.DisplaySetDocumentViewModel displayset in displaysets)
            {
                List<Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel> documents = new List<Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel>();
                if (activeSeriesOnly)
                {
                    // This is the display set's own selected-images list; it is only read below.
                    documents = displayset.SelectedImageDocuments;
                }
                else
                {
                    documents.AddRange(displayset.GetImageList());
                }

                List<Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel> imagesToPrint;
 
                // A DICOM document with more than one frame is replaced by its frames;
                // single-frame and non-DICOM documents pass through unchanged.
                if (_printFrames)
                {
                    imagesToPrint = new List<Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel>();
                    foreach (Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel image in documents)
                    {
                        if (image is Meltavex.Applications.PacsViewer.DicomViewer.DicomImageDocumentViewModel)
                        {
                            Meltavex.Applications.PacsViewer.DicomViewer.DicomImageDocumentViewModel dicomDoc = image as Meltavex.Applications.PacsViewer.DicomViewer.DicomImageDocumentViewModel;
                            if (dicomDoc.NumFrames > 1)
                            {
                                imagesToPrint.AddRange(GetFrames(dicomDoc));
                                // The multi-frame document itself is never added, so if GetFrames
                                // returns nothing, it drops out entirely.
                                continue;
                            }
                        }
                        imagesToPrint.Add(image);
                    }
                }
                else
                {
                    imagesToPrint = documents;
                }

                foreach (Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel image in imagesToPrint)
                {
                    // Annotations are saved on the on-screen image before the copy is made, and
                    // only for users who hold CAN_EDIT_ANNOTATIONS.
                    if (Meltavex.Pacs.PacsViewer.App.Instance.IsAuthorized<Meltavex.PACS.Services.NovaPacsPermission>(Meltavex.PACS.Services.NovaPacsPermission.CAN_EDIT_ANNOTATIONS) &&
                        image.ImageView != null && image.ImageView.DicomImage != null)
                    {
                        image.ImageView.DicomImage.SaveAnnotations();
                    }

                    // A failure on one image is logged and that image is skipped; the loop carries
                    // on with the rest.
                    try
                    {
                        Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel newImageDocument = new Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel(image.Parent, image, image.FrameNumber);
                        System.Drawing.Rectangle rectSource = image.ImageView.SourceRect;
                        // A non-empty OldClientRectangle from the settings provider replaces the
                        // view's SourceRect as the source rectangle.
                        if (image.ImageView.SettingsProvider.OldClientRectangle != System.Drawing.Rectangle.Empty)
                            rectSource = image.ImageView.SettingsProvider.OldClientRectangle;

                        System.Drawing.Rectangle destRect;
                        newImageDocument.ImageView.CalculateDestinationClientRect(rectSource,
                            out destRect, new ZoomProperties { Type = newImageDocument.ImageView.ZoomType,
                            Center = newImageDocument.ImageView.ZoomCenter,
                            Level = newImageDocument.ImageView.ZoomLevel });

                        // Switches the copy to fit-to-area while keeping its zoom level and
                        // centre.
                        newImageDocument.ImageView.SetZoom(ZoomType.ToFit, newImageDocument.ImageView.ZoomLevel,
                            newImageDocument.ImageView.ZoomCenter);

                        _imageList.Add(newImageDocument);
                    }
                    catch (Exception ex)
                    {
                        Logging.Default.Error(String.Format("{0} exception thrown in ImagePrintQueue.GetImagesFromForm", ex.GetType().ToString()), ex);
                    }    
                }
            }
        }

        /// <summary>
        /// Makes one document per frame, indexed 0 to NumFrames-1 (3 frames give frames 0, 1 and
        /// 2), all under the source's parent. With no parent, the list is empty.
        /// </summary>
        List<Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel> GetFrames(Meltavex.Applications.PacsViewer.DicomViewer.DicomImageDocumentViewModel multiFrameDoc)
        {
            List<Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel> frames = new List<Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel>();
            Meltavex.Applications.PacsViewer.DicomViewer.DisplaySetDocumentViewModel parentDoc = multiFrameDoc.Parent;

            if (parentDoc != null)
            {
                for (int i = 0; i < multiFrameDoc.NumFrames; i++)
                {
                    frames.Add(new Meltavex.Applications.PacsViewer.DicomViewer.ImageDocumentViewModel(parentDoc, multiFrameDoc, i));
                }
            }

            return frames;
        }

        #endregion
    }
}
