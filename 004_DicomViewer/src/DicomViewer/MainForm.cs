/*
 * Runs the viewer's main window. It takes a DICOM file path from the command line or a dialog,
 * parses the file on a thread-pool thread, then lists the meta-data and data-set elements on the
 * UI thread. ReadDicomFile starts the read, Read fills m_file, and ReadCompletion moves back to
 * the UI thread before DisplayFileDetails fills m_listElements. CloseDicomFile empties the list
 * and disposes m_file. Window size, position and state are restored from user settings on load and
 * saved on closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using Meltavex.Common.DicomData;
using Meltavex.Libraries.WindowsControls;
using StreamWriter = System.IO.StreamWriter;

namespace DicomViewer {
    public class MainForm : System.Windows.Forms.Form {

        #region metodos.publicos

        /// <summary>
        /// The filename may be null or empty; OnLoad then shows the open dialog instead of reading
        /// a file.
        /// </summary>
        public MainForm(string filename) {
            this.InitializeComponent();
            
            this.m_fileName = filename;
        }

        #endregion

        #region metodos.protegidos
        
        /// <summary>
        /// m_file is disposed here too, which covers a form disposed while a file is still loaded.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.m_file != null) {
                    this.m_file.Dispose();
                    this.m_file = null;
                }
                
                if (this.components != null) {
                    this.components.Dispose();
                    this.components = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Settings are applied before base.OnLoad raises Load. m_text keeps the caption loaded
        /// from resources, and later titles are rebuilt from it.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            // Settings
            this.LoadSettings();

            this.m_text = this.Text;
            
            base.OnLoad(e);

            // A null path (no argument) and an empty path both lead to the open dialog, posted so
            // that it appears after the form is shown.
            if (string.IsNullOrEmpty(this.m_fileName)) {
                BeginInvoke(new EventHandler(OpenDicomFile));
            } else {
                // Posted as well: Load is raised while the window is still being created, before
                // InvokeRequired knows the UI thread, so a read finishing at once would have
                // ReadCompletion touch the controls from the worker thread.
                BeginInvoke(new MethodInvoker(ReadDicomFile));
            }
        }

        #endregion

        #region agregados
    
        /// <summary>
        /// Cancelling leaves the current file and list untouched. Only OK replaces m_fileName,
        /// closes the current file and starts a new read.
        /// </summary>
        private void OpenDicomFile(object sender, EventArgs e) {
            OpenFileDialog dialog = new OpenFileDialog {
                AddExtension = true, AutoUpgradeEnabled = true, CheckFileExists = true, CheckPathExists = true,
                DefaultExt = "dcm", DereferenceLinks = true,
                Filter = "Dicom files (*.dcm)|*.dcm|Raw files(*.raw)|*.raw|All files (*.*)|*.*",
                FilterIndex = 1, Multiselect = false, ReadOnlyChecked = false,
                RestoreDirectory = false, ShowHelp = false, ShowReadOnly = false, SupportMultiDottedExtensions = false, Title = "Select Dicom File to Open", ValidateNames = true
            };

            if (DialogResult.OK == dialog.ShowDialog(this)) {
                this.m_fileName = dialog.FileName;

                CloseDicomFile();

                ReadDicomFile();
            }
        }

        private void FileClose(object sender, EventArgs e) {
            this.CloseDicomFile();
        }

        /// <summary>
        /// Writes one line per row currently in the list, so elements hidden by the dictionary
        /// filter are not exported. Any exception from the dialog or the write is reported through
        /// ErrorBox.
        /// </summary>
        private void ExportElements(object sender, EventArgs e) {
            try {
                if (this.m_file == null) {
                    MessageBox.Show(Strings.MainForm0003, this.Text);
                } else {
                    m_exportFileDialog.FileName = string.Format(Strings.MainForm0004, this.m_file.Name, m_exportFileDialog.DefaultExt);

                    if (DialogResult.OK != m_exportFileDialog.ShowDialog(this)) {
                        return;
                    }

                    using (var stream = new StreamWriter(m_exportFileDialog.FileName)) {
                        foreach (ElementListItem li in m_listElements.Items) {
                            stream.WriteLine(li.ToExportLine());
                        }
                    }
                    
                }
            } catch (Exception exp) {
                ErrorBox.Show(Strings.R_MainForm0009, exp, this.Text);
            }
        }

        /// <summary>
        /// The filter is applied only while the list is built, so toggling rereads m_fileName
        /// rather than filtering the existing rows.
        /// </summary>
        private void ToggleVisibility(object sender, EventArgs e) {
            m_menuItemViewCustom.Checked = !m_menuItemViewCustom.Checked;
            ReadDicomFile();
        }

        private void FileExit(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Wired to FormClosing: the file is released and the window preferences are saved before
        /// the form goes away.
        /// </summary>
        private void OnClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
            CloseDicomFile();
            SaveSettings();
        }

        private void m_listElements_DoubleClick(object sender, EventArgs e) {
            if (m_listElements.SelectedItems.Count == 1) {
                // AddElement stores each row's Element in Tag; the dialog then expands that
                // element's nested sequence items.
                new ElementView() {DataContext = m_listElements.SelectedItems[0].Tag as Element}.ShowDialog(this);
            }
        }

        #endregion

        #region metodos.privados

        private void UpdateWindowTitle() {
            if (this.m_file == null) {
                this.Text = m_text;
            } else {
                this.Text = string.Format("{0} - {1}", m_text, this.m_file.Name);
            }
        }

        private void UpdateStatus(string message) {
            m_statusBarPanelStatus.Text = message;
        }

        /// <summary>
        /// Setting m_file to null makes UpdateWindowTitle and ExportElements treat the view as
        /// empty.
        /// </summary>
        private void CloseDicomFile() {
            m_listElements.Items.Clear();

            this.Text = m_text;

            this.UpdateStatus(string.Empty);

            if (this.m_file != null) {
                this.m_file.Dispose();
                this.m_file = null;
            }
        }

        /// <summary>
        /// A stored Minimized state is skipped, so the window never starts minimized; size and
        /// location are still applied. Errors are shown but do not stop loading.
        /// </summary>
        private void LoadSettings() {
            try {
                WindowPreferences preferences = Properties.Settings.Default.WindowPreferences;

                if (preferences != null) {
                    if (preferences.WindowState != FormWindowState.Minimized) {
                        WindowState = preferences.WindowState;
                    }
                    this.Size = preferences.Size;
                    DesktopLocation = preferences.DeskTopLocation;
                }
            } catch (Exception ex) {
                ErrorBox.Show(Strings.R_MainForm0011, ex, this.Text);
            }
        }

        private void SaveSettings() {
            try {
                // When the window is maximized or minimized, RestoreBounds supplies the
                // normal-state bounds. A window maximized from 800x600 therefore stores Maximized
                // with Size 800x600.
                WindowPreferences preferences = new WindowPreferences(WindowState, this.WindowState == FormWindowState.Normal ? Size : this.RestoreBounds.Size, this.WindowState == FormWindowState.Normal ? DesktopLocation : this.RestoreBounds.Location);
                Properties.Settings.Default.WindowPreferences = preferences;
                Properties.Settings.Default.Save();
            } catch (Exception ex) {
                ErrorBox.Show(Strings.R_MainForm0012, ex, this.Text);
            }
        }

        /// <summary>
        /// The delegate's BeginInvoke queues Read to a thread-pool thread, and ReadCompletion runs
        /// as the callback on that worker thread.
        /// </summary>
        private void ReadDicomFile() {
            this.Cursor = Cursors.WaitCursor;

            this.UpdateStatus(Strings.R_MainForm0010);
            new MethodInvoker(Read).BeginInvoke(ReadCompletion, null);
        }

        /// <summary>
        /// Runs on a worker thread. Exceptions from Open are not caught here; EndInvoke in
        /// ReadCompletion rethrows them. The file stream is closed once Open returns, so the file
        /// handle is not kept open.
        /// </summary>
        private void Read() {
            m_file = new DicomFile();
            m_file.Open(this.m_fileName, false);
            m_file.FileStream.Close();
        }

        private void ReadCompletion(IAsyncResult result) {
            // The first call arrives on the worker thread, so it reposts itself to the UI thread
            // with the same IAsyncResult and returns; the second call does the work.
            if (this.InvokeRequired) {
                BeginInvoke(new AsyncCallback(ReadCompletion), new object[] { result });
                return;
            }

            try {
                m_listElements.Items.Clear();

                // The AsyncResult gives back the MethodInvoker that was started. Its EndInvoke
                // completes the call and rethrows any exception from Read into the catch below.
                var mi = ((AsyncResult)result).AsyncDelegate as MethodInvoker;

                mi.EndInvoke(result);

                DisplayFileDetails(m_file);

                this.UpdateWindowTitle();
            } catch (Exception ex) {
                this.UpdateStatus(ex.Message);
                
                ErrorBox.Show(Strings.R_MainForm0008, ex, this.Text);

                this.Text = m_text;
            } finally {
                // Runs on success and failure alike, so the wait cursor set in ReadDicomFile is
                // always reset.
                this.Cursor = Cursors.Default;
                this.UpdateStatus(string.Empty);
            }
        }

        /// <summary>
        /// Meta-data elements are listed before data-set elements, all at depth 0. An element
        /// appears only if a dictionary knows its tag or m_menuItemViewCustom is checked.
        /// </summary>
        private void DisplayFileDetails(DicomFile file) {
            this.UpdateStatus(string.Format(Strings.MainForm0002, this.m_file.Name));

            foreach (Element element in this.m_file.MetaData.BaseElementList) {
                if (IsInDictionary((uint) element.Tag) || m_menuItemViewCustom.Checked) {
                    this.AddElement(element, 0);
                }
            }

            foreach (Element element in this.m_file.DataSet) {
                if (IsInDictionary((uint) element.Tag) || m_menuItemViewCustom.Checked) {
                    this.AddElement(element, 0);
                }
            }
        }

        private void AddElement(Element element, uint depth) {
            var item = new ElementListItem(element, depth) { Tag = element };
            m_listElements.Items.Add(item);
        }

        /// <summary>
        /// True when either the standard or the private dictionary knows the tag.
        /// </summary>
        private bool IsInDictionary(uint element) {
            bool enabled = false;

            if (Dictionary.Exists(element) ||
                PrivateDictionary.Exists(element)) {
                enabled = true;
            }

            return enabled;
        }

        #endregion

        #region metodos.constructor.destructor

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.m_menu = new System.Windows.Forms.MainMenu(this.components);
            this.m_menuItemFile = new System.Windows.Forms.MenuItem();
            this.m_menuItemFileOpen = new System.Windows.Forms.MenuItem();
            this.m_menuItemExportElements = new System.Windows.Forms.MenuItem();
            this.m_menuItemFileClose = new System.Windows.Forms.MenuItem();
            this.m_menuItemFileSplitter2 = new System.Windows.Forms.MenuItem();
            this.m_menuItemFileExit = new System.Windows.Forms.MenuItem();
            this.m_menuItemView = new System.Windows.Forms.MenuItem();
            this.m_menuItemViewCustom = new System.Windows.Forms.MenuItem();
            this.m_statusBar = new System.Windows.Forms.StatusBar();
            this.m_statusBarPanelStatus = new System.Windows.Forms.StatusBarPanel();
            this.m_listElements = new ListViewEx();
            this.m_colName = new System.Windows.Forms.ColumnHeader();
            this.m_colTag = new System.Windows.Forms.ColumnHeader();
            this.m_colType = new System.Windows.Forms.ColumnHeader();
            this.m_colValue = new System.Windows.Forms.ColumnHeader();
            this.m_exportFileDialog = new SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.m_statusBarPanelStatus)).BeginInit();
            this.SuspendLayout();

            // 
            // m_menu
            // 
            this.m_menu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_menuItemFile,
            this.m_menuItemView});

            // 
            // m_menuItemFile
            // 
            this.m_menuItemFile.Index = 0;
            this.m_menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_menuItemFileOpen,
            this.m_menuItemExportElements,
            this.m_menuItemFileClose,
            this.m_menuItemFileSplitter2,
            this.m_menuItemFileExit});
            resources.ApplyResources(this.m_menuItemFile, "m_menuItemFile");

            // 
            // m_menuItemFileOpen
            // 
            this.m_menuItemFileOpen.Index = 0;
            resources.ApplyResources(this.m_menuItemFileOpen, "m_menuItemFileOpen");
            this.m_menuItemFileOpen.Click += new System.EventHandler(this.OpenDicomFile);

            // 
            // m_menuItemExportElements
            // 
            this.m_menuItemExportElements.Index = 1;
            resources.ApplyResources(this.m_menuItemExportElements, "m_menuItemExportElements");
            this.m_menuItemExportElements.Click += new System.EventHandler(this.ExportElements);

            // 
            // m_menuItemFileClose
            // 
            this.m_menuItemFileClose.Index = 2;
            resources.ApplyResources(this.m_menuItemFileClose, "m_menuItemFileClose");
            this.m_menuItemFileClose.Click += new System.EventHandler(this.FileClose);

            // 
            // m_menuItemFileSplitter2
            // 
            this.m_menuItemFileSplitter2.Index = 3;
            resources.ApplyResources(this.m_menuItemFileSplitter2, "m_menuItemFileSplitter2");

            // 
            // m_menuItemFileExit
            // 
            this.m_menuItemFileExit.Index = 4;
            resources.ApplyResources(this.m_menuItemFileExit, "m_menuItemFileExit");
            this.m_menuItemFileExit.Click += new System.EventHandler(this.FileExit);

            // 
            // m_menuItemView
            // 
            this.m_menuItemView.Index = 1;
            this.m_menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_menuItemViewCustom});
            resources.ApplyResources(this.m_menuItemView, "m_menuItemView");

            // 
            // m_menuItemViewCustom
            // 
            this.m_menuItemViewCustom.Index = 0;
            resources.ApplyResources(this.m_menuItemViewCustom, "m_menuItemViewCustom");
            this.m_menuItemViewCustom.Click += new System.EventHandler(this.ToggleVisibility);

            // 
            // m_statusBar
            // 
            resources.ApplyResources(this.m_statusBar, "m_statusBar");
            this.m_statusBar.Name = "m_statusBar";
            this.m_statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.m_statusBarPanelStatus});
            this.m_statusBar.ShowPanels = true;

            // 
            // m_statusBarPanelStatus
            // 
            this.m_statusBarPanelStatus.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            resources.ApplyResources(this.m_statusBarPanelStatus, "m_statusBarPanelStatus");

            // 
            // m_listElements
            // 
            this.m_listElements.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_colName,
            this.m_colTag,
            this.m_colType,
            this.m_colValue});
            resources.ApplyResources(this.m_listElements, "m_listElements");
            this.m_listElements.FullRowSelect = true;
            this.m_listElements.GroupByAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.m_listElements.GroupByColumn = -1;
            this.m_listElements.GroupByColumnsExcludeList = ((System.Collections.Generic.IEnumerable<int>)(resources.GetObject("m_listElements.GroupByColumnsExcludeList")));
            this.m_listElements.HideSelection = false;
            this.m_listElements.MultiSelect = false;
            this.m_listElements.Name = "m_listElements";
            this.m_listElements.ShowGroups = false;
            this.m_listElements.Sortable = true;
            this.m_listElements.UseCompatibleStateImageBehavior = false;
            this.m_listElements.View = System.Windows.Forms.View.Details;
            this.m_listElements.DoubleClick += new System.EventHandler(this.m_listElements_DoubleClick);

            // 
            // m_colName
            // 
            resources.ApplyResources(this.m_colName, "m_colName");

            // 
            // m_colTag
            // 
            resources.ApplyResources(this.m_colTag, "m_colTag");

            // 
            // m_colType
            // 
            resources.ApplyResources(this.m_colType, "m_colType");

            // 
            // m_colValue
            // 
            resources.ApplyResources(this.m_colValue, "m_colValue");

            // 
            // m_exportFileDialog
            // 
            this.m_exportFileDialog.DefaultExt = "details";
            resources.ApplyResources(this.m_exportFileDialog, "m_exportFileDialog");

            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_listElements);
            this.Controls.Add(this.m_statusBar);
            this.Menu = this.m_menu;
            this.Name = "MainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
            ((System.ComponentModel.ISupportInitialize)(this.m_statusBarPanelStatus)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Windows Forms dialogs such as OpenFileDialog need a single-threaded apartment on the UI
        /// thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args) {
            Application.EnableVisualStyles();
            // Only the first argument is used, as the path of the file to open.
            if (args.Length != 0) {
                Application.Run(new MainForm(args[0]));
            } else {
                Application.Run(new MainForm(null));    
            }
        }

        #endregion

        #region propiedades.privadas
        // defaultDictionary
        private static readonly IVrDictionary Dictionary = new VrDictionary();
        // privateDictionary
        private static readonly IVrDictionary PrivateDictionary = new PrivateDictionary();
        // m_text
        private string m_text;
        // m_fileName
        private string m_fileName = string.Empty;
        // m_file
        private DicomFile m_file = null;
        

        private System.Windows.Forms.MainMenu m_menu;
        private System.Windows.Forms.MenuItem m_menuItemFile;
        private System.Windows.Forms.MenuItem m_menuItemFileOpen;
        private System.Windows.Forms.MenuItem m_menuItemFileClose;
        private System.Windows.Forms.MenuItem m_menuItemView;
        private System.Windows.Forms.MenuItem m_menuItemViewCustom;
        private System.Windows.Forms.MenuItem m_menuItemFileSplitter2;
        private System.Windows.Forms.MenuItem m_menuItemFileExit;
        private System.Windows.Forms.StatusBar m_statusBar;
        private System.Windows.Forms.StatusBarPanel m_statusBarPanelStatus;
        private Meltavex.Libraries.WindowsControls.ListViewEx m_listElements;
        private System.Windows.Forms.ColumnHeader m_colName;
        private System.Windows.Forms.ColumnHeader m_colTag;
        private System.Windows.Forms.ColumnHeader m_colType;
        private System.Windows.Forms.ColumnHeader m_colValue;
        private System.Windows.Forms.MenuItem m_menuItemExportElements;
        private SaveFileDialog m_exportFileDialog;
        private System.ComponentModel.IContainer components;

        #endregion

    }
    
}
