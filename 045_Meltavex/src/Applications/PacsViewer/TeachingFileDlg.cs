/*
 * Drives a modal dialog that turns the study open in the viewer into a teaching file: either
 * creating a new one, editing an existing mapping, or parking the work as "in progress". TryShow
 * must be the entry point: it connects to the teaching-file, pathology and user services, decides
 * the TeachingFileState, and may open a sync dialog for studies that carry only the legacy
 * IsTeachingFile flag. The Load handler then runs InitDataControls, InitDlg and
 * ControlStatusUpdate in that order, because the map-to-control copy needs the combo lists already
 * bound. OK copies every control into CurrentTeachingFileMapInfo, which holds the result for the
 * caller. The In Progress and Cancel paths save or clear the in-progress record through the
 * service themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Pacs.Anonymizer;
using Meltavex.PACS.Services;
using Meltavex.PACS.Services.DTOs;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.Documents;
using static Meltavex.Instrumentation.Logging;
using System.Runtime.Remoting;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Applications.PacsViewer.DicomViewer;
using System.Text;


namespace Meltavex.Applications.PacsViewer
{
    public class TeachingFileDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// The study being turned into a teaching file; the data source, document data and the
        /// selected teaching images are all reached through it.
        /// </summary>
        private readonly StudyDocumentViewModel _study;
        private IPathologyData _pathologyData;
        private Meltavex.Security.IUserData _userData;
        private ITeachingFileMapData _teachingFileMap;

        /// <summary>
        /// True when the open study is itself a teaching file, meaning an edit rather than a
        /// create. It starts from the document's flag, and TryShow clears it when a legacy study is
        /// being recreated.
        /// </summary>
        private bool _isTeachingFile;
        /// <summary>
        /// Set when the user chooses to recreate a legacy flag-only teaching file. OK then writes
        /// the cleared flag to the server, and Cancel restores the in-memory flag instead.
        /// </summary>
        private bool _removeIsTeachingFileFlagFromLegacy;
        private readonly bool _openedFromBrowser;
        private bool _sourceStudyHasRISReport;
        /// <summary>
        /// Suppresses cbxOrganSystem_SelectedIndexChanged while InitDataControls rebinds the
        /// combos, so binding does not trigger anatomic-location lookups.
        /// </summary>
        private bool _isInitializingDataControls;
        /// <summary>
        /// True when an earlier teaching file for the same source patient supplied the target
        /// patient ID and names.
        /// </summary>
        private bool _isFromExistingPatient;

        private Meltavex.PACS.Data.DataSource _sourceStudyDS;
        private PatientStudyDocumentData _sourceStudyDocumentData;
        /// <summary>
        /// Set when a legacy teaching file is being recreated; ControlStatusUpdate then forces the
        /// all-images choice.
        /// </summary>
        private bool _createNewFromPrevious;

        /// <summary>
        /// Placeholder patient names used when no earlier or in-progress data supplies a first or
        /// last name.
        /// </summary>
        private const string _defaultFirstName = "Anonymous";
        private const string _defaultLastName = "Patient";
        private Form _parentForm;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel buttonPanel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label lblInformation;
        private System.Windows.Forms.GroupBox groupBoxInfo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtNotes;
        private System.Windows.Forms.RadioButton rbSelectedImages;
        private System.Windows.Forms.RadioButton rbAllImages;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtStudyDescription;
        private System.Windows.Forms.Label lblPatientIDInfo;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtFirstName;
        private System.Windows.Forms.TextBox txtLastName;
        private System.Windows.Forms.GroupBox gbTeachingFilesInfo;
        private System.Windows.Forms.Label lblModifiedUserName;
        private System.Windows.Forms.Label lblCreatedUserName;
        private System.Windows.Forms.Label lblDisclaimer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtPatientID;
        private System.Windows.Forms.Label lblCreatedBy;
        private System.Windows.Forms.Label lblModifiedBy;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtReport;
        private System.Windows.Forms.Button btnReports;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage pathologyTab;
        private System.Windows.Forms.TabPage advancedTab;
        private System.Windows.Forms.TextBox txtPathologicEntity;
        private System.Windows.Forms.ComboBox cbxPathologicCategory;
        private System.Windows.Forms.ComboBox cbxAnatomicLocation;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox cbxOrganSystem;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblQuality;
        private System.Windows.Forms.Label lblDifficulty;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox txtTpclPathologyFindings;
        private System.Windows.Forms.TextBox txtTcplLabFindings;
        private System.Windows.Forms.TextBox txtTpclImageFindings;
        private System.Windows.Forms.TextBox txtTpclClinicalPresentation;
        private System.Windows.Forms.TextBox txtLiteratureReference;
        private System.Windows.Forms.TextBox txtEtiology;
        private System.Windows.Forms.TextBox txtDifferentialDiagnosis;
        private System.Windows.Forms.TextBox txtPathReport;
        private System.Windows.Forms.ComboBox cbxDifficulty;
        private System.Windows.Forms.ComboBox cbxQuality;
        private System.Windows.Forms.Button btnInProgress;
        private System.Windows.Forms.Label label22;

        /// <summary>
        /// Lookup lists are static, so they are shared by every instance of this dialog and fetched
        /// from the pathology service only once per process. Anatomic locations are filled lazily
        /// per organ-system name; a null value means "not fetched yet".
        /// </summary>
        static private Dictionary<string, List<AnatomicLocationInfo>> _CachedOrganSystemAnatomical { get; set; }
        static private List<OrganSystemInfo> _CachedOrganSystemInfos { get; set; }

        static private List<PathologicCategoryInfo> _CachedCategoryInfos { get; set; }

        static private List<DifficultyInfo> _CacheDifficultyInfos { get; set; }

        static private List<QualityInfo> _CachedQualityInfos { get; set; }

        /// <summary>
        /// Chosen in TryShow (CreateNew, InsertUpdateMap, or a state from the sync dialog).
        /// PrepareInProgressStatus can switch it to InprogressStatus, and
        /// InprogressStatusToTeachingFile switches it back to CreateNew on OK.
        /// </summary>
        public TeachingFileStates TeachingFileState { get; private set; }
        /// <summary>
        /// True only when the data source supports in-progress teaching files and the dialog was
        /// not opened from the browser. It controls the In Progress button and the Cancel-time
        /// prompt.
        /// </summary>
        public bool ServerCanDoInProgressWork { get; private set; }
        /// <summary>
        /// First/last name pairs read back from a saved in-progress record's settings XML; null
        /// when there is none.
        /// </summary>
        public Dictionary<string, string> PatientInfoDictionary { get; private set; }

        /// <summary>
        /// Empty or null until OK. okButton_Click then generates a new DICOM UID, unless an
        /// existing map already supplied one.
        /// </summary>
        public String TargetStudyUID { get; private set; }
        public TeachingFileMapInfo CurrentTeachingFileMapInfo { get; private set; }

        public string SourceStudyUID { get;  private set; }     
        public String SourcePatientID { get; private set; }     
        public String SourcePatientGroup { get; private set; }

        /// <summary>
        /// Number of images the user picked for the teaching study. It is filled into the
        /// selected-images radio button caption.
        /// </summary>
        public int SelectedTeachingImagesCount { get; private set; }

        /// <summary>
        /// Stored in the read-only patient ID text box, so the value shown is the value returned.
        /// </summary>
        public String TargetPatientID
        {
            get { return txtPatientID.Text; }
            private set { txtPatientID.Text = value; }
        }

        public bool IsFromExistingSourcePatient
        {
            get { return _isFromExistingPatient;  }
        }

        /// <summary>
        /// When true the whole study is included; when false only the selected teaching images are.
        /// It is copied into the map info's IncludeAllImages on OK.
        /// </summary>
        public bool IncludeAllImagesFromStudy
        {
            get {return rbAllImages.Checked; }
        }

        public String FirstName
        {
            get { return txtFirstName.Text; }
            private set { txtFirstName.Text = value; }
        }

        public String LastName
        {
            get { return txtLastName.Text; }
            private set { txtLastName.Text = value; }
        }

        public String ModifiedUserName { get; private set; }
        public String ModifiedFirstName { get; private set; }
        public String ModifiedLastName { get; private set; }
        public String ModifiedFullName { get; private set; }
        public DateTime ModifiedDate { get; private set; }

        public String CreatedUserName { get; private set; }
        public String CreatedFirstName { get; private set; }
        public String CreatedLastName { get; private set; }
        public String CreatedFullName { get; private set; }
        public DateTime CreatedOnDate { get; private set; }

        public bool OpenedFromBrowser
        {
            get { return _openedFromBrowser; }
        }

        /// <summary>
        /// The combo-backed properties set the selection with FindStringExact, so a value not in
        /// the bound list gives index -1 and clears the selection. The getter returns the displayed
        /// text, which is empty when nothing is selected.
        /// </summary>
        public String OrganSystem
        {
            get { return cbxOrganSystem.Text; }
            private set { cbxOrganSystem.SelectedIndex = cbxOrganSystem.FindStringExact(value);}
        }

        public String AnatomicLocation
        {
            get { return cbxAnatomicLocation.Text; }
            private set { cbxAnatomicLocation.SelectedIndex = cbxAnatomicLocation.FindStringExact(value);}
        }

        public String PathologicCategory
        {
            get { return cbxPathologicCategory.Text; }
            private set { cbxPathologicCategory.SelectedIndex = cbxPathologicCategory.FindStringExact(value);}
        }

        public String PathologicEntity
        {
            get { return txtPathologicEntity.Text; }
            private set { txtPathologicEntity.Text = value; }
        }

        public String Report
        {
            get { return txtReport.Text; }
            private set { txtReport.Text = value; }
        }

        public String StudyDescription
        {
            get { return txtStudyDescription.Text; }
            private set { txtStudyDescription.Text = value; }
        }

        public String Notes
        {
            get { return txtNotes.Text; }
            private set { txtNotes.Text = value; }
        }

        public String PathReport
        {
            get { return txtPathReport.Text; }
            private set { txtPathReport.Text = value; }
        }

        public String DifferentialDiagnosis
        {
            get { return txtDifferentialDiagnosis.Text; }
            private set { txtDifferentialDiagnosis.Text = value; }
        }

        public String Etiology
        {
            get { return txtEtiology.Text; }
            private set { txtEtiology.Text = value; }
        }

        public String LiteratureReference
        {
            get { return txtLiteratureReference.Text; }
            private set { txtLiteratureReference.Text = value; }
        }

        public String TypicalClinicalPresentation
        {
            get { return txtTpclClinicalPresentation.Text; }
            private set { txtTpclClinicalPresentation.Text = value; }
        }

        public String TypicalLabFindings
        {
            get { return txtTcplLabFindings.Text; }
            private set { txtTcplLabFindings.Text = value; }
        }

        public String TypicalImagingFindings
        {
            get { return txtTpclImageFindings.Text; }
            private set { txtTpclImageFindings.Text = value; }
        }

        public String TypicalPathologyFindings
        {
            get { return txtTpclPathologyFindings.Text; }
            private set { txtTpclPathologyFindings.Text = value; }
        }

        public String Difficulty
        {
            get { return cbxDifficulty.Text; }
            private set { cbxDifficulty.SelectedIndex = cbxDifficulty.FindStringExact(value); }
        }

        public String Quality
        {
            get { return cbxQuality.Text; }
            private set { cbxQuality.SelectedIndex = cbxQuality.FindStringExact(value); }
        }

        /// <summary>
        /// Settings XML carried in the map info. For in-progress work it holds the source study
        /// UID, the selected image dictionary and the anonymized first and last names.
        /// </summary>
        public String OptionalSetting { get; private set; }

        /// <summary>
        /// Only captures the study and its data source here. The service interfaces are obtained in
        /// TryShow, and the Load handler's InitDataControls uses _pathologyData whenever the static
        /// caches are still empty.
        /// </summary>
        public TeachingFileDlg(StudyDocumentViewModel study, bool openedFromBrowser)
        {
            InitializeComponent();
            _study  = study;
            _openedFromBrowser = openedFromBrowser;

            _sourceStudyDS = _study.Model.DocumentData.Datasource;
            _sourceStudyDocumentData = _study.Model.DocumentData;
            _isTeachingFile = _sourceStudyDocumentData.IsTeachingFile;

        }

 

        /// <summary>
        /// All three service interfaces come from the source study's data source, so lookups and
        /// saves go to the server that holds the study.
        /// </summary>
        private void InitializeRemoting()
        {
            _teachingFileMap = _study.Model.DocumentData.Datasource.GetMeltavexServiceInterface<ITeachingFileMapData>();
            _pathologyData = _sourceStudyDS.GetMeltavexServiceInterface<IPathologyData>();
            _userData = _sourceStudyDS.GetMeltavexServiceInterface<Security.IUserData>();
        }

        /// <summary>
        /// The order matters: the lists must be bound before InitDlg copies map values into the
        /// combos, and ControlStatusUpdate reads the state that InitDlg sets.
        /// </summary>
        private void TeachingFileDlg_Load(object sender, EventArgs e)
        {          
            InitDataControls();
            InitDlg();
            ControlStatusUpdate();
        }

        /// <summary>
        /// Validation failures keep the dialog open. On success the map info is completed in
        /// memory; OK itself does not call InsertUpdateTeachingFile.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (!ValidateControls())
            {
                return;                
            }

            // if we don't select from one of the free drawn images, we need to generake a target Uid
            if (String.IsNullOrEmpty(TargetStudyUID))
            {
                TargetStudyUID = Meltavex.Libraries.Dicom.DicomDataset.GenerateUID();
            }

            // Must run before ValuesToTeachingFileMapInfo so the refreshed OptionalSetting and the
            // CreateNew state are copied into the map.
            InprogressStatusToTeachingFile();

            // Persists the cleared legacy flag only now, on OK. Cancel can then undo the in-memory
            // change without any server write.
            if (_removeIsTeachingFileFlagFromLegacy)
            {
                _sourceStudyDS.PatientData.UpdateStudy(_sourceStudyDocumentData.StudyInstanceUID, _sourceStudyDocumentData.HasKeyImages, false);
            }
           
            ValuesToTeachingFileMapInfo();            
            // Opened from the browser, the study was loaded just for this dialog, so it is
            // cancelled once the dialog closes.
            if (OpenedFromBrowser)
            {
                _study.Cancel();
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Saves the current entries as an in-progress record, then closes with Cancel, because no
        /// finished teaching file is produced.
        /// </summary>
        private void btnInProgress_Click(object sender, EventArgs e)
        {
            SetToInProgressStatus();
            DialogResult = DialogResult.Cancel;
            Close();      
        }

        /// <summary>
        /// Undoes the in-memory flag change made in TryShow for a legacy recreate. In the
        /// in-progress state it then asks whether to keep or discard the saved work.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            if (_removeIsTeachingFileFlagFromLegacy)
            {
                _sourceStudyDocumentData.IsTeachingFile = true; // restore the document data, since they cancelled out of the dialog
            }

            ClearInprogressStatus();
            
            if (OpenedFromBrowser)
            {
                _study.Cancel();
            }
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Opens the report form without blocking, owned by this dialog. Its title is formatted
        /// with the current user's first and last name, or an empty string when there is no current
        /// user.
        /// </summary>
        private void btnReports_Click(object sender, EventArgs e)
        {
            PatientStudyDocumentData studyInfo = _sourceStudyDocumentData;
            try
            {
                var reportForm = new StudyReportForm(App.Instance.MainForm,
                   App.Instance.Preferences.General.MainFormPreferences);
                string currentUserFirstLast = studyInfo != null && studyInfo.CurrentUser != null
                        ? studyInfo.CurrentUser.ToFirstNameLastNameString() : String.Empty;
                reportForm.Text = string.Format(Strings.R_MainForm0102, currentUserFirstLast);

                reportForm.Show(this);                
                // StudyItem is assigned after Show, converting the document data into the
                // browser's study model for this data source.
                reportForm.StudyItem = studyInfo.ToPatientStudyInfo().ToBrowserStudyModel(studyInfo.Datasource.SourceName);

            }
            catch (Exception ex)
            {
                // Any failure opening the report is reported with the patient's ID instead of
                // being thrown.
                App.Instance.ShowError(studyInfo.Datasource, string.Format(Strings.MainForm0015, studyInfo.Patient.ID),
                 ex: ex);
            }
            
        }

        /// <summary>
        /// The In Progress button is enabled only while the all-images choice is unchecked, since
        /// in-progress records store the selected image list. If the sender is not a RadioButton,
        /// the button stays enabled.
        /// </summary>
        private void rbAllImages_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            btnInProgress.Enabled = radioButton == null || !radioButton.Checked;
        }

        /// <summary>
        /// Fills the anatomic-location list for the chosen organ system and clears its selection. A
        /// location picked earlier must therefore be set after OrganSystem, as
        /// TeachingFileMapInfoToControls does.
        /// </summary>
        private void cbxOrganSystem_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isInitializingDataControls)
            {
                return;
            }

            OrganSystemInfo organSystemInfo = cbxOrganSystem.SelectedItem as OrganSystemInfo;
            if (organSystemInfo == null)
            {
                return;
            }

            List<AnatomicLocationInfo> anatomicInfos;
            // The dictionary keys were seeded with every organ-system name in InitDataControls. A
            // null entry triggers one service call by organ ID, and the result is then cached for
            // later dialogs.
            if ((anatomicInfos = _CachedOrganSystemAnatomical[organSystemInfo.Name]) == null)
            {
                anatomicInfos = _pathologyData.GetAnatomicLocationByOrganSystemID(organSystemInfo.ID);
                _CachedOrganSystemAnatomical[organSystemInfo.Name] = anatomicInfos;
            }

            cbxAnatomicLocation.DataSource = anatomicInfos;
            cbxAnatomicLocation.DisplayMember = "Name";
            cbxAnatomicLocation.SelectedIndex = -1;
        }

        /// <summary>
        /// Returns Cancel without showing the form when the server lacks in-progress support, the
        /// teaching-file service fails, or the user backs out of the legacy sync dialog. Otherwise
        /// it returns the result of ShowDialog.
        /// </summary>
        public DialogResult TryShow(IWin32Window owner)
        {
            if(!_study.Model.DocumentData.Datasource.SupportsFeature(FeatureListEnum.InprogressTeachingFiles))
            {
                MessageBox.Show(Strings.TeachingFileDlg_Non_supported_server_warning, Strings.TeachingFileServerConflictMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.Cancel;
                Close();
                return DialogResult.Cancel;
            }

            _parentForm = owner as Form;            
            
            InitializeRemoting();
            bool serviceNotRunning = false;
            try
            {
                // Looks up a map whose target is this study, so a hit means the open study already
                // is a teaching file and is edited in place.
                CurrentTeachingFileMapInfo =
                    _teachingFileMap.GetTeachingFileMapInfoByTargetStudyUid(_sourceStudyDocumentData.StudyInstanceUID);
            }
            catch (RemotingException)
            {
                serviceNotRunning = true;
            }
            catch(NotSupportedException)
            {
                serviceNotRunning = true;
            }
            catch(Exception ex)
            {
                Default.Error("Teaching File Dialog Exception seen: ", ex);
                serviceNotRunning = true;
            }

            if (serviceNotRunning)
            {
                MessageBox.Show(string.Format(Strings.TeachingFileServicesNotAvailableFormat, _sourceStudyDS.SourceName), Strings.TeachingFileServerConflictMsg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.Cancel;
                Close();
                return DialogResult.Cancel;
            }

            // modify an existing teaching file
            if (CurrentTeachingFileMapInfo != null)
            {
                TeachingFileState = TeachingFileStates.InsertUpdateMap;
                
                return ShowDialog(owner);
            }            

            // A saved in-progress record for this source study replaces the null map info, so its
            // values can be restored.
            bool serverCanDoInProgressWork = _study.Model.DocumentData.Datasource.SupportsFeature(FeatureListEnum.InprogressTeachingFiles);
            if (serverCanDoInProgressWork)
            {
                // Update the Current Teaching File Map
                CurrentTeachingFileMapInfo = _teachingFileMap.GetTeachingFileInfoIfStudyIsInProgress(_sourceStudyDocumentData.StudyInstanceUID);
            }
            
            // Create New Teaching File
            TeachingFileState = TeachingFileStates.CreateNew;
            // In-progress work is not offered from the browser, where the selected-images choice
            // is hidden.
            ServerCanDoInProgressWork = serverCanDoInProgressWork && !_openedFromBrowser;
            if (ServerCanDoInProgressWork)
            {
                // Runs before ShowDialog and so before Load has bound the combos. For new files,
                // InitDlg copies the map info into the controls again afterwards.
                PrepareInProgressStatus(_sourceStudyDocumentData.StudyInstanceUID);
            }

            // Only studies still carrying the legacy flag, with no map found above, reach the sync
            // dialog below.
            if (!_sourceStudyDocumentData.IsTeachingFile)
            {
                return ShowDialog(owner);
            }

            // Existing Teaching file, but not yet in the tfmi table.  Popup a dialog
            // asking them what to do

            TeachingFileSyncDlg tfSyncDlg = new TeachingFileSyncDlg();
            if (tfSyncDlg.ShowDialog(owner) == DialogResult.OK)
            {
                TeachingFileState = tfSyncDlg.TeachingFileState;
                // RemoveFlagOnly clears the flag in memory and on the server at once and never
                // shows this dialog.
                if (tfSyncDlg.TeachingFileState == TeachingFileStates.RemoveFlagOnly)
                {
                    _sourceStudyDocumentData.IsTeachingFile = false;
                    _sourceStudyDS.PatientData.UpdateStudy(_sourceStudyDocumentData.StudyInstanceUID, _sourceStudyDocumentData.HasKeyImages, false);
                    return DialogResult.Cancel;
                }
            }
            else
            {
                return DialogResult.Cancel;
            }

            // Recreate: the flag is cleared only in memory for now. OK persists it and Cancel
            // restores it, and _isTeachingFile is cleared so InitDlg takes the create path.
            if (TeachingFileState == TeachingFileStates.CreateNew)
            {
                _sourceStudyDocumentData.IsTeachingFile = false;
                _removeIsTeachingFileFlagFromLegacy = true;
                _isTeachingFile = false;  // We removed the existing, so we aren't editing a teaching file
                _createNewFromPrevious = true; 
            }
            else if (TeachingFileState == TeachingFileStates.InsertUpdateMap)
            {
                // Update New Teaching File.  Since there isn't a map file (old style teaching)...
                // we want to create a new one.  Only thing that we have to populate here
                // is the targetStudyUid, so that we in fact create a new map.

                var newTeachingFileMapInfo = new TeachingFileMapInfo();
                // A null source UID and this study as target make the save create a map for the
                // already-anonymized study instead of a new copy.
                newTeachingFileMapInfo.SourceStudyUID = null;
                newTeachingFileMapInfo.TargetStudyUID = _sourceStudyDocumentData.StudyInstanceUID;
                newTeachingFileMapInfo.TargetPatientID = _sourceStudyDocumentData.Patient.ID;

                CurrentTeachingFileMapInfo = newTeachingFileMapInfo;                
            }

            return ShowDialog(owner);
        }

        /// <summary>
        /// The parameter is not read; the method acts on CurrentTeachingFileMapInfo as TryShow left
        /// it. With a saved record, it restores the fields and state, and takes the names from the
        /// settings XML, using the default names when a key is missing.
        /// </summary>
        private void PrepareInProgressStatus(string sourceStudyUid)
        {
            if (CurrentTeachingFileMapInfo != null)
            {
                TeachingFileMapInfoToControls(CurrentTeachingFileMapInfo);
                TeachingFileState = TeachingFileStates.InprogressStatus;

                PatientInfoDictionary =
                    TeachingFileMapInfo.GetInProgressPatientInfoFromSettingsXml(OptionalSetting);
                if (PatientInfoDictionary != null)
                {
                    FirstName = PatientInfoDictionary.ContainsKey("FirstName") ? PatientInfoDictionary["FirstName"] : _defaultFirstName;
                    LastName = PatientInfoDictionary.ContainsKey("LastName") ? PatientInfoDictionary["LastName"] : _defaultLastName;
                }
            }
        }

        /// <summary>
        /// Copies each property into CurrentTeachingFileMapInfo, turning empty strings into null.
        /// Editing stamps the Modified fields with the current UTC time and user; creating stamps
        /// CreatedOnDate and CreatedUserName. CurrentTeachingFileMapInfo must be non-null before
        /// calling.
        /// </summary>
        private void ValuesToTeachingFileMapInfo()
        {
             CurrentTeachingFileMapInfo.SourceStudyUID = !String.IsNullOrEmpty(SourceStudyUID) ? SourceStudyUID : null;
             CurrentTeachingFileMapInfo.TargetStudyUID = !String.IsNullOrEmpty(TargetStudyUID) ? TargetStudyUID : null;
             CurrentTeachingFileMapInfo.TargetPatientID = !String.IsNullOrEmpty(TargetPatientID) ? TargetPatientID : null;
             CurrentTeachingFileMapInfo.SourcePatientID = !String.IsNullOrEmpty(SourcePatientID) ? SourcePatientID : null;
             CurrentTeachingFileMapInfo.SourcePatientGroup = !String.IsNullOrEmpty(SourcePatientGroup) ? SourcePatientGroup : null;
             CurrentTeachingFileMapInfo.OrganSystem = !String.IsNullOrEmpty(OrganSystem) ? OrganSystem : null;
             CurrentTeachingFileMapInfo.AnatomicLocation = !String.IsNullOrEmpty(AnatomicLocation) ? AnatomicLocation : null;
             CurrentTeachingFileMapInfo.PathologicCategory = !String.IsNullOrEmpty(PathologicCategory) ? PathologicCategory : null;
             CurrentTeachingFileMapInfo.PathologicEntity = !String.IsNullOrEmpty(PathologicEntity) ? PathologicEntity : null;
             CurrentTeachingFileMapInfo.Report = !String.IsNullOrEmpty(Report) ? Report : null;
             CurrentTeachingFileMapInfo.StudyDescription = !String.IsNullOrEmpty(StudyDescription) ? StudyDescription : null;
             CurrentTeachingFileMapInfo.Notes = !String.IsNullOrEmpty(Notes) ? Notes : null;
             CurrentTeachingFileMapInfo.PathReport = !String.IsNullOrEmpty(PathReport) ? PathReport : null;
             CurrentTeachingFileMapInfo.DifferentialDiagnosis = !String.IsNullOrEmpty(DifferentialDiagnosis) ? DifferentialDiagnosis : null;
             CurrentTeachingFileMapInfo.Etiology = !String.IsNullOrEmpty(Etiology) ? Etiology : null;
             CurrentTeachingFileMapInfo.LiteratureReference = !String.IsNullOrEmpty(LiteratureReference) ? LiteratureReference : null;
             CurrentTeachingFileMapInfo.TypicalClinicalPresentation = !String.IsNullOrEmpty(TypicalClinicalPresentation) ? TypicalClinicalPresentation : null;
             CurrentTeachingFileMapInfo.TypicalLabFindings = !String.IsNullOrEmpty(TypicalLabFindings) ? TypicalLabFindings : null;
             CurrentTeachingFileMapInfo.TypicalImagingFindings = !String.IsNullOrEmpty(TypicalImagingFindings) ? TypicalImagingFindings : null;
             CurrentTeachingFileMapInfo.TypicalPathologyFindings = !String.IsNullOrEmpty(TypicalPathologyFindings) ? TypicalPathologyFindings : null;
             CurrentTeachingFileMapInfo.Difficulty = !String.IsNullOrEmpty(Difficulty) ? Difficulty : null;
             CurrentTeachingFileMapInfo.Quality = !String.IsNullOrEmpty(Quality) ? Quality: null;

            if (_isTeachingFile)
            {
                ModifiedDate = DateTime.UtcNow;
                CurrentTeachingFileMapInfo.ModifiedDate = ModifiedDate;
                CurrentTeachingFileMapInfo.ModifiedUserName = !String.IsNullOrEmpty(ModifiedUserName) ? ModifiedUserName : null;
                CurrentTeachingFileMapInfo.ModifiedFirstName = !String.IsNullOrEmpty(ModifiedFirstName) ? ModifiedFirstName : null;
                CurrentTeachingFileMapInfo.ModifiedLastName = !String.IsNullOrEmpty(ModifiedLastName) ? ModifiedLastName : null;
            }
            else
            {
                CurrentTeachingFileMapInfo.CreatedOnDate = DateTime.UtcNow;
                CurrentTeachingFileMapInfo.CreatedUserName = !String.IsNullOrEmpty(CreatedUserName) ? CreatedUserName : null;
            }

            CurrentTeachingFileMapInfo.OptionalSettings = !String.IsNullOrEmpty(OptionalSetting) ? OptionalSetting: null;

            CurrentTeachingFileMapInfo.AnonymizedFirstName = !String.IsNullOrEmpty(FirstName) ? FirstName : null;
            CurrentTeachingFileMapInfo.AnonymizedLastName = !String.IsNullOrEmpty(LastName) ? LastName : null;
            CurrentTeachingFileMapInfo.CreatedFirstName = !String.IsNullOrEmpty(CreatedFirstName) ? CreatedFirstName : null;
            CurrentTeachingFileMapInfo.CreatedLastName = !String.IsNullOrEmpty(CreatedLastName) ? CreatedLastName : null;
            CurrentTeachingFileMapInfo.IncludeAllImages = IncludeAllImagesFromStudy;
        }

        /// <summary>
        /// Reverse of ValuesToTeachingFileMapInfo for the editable fields, plus CreatedUserName,
        /// CreatedOnDate and OptionalSetting. OrganSystem is set before AnatomicLocation because
        /// selecting an organ system refills and clears the location list. The combos must already
        /// be bound, or the values are not found and the selection stays at -1.
        /// </summary>
        private void TeachingFileMapInfoToControls(TeachingFileMapInfo tfmi)
        {          
            SourceStudyUID = tfmi.SourceStudyUID;
            TargetStudyUID = tfmi.TargetStudyUID;
            TargetPatientID = tfmi.TargetPatientID;
            SourcePatientID = tfmi.SourcePatientID;
            SourcePatientGroup = tfmi.SourcePatientGroup;
            Notes = tfmi.Notes;
            OrganSystem = tfmi.OrganSystem;
            AnatomicLocation = tfmi.AnatomicLocation;
            PathologicCategory = tfmi.PathologicCategory;
            PathologicEntity = tfmi.PathologicEntity;
            StudyDescription = tfmi.StudyDescription;
            Report = tfmi.Report;
            PathReport = tfmi.PathReport;
            DifferentialDiagnosis = tfmi.DifferentialDiagnosis;
            Etiology = tfmi.Etiology;
            LiteratureReference = tfmi.LiteratureReference;
            TypicalClinicalPresentation = tfmi.TypicalClinicalPresentation;
            TypicalImagingFindings = tfmi.TypicalImagingFindings;
            TypicalLabFindings = tfmi.TypicalLabFindings;
            TypicalPathologyFindings = tfmi.TypicalPathologyFindings;
            Quality = tfmi.Quality;
            Difficulty = tfmi.Difficulty;
            CreatedUserName = tfmi.CreatedUserName;
            CreatedOnDate = tfmi.CreatedOnDate;
            OptionalSetting = tfmi.OptionalSettings;
        }

        /// <summary>
        /// The first call in the process fetches every lookup list. Later calls, including from new
        /// dialog instances, reuse the static lists and only rebind them with no selection.
        /// </summary>
        private void InitDataControls()
        {            
            _isInitializingDataControls = true;

            if (_CachedOrganSystemAnatomical == null)
            {
                _CachedOrganSystemAnatomical = new Dictionary<string, List<AnatomicLocationInfo>>();
                _CachedOrganSystemInfos = new List<OrganSystemInfo>(_pathologyData.ReadOrganSystemInfos());

                foreach (OrganSystemInfo organSystemInfo in _CachedOrganSystemInfos)
                {
                    // Add throws ArgumentException if two organ systems share a name, since names
                    // are the cache keys.
                    _CachedOrganSystemAnatomical.Add(organSystemInfo.Name, null);
                }
            }

            cbxOrganSystem.Items.Clear();
            cbxOrganSystem.DataSource = _CachedOrganSystemInfos;
            cbxOrganSystem.DisplayMember = "Name";
			cbxOrganSystem.SelectedIndex = -1;

            if (_CachedCategoryInfos == null)
            {
                _CachedCategoryInfos = new List<PathologicCategoryInfo>();
                _CachedCategoryInfos.AddRange(_pathologyData.ReadPathologicCategoryInfos());
            }
            cbxPathologicCategory.Items.Clear();
            cbxPathologicCategory.DataSource = _CachedCategoryInfos;
            cbxPathologicCategory.DisplayMember = "Name";
            cbxPathologicCategory.SelectedIndex = -1;

            if (_CacheDifficultyInfos == null)
            {
                _CacheDifficultyInfos = new List<DifficultyInfo>();
                _CacheDifficultyInfos.AddRange(_pathologyData.ReadDifficultyInfos());
            }
            cbxDifficulty.Items.Clear();
            cbxDifficulty.DataSource = _CacheDifficultyInfos;
            cbxDifficulty.DisplayMember = "Description";
            cbxDifficulty.SelectedIndex = -1;

            if (_CachedQualityInfos == null)
            {
                _CachedQualityInfos = new List<QualityInfo>();
                _CachedQualityInfos.AddRange(_pathologyData.ReadQualityInfos());
            }
            cbxQuality.Items.Clear();
            cbxQuality.DataSource = _CachedQualityInfos;
            cbxQuality.DisplayMember = "Description";
            cbxQuality.SelectedIndex = -1;

            _isInitializingDataControls = false;
        }
                      
        /// <summary>
        /// Fills the controls either from an existing teaching file (edit) or from the source study
        /// plus any earlier or in-progress record (create), then picks the disclaimer text by
        /// TeachingFileState.
        /// </summary>
        private void InitDlg()
        {
            // if we open from the review browser, the all images radio button is the only choice 
            // until we have a way of persisting free drawn images in strymaster, we have
            // to open with we open from the study window.
            if (_openedFromBrowser)
            {
                rbSelectedImages.Visible = false;
                rbAllImages.Checked = true;
                rbAllImages.Enabled = false;
            }

            // Retrieve patient data
            GetUsersInfo(_sourceStudyDS.UserID);
            if (_isTeachingFile)
            {
                // The creator from GetUsersInfo is written into the map first, so the copy back to
                // the controls keeps it instead of the stored value.
                CurrentTeachingFileMapInfo.CreatedUserName = CreatedUserName;
                TeachingFileMapInfoToControls(CurrentTeachingFileMapInfo);

                FirstName = _sourceStudyDocumentData.Patient.FirstName;
                LastName = _sourceStudyDocumentData.Patient.LastName;
                // For an edit, the report check uses the target study UID read from the map.
                _sourceStudyHasRISReport = _teachingFileMap.SourceStudyHasRISReport(TargetStudyUID);
            }
            else
            {
                // Source fields come from the open study. TargetStudyUID is reset so that OK
                // generates one, unless an in-progress record supplies it later.
                SourcePatientID = _sourceStudyDocumentData.Patient.ID;
                SourcePatientGroup = _sourceStudyDocumentData.Patient.PatientGroup;
                SourceStudyUID = _sourceStudyDocumentData.StudyInstanceUID;
                TargetStudyUID = null;
                StudyDescription = _sourceStudyDocumentData.StudyDescription;
                _sourceStudyHasRISReport = _sourceStudyDocumentData.HasReport;
                
                if (!_openedFromBrowser)
                {
                    DetermineSelectedImages();    
                }
                
                // May replace TargetPatientID with the one from an earlier teaching file of the
                // same source patient.
                GetPossiblePreviouslySavedTeachingFileDataForSamePatient();

                // Null means there is no in-progress record. It then reuses the first map made
                // from this source study, or creates a new one seeded from the values gathered so
                // far.
                if (CurrentTeachingFileMapInfo == null)
                {
                    //existing mapInfo
                    CurrentTeachingFileMapInfo = _teachingFileMap.GetTeachingFileMapInfoBySourceStudyUid(SourceStudyUID).FirstOrDefault();
                    //new Map Info if there is no existing one
                    if (CurrentTeachingFileMapInfo == null)
                    {
                        CurrentTeachingFileMapInfo = new TeachingFileMapInfo();

                        // if there is an issue/edit existing teaching file, whatever we have in the map info file won't be likely in the anonymous file, so that we generate a new target patient
                        // for each newly checked study.
                        ValuesToTeachingFileMapInfo();
                    }
                    // if in progress case , we use the existing entry, otherwise, it will be reset to zero.
                    CurrentTeachingFileMapInfo.ID = 0;
                    // ID 0 and an empty target UID make the save create a new record rather than
                    // update the found one. Difficulty and Quality start blank for the new file.
                    CurrentTeachingFileMapInfo.TargetStudyUID = string.Empty;
                    CurrentTeachingFileMapInfo.Difficulty = string.Empty;
                    CurrentTeachingFileMapInfo.Quality = string.Empty;

                    // there is no existing teaching file dataset for this source patient, so that we generate a target patient id that will be used to create a
                    // anon patient.
                    if (String.IsNullOrEmpty(TargetPatientID))
                    {
                        TargetPatientID = AnonymizerTools.TeachingFileUniquePatientID();
                        CurrentTeachingFileMapInfo.TargetPatientID = TargetPatientID;
                    }
                }

                TeachingFileMapInfoToControls(CurrentTeachingFileMapInfo);

                if (!_openedFromBrowser)
                {
                    // Only when opened from a LightBox viewer is its teaching-image form shown
                    // alongside the dialog.
                    if (_parentForm is LightBox lightBox)
                    {
                        lightBox.ShowTeachingStudyImageForm();
                    }
                }
            }

            if (TeachingFileState == TeachingFileStates.CreateNew || TeachingFileState == TeachingFileStates.InprogressStatus)
            {
                lblDisclaimer.Text = Strings.CreateTeachingFileDisclaimer;
            }
            else if (TeachingFileState == TeachingFileStates.InsertUpdateMap)
            {
                lblDisclaimer.Text = Strings.EditTeachingFileDisclaimer;
            }
        }

        /// <summary>
        /// Reads the image count only; called only when not opened from the browser, so the count
        /// otherwise stays 0.
        /// </summary>
        private void DetermineSelectedImages()
        {           
            SelectedTeachingImagesCount = _study.TeachingStudy.ImageCount;
        }

        /// <summary>
        /// All teaching files from one source patient share one anonymized target patient. The
        /// first earlier map for the same patient group and ID supplies the target patient ID. The
        /// names come from that target patient, else from the map's settings XML, else "Anonymous"
        /// "Patient".
        /// </summary>
        private void GetPossiblePreviouslySavedTeachingFileDataForSamePatient()
        {
            TeachingFileMapInfo previousTFMI = _teachingFileMap.GetFirstTeachingFileMapInfoBySourcePatient(new PatientIdentifier()
                { PatientGroup = SourcePatientGroup, PatientID = SourcePatientID });

            if (previousTFMI != null)
            {
                PatientInfo info = _teachingFileMap.GetTeachingFilePatientInfoByTargetPatientId(previousTFMI.TargetPatientID);
                if (info != null)
                {
                    FirstName = info.FirstName;
                    LastName = info.LastName;
                }
                else
                {
                    var patientInfoDict = TeachingFileMapInfo.GetInProgressPatientInfoFromSettingsXml(previousTFMI.OptionalSettings);
                    if (patientInfoDict != null)
                    {
                        FirstName = patientInfoDict.ContainsKey("FirstName") ? patientInfoDict["FirstName"] : _defaultFirstName;
                        LastName = patientInfoDict.ContainsKey("LastName") ? patientInfoDict["LastName"] : _defaultLastName;
                    }
                    else
                    {
                        FirstName = _defaultFirstName;
                        LastName = _defaultLastName;
                    }
                }

                _isFromExistingPatient = true;
                TargetPatientID = previousTFMI.TargetPatientID;
            }
            else
            {
                FirstName = _defaultFirstName;
                LastName = _defaultLastName;
                _isFromExistingPatient = false;
            }
        }

        /// <summary>
        /// Saves the current entries as an in-progress record and marks the source study as a study
        /// of interest, on the server and in the document data. The settings XML carries the
        /// selected images and names so they can be restored next time.
        /// </summary>
        private void SetToInProgressStatus()
        {
            var patientInfoDict = new Dictionary<string,string> {{"FirstName", FirstName}, {"LastName", LastName}};
            OptionalSetting  = TeachingFileMapInfo.GenerateInProgressSettingXmlFromInfo(SourceStudyUID, _study.TeachingStudy.ImageDictionary, patientInfoDict);
            TeachingFileState = TeachingFileStates.InprogressStatus;
            ValuesToTeachingFileMapInfo();

            // don't use the existing ID if ... we were changing an existing teaching file to an userdefined teaching file or an inprogress...
            // we need to set id to 0 so that we can create a new entry ,otherwise, it will update the existing teaching file record.
            if (!String.IsNullOrEmpty(CurrentTeachingFileMapInfo.SourceStudyUID) && !String.IsNullOrEmpty(CurrentTeachingFileMapInfo.TargetStudyUID))
            {
                CurrentTeachingFileMapInfo.ID = 0;
            } 
            // A null target UID is what distinguishes the in-progress record: no target study
            // exists yet.
            CurrentTeachingFileMapInfo.TargetStudyUID = null;
            _teachingFileMap.InsertUpdateTeachingFile(CurrentTeachingFileMapInfo);
            SetStudyOfInterestFlag(true);
        }

        /// <summary>
        /// Only acts in the in-progress state with in-progress support. Answering No deletes the
        /// in-progress record and clears the study-of-interest flag; answering Yes saves the
        /// current entries as in-progress again.
        /// </summary>
        private void ClearInprogressStatus()
        {
            if (ServerCanDoInProgressWork && TeachingFileState == TeachingFileStates.InprogressStatus)
            {
                if (MessageBox.Show(this, Strings.TeachingFileDlg_ClearInprogressStatus_Message,
                    Strings.TeachingFileDlg_In_Progress_Caption, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Asterisk) == DialogResult.No)
                {
                    _teachingFileMap.ClearTeachingFileMapInfoIfInProgress(SourceStudyUID);
                    SetStudyOfInterestFlag(false);
                }
                else
                {
                    SetToInProgressStatus();   
                }
            }
        }

        /// <summary>
        /// On OK, refreshes OptionalSetting from the selected images when there are any, and stamps
        /// CreatedOnDate. If the dialog was in progress, it clears the study-of-interest flag and
        /// moves to CreateNew, so the map is then filled as a new file.
        /// </summary>
        private void InprogressStatusToTeachingFile()
        {
            if (_study.TeachingStudy.ImageCount > 0)
            {
                var patientInfoDict = new Dictionary<string,string> {{"FirstName", FirstName}, {"LastName", LastName}};
                OptionalSetting = TeachingFileMapInfo.GenerateInProgressSettingXmlFromInfo(SourceStudyUID, _study.TeachingStudy.ImageDictionary, patientInfoDict);
            }
            CreatedOnDate = DateTime.UtcNow;
            if (TeachingFileState == TeachingFileStates.InprogressStatus)
            {
                SetStudyOfInterestFlag(false);
                TeachingFileState = TeachingFileStates.CreateNew;
            }
        }

        /// <summary>
        /// Writes the flag for SourceStudyUID to the server and mirrors it in the open document
        /// data, keeping both in step.
        /// </summary>
        private void SetStudyOfInterestFlag(bool state)
        {
            _sourceStudyDS.PatientData.UpdateStudyFlags(SourceStudyUID, 
                new StudyFlagsInfo()
                    {
                        IsStudyOfInterest = state
                    }
                );
            _sourceStudyDocumentData.IsStudyOfInterest = state;
        }

        /// <summary>
        /// Runs after InitDlg, so the user names, image count and RIS-report flag are already
        /// known. Edit mode hides the image choice and name editing and shows Difficulty and
        /// Quality; create mode does the reverse.
        /// </summary>
        private void ControlStatusUpdate()
        {
            lblInformation.Text = string.Format("{0}", _study.ToString());
            lblCreatedBy.Text = !String.IsNullOrEmpty(CreatedUserName) ? String.Format("{0} ({1})", CreatedUserName, CreatedFullName) : "Unknown";
            // The caption from resources is used as a format string, so with 12 selected images a
            // "{0}" in it becomes "12". Since the placeholder is consumed, this only works once
            // per dialog.
            rbSelectedImages.Text = String.Format(rbSelectedImages.Text, SelectedTeachingImagesCount);
            btnReports.Enabled = _sourceStudyHasRISReport;
            
            if(_isTeachingFile)
            {
                lblModifiedUserName.Visible = true;
                lblModifiedBy.Visible = true;
                lblModifiedBy.Text = !String.IsNullOrEmpty(ModifiedUserName) ? String.Format("{0} ({1})", ModifiedUserName, ModifiedFullName) : "Unknown";
                lblPatientIDInfo.Text = Strings.TeachingFileDlgPatientID;
                groupBoxInfo.Text = Strings.TeachingFileDlgEditTeachingFile;                      
                rbAllImages.Visible = false;
                rbSelectedImages.Visible = false;
                txtFirstName.Enabled = false;
                txtLastName.Enabled = false;

                lblDifficulty.Visible = true;
                cbxDifficulty.Visible = true;
                lblQuality.Visible = true;
                cbxQuality.Visible = true;

                btnInProgress.Visible = false;
            }
            else
            {
                lblModifiedUserName.Visible = false;
                lblModifiedBy.Visible = false;

                groupBoxInfo.Text = Strings.TeachingFileDlgCreateNewTeachingFile;
                lblDifficulty.Visible = false;
                cbxDifficulty.Visible = false;
                lblQuality.Visible = false;
                cbxQuality.Visible = false;
                
                btnInProgress.Visible = ServerCanDoInProgressWork;

                // A recreated legacy file cannot use selected images, so all images is forced, as
                // for browser-opened dialogs.
                if (_createNewFromPrevious)
                {
                    rbSelectedImages.Visible = false;
                    rbAllImages.Checked = true;
                    rbAllImages.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Without the user service, every name property stays unset. Editing takes the creator
        /// from the study's radiologist and the modifier from the given user; creating makes the
        /// given user the creator. An unknown user gives empty strings.
        /// </summary>
        private void GetUsersInfo(int userId)
        {
            if(_userData==null)
                return;

            var current = _userData.GetUser(userId);

            if (_isTeachingFile)
            {
                CreatedUserName = _sourceStudyDocumentData.Radiologist.UserName;
                CreatedFirstName = _sourceStudyDocumentData.Radiologist.FirstName;
                CreatedLastName = _sourceStudyDocumentData.Radiologist.LastName;
                CreatedFullName = _sourceStudyDocumentData.Radiologist.ToLastNameFirstNameString();

                ModifiedUserName = current != null ? current.UserName : string.Empty;
                ModifiedFirstName = current != null ? current.FirstName : string.Empty;
                ModifiedLastName = current != null ? current.LastName : string.Empty;
                ModifiedFullName = current != null ? ToLastNameFirstNameString(current) : string.Empty;

            }
            else
            {
                CreatedUserName = current != null ? current.UserName : string.Empty;
                CreatedFirstName = current != null ? current.FirstName : string.Empty;
                CreatedLastName = current != null ? current.LastName : string.Empty;
                CreatedFullName =  current != null ? ToLastNameFirstNameString(current) : string.Empty;

            }
        }

        /// <summary>
        /// Last name, comma, first name; for example "B" and "A" give "B, A". With no last name the
        /// comma is dropped, so only "A" is returned.
        /// </summary>
        private string ToLastNameFirstNameString(Security.UserInfo user)
        {
            var comma = string.IsNullOrEmpty(user.LastName) ? string.Empty : ", ";
            return string.Format("{0}{1}{2}", user.LastName, comma, user.FirstName);
        }

        /// <summary>
        /// Collects one message line for each empty required field (organ system, anatomic
        /// location, pathologic category, pathologic entity, study description) and shows them
        /// together. It returns false if any is missing.
        /// </summary>
        private bool ValidateControls()
        {
            var message = new StringBuilder();

            if (string.IsNullOrEmpty(cbxOrganSystem.Text))
            {
                message.AppendLine(Strings.TeachingFileDlgMissingOrganSystem);
            }
            if (String.IsNullOrEmpty(cbxAnatomicLocation.Text))
            {
                message.AppendLine(Strings.TeachingFileDlgMissingAnatomicLocation);
            }
            if (String.IsNullOrEmpty(cbxPathologicCategory.Text))
            {
                message.AppendLine(Strings.TeachingFileDlgMissingPathologicCategory);
            }
            if (String.IsNullOrEmpty(txtPathologicEntity.Text))
            {
                message.AppendLine(Strings.TeachingFileDlgMissingPathologicEntity);
            }
            if (String.IsNullOrEmpty(txtStudyDescription.Text))
            {
                message.AppendLine(Strings.TeachingFileDlgMissingStudyDescription);
            }

            if (message.Length > 0)
            {
                MessageBox.Show(this, message.ToString(), Strings.TeachingFileDlgMissingRequiredFields, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }           
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Wires the Load, Click, CheckedChanged and SelectedIndexChanged handlers used above. The
        /// cancel button is the form's CancelButton, so Escape also runs cancelButton_Click.
        /// ControlBox is off, so there is no title-bar close box.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TeachingFileDlg));
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.lblDisclaimer = new System.Windows.Forms.Label();
            this.btnInProgress = new System.Windows.Forms.Button();
            this.lblInformation = new System.Windows.Forms.Label();
            this.groupBoxInfo = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtNotes = new System.Windows.Forms.TextBox();
            this.rbSelectedImages = new System.Windows.Forms.RadioButton();
            this.rbAllImages = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.txtStudyDescription = new System.Windows.Forms.TextBox();
            this.lblPatientIDInfo = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.txtFirstName = new System.Windows.Forms.TextBox();
            this.txtLastName = new System.Windows.Forms.TextBox();
            this.gbTeachingFilesInfo = new System.Windows.Forms.GroupBox();
            this.txtPatientID = new System.Windows.Forms.TextBox();
            this.lblCreatedUserName = new System.Windows.Forms.Label();
            this.lblModifiedUserName = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblCreatedBy = new System.Windows.Forms.Label();
            this.lblModifiedBy = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.txtReport = new System.Windows.Forms.TextBox();
            this.btnReports = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.pathologyTab = new System.Windows.Forms.TabPage();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtPathologicEntity = new System.Windows.Forms.TextBox();
            this.cbxPathologicCategory = new System.Windows.Forms.ComboBox();
            this.cbxAnatomicLocation = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.cbxOrganSystem = new System.Windows.Forms.ComboBox();
            this.advancedTab = new System.Windows.Forms.TabPage();
            this.txtTpclPathologyFindings = new System.Windows.Forms.TextBox();
            this.txtTcplLabFindings = new System.Windows.Forms.TextBox();
            this.txtTpclImageFindings = new System.Windows.Forms.TextBox();
            this.txtTpclClinicalPresentation = new System.Windows.Forms.TextBox();
            this.txtLiteratureReference = new System.Windows.Forms.TextBox();
            this.txtEtiology = new System.Windows.Forms.TextBox();
            this.txtDifferentialDiagnosis = new System.Windows.Forms.TextBox();
            this.txtPathReport = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.lblDifficulty = new System.Windows.Forms.Label();
            this.lblQuality = new System.Windows.Forms.Label();
            this.cbxDifficulty = new System.Windows.Forms.ComboBox();
            this.cbxQuality = new System.Windows.Forms.ComboBox();
            this.label22 = new System.Windows.Forms.Label();
            this.buttonPanel.SuspendLayout();
            this.groupBoxInfo.SuspendLayout();
            this.gbTeachingFilesInfo.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.pathologyTab.SuspendLayout();
            this.advancedTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonPanel
            // 
            resources.ApplyResources(this.buttonPanel, "buttonPanel");
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Controls.Add(this.okButton);
            this.buttonPanel.Controls.Add(this.lblDisclaimer);
            this.buttonPanel.Name = "buttonPanel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // lblDisclaimer
            // 
            resources.ApplyResources(this.lblDisclaimer, "lblDisclaimer");
            this.lblDisclaimer.ForeColor = System.Drawing.Color.Red;
            this.lblDisclaimer.Name = "lblDisclaimer";
            // 
            // btnInProgress
            // 
            resources.ApplyResources(this.btnInProgress, "btnInProgress");
            this.btnInProgress.Name = "btnInProgress";
            this.btnInProgress.UseVisualStyleBackColor = true;
            this.btnInProgress.Click += new System.EventHandler(this.btnInProgress_Click);
            // 
            // lblInformation
            // 
            resources.ApplyResources(this.lblInformation, "lblInformation");
            this.lblInformation.Name = "lblInformation";
            // 
            // groupBoxInfo
            // 
            this.groupBoxInfo.Controls.Add(this.lblInformation);
            resources.ApplyResources(this.groupBoxInfo, "groupBoxInfo");
            this.groupBoxInfo.Name = "groupBoxInfo";
            this.groupBoxInfo.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtNotes
            // 
            this.txtNotes.AcceptsReturn = true;
            this.txtNotes.CausesValidation = false;
            resources.ApplyResources(this.txtNotes, "txtNotes");
            this.txtNotes.Name = "txtNotes";
            // 
            // rbSelectedImages
            // 
            resources.ApplyResources(this.rbSelectedImages, "rbSelectedImages");
            this.rbSelectedImages.CausesValidation = false;
            this.rbSelectedImages.Checked = true;
            this.rbSelectedImages.Name = "rbSelectedImages";
            this.rbSelectedImages.TabStop = true;
            this.rbSelectedImages.UseVisualStyleBackColor = true;
            // 
            // rbAllImages
            // 
            resources.ApplyResources(this.rbAllImages, "rbAllImages");
            this.rbAllImages.CausesValidation = false;
            this.rbAllImages.Name = "rbAllImages";
            this.rbAllImages.UseVisualStyleBackColor = true;
            this.rbAllImages.CheckedChanged += new System.EventHandler(this.rbAllImages_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // txtStudyDescription
            // 
            this.txtStudyDescription.CausesValidation = false;
            resources.ApplyResources(this.txtStudyDescription, "txtStudyDescription");
            this.txtStudyDescription.Name = "txtStudyDescription";
            // 
            // lblPatientIDInfo
            // 
            resources.ApplyResources(this.lblPatientIDInfo, "lblPatientIDInfo");
            this.lblPatientIDInfo.Name = "lblPatientIDInfo";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // txtFirstName
            // 
            resources.ApplyResources(this.txtFirstName, "txtFirstName");
            this.txtFirstName.Name = "txtFirstName";
            // 
            // txtLastName
            // 
            this.txtLastName.CausesValidation = false;
            resources.ApplyResources(this.txtLastName, "txtLastName");
            this.txtLastName.Name = "txtLastName";
            // 
            // gbTeachingFilesInfo
            // 
            this.gbTeachingFilesInfo.Controls.Add(this.txtPatientID);
            this.gbTeachingFilesInfo.Controls.Add(this.txtLastName);
            this.gbTeachingFilesInfo.Controls.Add(this.lblPatientIDInfo);
            this.gbTeachingFilesInfo.Controls.Add(this.label6);
            this.gbTeachingFilesInfo.Controls.Add(this.txtFirstName);
            this.gbTeachingFilesInfo.Controls.Add(this.label7);
            resources.ApplyResources(this.gbTeachingFilesInfo, "gbTeachingFilesInfo");
            this.gbTeachingFilesInfo.Name = "gbTeachingFilesInfo";
            this.gbTeachingFilesInfo.TabStop = false;
            // 
            // txtPatientID
            // 
            resources.ApplyResources(this.txtPatientID, "txtPatientID");
            this.txtPatientID.Name = "txtPatientID";
            this.txtPatientID.ReadOnly = true;
            // 
            // lblCreatedUserName
            // 
            resources.ApplyResources(this.lblCreatedUserName, "lblCreatedUserName");
            this.lblCreatedUserName.Name = "lblCreatedUserName";
            // 
            // lblModifiedUserName
            // 
            resources.ApplyResources(this.lblModifiedUserName, "lblModifiedUserName");
            this.lblModifiedUserName.Name = "lblModifiedUserName";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.Color.Red;
            this.label3.Name = "label3";
            // 
            // lblCreatedBy
            // 
            resources.ApplyResources(this.lblCreatedBy, "lblCreatedBy");
            this.lblCreatedBy.Name = "lblCreatedBy";
            // 
            // lblModifiedBy
            // 
            resources.ApplyResources(this.lblModifiedBy, "lblModifiedBy");
            this.lblModifiedBy.Name = "lblModifiedBy";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // txtReport
            // 
            this.txtReport.AcceptsReturn = true;
            resources.ApplyResources(this.txtReport, "txtReport");
            this.txtReport.Name = "txtReport";
            // 
            // btnReports
            // 
            resources.ApplyResources(this.btnReports, "btnReports");
            this.btnReports.Name = "btnReports";
            this.btnReports.UseVisualStyleBackColor = true;
            this.btnReports.Click += new System.EventHandler(this.btnReports_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.pathologyTab);
            this.tabControl.Controls.Add(this.advancedTab);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // pathologyTab
            // 
            this.pathologyTab.Controls.Add(this.label22);
            this.pathologyTab.Controls.Add(this.label13);
            this.pathologyTab.Controls.Add(this.label12);
            this.pathologyTab.Controls.Add(this.label1);
            this.pathologyTab.Controls.Add(this.txtPathologicEntity);
            this.pathologyTab.Controls.Add(this.cbxPathologicCategory);
            this.pathologyTab.Controls.Add(this.txtReport);
            this.pathologyTab.Controls.Add(this.label4);
            this.pathologyTab.Controls.Add(this.label3);
            this.pathologyTab.Controls.Add(this.cbxAnatomicLocation);
            this.pathologyTab.Controls.Add(this.label11);
            this.pathologyTab.Controls.Add(this.label10);
            this.pathologyTab.Controls.Add(this.label9);
            this.pathologyTab.Controls.Add(this.label8);
            this.pathologyTab.Controls.Add(this.txtStudyDescription);
            this.pathologyTab.Controls.Add(this.label5);
            this.pathologyTab.Controls.Add(this.txtNotes);
            this.pathologyTab.Controls.Add(this.label2);
            this.pathologyTab.Controls.Add(this.cbxOrganSystem);
            resources.ApplyResources(this.pathologyTab, "pathologyTab");
            this.pathologyTab.Name = "pathologyTab";
            this.pathologyTab.UseVisualStyleBackColor = true;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.ForeColor = System.Drawing.Color.Red;
            this.label13.Name = "label13";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.ForeColor = System.Drawing.Color.Red;
            this.label12.Name = "label12";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Name = "label1";
            // 
            // txtPathologicEntity
            // 
            resources.ApplyResources(this.txtPathologicEntity, "txtPathologicEntity");
            this.txtPathologicEntity.Name = "txtPathologicEntity";
            // 
            // cbxPathologicCategory
            // 
            this.cbxPathologicCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxPathologicCategory.FormattingEnabled = true;
            resources.ApplyResources(this.cbxPathologicCategory, "cbxPathologicCategory");
            this.cbxPathologicCategory.Name = "cbxPathologicCategory";
            this.cbxPathologicCategory.Sorted = true;
            // 
            // cbxAnatomicLocation
            // 
            this.cbxAnatomicLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxAnatomicLocation.FormattingEnabled = true;
            resources.ApplyResources(this.cbxAnatomicLocation, "cbxAnatomicLocation");
            this.cbxAnatomicLocation.Name = "cbxAnatomicLocation";
            this.cbxAnatomicLocation.Sorted = true;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // cbxOrganSystem
            // 
            this.cbxOrganSystem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxOrganSystem.FormattingEnabled = true;
            resources.ApplyResources(this.cbxOrganSystem, "cbxOrganSystem");
            this.cbxOrganSystem.Name = "cbxOrganSystem";
            this.cbxOrganSystem.Sorted = true;
            this.cbxOrganSystem.SelectedIndexChanged += new System.EventHandler(this.cbxOrganSystem_SelectedIndexChanged);
            // 
            // advancedTab
            // 
            this.advancedTab.Controls.Add(this.txtTpclPathologyFindings);
            this.advancedTab.Controls.Add(this.txtTcplLabFindings);
            this.advancedTab.Controls.Add(this.txtTpclImageFindings);
            this.advancedTab.Controls.Add(this.txtTpclClinicalPresentation);
            this.advancedTab.Controls.Add(this.txtLiteratureReference);
            this.advancedTab.Controls.Add(this.txtEtiology);
            this.advancedTab.Controls.Add(this.txtDifferentialDiagnosis);
            this.advancedTab.Controls.Add(this.txtPathReport);
            this.advancedTab.Controls.Add(this.label21);
            this.advancedTab.Controls.Add(this.label20);
            this.advancedTab.Controls.Add(this.label19);
            this.advancedTab.Controls.Add(this.label18);
            this.advancedTab.Controls.Add(this.label17);
            this.advancedTab.Controls.Add(this.label16);
            this.advancedTab.Controls.Add(this.label15);
            this.advancedTab.Controls.Add(this.label14);
            resources.ApplyResources(this.advancedTab, "advancedTab");
            this.advancedTab.Name = "advancedTab";
            this.advancedTab.UseVisualStyleBackColor = true;
            // 
            // txtTpclPathologyFindings
            // 
            this.txtTpclPathologyFindings.AcceptsReturn = true;
            resources.ApplyResources(this.txtTpclPathologyFindings, "txtTpclPathologyFindings");
            this.txtTpclPathologyFindings.Name = "txtTpclPathologyFindings";
            // 
            // txtTcplLabFindings
            // 
            this.txtTcplLabFindings.AcceptsReturn = true;
            resources.ApplyResources(this.txtTcplLabFindings, "txtTcplLabFindings");
            this.txtTcplLabFindings.Name = "txtTcplLabFindings";
            // 
            // txtTpclImageFindings
            // 
            this.txtTpclImageFindings.AcceptsReturn = true;
            resources.ApplyResources(this.txtTpclImageFindings, "txtTpclImageFindings");
            this.txtTpclImageFindings.Name = "txtTpclImageFindings";
            // 
            // txtTpclClinicalPresentation
            // 
            this.txtTpclClinicalPresentation.AcceptsReturn = true;
            resources.ApplyResources(this.txtTpclClinicalPresentation, "txtTpclClinicalPresentation");
            this.txtTpclClinicalPresentation.Name = "txtTpclClinicalPresentation";
            // 
            // txtLiteratureReference
            // 
            this.txtLiteratureReference.AcceptsReturn = true;
            resources.ApplyResources(this.txtLiteratureReference, "txtLiteratureReference");
            this.txtLiteratureReference.Name = "txtLiteratureReference";
            // 
            // txtEtiology
            // 
            this.txtEtiology.AcceptsReturn = true;
            resources.ApplyResources(this.txtEtiology, "txtEtiology");
            this.txtEtiology.Name = "txtEtiology";
            // 
            // txtDifferentialDiagnosis
            // 
            this.txtDifferentialDiagnosis.AcceptsReturn = true;
            resources.ApplyResources(this.txtDifferentialDiagnosis, "txtDifferentialDiagnosis");
            this.txtDifferentialDiagnosis.Name = "txtDifferentialDiagnosis";
            // 
            // txtPathReport
            // 
            this.txtPathReport.AcceptsReturn = true;
            resources.ApplyResources(this.txtPathReport, "txtPathReport");
            this.txtPathReport.Name = "txtPathReport";
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // lblDifficulty
            // 
            resources.ApplyResources(this.lblDifficulty, "lblDifficulty");
            this.lblDifficulty.Name = "lblDifficulty";
            // 
            // lblQuality
            // 
            resources.ApplyResources(this.lblQuality, "lblQuality");
            this.lblQuality.Name = "lblQuality";
            // 
            // cbxDifficulty
            // 
            this.cbxDifficulty.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxDifficulty.FormattingEnabled = true;
            resources.ApplyResources(this.cbxDifficulty, "cbxDifficulty");
            this.cbxDifficulty.Name = "cbxDifficulty";
            // 
            // cbxQuality
            // 
            this.cbxQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxQuality.FormattingEnabled = true;
            resources.ApplyResources(this.cbxQuality, "cbxQuality");
            this.cbxQuality.Name = "cbxQuality";
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.ForeColor = System.Drawing.Color.Red;
            this.label22.Name = "label22";
            // 
            // TeachingFileDlg
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.ControlBox = false;
            this.Controls.Add(this.btnInProgress);
            this.Controls.Add(this.cbxQuality);
            this.Controls.Add(this.cbxDifficulty);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.btnReports);
            this.Controls.Add(this.lblModifiedBy);
            this.Controls.Add(this.lblCreatedBy);
            this.Controls.Add(this.lblModifiedUserName);
            this.Controls.Add(this.gbTeachingFilesInfo);
            this.Controls.Add(this.lblCreatedUserName);
            this.Controls.Add(this.rbAllImages);
            this.Controls.Add(this.lblQuality);
            this.Controls.Add(this.rbSelectedImages);
            this.Controls.Add(this.lblDifficulty);
            this.Controls.Add(this.groupBoxInfo);
            this.Controls.Add(this.buttonPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "TeachingFileDlg";
            this.Load += new System.EventHandler(this.TeachingFileDlg_Load);
            this.buttonPanel.ResumeLayout(false);
            this.groupBoxInfo.ResumeLayout(false);
            this.groupBoxInfo.PerformLayout();
            this.gbTeachingFilesInfo.ResumeLayout(false);
            this.gbTeachingFilesInfo.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.pathologyTab.ResumeLayout(false);
            this.pathologyTab.PerformLayout();
            this.advancedTab.ResumeLayout(false);
            this.advancedTab.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }


}
