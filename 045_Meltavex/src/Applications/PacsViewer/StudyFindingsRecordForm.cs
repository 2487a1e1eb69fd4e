/*
 * A modal child window that records the critical findings of one study and the physicians notified
 * about them, then stores both through the site data service. On load it fills a read-only list
 * with the study's deduplicated critical findings and resizes the form to fit them. The add, edit
 * and remove handlers keep a working notification list and a pool of physicians fetched once from
 * the integration service, and pass both by reference to AddNotificationForm. On store, the
 * selected notifications are filtered, one findings record is inserted, and one notification
 * method row is written for each method of each selected recipient against that record's id. Size
 * and location go into dialog preferences whenever the window is resized or closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Instrumentation;
using Meltavex.Pacs.ViewerDicomImaging;

using Meltavex.PACS.Services;
using Meltavex.Integration.RIS;
using Meltavex.Applications.PacsViewer.Resources;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
    public class StudyFindingsRecordForm : ViewerChildWindow
    {
        /// <summary>
        /// Collects the checked or listed findings and the filtered notifications during OnStore;
        /// it is created once per form, so its Findings list keeps earlier entries if Store runs
        /// more than once.
        /// </summary>
        StudyFindingsRecord _studyFindingRecord = new StudyFindingsRecord();
        DialogPreferences _preferences;
        LightBox _lightBox;
        StudyDocumentViewModel _study;
        /// <summary>
        /// Working notification list shared by reference with AddNotificationForm; OnStore keeps
        /// only its entries whose Selected flag is set.
        /// </summary>
        private List<FindingsNotification> _editedNotifications = new List<FindingsNotification>();
        /// <summary>
        /// Untouched entries built from the fetched physicians; OnRemoveNotification copies from
        /// here to put a recipient back into its fetched state.
        /// </summary>
        private List<FindingsNotification> _notificationPool = new List<FindingsNotification>();
        /// <summary>
        /// Set by GetPhysiciansByOrder on a pool thread and read afterward on the UI thread; it
        /// stays null if the fetch fails.
        /// </summary>
        private List<Physician> _refPhysicians;
        
        
        public StudyFindingsRecordForm(LightBox lightBox, StudyDocumentViewModel study, IDialogPreferenceProvider prefProvider)
            : base(lightBox, prefProvider)
        {
            _study = study;
            _lightBox = lightBox;
            _preferences = prefProvider.GetPreferences(this);
            InitializeComponent();

            // Scaling is done by hand while AutoScaleMode is None, so the framework does not scale
            // the form a second time. The mode is restored to Inherit afterward.
            // The design dimensions are read before the mode changes: Mono clears them on any change of AutoScaleMode.
            var designSize = AutoScaleDimensions;
            AutoScaleMode = AutoScaleMode.None;
            if (!DesignMode)
            {
                // Scaling runs only when the design dimensions differ from the base size. For
                // example, a design width of 8 against a base width of 6 gives a factor of about
                // 1.33 on each axis.
                if (designSize.Width != AutoScaleBaseSize.Width)
                {
                    var scaleFactor = new SizeF(designSize.Width / AutoScaleBaseSize.Width, designSize.Height / AutoScaleBaseSize.Height);
                    Scale(scaleFactor);
                    AutoScaleBaseSize = designSize.ToSize();
                }
            }
            AutoScaleMode = AutoScaleMode.Inherit;

            // Leaves 24 pixels beside the finding column, so one visible column fills the list
            // without a horizontal scrollbar.
            _findingColumnHeader.Width = _lvCriticalFindings.Width - 24;
            _lvCriticalFindings.SetColumnVisibility(_lvCriticalFindings.Columns[1], false, 100);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (null != _study)
            {
                tbPatientStudy.Text = _study.Name;
                // The findings list is enabled only when at least one finding was added;
                // FillCriticalFindingsList disables it first.
                _lvCriticalFindings.Enabled = FillCriticalFindingsList();
            }
            // Notification state is cleared on every load, so a reopened window starts with no
            // recipients.
            _lvPhysicianNotifications.Items.Clear();
            _editedNotifications.Clear();
            _notificationPool.Clear();
            // Store needs at least one recipient or one finding.
            btnStore.Enabled = _lvPhysicianNotifications.Items.Count > 0 || _lvCriticalFindings.Items.Count > 0;
        }

        private void OnFindingColumn_Clicked(object sender, ColumnClickEventArgs e)
        {
            _lvCriticalFindings.Sortable = true;
            _lvCriticalFindings.Sort();
        }

        /// <summary>
        /// Runs on the Store button, whose DialogResult is OK, so the form closes unless
        /// DialogResult is set back to None.
        /// </summary>
        private void OnStore(object sender, EventArgs e)
        {
            DialogResult result;

            result = MessageBox.Show(Strings.CriticalFindings014, Strings.CriticalFindings002, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (DialogResult.No == result)
            {
                // Setting None keeps the dialog open after the user declines the confirmation.
                DialogResult = DialogResult.None;
                return;
            }
            // Rebuilds each selected notification's method dictionary from its own entries, then
            // keeps only the selected notifications.
            List<FindingsNotification> filteredList = new List<FindingsNotification>();
            foreach (FindingsNotification phys in _editedNotifications)
            {
                Dictionary<NotificationType, string> methodsUsed = new Dictionary<NotificationType, string>();
                if (phys.Selected)
                {
                    foreach (NotificationType key in phys.NotificationMethods.Keys)
                    {
                        string notifyaddress = "";
                        if (phys.NotificationMethods.TryGetValue(key, out notifyaddress))
                        {
                            methodsUsed.Add(key, notifyaddress);
                        }
                    }
                    phys.NotificationMethods = methodsUsed;
                    filteredList.Add(phys);
                }
            }
            _studyFindingRecord.Notifications = filteredList.ToArray();

            foreach (ListViewItem item in _lvCriticalFindings.Items)
            {
                // FillCriticalFindingsList turns check boxes off, so with the list as built there
                // every listed finding is recorded.
                if (_lvCriticalFindings.CheckBoxes)
                {
                    if (item.Checked)
                        _studyFindingRecord.Findings.Add(item.Text.ToString());
                }
                else
                {
                    _studyFindingRecord.Findings.Add(item.Text.ToString());
                }
            }

            // All findings are stored as one string, joined with ";", in the record and in the
            // study's StoredFindings.
            string findingList = string.Join(";", _studyFindingRecord.Findings.ToArray());
            object record_id;
            try
            {
                var storageModel = _study.Model.DocumentData.Datasource.GetMeltavexServiceInterface<ISiteData>();
                // The returned id is converted to Int64 below and used as the Record key of each
                // notification method row.
                record_id = storageModel.InsertStudyFindingRecord(new StudyFindingRecord { Findings = findingList, UserID = _study.Model.DocumentData.Datasource.UserID, StudyUID = _study.Model.InstanceUID });
                _study.StoredFindings = findingList;

                foreach (FindingsNotification phys in _studyFindingRecord.Notifications)
                {
                    foreach (NotificationType key in phys.NotificationMethods.Keys)
                    {
                        string notifyaddress = "";
                        bool Acknowledged = false;
                        if (phys.NotificationMethods.TryGetValue(key, out notifyaddress))
                        {
                            // A method is stored as successful only when the recipient was
                            // reachable and the method is voice, email, fax or text; any other
                            // type is stored with Success false.
                            if (!phys.UnableToContact)
                            {
                                switch (key)
                                {
                                    case NotificationType.VoiceMessage:
                                    case NotificationType.Email:
                                    case NotificationType.Fax:
                                    case NotificationType.TextMessage:
                                        Acknowledged = true;
                                        break;
                                }
                            }
                            storageModel.InsertNotificationMethod(new NotificationMethod { Type = (int)key, Value = notifyaddress, Recipient = phys.Recipient, Record = Convert.ToInt64(record_id), Comment = phys.Comment, Success = Acknowledged });
                            Logging.Default.Verbose(String.Format(Strings.CriticalFindings017, _study.Model.DocumentData.Datasource.UserID, findingList, _study.Model.InstanceUID, DateTime.Now));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the record or method inserts stops the store here, after showing
                // the error.
                ErrorBox.Show(Strings.CriticalFindings018, ex, Strings.CriticalFindings002);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Only a visible, normal-state size is saved, so maximized or hidden sizes never replace
        /// the stored size.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (Visible && WindowState == FormWindowState.Normal)
            {
                _preferences.Size = Size;
            }
        }

        /// <summary>
        /// Saves location and size only in normal state, before the base class raises Closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (WindowState == FormWindowState.Normal)
            {
                _preferences.SetLocation(Location, _lightBox);
                _preferences.Size = Size;
                SaveLocationPreferences();
            }
            base.OnClosed(e);
        }

        private void OnRefPhysician_IndexChanged(object sender, EventArgs e)
        {
            // Edit and remove need a selected recipient.
            btnEditNotification.Enabled = btnRemoveNotification.Enabled = _lvPhysicianNotifications.Items.Count > 0 && _lvPhysicianNotifications.SelectedIndices.Count != 0;
        }

        private void OnCriticalFindingsSelectedIndex_changed(object sender, EventArgs e)
        {
            btnStore.Enabled = _lvPhysicianNotifications.Items.Count > 0 || _lvCriticalFindings.Items.Count > 0;
        }

        /// <summary>
        /// Shared by the Add and Edit buttons; an empty name is passed when nothing is selected.
        /// </summary>
        private void OnAddOrEditNotification(object sender, EventArgs e)
        {
            string name = "";

            if (_lvPhysicianNotifications.SelectedItems.Count > 0)
            {
                name = _lvPhysicianNotifications.SelectedItems[0].Text;
            }

            AddOrEditNotification(name);
        }

        /// <summary>
        /// On No the selection is cleared, which also disables Edit and Remove through the
        /// selection handler.
        /// </summary>
        private void OnRemoveNotification(object sender, EventArgs e)
        {
            if (DialogResult.No == MessageBox.Show(this, Strings.CriticalFindings010, Strings.CriticalFindings002, MessageBoxButtons.YesNo,
                                                      MessageBoxIcon.Question))
            {
                _lvPhysicianNotifications.SelectedIndices.Clear();
                return;
            }

            foreach (ListViewItem physicianItem in _lvPhysicianNotifications.SelectedItems)
            {
                if (_lvPhysicianNotifications.Items.Contains(physicianItem))
                {
                    _lvPhysicianNotifications.Items.Remove(physicianItem);
                }

                // The recipient's edited entry is swapped for its pool copy, so added later it
                // reappears with the fetched methods; the loops stop after the first match.
                foreach (FindingsNotification editedPhysicianFinding in _editedNotifications)
                {
                    if (editedPhysicianFinding.Recipient == physicianItem.Text)
                    {
                        _editedNotifications.Remove(editedPhysicianFinding);
                        foreach (FindingsNotification pooledPhysician in _notificationPool)
                        {
                            if (pooledPhysician.Recipient.Equals(physicianItem.Text))
                            {
                                _editedNotifications.Add(pooledPhysician);
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            btnStore.Enabled = _lvPhysicianNotifications.Items.Count > 0 || _lvCriticalFindings.Items.Count > 0;
        }

        /// <summary>
        /// Opens the edit dialog for the activated recipient, once for each working entry with that
        /// recipient name.
        /// </summary>
        private void OnNotificationItemActivated(object sender, EventArgs e)
        {
            if (_lvPhysicianNotifications.SelectedItems.Count > 0)
            {
                var item = _lvPhysicianNotifications.SelectedItems[0];

                foreach (FindingsNotification editedPhysicianFinding in _editedNotifications)
                {
                    if (editedPhysicianFinding.Recipient == item.Text)
                    {
                        AddOrEditNotification(editedPhysicianFinding.Recipient);
                    }
                }
            }
        }

        public void SetFormLocation(Point? point)
        {
            this.Location = (Point)point;
        }

        private delegate void GetPhysiciansByOrderDelegate();

        /// <summary>
        /// Runs through a delegate on a thread pool thread; any error is logged and _refPhysicians
        /// is left as it was.
        /// </summary>
        private void GetPhysiciansByOrder()
        {
            try
            {
                var physicianModel = _study.Model.DocumentData.Datasource.GetMeltavexServiceInterface<IIntegration>();
                _refPhysicians = physicianModel.GetProcedurePhysicians(new ProcedureIdentifier
                {
                    PatientGroup = _study.Model.DocumentData.Patient.PatientGroup,
                    PatientID = _study.Model.DocumentData.Patient.ID,
                    StudyUID = _study.Model.DocumentData.StudyInstanceUID,
                    Accession = _study.Model.DocumentData.AccessionNumber,
                    Modality = _study.Model.DocumentData.Modality
                });
            }
            catch (Exception ex)
            {
                Logging.Default.Warning(String.Format("Unable to retrieve Physician data from {0}.", _study.Model.DocumentData.Datasource.SourceName), ex);
            }
        }


        private void AddOrEditNotification(string physician)
        {
            try
            {
                // The physician fetch runs asynchronously while AsyncStatusForm waits modally on
                // its wait handle; EndInvoke then completes the call. On a pool thread no fetch is
                // made.
                if (!System.Threading.Thread.CurrentThread.IsThreadPoolThread)
                {
                    var getPhysicians = new GetPhysiciansByOrderDelegate(GetPhysiciansByOrder);
                    var asyncResult = getPhysicians.BeginInvoke(null, null);

                    var form = new AsyncStatusForm(Text, Strings.DocumentStatus_Loading, asyncResult.AsyncWaitHandle);
                    form.ShowDialog();
                    getPhysicians.EndInvoke(asyncResult);
                }
            }
            catch (Exception ex)
            {
                Logging.Default.Warning(String.Format("Unable to retrieve Physician data from {0}.", _study.Model.DocumentData.Datasource.SourceName), ex);
            }

            // The pool is filled once, from the first successful fetch; later calls reuse it even
            // if the fetch ran again.
            if (_notificationPool.Count == 0 && _refPhysicians != null)
            {
                for (int i = 0; i < _refPhysicians.Count; i++)
                {
                    FindingsNotification editedPhysician = new FindingsNotification();
                    // Pool entries hold the physician's own method dictionary, while the working
                    // entry below gets a copy, so edits to the copy leave the pool unchanged.
                    editedPhysician.NotificationMethods = _refPhysicians[i].NotificationMethods;
                    editedPhysician.Recipient = _refPhysicians[i].FullName;
                    editedPhysician.Selected = false;

                    _notificationPool.Add(editedPhysician);

                    FindingsNotification findingsPhysician = new FindingsNotification();
                    findingsPhysician.Recipient = _refPhysicians[i].FullName;
                    findingsPhysician.Selected = false;
                    foreach (NotificationType key in _refPhysicians[i].NotificationMethods.Keys)
                    {
                        string notifyaddress = "";
                        if (_refPhysicians[i].NotificationMethods.TryGetValue(key, out notifyaddress))
                        {
                            findingsPhysician.NotificationMethods.Add(key, notifyaddress);
                        }
                    }

                    // A recipient already in the working list by name is not added again, so
                    // earlier edits survive.
                    bool isMatchingPhysician = false;
                    foreach (FindingsNotification existingNotification in _editedNotifications)
                    {
                        if (findingsPhysician.Recipient == existingNotification.Recipient)
                        {
                            isMatchingPhysician = true;
                            break;
                        }
                    }
                    if (!isMatchingPhysician)
                    {
                        _editedNotifications.Add(findingsPhysician);
                    }
                }
            }
            // Both lists go by reference, so the dialog's changes to them are seen here and by
            // OnStore.
            AddNotificationForm notifyCriticalResults = new AddNotificationForm(_study, physician, ref _editedNotifications, ref _notificationPool);

            var bAcross = true;
            // After OK, the returned recipient is added to the list view only if no item already
            // shows that name.
            if (DialogResult.OK == notifyCriticalResults.ShowDialog(this))
            {
                if (notifyCriticalResults.Notification != null)
                {
                    foreach (object selectedPhysician in _lvPhysicianNotifications.Items)
                    {
                        if (((ListViewItem)selectedPhysician).Text == notifyCriticalResults.Notification.Recipient)
                        {
                            bAcross = false;
                            break;
                        }
                    }
                    if (bAcross)
                    {
                        _lvPhysicianNotifications.Items.Add(new ListViewItem(notifyCriticalResults.Notification.Recipient));
                    }
                }
            }
            // The selection is cleared so Edit and Remove start disabled after each dialog.
            btnStore.Enabled = _lvPhysicianNotifications.Items.Count > 0 || _lvCriticalFindings.Items.Count > 0;
            _lvPhysicianNotifications.SelectedIndices.Clear();
        }

        /// <summary>
        /// Saves location only when a light box is set; size is saved whenever the form is visible.
        /// </summary>
        private void SaveLocationPreferences()
        {
            if (Visible)
            {
                if (_lightBox != null)
                {
                    _preferences.SetLocation(Location, _lightBox);
                }
                _preferences.Size = this.Size;
            }
        }

        /// <summary>
        /// Returns whether any finding was listed; exceptions are logged and the count reached so
        /// far is returned.
        /// </summary>
        private bool FillCriticalFindingsList()
        {
            _lvCriticalFindings.Items.Clear();
            try
            {
                _lvCriticalFindings.AllowColumnReorder = true;
                _lvCriticalFindings.HideSelection = false;

                // Without findings, the label shows a red message and the list is disabled,
                // without headers or scrolling.
                if (!_study.HasCriticalFindings)
                {
                    _labelCriticalFindings.Text = Strings.CriticalFindings020;
                    _labelCriticalFindings.ForeColor = Color.Red;
                    _lvCriticalFindings.TabStop = false;
                    _lvCriticalFindings.CheckBoxes = false;
                    _lvCriticalFindings.Enabled = false;
                    _lvCriticalFindings.BackColor = Control.DefaultBackColor;
                    _lvCriticalFindings.Sortable = false;
                    _lvCriticalFindings.Scrollable = false;
                    _lvCriticalFindings.View = View.Details;
                    _lvCriticalFindings.HeaderStyle = ColumnHeaderStyle.None;
                    _findingColumnHeader.Text = "";
                }
                else
                {
                    _lvCriticalFindings.TabStop = false;
                    _lvCriticalFindings.CheckBoxes = false;
                    _lvCriticalFindings.Enabled = false;
                    _lvCriticalFindings.BackColor = Control.DefaultBackColor;
                    _lvCriticalFindings.Sortable = false;
                    _lvCriticalFindings.Scrollable = false;
                    _lvCriticalFindings.View = View.Details;
                    _lvCriticalFindings.HeaderStyle = ColumnHeaderStyle.None;

                    // Findings from all datasets are merged, keeping the first occurrence of each
                    // text in order.
                    List<string> dedupeFindings = new List<string>();
                    List<DatasetFinding> dsfind = new List<DatasetFinding>();

                    foreach (string key in _study.DatasetCriticalFindings.Keys)
                    {
                        if (_study.DatasetCriticalFindings.TryGetValue(key, out dsfind))
                        {
                            foreach (DatasetFinding finding in dsfind)
                            {
                                if (!dedupeFindings.Contains(finding.Finding)) 
                                    dedupeFindings.Add(finding.Finding);
                            }
                        }
                    }
                    foreach (string item in dedupeFindings)
                    {
                        ListViewItem lv = new ListViewItem(item);
                        _lvCriticalFindings.Items.Add(lv);
                    }

                    _labelCriticalFindings.ForeColor = Color.Red;
                    string text = Strings.CriticalFindings012;
                    // The label text uses one resource string for one finding and another for more
                    // than one.
                    if (_lvCriticalFindings.Items.Count > 1)
                    {
                        text = Strings.CriticalFindings002;
                    }
                    _labelCriticalFindings.Text = string.Format(Strings.R_StudyFindingsRecordForm0001, Strings.CriticalFindings005, _lvCriticalFindings.Items.Count.ToString(), text);

                    // The list should end up with 20 pixels per finding, or 15 when empty. For
                    // example, a list 100 high with 3 findings needs 60, so the form shrinks by
                    // 40; a list shorter than needed makes the form grow.
                    int area = 0, minArea = 15;

                    if (_lvCriticalFindings.Items.Count > 0)
                    {
                        minArea = _lvCriticalFindings.Items.Count * 20;
                    }
                    area = _lvCriticalFindings.Height - minArea;
                    Height -= area;

                }

            }
            catch (Exception ex)
            {
                Logging.Default.Notify(Strings.CriticalFindings001, ex.Message);
            }
            return _lvCriticalFindings.Items.Count > 0;
        }

        /// <summary>
        /// Disposes designer components, if any, before the base class disposes the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StudyFindingsRecordForm));
            this._labelCriticalFindings = new System.Windows.Forms.Label();
            this._lvCriticalFindings = new Meltavex.Libraries.WindowsControls.ListViewEx();
            this._findingColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._hiddenColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.btnStore = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tbPatientStudy = new System.Windows.Forms.TextBox();
            this.btnAddNotification = new System.Windows.Forms.Button();
            this.btnEditNotification = new System.Windows.Forms.Button();
            this.btnRemoveNotification = new System.Windows.Forms.Button();
            this._lvPhysicianNotifications = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _labelCriticalFindings
            // 
            resources.ApplyResources(this._labelCriticalFindings, "_labelCriticalFindings");
            this._labelCriticalFindings.Name = "_labelCriticalFindings";
            // 
            // _lvCriticalFindings
            // 
            this._lvCriticalFindings.AutoArrange = false;
            resources.ApplyResources(this._lvCriticalFindings, "_lvCriticalFindings");
            this._lvCriticalFindings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._findingColumnHeader,
            this._hiddenColumnHeader});
            this._lvCriticalFindings.MultiSelect = false;
            this._lvCriticalFindings.Name = "_lvCriticalFindings";
            this._lvCriticalFindings.Sortable = false;
            this._lvCriticalFindings.UseCompatibleStateImageBehavior = false;
            this._lvCriticalFindings.View = System.Windows.Forms.View.Details;
            this._lvCriticalFindings.SelectedIndexChanged += new System.EventHandler(this.OnCriticalFindingsSelectedIndex_changed);
            // 
            // _findingColumnHeader
            // 
            resources.ApplyResources(this._findingColumnHeader, "_findingColumnHeader");
            // 
            // _hiddenColumnHeader
            // 
            this._hiddenColumnHeader.Text = global::Meltavex.Applications.PacsViewer.Resources.StudyForm_MainMenu.StudyForm_FavoriteView2_ToolTip;
            resources.ApplyResources(this._hiddenColumnHeader, "_hiddenColumnHeader");
            // 
            // btnStore
            // 
            resources.ApplyResources(this.btnStore, "btnStore");
            this.btnStore.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnStore.Name = "btnStore";
            this.btnStore.UseCompatibleTextRendering = true;
            this.btnStore.UseVisualStyleBackColor = true;
            this.btnStore.Click += new System.EventHandler(this.OnStore);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tbPatientStudy
            // 
            resources.ApplyResources(this.tbPatientStudy, "tbPatientStudy");
            this.tbPatientStudy.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbPatientStudy.Name = "tbPatientStudy";
            this.tbPatientStudy.ReadOnly = true;
            this.tbPatientStudy.TabStop = false;
            // 
            // btnAddNotification
            // 
            resources.ApplyResources(this.btnAddNotification, "btnAddNotification");
            this.btnAddNotification.Name = "btnAddNotification";
            this.btnAddNotification.UseVisualStyleBackColor = true;
            this.btnAddNotification.Click += new System.EventHandler(this.OnAddOrEditNotification);
            // 
            // btnEditNotification
            // 
            resources.ApplyResources(this.btnEditNotification, "btnEditNotification");
            this.btnEditNotification.Name = "btnEditNotification";
            this.btnEditNotification.UseVisualStyleBackColor = true;
            this.btnEditNotification.Click += new System.EventHandler(this.OnAddOrEditNotification);
            // 
            // btnRemoveNotification
            // 
            resources.ApplyResources(this.btnRemoveNotification, "btnRemoveNotification");
            this.btnRemoveNotification.Name = "btnRemoveNotification";
            this.btnRemoveNotification.UseVisualStyleBackColor = true;
            this.btnRemoveNotification.Click += new System.EventHandler(this.OnRemoveNotification);
            // 
            // _lvPhysicianNotifications
            // 
            resources.ApplyResources(this._lvPhysicianNotifications, "_lvPhysicianNotifications");
            this._lvPhysicianNotifications.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this._lvPhysicianNotifications.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._lvPhysicianNotifications.MultiSelect = false;
            this._lvPhysicianNotifications.Name = "_lvPhysicianNotifications";
            this._lvPhysicianNotifications.UseCompatibleStateImageBehavior = false;
            this._lvPhysicianNotifications.View = System.Windows.Forms.View.Details;
            this._lvPhysicianNotifications.ItemActivate += new System.EventHandler(this.OnNotificationItemActivated);
            this._lvPhysicianNotifications.SelectedIndexChanged += new System.EventHandler(this.OnRefPhysician_IndexChanged);
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // StudyFindingsRecordForm
            // 
            this.AcceptButton = this.btnStore;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this._lvCriticalFindings);
            this.Controls.Add(this._lvPhysicianNotifications);
            this.Controls.Add(this.btnEditNotification);
            this.Controls.Add(this.btnRemoveNotification);
            this.Controls.Add(this.tbPatientStudy);
            this.Controls.Add(this.btnAddNotification);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnStore);
            this.Controls.Add(this._labelCriticalFindings);
            this.Controls.Add(this.label2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StudyFindingsRecordForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label _labelCriticalFindings;
        private ListViewEx _lvCriticalFindings;
        private System.Windows.Forms.Button btnStore;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TextBox tbPatientStudy;
        private System.Windows.Forms.Button btnAddNotification;
        private System.Windows.Forms.ListView _lvPhysicianNotifications;
        private System.Windows.Forms.Button btnEditNotification;
        private System.Windows.Forms.Button btnRemoveNotification;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private ColumnHeader _findingColumnHeader;
        private ColumnHeader _hiddenColumnHeader;
    }
}
