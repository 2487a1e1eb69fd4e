/*
 * A Windows Forms editor that loads one or more DICOM files, shows one image at a time and a
 * merged list of their data elements, and applies element edits, compression, decompression and
 * rectangle blackouts. Opening a file or folder first calls CloseFiles. It then runs
 * RetrieveFileItems on a pool thread through the ItemRetriever delegate, and OnItemsRetrieved
 * moves back to the UI thread to call DisplayViews. The handlers share the _imageViews array, the
 * m_bDirty and _fileWasModified flags, and a static command-line dictionary that can force the
 * first save to a new location and name a folder for copies of changed files. Anonymizing mode
 * exists exactly while its tool window does: drag events record a rectangle, Paint draws it, and
 * the drag's end blacks it out in image coordinates.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.Documents;
using Meltavex.Common.Data.Helpers;
using Meltavex.Common.DicomData;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.DicomEditor;
using System.Runtime.Remoting.Messaging;
using System.Drawing.Drawing2D;
using StreamWriter = System.IO.StreamWriter;
using Annotation = Meltavex.Pacs.ViewerDicomImaging.Annotation;

namespace DicomEditor
{
    using DicomFile = Meltavex.Common.DicomData.DicomFile;
    using DicomData = Meltavex.Libraries.Dicom.DicomData;
    using DicomImageView = Meltavex.Pacs.ViewerDicomImaging.DicomImageView;

    public class MainForm : Form
    {
        /// <summary>
        /// The path is kept only when it is non-empty, so OnLoad can tell a startup path from none
        /// and show the open dialog instead.
        /// </summary>
        public MainForm(string filename)
        {
            InitializeComponent();
            if (!string.IsNullOrEmpty(filename))
            {
                _file = filename;
            }

            // DragModes and its guard flag are static on DicomImageControl, so slots 2 to 4 are
            // assigned once per process however many forms are built. Slot 1 is left to the
            // Anonymizing property, which switches it between Anonymizing and None.
            if (!DicomImageControl.DragModesInitialized)
            {
                DicomImageControl.DragModes[2] = DicomImageControl.DragMode.ContrastDrag;
                DicomImageControl.DragModes[3] = DicomImageControl.DragMode.Zoom;
                DicomImageControl.DragModes[4] = DicomImageControl.DragMode.Pan;
                DicomImageControl.DragModesInitialized = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menus, the image panel with the opened-files combo, and the element list. The
        /// list's ItemActivate shares OnEditElement with the Element menu, so activating a row
        /// edits it. The combo is sorted, so index 0 is the alphabetically first entry rather than
        /// the first file loaded.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this._mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this._menuItemFile = new System.Windows.Forms.MenuItem();
            this._menuItemFileOpen = new System.Windows.Forms.MenuItem();
            this._menuItemFileOpenDir = new System.Windows.Forms.MenuItem();
            this._menuItemExportElements = new System.Windows.Forms.MenuItem();
            this._menuItemFileSave = new System.Windows.Forms.MenuItem();
            this._menuItemFileSaveAs = new System.Windows.Forms.MenuItem();
            this._menuItemFileClose = new System.Windows.Forms.MenuItem();
            this._menuItemFileSplitter1 = new System.Windows.Forms.MenuItem();
            this._menuItemFileCompress = new System.Windows.Forms.MenuItem();
            this._menuItemFileDecompress = new System.Windows.Forms.MenuItem();
            this._menuItemFileSplitter2 = new System.Windows.Forms.MenuItem();
            this._menuItemFileAnonymize = new System.Windows.Forms.MenuItem();
            this._menuItemFileSplitter3 = new System.Windows.Forms.MenuItem();
            this._menuItemFileExit = new System.Windows.Forms.MenuItem();
            this._menuItemElement = new System.Windows.Forms.MenuItem();
            this._menuItemElementAdd = new System.Windows.Forms.MenuItem();
            this._menuItemElementEdit = new System.Windows.Forms.MenuItem();
            this._menuItemElementDelete = new System.Windows.Forms.MenuItem();
            this._menuItemView = new System.Windows.Forms.MenuItem();
            this._menuItemViewCustom = new System.Windows.Forms.MenuItem();
            this._statusBar = new System.Windows.Forms.StatusBar();
            this.m_statusBarPanelStatus = new System.Windows.Forms.StatusBarPanel();
            this._panelImage = new System.Windows.Forms.Panel();
            this._dicomImageControl = new Meltavex.Libraries.DicomControls.DicomImageControl();
            this._comboBoxOpenedFiles = new RefreshableComboBox();
            this._labelImageInstructions = new System.Windows.Forms.Label();
            this._splitterMain = new System.Windows.Forms.Splitter();
            this._listElements = new Meltavex.Libraries.WindowsControls.ListViewEx();
            this._colName = new System.Windows.Forms.ColumnHeader();
            this._colTag = new System.Windows.Forms.ColumnHeader();
            this._colType = new System.Windows.Forms.ColumnHeader();
            this._colValue = new System.Windows.Forms.ColumnHeader();
            this._splitContainer = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.m_statusBarPanelStatus)).BeginInit();
            this._panelImage.SuspendLayout();
            this._splitContainer.Panel1.SuspendLayout();
            this._splitContainer.Panel2.SuspendLayout();
            this._splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // _mainMenu
            // 
            this._mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._menuItemFile,
            this._menuItemElement,
            this._menuItemView});
            // 
            // _menuItemFile
            // 
            this._menuItemFile.Index = 0;
            this._menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._menuItemFileOpen,
            this._menuItemFileOpenDir,
            this._menuItemExportElements,
            this._menuItemFileSave,
            this._menuItemFileSaveAs,
            this._menuItemFileClose,
            this._menuItemFileSplitter1,
            this._menuItemFileCompress,
            this._menuItemFileDecompress,
            this._menuItemFileSplitter2,
            this._menuItemFileAnonymize,
            this._menuItemFileSplitter3,
            this._menuItemFileExit});
            resources.ApplyResources(this._menuItemFile, "_menuItemFile");
            // 
            // _menuItemFileOpen
            // 
            this._menuItemFileOpen.Index = 0;
            resources.ApplyResources(this._menuItemFileOpen, "_menuItemFileOpen");
            this._menuItemFileOpen.Click += new System.EventHandler(this.OnFileOpen);
            // 
            // _menuItemFileOpenDir
            // 
            this._menuItemFileOpenDir.Index = 1;
            resources.ApplyResources(this._menuItemFileOpenDir, "_menuItemFileOpenDir");
            this._menuItemFileOpenDir.Click += new System.EventHandler(this.OnDirectoryOpen);
            // 
            // _menuItemExportElements
            // 
            this._menuItemExportElements.Index = 2;
            resources.ApplyResources(this._menuItemExportElements, "_menuItemExportElements");
            this._menuItemExportElements.Click += new System.EventHandler(this.OnFileExport);
            // 
            // _menuItemFileSave
            // 
            this._menuItemFileSave.Index = 3;
            resources.ApplyResources(this._menuItemFileSave, "_menuItemFileSave");
            this._menuItemFileSave.Click += new System.EventHandler(this.OnFileSave);
            // 
            // _menuItemFileSaveAs
            // 
            this._menuItemFileSaveAs.Index = 4;
            resources.ApplyResources(this._menuItemFileSaveAs, "_menuItemFileSaveAs");
            this._menuItemFileSaveAs.Click += new System.EventHandler(this.OnFileSaveAs);
            // 
            // _menuItemFileClose
            // 
            this._menuItemFileClose.Index = 5;
            resources.ApplyResources(this._menuItemFileClose, "_menuItemFileClose");
            this._menuItemFileClose.Click += new System.EventHandler(this.OnFileClose);
            // 
            // _menuItemFileSplitter1
            // 
            this._menuItemFileSplitter1.Index = 6;
            resources.ApplyResources(this._menuItemFileSplitter1, "_menuItemFileSplitter1");
            // 
            // _menuItemFileCompress
            // 
            this._menuItemFileCompress.Index = 7;
            resources.ApplyResources(this._menuItemFileCompress, "_menuItemFileCompress");
            this._menuItemFileCompress.Click += new System.EventHandler(this.OnCompress);
            // 
            // _menuItemFileDecompress
            // 
            this._menuItemFileDecompress.Index = 8;
            resources.ApplyResources(this._menuItemFileDecompress, "_menuItemFileDecompress");
            this._menuItemFileDecompress.Click += new System.EventHandler(this.OnDecompress);
            // 
            // _menuItemFileSplitter2
            // 
            this._menuItemFileSplitter2.Index = 9;
            resources.ApplyResources(this._menuItemFileSplitter2, "_menuItemFileSplitter2");
            // 
            // _menuItemFileAnonymize
            // 
            this._menuItemFileAnonymize.Index = 10;
            resources.ApplyResources(this._menuItemFileAnonymize, "_menuItemFileAnonymize");
            this._menuItemFileAnonymize.Click += new System.EventHandler(this.OnAnonymize);
            // 
            // _menuItemFileSplitter3
            // 
            this._menuItemFileSplitter3.Index = 11;
            resources.ApplyResources(this._menuItemFileSplitter3, "_menuItemFileSplitter3");
            // 
            // _menuItemFileExit
            // 
            this._menuItemFileExit.Index = 12;
            resources.ApplyResources(this._menuItemFileExit, "_menuItemFileExit");
            this._menuItemFileExit.Click += new System.EventHandler(this.OnExit);
            // 
            // _menuItemElement
            // 
            this._menuItemElement.Index = 1;
            this._menuItemElement.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._menuItemElementAdd,
            this._menuItemElementEdit,
            this._menuItemElementDelete});
            resources.ApplyResources(this._menuItemElement, "_menuItemElement");
            // 
            // _menuItemElementAdd
            // 
            this._menuItemElementAdd.Index = 0;
            resources.ApplyResources(this._menuItemElementAdd, "_menuItemElementAdd");
            this._menuItemElementAdd.Click += new System.EventHandler(this.OnAddElement);
            // 
            // _menuItemElementEdit
            // 
            this._menuItemElementEdit.Index = 1;
            resources.ApplyResources(this._menuItemElementEdit, "_menuItemElementEdit");
            this._menuItemElementEdit.Click += new System.EventHandler(this.OnEditElement);
            // 
            // _menuItemElementDelete
            // 
            this._menuItemElementDelete.Index = 2;
            resources.ApplyResources(this._menuItemElementDelete, "_menuItemElementDelete");
            this._menuItemElementDelete.Click += new System.EventHandler(this.OnDeleteElement);
            // 
            // _menuItemView
            // 
            this._menuItemView.Index = 2;
            this._menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this._menuItemViewCustom});
            resources.ApplyResources(this._menuItemView, "_menuItemView");
            // 
            // _menuItemViewCustom
            // 
            this._menuItemViewCustom.Index = 0;
            resources.ApplyResources(this._menuItemViewCustom, "_menuItemViewCustom");
            this._menuItemViewCustom.Click += new System.EventHandler(this.OnViewCustomElements);
            // 
            // _statusBar
            // 
            resources.ApplyResources(this._statusBar, "_statusBar");
            this._statusBar.Name = "_statusBar";
            this._statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.m_statusBarPanelStatus});
            this._statusBar.ShowPanels = true;
            // 
            // m_statusBarPanelStatus
            // 
            this.m_statusBarPanelStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            resources.ApplyResources(this.m_statusBarPanelStatus, "m_statusBarPanelStatus");
            // 
            // _panelImage
            // 
            this._panelImage.Controls.Add(this._dicomImageControl);
            this._panelImage.Controls.Add(this._comboBoxOpenedFiles);
            this._panelImage.Controls.Add(this._labelImageInstructions);
            resources.ApplyResources(this._panelImage, "_panelImage");
            this._panelImage.Name = "_panelImage";
            // 
            // _dicomImageControl
            // 
            this._dicomImageControl.AllowDrop = true;
            this._dicomImageControl.BackColor = System.Drawing.Color.Black;
            this._dicomImageControl.Cursor = System.Windows.Forms.Cursors.Arrow;
            resources.ApplyResources(this._dicomImageControl, "_dicomImageControl");
            this._dicomImageControl.HideOverlays = false;
            this._dicomImageControl.ImageView = null;
            this._dicomImageControl.Name = "_dicomImageControl";
            this._dicomImageControl.DragOpBeginning += new Meltavex.Libraries.DicomControls.DicomImageControl.DragOpHandler(this.OnDragOpBeginning);
            this._dicomImageControl.DragOpPerformed += new Meltavex.Libraries.DicomControls.DicomImageControl.DragOpHandler(this.OnDragOpPerformed);
            this._dicomImageControl.DragOpEnded += new Meltavex.Libraries.DicomControls.DicomImageControl.DragOpHandler(this.OnDragOpEnded);
            this._dicomImageControl.Paint += new System.Windows.Forms.PaintEventHandler(this.OnDicomImageControlPaint);
            this._dicomImageControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnDicomImageControlKeyDown);
            // 
            // _comboBoxOpenedFiles
            // 
            resources.ApplyResources(this._comboBoxOpenedFiles, "_comboBoxOpenedFiles");
            this._comboBoxOpenedFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._comboBoxOpenedFiles.Name = "_comboBoxOpenedFiles";
            this._comboBoxOpenedFiles.Sorted = true;
            this._comboBoxOpenedFiles.SelectedIndexChanged += new System.EventHandler(this.OnSelectedImageChanged);
            // 
            // _labelImageInstructions
            // 
            resources.ApplyResources(this._labelImageInstructions, "_labelImageInstructions");
            this._labelImageInstructions.Name = "_labelImageInstructions";
            // 
            // _splitterMain
            // 
            resources.ApplyResources(this._splitterMain, "_splitterMain");
            this._splitterMain.Name = "_splitterMain";
            this._splitterMain.TabStop = false;
            // 
            // _listElements
            // 
            this._listElements.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._colName,
            this._colTag,
            this._colType,
            this._colValue});
            resources.ApplyResources(this._listElements, "_listElements");
            this._listElements.FullRowSelect = true;
            this._listElements.HideSelection = false;
            this._listElements.MultiSelect = false;
            this._listElements.Name = "_listElements";
            this._listElements.Sortable = true;
            this._listElements.UseCompatibleStateImageBehavior = false;
            this._listElements.View = System.Windows.Forms.View.Details;
            this._listElements.ItemActivate += new System.EventHandler(this.OnEditElement);
            // 
            // _colName
            // 
            resources.ApplyResources(this._colName, "_colName");
            // 
            // _colTag
            // 
            resources.ApplyResources(this._colTag, "_colTag");
            // 
            // _colType
            // 
            resources.ApplyResources(this._colType, "_colType");
            // 
            // _colValue
            // 
            resources.ApplyResources(this._colValue, "_colValue");
            // 
            // _splitContainer
            // 
            resources.ApplyResources(this._splitContainer, "_splitContainer");
            this._splitContainer.Name = "_splitContainer";
            // 
            // _splitContainer.Panel1
            // 
            this._splitContainer.Panel1.Controls.Add(this._panelImage);
            // 
            // _splitContainer.Panel2
            // 
            this._splitContainer.Panel2.Controls.Add(this._listElements);
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._splitContainer);
            this.Controls.Add(this._splitterMain);
            this.Controls.Add(this._statusBar);
            this.Menu = this._mainMenu;
            this.Name = "MainForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
            this.Load += new System.EventHandler(this.OnLoad);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
            ((System.ComponentModel.ISupportInitialize)(this.m_statusBarPanelStatus)).EndInit();
            this._panelImage.ResumeLayout(false);
            this._splitContainer.Panel1.ResumeLayout(false);
            this._splitContainer.Panel2.ResumeLayout(false);
            this._splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Close raises Closing, which goes through CloseFiles, so this exit can still be cancelled
        /// at the save prompt.
        /// </summary>
        private void OnExit(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Several files can be picked at once and are all loaded as one batch.
        /// </summary>
        private void OnFileOpen(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = "dcm";
            dlg.Multiselect = true;
            dlg.Filter = Strings.R_MainForm0037;
            dlg.Title = Strings.R_MainForm0038;
            if (DialogResult.OK == dlg.ShowDialog(this)) {
                // The current batch is closed before loading starts. If the user cancels the save
                // prompt, the new selection is dropped and the old files stay open.
                if (!this.CloseFiles()) {
                    return;
                }
                // Loading runs on a pool thread through the delegate's BeginInvoke, and
                // OnItemsRetrieved receives the completion.
                new ItemRetriever(RetrieveFileItems).BeginInvoke(
                    dlg.FileNames,
                    OnItemsRetrieved,
                    null
                );
            }
        }

        /// <summary>
        /// Only the top level of the chosen folder is read, and every file in it is attempted
        /// whatever its extension. Any file that does not parse makes the whole load report an
        /// error.
        /// </summary>
        private void OnDirectoryOpen(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg = new FolderBrowserDialog();
            dlg.Description = Strings.R_MainForm0036;
            dlg.ShowNewFolderButton = false;
            if (DialogResult.OK == dlg.ShowDialog(this)) {
                string[] files = Directory.GetFiles(dlg.SelectedPath);
                if (!this.CloseFiles()) {
                    return;
                }
                new ItemRetriever(RetrieveFileItems).BeginInvoke(
                    files,
                    OnItemsRetrieved,
                    null
                );
            }
        }

        /// <summary>
        /// Writes every open view back to its own file.
        /// </summary>
        private void OnFileSave(object sender, EventArgs e)
        {
            if (this._imageViews == null) {
                return;
            }

            // While the ForceSaveToNewLocation argument is still present, an in-place save is
            // replaced by Save As.
            if (_commandLineArguments.ContainsKey(CommandLineParameter.ForceSaveToNewLocation.ToString()))
            {
                OnFileSaveAs(sender, e);
                return;
            }

            foreach (DicomImageView view in this._imageViews) {
                view.DicomImage.Save();
            }
            // Turning anonymizing off closes the tool window and unmaps drag slot 1 after each
            // save.
            this.Anonymizing = false;
            // _fileWasModified keeps a record of saved changes after m_bDirty is cleared, so
            // CloseFiles can still copy the files to the copy path.
            this._fileWasModified = this._fileWasModified || m_bDirty;
            this.m_bDirty = false;

        }

        /// <summary>
        /// With several views, a folder is chosen and each file is written there under its own file
        /// name. With one view, a single target file is chosen.
        /// </summary>
        private void OnFileSaveAs(object sender, EventArgs e)
        {
            if (this._imageViews == null) {
                return;
            }

            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = Strings.R_MainForm0039;

            //several views are saved into a chosen folder, a single view into a chosen file
            bool forcingSaveToDifferentPath = _commandLineArguments.ContainsKey(CommandLineParameter.ForceSaveToNewLocation.ToString());

            // Example: three views named a.dcm, b.dcm and c.dcm with folder D are written as
            // D\a.dcm, D\b.dcm and D\c.dcm.
            if ((this._imageViews.Length > 1))
            {
                if (DialogResult.OK == dlg.ShowDialog(this)) {
                    foreach (DicomImageView view in this._imageViews) {
                        string file = Path.Combine(
                            dlg.SelectedPath,
                            Path.GetFileName(view.DicomImage.Model.FileName)
                        );
                        view.DicomImage.SaveAs(file);
                        // When the save is forced to a new location, the model's paths are pointed
                        // at the new file. Later in-place saves, the title and the combo text then
                        // follow the copy.
                        if (forcingSaveToDifferentPath)
                        {
                            view.DicomImage.Model.CachedFilePath = file;
                            view.DicomImage.Model.FileName = file;
                        }
                    }

                    // The force flag is removed after one successful Save As, so later saves
                    // overwrite in place and CloseFiles stops insisting on a prompt.
                    if (forcingSaveToDifferentPath)
                    {
                        _commandLineArguments.Remove(CommandLineParameter.ForceSaveToNewLocation.ToString());
                    }

                    // The title and the combo entries show model file names, so both are refreshed
                    // after a possible rename.
                    this.SetTitle();
                    this._comboBoxOpenedFiles.RefreshItems();
                    this.Anonymizing = false;
                    this._fileWasModified = this._fileWasModified || m_bDirty;
                    this.m_bDirty = false;
                }
            }
            else
            {
                SaveFileDialog saveDlg = new SaveFileDialog();
                saveDlg.Filter = Strings.R_MainForm0037;
                saveDlg.Title = Strings.R_MainForm0040;
                if (DialogResult.OK == saveDlg.ShowDialog(this)) {
                    this._imageViews[0].DicomImage.SaveAs(saveDlg.FileName);
                    // Same path update and flag removal as in the folder branch, for the
                    // single-file case.
                    if (forcingSaveToDifferentPath)
                    {
                        this._imageViews[0].DicomImage.Model.CachedFilePath = saveDlg.FileName;
                        this._imageViews[0].DicomImage.Model.FileName = saveDlg.FileName;

                        _commandLineArguments.Remove(CommandLineParameter.ForceSaveToNewLocation.ToString());
                    }
                    this.SetTitle();
                    this._comboBoxOpenedFiles.RefreshItems();
                    this.Anonymizing = false;
                    this._fileWasModified = this._fileWasModified || m_bDirty;
                    this.m_bDirty = false;
                }
            }
        }

        /// <summary>
        /// Exports the element list rather than the files. Each list row becomes one text line
        /// through ToExportString, so the output holds the merged elements of all open files.
        /// </summary>
        private void OnFileExport(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = Strings.R_MainForm0041;
            dlg.Title = Strings.R_MainForm0042;

            try {
                // With nothing open, a message is shown and no dialog appears.
                if (this._imageViews == null || this._imageViews.Length == 0) {
                    MessageBox.Show(Strings.MainForm0001, this.Text);
                    return;
                }

                // Only a single open file gets a suggested export name, built from its model file
                // name.
                if (this._imageViews.Length == 1) {
                    dlg.FileName = String.Format(
                        Strings.MainForm0002,
                        this._imageViews[0].DicomImage.Model.FileName,
                        dlg.DefaultExt
                    );
                }
                else {
                    dlg.FileName = "";
                }

                if (DialogResult.OK != dlg.ShowDialog(this)) {
                    return;
                }

                // The using block closes the writer even if a line fails. The failure is then
                // reported by the catch below.
                using (StreamWriter stream = new StreamWriter(dlg.FileName)) {
                    foreach (DicomElementItem element in this._listElements.Items) {
                        stream.WriteLine(element.ToExportString());
                    }
                }
            }
            catch(Exception ex) {
                ErrorBox.Show(Strings.R_MainForm0019, ex, this.Text);
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // The designer title is captured here, and SetTitle and CloseFiles build on it. It
            // must be set before any file is displayed.
            DEFAULT_TITLE = this.Text;
            if (!string.IsNullOrEmpty(this._file)) {
                try {
                    FileAttributes fileAttr = File.GetAttributes(this._file);
                    string[] files;
                    // A startup path may be a folder, and only its top-level files are loaded.
                    if (fileAttr.HasFlag(FileAttributes.Directory)) {
                        files = Directory.GetFiles(this._file);
                    }
                    else {
                        files = new string[] { this._file };
                    }
                    // Posted first: Load is raised while the window is still being created,
                    // before InvokeRequired knows the UI thread, so a retrieval finishing at once
                    // would have OnItemsRetrieved touch the controls from the worker thread.
                    BeginInvoke(new MethodInvoker(() => new ItemRetriever(RetrieveFileItems).BeginInvoke(
                        files,
                        OnItemsRetrieved,
                        null
                    )));
                }
                catch (Exception ex) {
                    // A missing or inaccessible path is reported, and the form stays open with
                    // nothing loaded.
                    ErrorBox.Show(string.Format(Strings.FileOpenError, this._file), ex, this.Text);
                }
            }
            else {
                // With no startup path, the open dialog is posted so it appears after the form is
                // shown.
                BeginInvoke(new EventHandler(OnFileOpen));
            }
        }

        private void OnItemsRetrieved(IAsyncResult ar)
        {
            // Move the call to EndInvoke onto the UI thread
            // to avoid cross-thread control references when displaying the views
            if (this.InvokeRequired) {
                // Reposts this same callback with the same IAsyncResult to the UI thread, then
                // returns from the worker-thread call.
                this.BeginInvoke(new AsyncCallback(OnItemsRetrieved), new object[] {ar});
                return;
            }

            // EndInvoke rethrows whatever RetrieveFileItems threw, including the aggregate of
            // failed files. In that case DisplayViews does not run and the error box is shown
            // instead.
            try {
                ((ItemRetriever)((AsyncResult)ar).AsyncDelegate).EndInvoke(ar);
                this.DisplayViews();
            }
            catch (Exception ex) {
                ErrorBox.Show(Strings.R_MainForm0020, ex, this.Text);
            }
        }

        /// <summary>
        /// The ratio chosen in the dialog is applied to every open view in turn, and the status bar
        /// names the file being compressed. The finally block clears the status text on success,
        /// error or cancel.
        /// </summary>
        private void OnCompress(object sender, EventArgs e)
        {
            if (this._imageViews == null) {
                return;
            }

            try {
                CompressionForm dlg = new CompressionForm();
                if (DialogResult.OK == dlg.ShowDialog(this)) {
                    foreach (DicomImageView view in this._imageViews) {
                        m_statusBarPanelStatus.Text = string.Format(Strings.MainForm0006, view.DicomImage.Model.FileName);
                        view.DicomImage.Compress(dlg.Ratio);
                    }

                    // The dirty flag is set only after every view has been compressed.
                    m_bDirty = true;
                }
            }
            catch (Exception ex) {
                ErrorBox.Show(Strings.R_MainForm0021, ex, this.Text);
            }
            finally {
                m_statusBarPanelStatus.Text = "";
            }
        }

        /// <summary>
        /// Decompresses every open view in turn. Status handling is the same as in OnCompress, and
        /// the dirty flag is set only after every view succeeds.
        /// </summary>
        private void OnDecompress(object sender, EventArgs e)
        {
            if (this._imageViews == null) {
                return;
            }

            try {
                foreach (DicomImageView view in this._imageViews) {
                    m_statusBarPanelStatus.Text = string.Format(Strings.MainForm0007, view.DicomImage.Model.FileName);
                    view.DicomImage.Decompress();
                }

                m_bDirty = true;
            }
            catch (Exception ex) {
                ErrorBox.Show(Strings.R_MainForm0022, ex, this.Text);
            }
            finally {
                m_statusBarPanelStatus.Text = "";
            }
        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Closing the window is cancelled exactly when CloseFiles reports that the user cancelled
        /// the save prompt.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = !this.CloseFiles();
        }

        /// <summary>
        /// The result is ignored here: if the user cancels, the files simply stay open.
        /// </summary>
        private void OnFileClose(object sender, EventArgs e)
        {
            this.CloseFiles();
        }

        /// <summary>
        /// Adds one element with the same value to every open file and to the list.
        /// </summary>
        private void OnAddElement(object sender, EventArgs e)
        {
            if (this._imageViews == null) {
                return;
            }

            ElementEditor dlg = new ElementEditor();
            if (DialogResult.OK != dlg.ShowDialog(this)) {
                return;
            }

            try {
                DicomElementItem temp = new DicomElementItem(dlg.Element);
                // The ArrayList is a copy of the rows in their current order, so the index IndexOf
                // finds is also valid for RemoveAt on the list.
                ArrayList tempList = new ArrayList(this._listElements.Items);
                // Matching uses DicomElementItem's own equality. A match lets the user replace the
                // existing row or abandon the add.
                if (tempList.Contains(temp)) {
                    DialogResult result = MessageBox.Show(
                        Strings.MainForm0008,
                        Strings.R_MainForm0023,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning
                    );
                    if (DialogResult.Yes == result) {
                        this._listElements.Items.RemoveAt(tempList.IndexOf(temp));
                    }
                    else {
                        return;
                    }
                }
                foreach (DicomImageView view in this._imageViews) {
                    // The element's tag is cast through int to the view model's Tag type before
                    // SetString writes the value to each file.
                    view.DicomImage.SetString(
                        (ImageDicomFileDocumentViewModel.Tag)(int)dlg.Element.Tag,
                        dlg.Element.Value
                    );
                }
                this._listElements.Items.Add(new DicomElementItem(dlg.Element));
                m_bDirty = true;
            }
            catch (Exception ex) {
                ErrorBox.Show(Strings.R_MainForm0024, ex, this.Text);
            }
        }

        /// <summary>
        /// Edits the selected row. The list allows only one selection, so SelectedItems[0] is the
        /// only candidate.
        /// </summary>
        private void OnEditElement(object sender, EventArgs e)
        {
            if (this._imageViews == null) {
                return;
            }

            if (this._listElements.SelectedItems.Count == 0) {
                return;
            }

            DicomElementItem item = this._listElements.SelectedItems[0] as DicomElementItem;
            // A conflicting row has different values in different files. Saving the edit writes
            // the one new value to every file, so the user must confirm first.
            if (item.Conflicting) {
                if (DialogResult.Yes != MessageBox.Show(
                    string.Format(Strings.MainForm0009),
                    Strings.R_MainForm0025,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning
                )) {
                    return;
                }
            }

            ElementEditor dlg = new ElementEditor();
            dlg.Element = item.Element;
            if (DialogResult.OK != dlg.ShowDialog(this)) {
                return;
            }

            try {
                foreach (DicomImageView view in this._imageViews) {
                    view.DicomImage.SetString(
                        (ImageDicomFileDocumentViewModel.Tag)(int)dlg.Element.Tag,
                        dlg.Element.Value
                    );
                }

                // The row takes the new element only after every view accepted it.
                item.Element = dlg.Element;
                m_bDirty = true;
            }
            catch (Exception ex) {
                ErrorBox.Show(Strings.R_MainForm0024, ex, this.Text);
            }
        }

        /// <summary>
        /// Removes the selected element's tag from every open file, then removes the row, after a
        /// Yes/No confirmation.
        /// </summary>
        private void OnDeleteElement(object sender, EventArgs e)
        {
            if (this._imageViews == null) {
                return;
            }

            if (this._listElements.SelectedItems.Count == 0) {
                return;
            }

            if (DialogResult.Yes != MessageBox.Show(
                this,
                string.Format(Strings.MainForm0010),
                Strings.R_MainForm0026,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question
            )) {
                return;
            }

            try {
                DicomElementItem item = this._listElements.SelectedItems[0] as DicomElementItem;
                foreach (DicomImageView view in this._imageViews) {
                    view.DicomImage.Remove((ImageDicomFileDocumentViewModel.Tag)(int)item.Element.Tag);
                }
                this._listElements.Items.Remove(item);
                m_bDirty = true;
            }
            catch (Exception ex) {
                ErrorBox.Show(Strings.R_MainForm0027, ex, this.Text);
            }
        }

        /// <summary>
        /// Shows the view belonging to the combo entry the user picked in the image control.
        /// </summary>
        private void OnSelectedImageChanged(object sender, EventArgs e)
        {
            try {
                DicomImageItem item = this._comboBoxOpenedFiles.SelectedItem as DicomImageItem;
                this._dicomImageControl.ImageView = item.ImageView;
            }
            catch (Exception ex) {
                ErrorBox.Show(Strings.R_MainForm0028, ex, this.Text);
            }
        }

        /// <summary>
        /// Toggles the custom-elements view and rebuilds the list. DisplayViews passes the negated
        /// check state to GetData, and here it is started through the delegate's BeginInvoke.
        /// </summary>
        private void OnViewCustomElements(object sender, EventArgs e)
        {
            this._menuItemViewCustom.Checked = !this._menuItemViewCustom.Checked;
            new MethodInvoker(DisplayViews).BeginInvoke(null, null);
        }

        /// <summary>
        /// Marks the batch dirty before any blackout is drawn, so closing will prompt to save. It
        /// then opens the anonymizing tool window.
        /// </summary>
        private void OnAnonymize(object sender, EventArgs e)
        {
            if (this._imageViews == null) {
                return;
            }

            this.m_bDirty = true;
            this.Anonymizing = true;
        }

        /// <summary>
        /// Records the drag start in control coordinates. Clearing canceled lets a new drag start
        /// after Escape ended the previous one.
        /// </summary>
        private void OnDragOpBeginning(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            if (e.Mode == DicomImageControl.DragMode.Anonymizing) {
                this.startPoint = e.Point;
                this.endPoint = e.Point;
                this.canceled = false;
            }
        }

        private void OnDragOpEnded(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            // Maps both control-space points to image pixels with the view's source rectangle,
            // display rectangle, flip and rotation. It then blacks out the normalized rectangle in
            // the image shown in the control only.
            if (e.Mode == DicomImageControl.DragMode.Anonymizing && !this.canceled) {
                Matrix m = Annotation.ConvertCoordinates(
                    sender.ImageView.SourceRect,
                    sender.ImageRectangle,
                    sender.ImageView.DicomImage.FlipAlongVerticalAxis,
                    (int)sender.ImageView.DicomImage.RotationDegrees
                );
                PointF p1 = Annotation.TransformPoint(new PointF(this.startPoint.X, this.startPoint.Y), m);
                PointF p2 = Annotation.TransformPoint(new PointF(this.endPoint.X, this.endPoint.Y), m);
                // Transformed coordinates are truncated to whole pixels before the rectangle is
                // built.
                this.startPoint = new Point((int)p1.X, (int)p1.Y);
                this.endPoint = new Point((int)p2.X, (int)p2.Y);
                sender.ImageView.DicomImage.BlackOutRect(GetRectFromPoints(this.startPoint, this.endPoint));
                sender.Invalidate();
            }
        }

        /// <summary>
        /// Updates the moving corner while the drag lasts. It marks the event as having changed
        /// something and invalidates so Paint redraws the outline.
        /// </summary>
        private void OnDragOpPerformed(DicomImageControl sender, DicomImageControl.DragOpEventArgs e)
        {
            if (e.Mode == DicomImageControl.DragMode.Anonymizing && !this.canceled) {
                this.endPoint = e.Point;
                e.SomethingChanged = true;
                sender.Invalidate();
            }
        }

        private void OnDicomImageControlPaint(object sender, PaintEventArgs e)
        {
            // The red outline is drawn in control coordinates only during an anonymizing drag of
            // non-zero extent that was not cancelled with Escape.
            if (this.Anonymizing && this._dicomImageControl.IsDragging && this.startPoint !=  this.endPoint && !this.canceled) {
                e.Graphics.DrawRectangle(
                    pen,
                    GetRectFromPoints(this.startPoint, this.endPoint)
                );
            }
        }

        /// <summary>
        /// Escape drops the current rubber band. canceled stays true until the next drag begins, so
        /// the rest of this drag is neither drawn nor blacked out.
        /// </summary>
        private void OnDicomImageControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape && this.Anonymizing) {
                this.canceled = true;
                this._dicomImageControl.Invalidate();
            }
        }

        // Defines a method delegate
        private delegate void ItemRetriever(string[] files);

        /// <summary>
        /// Sizes _imageViews to the file count first, then fills it in order. The index advances
        /// only on success, so failed files leave null slots at the end. Example: files A, B, C
        /// where B fails gives [A, C, null]. All files are tried before an AggregateException with
        /// every failure is thrown.
        /// </summary>
        private void RetrieveFileItems(string[] files)
        {
            this.Cursor = Cursors.WaitCursor;
            m_statusBarPanelStatus.Text = Strings.R_MainForm0031;
            this._imageViews = new DicomImageView[files.Length];
            int i = 0;
            List<Exception> failedFiles = null;
            foreach (string file in files) {
                try {
                    ImageDicomFileDocumentViewModel test = new ImageDicomFileDocumentViewModel(
                        new ImageDicomFileDocument(DicomFile.FromFile(file))
                    );
                    // Each model records the path it was read from as its cached file path.
                    test.Model.CachedFilePath = file;
                    this._imageViews[i++] = test.CreateView(true);
                }
                catch (Exception ex) {
                    if (failedFiles == null) {
                        failedFiles = new List<Exception>();
                    }

                    failedFiles.Add(ex);
                }
            }

            if (failedFiles != null) {
                throw new AggregateException(failedFiles);
            }
        }

        /// <summary>
        /// Rebuilds the element list and the combo from all views. The first file's elements become
        /// rows, and a later file's element equal to an existing row is not added again. Example:
        /// one element "X" in the first file and "Y" in the second gives a single row showing "X",
        /// marked Conflicting.
        /// </summary>
        private void DisplayViews()
        {
            try {
                this.Cursor = Cursors.WaitCursor;
                this._listElements.Items.Clear();
                this._comboBoxOpenedFiles.Items.Clear();
                foreach (DicomImageView item in this._imageViews) {

                    m_statusBarPanelStatus.Text = String.Format(Strings.MainForm0003, item.DicomImage.Model.FileName);
                    DicomData data = item.DicomImage.GetData(!this._menuItemViewCustom.Checked);

                    m_statusBarPanelStatus.Text = string.Format(Strings.MainForm0004, item.DicomImage.Model.FileName);
                    // The snapshot is taken per file, so rows added for this file are not matched
                    // against other elements of the same file.
                    ArrayList tempList = new ArrayList(this._listElements.Items);
                    foreach (DicomData.ElementsRow element in data.Elements) {
                        DicomElementItem temp = new DicomElementItem(element);
                        int tempIndex = tempList.IndexOf(temp);
                        if (tempIndex != -1) {
                            DicomElementItem existing = tempList[tempIndex] as DicomElementItem;
                            if (temp.Element.Value != existing.Element.Value) {
                                existing.Conflicting = true;
                            }
                            continue;
                        }
                        this._listElements.Items.Add(temp);
                    }
                    this._comboBoxOpenedFiles.Items.Add(new DicomImageItem(item));
                }

                // Selecting index 0 raises OnSelectedImageChanged, which puts that view in the
                // image control.
                if (this._comboBoxOpenedFiles.Items.Count > 0) {
                    this._comboBoxOpenedFiles.SelectedIndex = 0;
                }

                m_statusBarPanelStatus.Text = string.Format(Strings.MainForm0005, this._imageViews.Length);
                this.SetTitle();
            }
            catch (Exception ex) {
                // On failure the error text is left in the status bar and the plain title is
                // restored.
                m_statusBarPanelStatus.Text = ex.Message;
                ErrorBox.Show(Strings.R_MainForm0020, ex, this.Text);
                this.Text = DEFAULT_TITLE;
            }
            finally {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns false only when the user cancels the save prompt. Otherwise it always clears the
        /// display, disposes the views and resets every flag, with or without saving.
        /// </summary>
        private bool CloseFiles()
        {
            // The prompt appears only when files are open and there are unsaved changes or a
            // forced save to a new location is still pending.
            if ((m_bDirty || _commandLineArguments.ContainsKey(CommandLineParameter.ForceSaveToNewLocation.ToString())) && this._imageViews != null) {

                //force the user to save files if the arg has been set
                string displayMessage = Strings.MainForm0012;
                bool forceSave = _commandLineArguments.ContainsKey(CommandLineParameter.ForceSaveToNewLocation.ToString());

                if (forceSave)
                {
                    displayMessage = Strings.SaveBeforeClosing;
                }
                DialogResult result = MessageBox.Show(
                    this,
                    displayMessage,
                    Strings.R_MainForm0032,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question
                );
                if (result == DialogResult.Cancel) {
                    return false;
                }
                else if (result == DialogResult.Yes) {
                    this.OnFileSave(this, EventArgs.Empty);
                    // If the save dialog was cancelled, m_bDirty is still true here, so the
                    // session still counts as modified for the copy step below.
                    this._fileWasModified = this._fileWasModified || m_bDirty;
                }
            }
            this._listElements.Items.Clear();
            m_statusBarPanelStatus.Text = "";
            this.Text = DEFAULT_TITLE;
            this._comboBoxOpenedFiles.Items.Clear();
            this._dicomImageControl.ImageView = null;
            // When a copy folder was given and anything changed this session, each view's current
            // state is written there under its own file name.
            if (_imageViews != null)
            {
                //copy the updated file to a separate location
                if (_commandLineArguments.ContainsKey(CommandLineParameter.CopyUpdatedFilesPath.ToString())
                && this._fileWasModified)
                {
                    string copyLocation = _commandLineArguments[CommandLineParameter.CopyUpdatedFilesPath.ToString()];
                    if (!String.IsNullOrEmpty(copyLocation))
                    {
                        foreach (DicomImageView view in this._imageViews)
                        {
                            view.DicomImage.SaveAs(Path.Combine(
                                copyLocation,
                                Path.GetFileName(view.DicomImage.Model.FileName)
                            ));
                        }
                    }
                }
            }

            // The force flag applies only to the first batch that is closed, saved or not.
            if (_commandLineArguments.ContainsKey(CommandLineParameter.ForceSaveToNewLocation.ToString()))
            {
                _commandLineArguments.Remove(CommandLineParameter.ForceSaveToNewLocation.ToString());
            }

            this._fileWasModified = false;
            if (this._imageViews != null) {
                foreach (DicomImageView view in this._imageViews) {
                    view.Dispose();
                }
            }
            this._imageViews = null;
            this.m_bDirty = false;
            this.Anonymizing = false;
            return true;
        }

        /// <summary>
        /// The title shows the plain title when nothing is open, and appends a fixed text when the
        /// array is empty. For several files it uses the first file's directory joined with a fixed
        /// name, and for one file its full model file name.
        /// </summary>
        private void SetTitle()
        {
            if (this._imageViews == null) {
                this.Text = DEFAULT_TITLE;
                return;
            }

            this.Text = DEFAULT_TITLE + " - " + (
                this._imageViews.Length == 0 ? Strings.R_MainForm0044 :
                this._imageViews.Length > 1 ?
                    Path.Combine(
                        Path.GetDirectoryName(
                            this._imageViews[0].DicomImage.Model.FileName
                        ),
                        Strings.R_MainForm0043
                    ) :
                    (this._imageViews[0].DicomImage.Model.FileName)
            );
        }

        /// <summary>
        /// Anonymizing mode is true exactly while the tool window exists. Setting the value it
        /// already has does nothing.
        /// </summary>
        private bool Anonymizing
        {
            get { return this.anonymizingForm != null; }
            set {
                if (value && !this.Anonymizing) {
                    // Turning it on maps drag slot 1 to the blackout drag. The tool window opens
                    // 100 pixels right of and below the main form's corner.
                    DicomImageControl.DragModes[1] = DicomImageControl.DragMode.Anonymizing;
                    this.anonymizingForm = new AnonymizingForm();
                    this.anonymizingForm.Closed += this.OnAnonymizingFormClosed;
                    this.anonymizingForm.Location = new Point(this.Location.X + 100, this.Location.Y + 100);
                    this.anonymizingForm.Show();
                }
                else if (!value && this.Anonymizing) {
                    // Turning it off maps slot 1 back to None and disposes the tool window.
                    DicomImageControl.DragModes[1] = DicomImageControl.DragMode.None;
                    this.anonymizingForm.Dispose();
                    this.anonymizingForm = null;
                }
            }
        }

        /// <summary>
        /// Closing the tool window directly also leaves anonymizing mode and unmaps the drag slot.
        /// </summary>
        private void OnAnonymizingFormClosed(object sender, EventArgs e)
        {
            this.Anonymizing = false;
        }

        /// <summary>
        /// One red pen shared by all instances draws the rubber-band outline.
        /// </summary>
        private static Pen pen = new Pen(Color.Red);
        /// <summary>
        /// Normalizes two corners in any order into a rectangle with non-negative size. Example:
        /// (50,40) and (10,10) give x 10, y 10, width 40, height 30.
        /// </summary>
        private Rectangle GetRectFromPoints(Point p1, Point p2)
        {
            return new Rectangle(
                Math.Min(p1.X, p2.X),
                Math.Min(p1.Y, p2.Y),
                Math.Abs(p1.X - p2.X),
                Math.Abs(p1.Y - p2.Y)
            );
        }

        /// <summary>
        /// Null when not anonymizing, as tested by the Anonymizing property.
        /// </summary>
        private AnonymizingForm anonymizingForm;
        /// <summary>
        /// Control coordinates while dragging, replaced by image coordinates when the drag ends.
        /// </summary>
        private Point startPoint;
        private Point endPoint;
        /// <summary>
        /// Set by Escape during a drag and cleared when the next drag begins.
        /// </summary>
        private bool canceled;

        private string DEFAULT_TITLE;
        private string _file;
        /// <summary>
        /// Null when nothing is open, otherwise one view per file of the current batch.
        /// </summary>
        private DicomImageView[] _imageViews;
        /// <summary>
        /// Set by any edit, compression, decompression or anonymizing. It is cleared by a save, or
        /// by CloseFiles.
        /// </summary>
        private bool m_bDirty;
        /// <summary>
        /// True once any change was saved or prompted for in this session. CloseFiles uses it to
        /// decide whether to copy files, then clears it.
        /// </summary>
        private bool _fileWasModified;

        private System.Windows.Forms.MainMenu _mainMenu;
        private System.Windows.Forms.MenuItem _menuItemFile;
        private System.Windows.Forms.MenuItem _menuItemFileOpen;
        private System.Windows.Forms.MenuItem _menuItemFileSave;
        private System.Windows.Forms.MenuItem _menuItemFileSaveAs;
        private System.Windows.Forms.MenuItem _menuItemFileExit;
        private System.Windows.Forms.MenuItem _menuItemFileSplitter1;
        private System.Windows.Forms.MenuItem _menuItemFileCompress;
        private System.Windows.Forms.StatusBar _statusBar;
        private System.Windows.Forms.StatusBarPanel m_statusBarPanelStatus;
        private System.Windows.Forms.MenuItem _menuItemFileDecompress;
        private System.Windows.Forms.Panel _panelImage;
        private System.Windows.Forms.Label _labelImageInstructions;
        private RefreshableComboBox _comboBoxOpenedFiles;
        private Meltavex.Libraries.DicomControls.DicomImageControl _dicomImageControl;
        private System.Windows.Forms.MenuItem _menuItemFileClose;
        private System.Windows.Forms.Splitter _splitterMain;
        private Meltavex.Libraries.WindowsControls.ListViewEx _listElements;
        private System.Windows.Forms.ColumnHeader _colName;
        private System.Windows.Forms.ColumnHeader _colTag;
        private System.Windows.Forms.ColumnHeader _colType;
        private System.Windows.Forms.ColumnHeader _colValue;
        private System.Windows.Forms.MenuItem _menuItemElementEdit;
        private System.Windows.Forms.MenuItem _menuItemElementDelete;
        private System.Windows.Forms.MenuItem _menuItemView;
        private System.Windows.Forms.MenuItem _menuItemViewCustom;
        private System.Windows.Forms.MenuItem _menuItemElement;
        private System.Windows.Forms.MenuItem _menuItemExportElements;
        private System.Windows.Forms.MenuItem _menuItemElementAdd;
        private System.Windows.Forms.MenuItem _menuItemFileSplitter2;
        private System.Windows.Forms.MenuItem _menuItemFileAnonymize;
        private System.Windows.Forms.MenuItem _menuItemFileSplitter3;
        private System.Windows.Forms.MenuItem _menuItemFileOpenDir;
        private System.Windows.Forms.SplitContainer _splitContainer;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Keys are CommandLineParameter names. ForceSaveToNewLocation is removed at runtime after
        /// its first use, so the dictionary changes during the session.
        /// </summary>
        private static Dictionary<string, string> _commandLineArguments = new Dictionary<string, string>();

        /// <summary>
        /// The database provider factory is configured before the plugin application is built. The
        /// display bit depth is checked before the application is initialized.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            //Configure PgSql factory before initializing plugins
            PgSqlHelper.ConfigureDbProviderFactory();

            //Configure plugins
			PacsApplication application = new PacsApplication(new DicomEditorDefinition(), null);
			try {
				Application.EnableVisualStyles();
                Control.CheckForIllegalCrossThreadCalls = false;
                // An unsuitable display bit depth ends the program with a message before any
                // plugins are initialized.
                if (!DicomImageView.ValidateDisplayBitDepth()) {
                    MessageBox.Show(null, Strings.MainForm0013, Strings.R_MainForm0033);
                    return;
                }
				application.Initialize();
			}
			catch(Exception e) {
				ErrorBox.Show(Strings.R_MainForm0034, e, Strings.R_MainForm0033);
				return;
			}

            // Arguments are read after initialization and before the form is built, because
            // CloseFiles and the save handlers consult the dictionary.
            _commandLineArguments = CommandLineArgumentReader.ReadCommandLineArgs(args);
			
			try
			{
                if (_commandLineArguments.ContainsKey(CommandLineParameter.FilePath.ToString()))
                {
                    string FilePath = _commandLineArguments[CommandLineParameter.FilePath.ToString()];
                    // An empty FilePath argument counts as no path, which makes the form show the
                    // open dialog on load.
                    Application.Run(new MainForm(string.IsNullOrEmpty(FilePath) ? null : FilePath));
                }
                else
                {
                    Application.Run(new MainForm(null));
                }				
			}
			catch(Exception e)
			{
                MessageBox.Show(null, String.Format(Strings.MainForm0015, e.Message), Strings.R_MainForm0033);
			}
			finally
			{
				// The plugin application is shut down and disposed whether the form ran normally
				// or threw.
				if(application != null)
				{
					application.Shutdown();
					application.Dispose();
					application = null;
				}
			}
        }

    }
}
