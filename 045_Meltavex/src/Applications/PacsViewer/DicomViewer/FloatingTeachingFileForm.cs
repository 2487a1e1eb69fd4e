/*
 * Shows image documents built from the images marked in a study's teaching study, in a floating
 * window owned by the parent form. The constructor subscribes to the teaching study's image
 * dictionary change event, which passes each change as a series UID and image UID pair to
 * AddToForm or RemoveFromForm. Both first call ShowAllTeachingStudyImages and
 * InitDataContextDocument, so the display set document is created lazily and filled from the whole
 * dictionary before any single change is applied. Closing the form unsubscribes, disposes that
 * document and its model, and clears the study and parent references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocol.Controllers;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.PacsViewer;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    public class FloatingTeachingFileForm : FloatingSeriesForm
    {
        /// <summary>
        /// Set only when the constructor receives a non-null study; every later handler reads it.
        /// </summary>
        private StudyDocumentViewModel _study = null;
        private Form _parentForm = null;

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        public FloatingTeachingFileForm(Form parent, LightBox lightBox, AppCore.Options.IDialogPreferenceProvider prefProvider, StudyDocumentViewModel study)
            : base(parent, lightBox, prefProvider)
        {
            _parentForm = parent;
            if (study != null)
            {
                _study = study;
                // Removed again in OnFloatingTeachingFileFormClosing so the study does not keep
                // calling into a closed form.
                _study.TeachingStudy.TeachingStudyImageDictionaryChanged += OnTeachingStudyImageDictonaryChanged;
            }
            this.FormClosing += OnFloatingTeachingFileFormClosing;
        }

        protected override string TitleText
        {
            get { return "Teaching File Images"; }
        }

        /// <summary>
        /// Passes this form itself, so the provider decides which stored preferences apply to it.
        /// </summary>
        protected override AppCore.Options.DialogPreferences GetPreferences(AppCore.Options.IDialogPreferenceProvider prefProvider)
        {
            return prefProvider.GetPreferences(this);
        }

        private void OnFloatingTeachingFileFormClosing(object sender, FormClosingEventArgs e)
        {
            // Remove handler that was added in constructor
            _study.TeachingStudy.TeachingStudyImageDictionaryChanged -= OnTeachingStudyImageDictonaryChanged;

            if (DataContext.Document != null)
            {
                // Kept in a local so the document can still be disposed after DataContext.Document
                // is cleared.
                var tempDoc = DataContext.Document;
                tempDoc.Model.Dispose();
                tempDoc.Model = null;
                DataContext.Document = null;
                tempDoc.ExcludeFromLayout = false;
                tempDoc.Dispose();
            }

            // Remove handler that was added in the constructor 
            this.FormClosing -= OnFloatingTeachingFileFormClosing;

            // Remove keyboard handler for this dialog
            App.Instance.MainForm.ToolManager.UnregisterControlForKeyboardInput(this);

            _study = null;
            _parentForm = null;
        }

        private void OnTeachingStudyImageDictonaryChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems or OldItems hold the series UID at index 0 and the image UID at index 1;
            // any action other than Add or Remove is ignored.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                List<string> seriesImagePair = e.NewItems.Cast<string>().ToList();
                this.AddToForm(seriesImagePair[0], seriesImagePair[1]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                List<string> seriesImagePair = e.OldItems.Cast<string>().ToList();
                this.RemoveFromForm(seriesImagePair[0], seriesImagePair[1]);
            }
        }

        private void InitDataContextDocument()
        {
             if (DataContext.Document == null)
             {
                 // Runs once per document: repeated calls do nothing while DataContext.Document is
                 // set. The document starts from an empty SeriesModel with the study as parent,
                 // and a display set generated from it becomes its Model through a content
                 // controller.
                 DataContext.Document = new DisplaySetDocumentViewModel(new Meltavex.Pacs.Documents.Models.SeriesModel()) { Parent = _study };
                 var displaySet = DisplaySetDocumentViewModel.GenerateDisplaySet(DataContext.Document);
                 IDisplaySetContentController displayController = new DisplaySetContentController(new DisplaySetDefinitionViewModel(displaySet));
                 DataContext.Document.Model = displayController;
                 // Marks the document as excluded from layout; the closing handler resets this
                 // before disposing it.
                 DataContext.Document.ExcludeFromLayout = true;
             }          
        }

        private void CreateAndAddImage(ImageDocumentViewModel imageDoc)
        {
            // A null image, such as when no image in the series matched the UID, is skipped.
            if (imageDoc != null)
            {
                try
                {
                    ImageDocumentViewModel safeImageCopy;
                    var originalDicom = imageDoc as DicomImageDocumentViewModel;
                    // DICOM images use the DICOM copy constructor; other images are built from the
                    // source and the frame number currently shown in its view.
                    if (originalDicom != null)
                    {
                        safeImageCopy = new DicomImageDocumentViewModel(originalDicom);
                    }
                    else
                    {
                        safeImageCopy = new ImageDocumentViewModel(imageDoc, imageDoc.ImageView.FrameNumber);
                    }

                    // Limits the icons drawn on the image to key image, critical finding and
                    // teaching file.
                    safeImageCopy.ImageIconMask = ImageIconType.keyImages | ImageIconType.criticalFinding | ImageIconType.TeachingFile;
                    safeImageCopy.HideLabels = true;

                    // Critical, set the ImageViewSettingsProvider to the destination study so 
                    // this document will maintain its synced WC/WL and other settings to other documents in the study.
                    safeImageCopy.ImageViewSettingsProvider = DataContext.Document;
                
                    // Need to make sure the modality is set on the DataContext.Document, 
                    // if not then the WC/WL will not be applied to the image when setting ImageViewSettingsProvider=DataContext.Document 
                    DataContext.Document.DocumentData.Modality = imageDoc.GetIOD<Common.DicomData.Iod.GeneralSeriesModuleIOD>().Modality;

                    DataContext.Document.AddImage(safeImageCopy, true, true);
                }
                catch (Exception ex)
                {
                    // A failure only logs a warning, so the image stays selected in the teaching
                    // study but is absent from the form.
                    Instrumentation.Logging.Default.Warning("Could not display image to floating teaching file dialog but marked as selected.", ex);
                }
            }
        }

        private void AddToForm(string seriesUid, string imageUid)
        {
            // If the form is hidden and the dictionary already holds this pair, this call adds the
            // image and the duplicate check below then skips it.
            ShowAllTeachingStudyImages();
            InitDataContextDocument();
            var studyDoc = _study.Series.SingleOrDefault(x => x.InstanceUID == seriesUid);
            // SingleOrDefault throws if two series share the UID; a series whose Model is set is
            // skipped and its image is not added.
            if (studyDoc != null && studyDoc.Model == null)
            { 
                if (DataContext.Document.GetImageList().SingleOrDefault(x => x.InstanceUID == imageUid) == null)
                {
                    var teachingDocs = studyDoc.GetImageList();
                    var imageDoc = teachingDocs.SingleOrDefault(x => x.InstanceUID == imageUid);
                    CreateAndAddImage(imageDoc);

                    // Shows the form owned by the parent only after an image was actually queued
                    // for adding.
                    if (!this.Visible)
                    {
                        this.Show(_parentForm);
                    }
                }
            }
        }

        private void RemoveFromForm(string seriesUid, string imageUid)
        {
            // May show a hidden form and fill it before the removal is applied.
            ShowAllTeachingStudyImages();
            InitDataContextDocument();

            ImageDocumentViewModel imageDoc = DataContext.Document.GetImageList().SingleOrDefault(x => x.InstanceUID == imageUid);
            if (imageDoc != null)
            {
                var imageList = new List<ImageDocumentViewModel>() { imageDoc };
                DataContext.Document.RemoveImages(imageList);
                this.Update();
            }

            // Removing the last image closes the form, which runs the closing handler and disposes
            // the document.
            if(DataContext.Document.ImageCount == 0)
            {
                this.Close();
            }
        }
        
        public void ShowAllTeachingStudyImages()
        {
            // Returns at once when nothing is marked or the form is already showing, so this only
            // fills the form on its first display.
            if (_study.TeachingStudy.ImageCount == 0 || this.Visible)
            {
                // There is nothing to add or we are already visible
                return;
            }
            InitDataContextDocument();
            using (var seriesIter = _study.TeachingStudy.ImageDictionary.Keys.GetEnumerator())
            {
                while (seriesIter.MoveNext())
                {
                    // Looked up once per series key; a missing series leaves all its image UIDs
                    // unadded.
                    var studyDoc = _study.Series.SingleOrDefault(x => x.InstanceUID == seriesIter.Current);
                    using (var imageIter = _study.TeachingStudy.ImageDictionary[seriesIter.Current].GetEnumerator())
                    {
                        while (imageIter.MoveNext())
                        {
                            // Uses the same filters as AddToForm: series found, series Model null,
                            // image not already in the document.
                            if (studyDoc != null && studyDoc.Model == null && DataContext.Document.GetImageList().SingleOrDefault(x => x.InstanceUID == imageIter.Current) == null)
                            {
                                var imageDoc = studyDoc.GetImageList().SingleOrDefault(x => x.InstanceUID == imageIter.Current);
                                CreateAndAddImage(imageDoc);
                            }
                        }
                    }
                }
            }

            // The form is shown even if every image was filtered out or failed to copy.
            if (!this.Visible)
            {
                this.Show(_parentForm);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Called last so the base cleanup runs after the components container is released.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "FloatingTeachingFileForm";
        }

        #endregion

    }
}
