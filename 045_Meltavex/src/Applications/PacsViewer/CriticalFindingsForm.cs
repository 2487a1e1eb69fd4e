/*
 * Lets the user mark critical findings on one image of a study and stores them in the study's
 * per-image findings table, which is keyed by the image's SOP instance UID. The constructor
 * resolves the image, falling back to the light box's first selected image, scales the form by
 * hand and places it near the cursor. OnLoad then fills the image caption and builds the checkable
 * list from the defined findings, checking those already stored. Save and Record both run
 * SaveData, which merges the check states into the stored findings, updates the series flag in the
 * datasource and can add the image to the key images. The DialogResult each button sets tells the
 * caller which one closed the form.
 */
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Layout = System.Windows.Forms.Layout;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Applications.PacsViewer
{
    public class CriticalFindingsForm : Applications.PacsViewer.ViewerChildWindow
    {
        /// <summary>
        /// Light box whose active study and image box supply the datasource, the defined findings
        /// and the fallback image.
        /// </summary>
        private LightBox _lightBox;
        /// <summary>
        /// Per-dialog preferences that the size handlers write the window size into; the
        /// constructor rejects null.
        /// </summary>
        private DialogPreferences _preferences;
        ImageDocumentViewModel _imageDocument;

        #region Data Members
        private System.ComponentModel.IContainer components;
        private Meltavex.Libraries.WindowsControls.ListViewEx _lvCriticalFindings;
        private System.Windows.Forms.TextBox _tbImageInfo;
        private System.Windows.Forms.CheckBox _cbKeyImage;
        private System.Windows.Forms.Button _btnSave;
        private System.Windows.Forms.Button _btnCancel;
        private System.Windows.Forms.ColumnHeader _findingColumnHeader;
        private System.Windows.Forms.Button btnRecordFinding;
        private System.Windows.Forms.LinkLabel linkLabelAddCriticalFinding;
        /// <summary>
        /// Starts true, so check changes made while the list is first filled are not forced back.
        /// UpdateListViewItems sets it around each programmatic check and leaves it false once any
        /// stored finding has been matched.
        /// </summary>
        private bool _suppressCheckedEvent = true;
        #endregion

        #region Constructors
        public CriticalFindingsForm(Form parent, LightBox lightBox, ImageDocumentViewModel document, IDialogPreferenceProvider prefProvider)
            : base(parent, prefProvider)
        {
            _lightBox = lightBox;
            _preferences = prefProvider.GetPreferences(this);
            _imageDocument = document;

            // OnSizeChanged and OnClosed dereference _preferences, so construction stops here when
            // it is missing.
            if (_preferences == null)
            {
                throw new System.ArgumentException(Strings.R_SeriesChooserDialog0003);
            }
            InitializeComponent();

            // Scaling is done by hand with AutoScaleMode off, then restored. For example,
            // dimensions 8x16 against a base of 6x13 scale the form by about 1.33 x 1.23.
            // The design dimensions are read before the mode changes: Mono clears them on any change of AutoScaleMode.
            SizeF scaleDimensions = this.AutoScaleDimensions;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            if (!DesignMode)
            {
                // Only the widths are compared; when they are equal, neither the scaling nor the
                // base-size update happens.
                if (scaleDimensions.Width != AutoScaleBaseSize.Width)
                {
                    SizeF scaleFactor = new SizeF(scaleDimensions.Width / AutoScaleBaseSize.Width,
                        scaleDimensions.Height / AutoScaleBaseSize.Height);

                    this.Scale(scaleFactor);
                    // The base size is set to the dimensions the form was just scaled to.
                    AutoScaleBaseSize = scaleDimensions.ToSize();
                }
            }
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;

            if (_imageDocument == null && _lightBox.ActiveImageBox != null)
            {
                // SelectedImageDocuments must hold at least one entry here, and only the first is
                // used.
                _imageDocument = _lightBox.ActiveImageBox.DisplaySetDocument.SelectedImageDocuments[0];
            }

            if (_imageDocument == null)
            {
                ErrorBox.Show(Applications.PacsViewer.Strings.CriticalFindings003, null, Strings.CriticalFindings002);
                // The caller can read Cancel to learn that no image was available; construction
                // still completes.
                this.DialogResult = DialogResult.Cancel;
            }

            // Runs after scaling, so the placement test uses the scaled width and height.
            SetFormLocation();
        }
        #endregion

        #region Properties

        public Point FormLocation
        {
            get { return this.Location; }
        }

        public int FormWidth
        {
            get { return this.Size.Width; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Items are cast to CriticalFindingListItem, the type AddItems puts in the list. A user
        /// uncheck is reversed only when CanModify is false, which UpdateListViewItems sets for
        /// findings saved by another user or marked immutable. Re-checking raises this event again
        /// with the item checked, so it does not repeat.
        /// </summary>
        private void OnListViewItemCheck_changed(object sender, ItemCheckedEventArgs e)
        {
            var item = e.Item as AppCore.CriticalFindings.CriticalFindingListItem;
            //DO NOT ALLOW ANY UNCHECKING - it was checked, so let it stay checked
            if (!item.Checked && !_suppressCheckedEvent && !item.CanModify)
                item.Checked = true;
        }

        /// <summary>
        /// The designer leaves sorting off; the first header click turns it on, and every click
        /// sorts again.
        /// </summary>
        void OnHeader_Clicked(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            _lvCriticalFindings.Sortable = true;
            _lvCriticalFindings.Sort();
        }

        void OnAddLink_Clicked(object sender, EventArgs e)
        {
            AddCriticalFinding();
        }

        /// <summary>
        /// Any selection is cleared as soon as it happens, so only the check boxes carry state.
        /// </summary>
        void SelectedIndexChanged(object sender, System.EventArgs e)
        {
            _lvCriticalFindings.SelectedItems.Clear();
        }

        /// <summary>
        /// SaveData returns Cancel only when the series update fails and Yes otherwise. Save maps
        /// success to OK, so the caller can tell it apart from Record's Yes, and setting
        /// DialogResult closes a modal form.
        /// </summary>
        private void _btnSave_Click(object sender, EventArgs e)
        {
            if (DialogResult.Cancel != SaveData(_imageDocument))
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Same save as the Save button, but success yields Yes; a failed save still closes with
        /// Cancel.
        /// </summary>
        private void btnRecordFinding_Clicked(object sender, System.EventArgs e)
        {
            if (DialogResult.Cancel != SaveData(_imageDocument))
            {
                this.DialogResult = DialogResult.Yes;
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
            }

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Both calls dereference _imageDocument, which the constructor may have taken from the
            // light box.
            FillImageInfoText(_imageDocument);
            UpdateListViewItems();
            // The add link is shown only to users holding AllowStudyFindingsUpdate.
            linkLabelAddCriticalFinding.Visible = Meltavex.Pacs.PacsViewer.App.Instance.IsAuthorized(NovaPacsPermission.AllowStudyFindingsUpdate);
            if (!linkLabelAddCriticalFinding.Visible)
            {
                // The list moves up by the link's height plus 2 pixels and grows by the same
                // amount, so its bottom edge stays put; a 13-pixel link gives a 15-pixel shift.
                int padding = 2;
                this._lvCriticalFindings.Location = new Point(this._lvCriticalFindings.Location.X, this._lvCriticalFindings.Location.Y - (this.linkLabelAddCriticalFinding.Height + padding));
                this._lvCriticalFindings.Height += this.linkLabelAddCriticalFinding.Height + padding;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Only a visible window in normal state records its size, so minimized or maximized
            // sizes and layout changes before showing never replace it.
            if (this.Visible && WindowState == FormWindowState.Normal)
                _preferences.Size = this.Size;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Same rule on close: a maximized or minimized window leaves the stored size
            // unchanged.
            if (WindowState == FormWindowState.Normal)
            {
                _preferences.Size = this.Size;
                SaveSizePreference();
            }

            base.OnClosed(e);
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Puts the form's top-left corner at the cursor when some screen's working area has room,
        /// and centers it otherwise. A screen qualifies when 75% of the form's height fits below
        /// the cursor and 75% of its width fits to the right. The cursor must also sit no more than
        /// a quarter-width left of the area, and below the area's top minus one caption height.
        /// Example: area 1920 wide, form 400 wide, cursor x 1700 gives 1920 − 300 = 1620, which is
        /// not above 1700, so the form is centered.
        /// </summary>
        private void SetFormLocation()
        {
            bool cursorOnScreen = false;
            float mouseX = System.Windows.Forms.Cursor.Position.X;
            float mouseY = System.Windows.Forms.Cursor.Position.Y;
            double windowHeight25 = this.Height * .75;
            double windowWidth25 = this.Width * .75;
            //ensure cursor is on screen...
            foreach (Screen currentScreen in Screen.AllScreens)
            {
                if (currentScreen.WorkingArea.Bottom - windowHeight25 > mouseY)
                {
                    if (currentScreen.WorkingArea.Top < mouseY + SystemInformation.CaptionHeight)
                    {
                        if (currentScreen.WorkingArea.Left + windowWidth25 < mouseX + this.Width)
                        {
                            if (currentScreen.WorkingArea.Right - windowWidth25 > mouseX)
                            {
                                cursorOnScreen = true;
                            }
                        }
                    }
                }
            }
            if (!cursorOnScreen)
                this.StartPosition = FormStartPosition.CenterScreen;
            else
            {
                this.Location = System.Windows.Forms.Cursor.Position;
            }

        }

        /// <summary>
        /// After a new finding is defined, the study rediscovers its defined findings and the list
        /// is rebuilt from them and the stored findings. Check changes not yet saved are reset.
        /// </summary>
        private void AddCriticalFinding()
        {
            AddCriticalFindingForm input = new AddCriticalFindingForm(_lightBox.ActiveStudy.Model.DocumentData.Datasource);
            if (DialogResult.OK == input.ShowDialog())
            {
                _lightBox.ActiveStudy.DiscoverDefinedCriticalFindings();
                UpdateListViewItems();
            }
        }

        /// <summary>
        /// The caption reads series label, description, a dash, then the instance-number label and
        /// number, with both labels taken from localized strings.
        /// </summary>
        private void FillImageInfoText(ImageDocumentViewModel imageDocument)
        {
            //set current image info

            string info = string.Format(Strings.R_SeriesListControl0010 + ": {0} - " + Strings.Tag_INSTANCE_NUMBER + " {1} ",
                imageDocument.Parent.DocumentData.SeriesDescription, imageDocument.DocumentData.InstanceNumber.ToString());
            _tbImageInfo.Text = info;
        }

        /// <summary>
        /// Returns Yes on success and Cancel only if updating the series flag throws.
        /// </summary>
        private DialogResult SaveData(ImageDocumentViewModel imageDocument)
        {
            DataSource datasource = imageDocument.Parent.Parent.Model.DocumentData.Datasource;
            List<DatasetFinding> findings = new List<DatasetFinding>();
            string imageSOPInstanceUID = imageDocument.ImageView.DicomImage.Model.GetIOD<NRSOPCommonModuleIOD>().SOPInstanceUID;
            // TryGetValue leaves findings null on a miss, and the inner test then replaces it with
            // an empty list.
            if (!imageDocument.Parent.Parent.DatasetCriticalFindings.TryGetValue(imageSOPInstanceUID, out findings))
                if (findings == null)
                    findings = new List<DatasetFinding>();

            // Edits go to this copy while findings is iterated, since removing from a list being
            // enumerated would throw.
            List<DatasetFinding> result = new List<DatasetFinding>();
            foreach (var item in findings)
            {
                result.Add(item);
            }
            //include changes to the set
            foreach (ListViewItem item in _lvCriticalFindings.Items)
            {
                bool alreadyExists = false;
                // Only stored findings for this image whose text equals the item's text are
                // compared. A checked item keeps its entry, and an unchecked one drops it unless
                // immutable. Example: stored A (mutable) and B (immutable), with A and B unchecked
                // and C checked, gives B plus a new C.
                foreach (DatasetFinding finding in findings)
                {
                    if ((finding.DatasetInstanceUID == imageDocument.ImageView.DicomImage.Model.GetIOD<NRSOPCommonModuleIOD>().SOPInstanceUID) &&
                        item.Text.Equals(finding.Finding))
                    {
                        if (item.Checked) //keep it in the list as is
                            alreadyExists = true;
                        //indicates that we need to kick the old one out
                        else if (!finding.IsImmutable)
                            result.Remove(finding);
                    }
                }

                //user just checked a new item! add it to the list
                if (!alreadyExists && item.Checked)
                {
                    // New entries carry the current time, this image's UID, the current user and
                    // IsNew.
                    DatasetFinding newDatasetFinding = new DatasetFinding(System.DateTime.Now);
                    newDatasetFinding.DatasetInstanceUID = imageDocument.ImageView.DicomImage.Model.GetIOD<NRSOPCommonModuleIOD>().SOPInstanceUID;
                    newDatasetFinding.Finding = item.Text;
                    newDatasetFinding.UserID = imageDocument.Parent.Parent.Model.DocumentData.Datasource.UserID;
                    newDatasetFinding.IsNew = true;
                    result.Add(newDatasetFinding);
                }
            }

            // Removing first lets Add replace an existing entry without a duplicate-key exception.
            imageDocument.Parent.Parent.DatasetCriticalFindings.Remove(imageSOPInstanceUID);
            imageDocument.Parent.Parent.DatasetCriticalFindings.Add(imageSOPInstanceUID, result);

            try
            {
                // The series flag follows this image's list alone. The findings table is already
                // replaced when a failure here returns Cancel.
                imageDocument.Parent.DocumentData.HasCriticalFindings = 0 < result.Count ? true : false;
                datasource.PatientData.UpdateSeriesHasCriticalFindings(imageDocument.Parent.InstanceUID, imageDocument.Parent.DocumentData.HasCriticalFindings);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.DialogResult result1 = Meltavex.Libraries.WindowsControls.ErrorBox.Show(Strings.CriticalFindings018, ex, Strings.CriticalFindings002);
                return DialogResult.Cancel;
            }
            // The label refresh and the key-image addition happen only after the datasource update
            // succeeds.
            imageDocument.UpdateImageInfoLabel();
            //add to keyimages
            if (_cbKeyImage.Checked)
            {
                List<ImageDocumentViewModel> ports = new List<ImageDocumentViewModel>();
                ports.Add(imageDocument);
                _lightBox.AddToKeyImages(ports);
            }
            return DialogResult.Yes;
        }

        /// <summary>
        /// Stores the size only while visible; OnClosed has already stored it just before.
        /// </summary>
        private void SaveSizePreference()
        {
            if (this.Visible)
                _preferences.Size = this.Size;
        }

        /// <summary>
        /// Rebuilds the list from the datasource's defined findings, then checks every item whose
        /// text matches a stored finding for this image. Such an item stays editable only when the
        /// current user saved it and it is not immutable. Other matched items are grayed, and the
        /// ItemChecked handler keeps them checked.
        /// </summary>
        private void UpdateListViewItems()
        {
            _lvCriticalFindings.Items.Clear();
            _lvCriticalFindings.AllowColumnReorder = false;
            _lvCriticalFindings.HideSelection = false;
            try
            {
                _cbKeyImage.Enabled = Meltavex.Pacs.PacsViewer.App.Instance.IsAuthorized(NovaPacsPermission.AllowAddKeyImages);
                AppCore.CriticalFindings.AddItems(_lvCriticalFindings, _lightBox.ActiveStudy.Model.DocumentData.Datasource);

                //deal with checkboxes and finding capabilities
                string sopInstanceUID = _imageDocument.ImageView.DicomImage.Model.GetIOD<NRSOPCommonModuleIOD>().SOPInstanceUID;
                if (_imageDocument.Parent.Parent.DatasetCriticalFindings.ContainsKey(sopInstanceUID))
                {
                    foreach (AppCore.CriticalFindings.CriticalFindingListItem item in _lvCriticalFindings.Items)
                    {
                        List<DatasetFinding> existingFindings = new List<DatasetFinding>();
                        if (_imageDocument.Parent.Parent.DatasetCriticalFindings.TryGetValue(sopInstanceUID, out existingFindings))
                        {
                            foreach (DatasetFinding finding in existingFindings)
                            {
                                if (finding.Finding.Equals(item.Text))
                                {
                                    // Suppression brackets the programmatic check so the handler
                                    // does not act on it.
                                    _suppressCheckedEvent = true;
                                    item.Checked = true;
                                    item.CanModify = _imageDocument.Parent.Parent.Model.DocumentData.Datasource.UserID == finding.UserID &&
                                        !finding.IsImmutable;
                                    if (!item.CanModify) { item.ForeColor = Color.Gray; }
                                    item.UserID = finding.UserID;
                                    _suppressCheckedEvent = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Any failure shows one error box titled with the form's text, and the list keeps
                // whatever was added before the failure.
                ErrorBox.Show(Strings.CriticalFindings018, ex, this.Text);
            }
        }

        #endregion

        /// <summary>
        /// Designer components are released only on an explicit dispose.
        /// </summary>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CriticalFindingsForm));
            this._lvCriticalFindings = new Meltavex.Libraries.WindowsControls.ListViewEx();
            this._findingColumnHeader = new System.Windows.Forms.ColumnHeader();
            this._tbImageInfo = new System.Windows.Forms.TextBox();
            this._cbKeyImage = new System.Windows.Forms.CheckBox();
            this._btnSave = new System.Windows.Forms.Button();
            this._btnCancel = new System.Windows.Forms.Button();
            this.btnRecordFinding = new System.Windows.Forms.Button();
            this.linkLabelAddCriticalFinding = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // _lvCriticalFindings
            // 
            resources.ApplyResources(this._lvCriticalFindings, "_lvCriticalFindings");
            this._lvCriticalFindings.CheckBoxes = true;
            this._lvCriticalFindings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._findingColumnHeader});
            this._lvCriticalFindings.MultiSelect = false;
            this._lvCriticalFindings.Name = "_lvCriticalFindings";
            this._lvCriticalFindings.Sortable = false;
            this._lvCriticalFindings.UseCompatibleStateImageBehavior = false;
            this._lvCriticalFindings.View = System.Windows.Forms.View.Details;
            this._lvCriticalFindings.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.OnListViewItemCheck_changed);
            this._lvCriticalFindings.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
            this._lvCriticalFindings.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnHeader_Clicked);
            // 
            // _findingColumnHeader
            // 
            resources.ApplyResources(this._findingColumnHeader, "_findingColumnHeader");
            // 
            // _tbImageInfo
            // 
            resources.ApplyResources(this._tbImageInfo, "_tbImageInfo");
            this._tbImageInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._tbImageInfo.Name = "_tbImageInfo";
            this._tbImageInfo.ReadOnly = true;
            this._tbImageInfo.TabStop = false;
            // 
            // _cbKeyImage
            // 
            resources.ApplyResources(this._cbKeyImage, "_cbKeyImage");
            this._cbKeyImage.Name = "_cbKeyImage";
            this._cbKeyImage.UseVisualStyleBackColor = true;
            // 
            // _btnSave
            // 
            resources.ApplyResources(this._btnSave, "_btnSave");
            this._btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnSave.Name = "_btnSave";
            this._btnSave.UseVisualStyleBackColor = true;
            this._btnSave.Click += new System.EventHandler(this._btnSave_Click);
            // 
            // _btnCancel
            // 
            resources.ApplyResources(this._btnCancel, "_btnCancel");
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnRecordFinding
            // 
            resources.ApplyResources(this.btnRecordFinding, "btnRecordFinding");
            this.btnRecordFinding.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnRecordFinding.Name = "btnRecordFinding";
            this.btnRecordFinding.UseVisualStyleBackColor = true;
            this.btnRecordFinding.Click += new System.EventHandler(this.btnRecordFinding_Clicked);
            // 
            // linkLabelAddCriticalFinding
            // 
            resources.ApplyResources(this.linkLabelAddCriticalFinding, "linkLabelAddCriticalFinding");
            this.linkLabelAddCriticalFinding.Name = "linkLabelAddCriticalFinding";
            this.linkLabelAddCriticalFinding.TabStop = true;
            this.linkLabelAddCriticalFinding.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnAddLink_Clicked);
            // 
            // CriticalFindingsForm
            // 
            this.AcceptButton = this._btnSave;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this._btnCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.linkLabelAddCriticalFinding);
            this.Controls.Add(this.btnRecordFinding);
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this._btnSave);
            this.Controls.Add(this._cbKeyImage);
            this.Controls.Add(this._tbImageInfo);
            this.Controls.Add(this._lvCriticalFindings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "CriticalFindingsForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
