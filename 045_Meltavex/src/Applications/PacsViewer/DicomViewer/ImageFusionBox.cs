/*
 * Shows two series of one study fused in a single 3D view. When a series is shown, the box either
 * waits for the study's remaining series to arrive or picks the series to fuse. With more than two
 * series it asks the user through a selector dialog; otherwise it takes them directly. LoadDocs
 * then sorts the chosen series and builds the title. LoadImages retrieves image loaders on a
 * background delegate, and OnImagesRetrieved hands them to a new fusion control on the UI thread.
 * _docsToLoad holds the chosen series across all of these steps, and _seriesSelected stops the
 * selection from running twice.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    #region namespace inclusions
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Meltavex.Applications.PacsViewer.Dialogs;
    using Meltavex.Instrumentation;
    using Meltavex.Pacs.Documents;
    using Meltavex.PACS.Graphics;
    using Meltavex.PACS.Graphics.Drawing;
    using Meltavex.PACS.Graphics.Drawing.ImageLoader;
    using Strings = Meltavex.Applications.PacsViewer.Strings;

    #endregion

    /// <summary>
    /// Displays fused images.
    /// </summary> 
    internal class ImageFusionBox : NR3dImageBox
    {
        #region Data Members
        /// <summary>
        /// Set once selection starts, so that OnSizeChanged does not start the selection a second
        /// time.
        /// </summary>
        private bool _seriesSelected;
        /// <summary>
        /// A study whose series all arrived before this box had a grandparent; OnSizeChanged picks
        /// it up later.
        /// </summary>
        private StudyDocumentViewModel _studyDocument;
        /// <summary>
        /// The open selector dialog, or null; DisplaySelectorDialog reuses it instead of creating a
        /// second one.
        /// </summary>
        private DisplaySetSelectorDialog _dialog;
        /// <summary>
        /// The study the dialog was opened for, kept so the dialog can be reopened after a rejected
        /// duplicate-modality choice.
        /// </summary>
        private StudyDocumentViewModel _study;
        #endregion

        #region Display sets
        /// <summary>
        /// The series chosen for fusion and shown.
        /// </summary>
        private DisplaySetDocumentViewModel[] DisplaySetDocumentViews
        {
            get { return _docsToLoad.ToArray(); }
        }

        /// <summary>
        /// Drops the series offered; with closeViews the series shown are dropped too.
        /// </summary>
        public override void RemoveAllDisplaySetDocuments(bool closeViews)
        {
            base.RemoveAllDisplaySetDocuments(closeViews);
            // With closeViews false, only the base list is cleared, and the chosen series and
            // their event subscriptions stay in place.
            if (closeViews)
            {
                UnsubscribeEvents();
                _docsToLoad.Clear();
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public ImageFusionBox() 
        {
            // This is the default title; LoadDocs replaces it with the names of the fused series.
            Text = Strings.ImageFusion;
        }
        #endregion

        #region Methods
        protected override void OnDisplaySetChanged(DisplaySetDocumentViewModel newView)
        {
            if (newView == null)
                return;

            // The box waits while fewer series are present or listed than the study expects; e.g.
            // expected 3, SeriesCount 1 and one dataset series gives 2 < 3, so it waits. An
            // expected count of 0 never waits.
            if (newView.Parent.NumSeriesExpected > 0 && newView.Parent.SeriesCount + newView.Parent.DatasetSeriesList.Count < newView.Parent.NumSeriesExpected)
            {
                // Removing the handler before adding it keeps it registered only once when several
                // display sets change while the study is still loading.
                newView.Parent.DocumentChanged -= StudyDocumentChanged;
                newView.Parent.DocumentChanged += StudyDocumentChanged;
                return;
            }

            // Selection runs only when no series have been chosen for fusion yet.
            if (DisplaySetDocumentViews != null && DisplaySetDocumentViews.Length == 0)
            {
                SelectFusionImagesFromDisplaySetDocuments(newView.Parent);
            }
        }

        private void StudyDocumentChanged(StudyDocumentViewModel doc)
        {
            // The handler is one-shot; a later study change does not restart selection.
            doc.DocumentChanged -= StudyDocumentChanged;

            ////if the parent hasn't been set yet, then mark the study document as _studyDocument.
            ////this will be used by OnSizeChanged which is called after the parent is set.
            if (Parent.Parent == null)
            {
                _studyDocument = doc;
                return;
            }

            if (DisplaySetDocumentViews != null && DisplaySetDocumentViews.Length == 0)
            {
                SelectFusionImagesFromDisplaySetDocuments(doc);
            }
        }

        private void SelectFusionImagesFromDisplaySetDocuments(StudyDocumentViewModel study)
        {
            // This is set before any work is done, so a resize during selection does not re-enter
            // through OnSizeChanged.
            _seriesSelected = true;

            // Passing false keeps _docsToLoad and its subscriptions; ChooseDisplaySets clears
            // those itself.
            RemoveAllDisplaySetDocuments(false);

            foreach (var doc in study.Series)
            {
                AddDisplaySetDocument(doc);
            }

            // Every series of the study is offered; if none were added, the user is told there is
            // nothing to fuse.
            if (DisplaySetDocuments != null && DisplaySetDocuments.Length > 0)
            {
                OpenDisplaySetMessagePanel(Strings.R_LoadingDisplaySetMessagePanel0001, _3dCtrlBounds);

                ChooseDisplaySets(study);
            }
            else
            {
                OpenDisplaySetMessagePanel(Strings.NoDisplaySetsToFuse);
            }
        }

        protected override void LoadImages()
        {
            try
            {
                // Fusion needs at least two series. The exception is caught below, so the failure
                // is logged and shown in the message panel instead of propagating.
                if (_docsToLoad.Count < 2)
                {
                    throw new Exception(Strings.R_ImageFusionBox0001);
                }

                OpenDisplaySetMessagePanel(Strings.R_ImageFusionBox0002, _3dCtrlBounds);

                // The delegate is kept in a field because OnImagesRetrieved must call EndInvoke on
                // the same instance. RetrieveImages runs off the UI thread.
                _retrieveImages = RetrieveImages;
                _retrieveImages.BeginInvoke(_docsToLoad, _cancelEvent, OnImagesRetrieved, null);

            }
            catch (Exception ee)
            {
                DisplaySetDocument.Parent.Model.DocumentData.Datasource.Logging.Error(Strings.UnableToFuseSeries, ErrorSeverity.Severe, ee);
                OpenDisplaySetMessagePanel(Strings.UnableToFuseSeries);
            }
        }

        private void LoadFusionControl(List<DicomDataImageLoader> loaders)
        {
            CloseDisplaySetMessagePanel();
            // Any earlier fusion control is disposed before a new one is created, so only one is
            // hosted at a time.
            if (_3dControl != null)
            {
                (_3dControl as Control).Dispose();
            }
            
            Setup3D();

            _3dControl = DrawingFactory.CreateFusionContainer(_graphicsProvider);
            _3dControl.User = AnnotationUserName;
            _3dControl.Prefs = Preferences.DXFrameworkPrefs;
            (_3dControl as Control).Dock = DockStyle.Fill;
            Update3dControlBounds();
            _3dControl.ImageCaptured += _3dControl_ImageCaptured;
            Controls.Add(_3dControl as Control);
            _3dControl.LoadImages(loaders);
            LoadAnnotations();
        }

        protected override void OnImagesRetrieved(IAsyncResult result)
        {
            // The async callback arrives on a worker thread, so it is re-posted to the control's
            // thread before any UI is touched.
            if (InvokeRequired)
            {
                BeginInvoke(new OnImagesRetrievedDelegate(OnImagesRetrieved), new object[] { result });
                return;
            }
            try
            {
                // EndInvoke rethrows any exception from RetrieveImages; the catch below turns it
                // into a message. Null loaders leave the view without a fusion control.
                List<DicomDataImageLoader> loaders = _retrieveImages.EndInvoke(result);
                if (loaders != null) 
                {
                    LoadFusionControl(loaders);
                }
                // The cancel event is cleared after a completed retrieval, before the next one.
                _cancelEvent.Reset();
            }
            catch(Exception)
            {
                OpenDisplaySetMessagePanel(Strings.UnableToLoadSeries);
            }
        }

        private void ChooseDisplaySets(StudyDocumentViewModel study)
        {
            UnsubscribeEvents();
            _docsToLoad.Clear();

            // More than two series require the user to choose; with two or fewer, the series are
            // taken directly when a series is being shown.
            if (study.Series.Count > 2)
            {
                DisplaySelectorDialog(study);
            }
            else if (DisplaySetDocument != null)
            {
                foreach (var serie in study.Series)
                {
                    // A series is skipped only when a PT or CT series of the same modality was
                    // already taken. For example, CT and CT keeps one, PT and CT keeps both, and
                    // MR and MR keeps both.
                    if (!_docsToLoad.Any(x => x.DocumentData.Modality == serie.DocumentData.Modality && (x.DocumentData.Modality == "PT" || x.DocumentData.Modality == "CT")))
                    {
                        _docsToLoad.Add(serie);
                    }
                }
                
                LoadDocs();
            }
        }

        private void LoadDocs()
        {
            if (_docsToLoad.Count == 0)
            {
                CloseDisplaySetMessagePanel();
                OpenDisplaySetMessagePanel(Strings.NoSeriesSelected, _3dCtrlBounds);
                return;
            }

            string fusionSeriesDescription = null;
            bool loadImages = true;
            // Series are ordered by modality string, so a CT series comes before a PT series.
            _docsToLoad.Sort((displaySetDoc1, displaySetDoc2) => displaySetDoc1.DocumentData.Modality.CompareTo(displaySetDoc2.DocumentData.Modality));
            foreach (DisplaySetDocumentViewModel doc in _docsToLoad)
            {
                SubscribeToDocumentEvents(doc);
                doc.Visible = true;
                // Images are loaded here only if every series is already in the Loaded state;
                // otherwise LoadImages is not called by this method.
                if (((DicomDocument)doc).State != DocumentState.Loaded)
                {
                    loadImages = false;
                }

                if (string.IsNullOrEmpty(fusionSeriesDescription))
                {
                    // The first series gives "<ImageFusion> - A"; each later one appends " + B",
                    // giving e.g. "<ImageFusion> - A + B".
                    fusionSeriesDescription = string.Format("{0} - {1}", Strings.ImageFusion, doc.DocumentData.SeriesDescription);
                }
                else
                {
                    fusionSeriesDescription = string.Format("{0} + {1}", fusionSeriesDescription, doc.DocumentData.SeriesDescription);
                }   
            }

            if (!string.IsNullOrEmpty(fusionSeriesDescription))
            {
                Text = fusionSeriesDescription;
            }

            if (loadImages)
            {
                LoadImages();
            }
        }

        private void OnSelectorDialogClosed(object sender, FormClosedEventArgs e)
        {
            if (_dialog.DialogResult == DialogResult.OK)
            {
                // This detects whether any modality appears twice among the selected series, e.g.
                // two CT series.
                bool duplicateModalitySelection = false;
                List<string> modalityCheck = new List<string>();
                foreach (var doc in _dialog.SelectedDisplaySetDocuments)
                {
                    if (modalityCheck.Contains(doc.DocumentData.Modality))
                    {
                        duplicateModalitySelection = true;
                        break;
                    }

                    modalityCheck.Add(doc.DocumentData.Modality);
                }

                // A duplicate modality is accepted only if the user confirms the warning with OK.
                if (duplicateModalitySelection == false || System.Windows.Forms.MessageBox.Show(Strings.SameModalityWarning, Strings.SameModality, MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    _docsToLoad.AddRange(_dialog.SelectedDisplaySetDocuments);
                }
                else
                {
                    // On Cancel, the old dialog is detached and closed before it is dropped, so
                    // closing it does not re-enter this handler. A fresh dialog is then opened for
                    // the same study.
                    _dialog.FormClosed -= OnSelectorDialogClosed;
                    _dialog.Close();
                    _dialog = null;
                    DisplaySelectorDialog(_study);
                    return;
                }

                LoadDocs();
            }
            else
            {
                // When the dialog is dismissed without OK, the active light box returns to tiled
                // view instead of an empty fusion box.
                CommandProcessor.ActiveLightBox.ChangeActiveImageBoxViewMode(SeriesViewMode.Tiled);
            }
            _dialog.FormClosed -= OnSelectorDialogClosed;
            _dialog = null;
        }

        private void DisplaySelectorDialog(StudyDocumentViewModel study)
        {
            // An existing dialog is only shown again. A new one is built only when there is a
            // study; otherwise nothing is shown.
            if (_dialog == null)
            {
                if (study == null)
                    return;

                _dialog = new DisplaySetSelectorDialog(study, OpenStudiesManager);
                _dialog.Text = Strings.SelectSeriesForFusion;
                _dialog.SelectionLabel = Strings.SelectSeriesToFuse;
                // Exactly two series must be chosen.
                _dialog.MaxSelections = 2;
                _dialog.MinSelections = 2;
                _dialog.TopMost = true;
                _dialog.Location = GetDisplayLocation(_dialog);
                _dialog.FormClosed += OnSelectorDialogClosed;
                _study = study;
                if (DisplaySetDocument != null)
                {
                    // The series currently shown is preselected as one of the two.
                    _dialog.SelectedDisplaySetDocuments = new DisplaySetDocumentViewModel[] { DisplaySetDocument };
                }
            }

            _dialog.Show(this);
            
        }

        private Point GetDisplayLocation(DisplaySetSelectorDialog dialog)
        {
            if (ParentForm != null)
            {
                // The dialog is centred on the parent form. For example, a form at X 100 with
                // width 800 and a dialog 400 wide gives X = 100 + 400 − 200 = 300.
                return new Point(ParentForm.Bounds.X + ParentForm.Bounds.Width / 2 - dialog.Width / 2, 
                        ParentForm.Bounds.Y + ParentForm.Bounds.Height / 2 - dialog.Height / 2);
            }

            if (!_3dCtrlBounds.IsEmpty)
            {
                return new Point(_3dCtrlBounds.X + _3dCtrlBounds.Width / 2 - dialog.Width / 2,
                        _3dCtrlBounds.Y + _3dCtrlBounds.Height / 2 - dialog.Height / 2);
            }

            // With neither a parent form nor 3D bounds, the result is just half the dialog's own
            // size.
            return new Point(dialog.Width / 2, dialog.Height / 2);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // This runs the selection that StudyDocumentChanged deferred because the box was not
            // yet attached to its parent.
            if (!_seriesSelected && _studyDocument != null)
            {
                SelectFusionImagesFromDisplaySetDocuments(_studyDocument);
            }
        }

        public void SetWindowAndLevelWithModalityPreset(string modality, WinLevelPresets wlp, int selectedPreset)
        {
            WinLevelPresets.Presets presets = wlp.LookupPresetsByModality(modality);

            if (presets != null)
            {
                // selectedPreset is 1-based; preset 1 reads index 0 of the windows and levels.
                // Unknown modalities, where no presets are found, change nothing.
                int win = presets.Windows[selectedPreset - 1];
                int lev = presets.Levels[selectedPreset - 1];

                SetWindowAndLevel(modality, win, lev);
            }
        }

        private void SetWindowAndLevel(string modality, int window, int level)
        {
            // Before a fusion control exists, the call does nothing.
            if (_3dControl != null)
            {
                _3dControl.WindowLevelManager.SetWindowAndLevelByModality(modality, window, level);
            }
        }
        #endregion

        #region Overrides

        public override void ApplyAutoWindowLevel()
        {
            base.ApplyAutoWindowLevel();
        }
        #endregion
    }
}
