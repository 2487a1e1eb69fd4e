/*
 * Lets the user pick, per modality, which DICOM label fields appear in six label panels (study,
 * series and four image corners), and add, edit or remove label definitions kept on the primary
 * archive. The constructor copies the application's label preferences into a working
 * LabelPreferences, builds the controls, lays out the corner panels and fills the modality combo.
 * Changing the modality first writes the panels' current labels back under lastModality. It then
 * reads that modality's labels from the archive, fills the field list and rebuilds each panel from
 * the stored tag preferences. OnSave stores the working copy as the application's preferences and
 * reloads DICOM labels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using Meltavex.Libraries.Dicom;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Applications.PacsViewer.Dialogs;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer
{

    public class OptionsPageLabels : OptionsPage
    {
        #region Labels
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel modalityCenterPanel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel _fieldHeaderPanel;
        private System.Windows.Forms.Button addFieldButton;
        private System.Windows.Forms.Button editFieldButton;
        private Meltavex.Libraries.WindowsControls.ListViewEx fieldList;
        private System.Windows.Forms.ColumnHeader nameCH;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Label label4;
        private Meltavex.Applications.PacsViewer.LabelPanel studyPanel;
        private System.Windows.Forms.Label label5;
        private Meltavex.Applications.PacsViewer.LabelPanel seriesPanel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel imagePanel;

        #endregion
        private System.Windows.Forms.ComboBox modalityCombo;
        private System.Windows.Forms.LinkLabel _editDefaultLabelDisplayProperties;

        /// <summary>
        /// Read only by FillControls, which selects the combo entry whose Code equals it; an empty
        /// string leaves the first, non-modality entry selected.
        /// </summary>
        private string currentModality = "";
        /// <summary>
        /// Set true only after FillControls loads the modalities without error; OnModalityChanged
        /// checks it so the selection made during construction, when lastModality is still null,
        /// saves nothing.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Computed once in the constructor: true only when the archive supports label removal and
        /// the user holds the label-management permission.
        /// </summary>
        private bool canRemoveFields = false;
        /// <summary>
        /// Modality code whose labels the panels currently show; SaveCurrentLabels files panel
        /// contents under it, so it must change only after that save.
        /// </summary>
        private String lastModality;
        /// <summary>
        /// Working copy edited by this page; App.Instance.Preferences.Label is replaced with it
        /// only in OnSave.
        /// </summary>
        LabelPreferences labelPrefs;
        private LabelPanel upperLeftImagePanel;
        private LabelPanel upperRightImagePanel;
        private LabelPanel lowerLeftImagePanel;
        private LabelPanel lowerRightImagePanel;
        private System.Windows.Forms.Button removeFieldButton;

        #region Constructors

        public OptionsPageLabels()
        {
            // Copying into a fresh object keeps edits on this page away from the application's
            // preferences until OnSave assigns them.
            labelPrefs = new LabelPreferences();
            labelPrefs.CopyFields(App.Instance.Preferences.Label);
            this.canRemoveFields = App.Instance.DataSources.PrimaryArchive.SupportsFeature(FeatureListEnum.RemoveDicomLabel) && App.Instance.DataSources.PrimaryArchive.UserPermissions.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.ManageDicomLabels);

            InitializeComponent();
            // Called directly so the four corner panels take their quadrant positions from the
            // image panel's initial size without waiting for a resize.
            OnImagePanelSizeChanged(null, null);
            UpdateLabelPanels();
            // Selecting the first combo entry raises SelectedIndexChanged, so OnModalityChanged
            // runs here with loaded still false and loads the field list and panels for the empty
            // modality code.
            FillControls();
            // Stays disabled until the list selection changes; OnFieldListSelectionChanged then
            // enables it only when canRemoveFields is true.
            removeFieldButton.Enabled = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter swaps the working copy and refreshes panel display properties; panel label
        /// lists are rebuilt only on a modality change.
        /// </summary>
        public Meltavex.Applications.PacsViewer.AppCore.Options.LabelPreferences LabelPreferences
        {
            set
            {
                labelPrefs = value;
                UpdateLabelPanels();
            }
            get
            {
                return labelPrefs;
            }
        }

        public string CurrentModality
        {
            set
            {
                currentModality = value;
            }
        }

        #endregion

        #region Dispose Code
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Component Designer generated code
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Designer layout: positions and text come from the resource file, and the panels' initial
        /// Labels lists are loaded from resources until OnModalityChanged replaces them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPageLabels));
            this.label1 = new System.Windows.Forms.Label();
            this.modalityCenterPanel = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.modalityCombo = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.fieldList = new Meltavex.Libraries.WindowsControls.ListViewEx();
            this.nameCH = new System.Windows.Forms.ColumnHeader();
            this.panel2 = new System.Windows.Forms.Panel();
            this.removeFieldButton = new System.Windows.Forms.Button();
            this.editFieldButton = new System.Windows.Forms.Button();
            this.addFieldButton = new System.Windows.Forms.Button();
            this._fieldHeaderPanel = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this._editDefaultLabelDisplayProperties = new System.Windows.Forms.LinkLabel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.label4 = new System.Windows.Forms.Label();
            this.studyPanel = new Meltavex.Applications.PacsViewer.LabelPanel();
            this.label5 = new System.Windows.Forms.Label();
            this.seriesPanel = new Meltavex.Applications.PacsViewer.LabelPanel();
            this.label6 = new System.Windows.Forms.Label();
            this.imagePanel = new System.Windows.Forms.Panel();
            this.lowerRightImagePanel = new Meltavex.Applications.PacsViewer.LabelPanel();
            this.lowerLeftImagePanel = new Meltavex.Applications.PacsViewer.LabelPanel();
            this.upperRightImagePanel = new Meltavex.Applications.PacsViewer.LabelPanel();
            this.upperLeftImagePanel = new Meltavex.Applications.PacsViewer.LabelPanel();
            this.modalityCenterPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this._fieldHeaderPanel.SuspendLayout();
            this.imagePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // modalityCenterPanel
            // 
            this.modalityCenterPanel.Controls.Add(this.label2);
            this.modalityCenterPanel.Controls.Add(this.modalityCombo);
            resources.ApplyResources(this.modalityCenterPanel, "modalityCenterPanel");
            this.modalityCenterPanel.Name = "modalityCenterPanel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // modalityCombo
            // 
            resources.ApplyResources(this.modalityCombo, "modalityCombo");
            this.modalityCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.modalityCombo.Name = "modalityCombo";
            this.modalityCombo.SelectedIndexChanged += new System.EventHandler(this.OnModalityChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.fieldList);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this._fieldHeaderPanel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // fieldList
            // 
            this.fieldList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameCH});
            this.fieldList.ContextMenuGrouping = null;
            resources.ApplyResources(this.fieldList, "fieldList");
            this.fieldList.FullRowSelect = true;
            this.fieldList.GridLines = true;
            this.fieldList.GroupByAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.fieldList.GroupByColumn = -1;
            this.fieldList.GroupByColumnsExcludeList = ((System.Collections.Generic.IEnumerable<int>)(resources.GetObject("fieldList.GroupByColumnsExcludeList")));
            this.fieldList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.fieldList.HideSelection = false;
            this.fieldList.Name = "fieldList";
            this.fieldList.ShowGroupByItem = true;
            this.fieldList.ShowGroups = false;
            this.fieldList.Sortable = true;
            this.fieldList.UseCompatibleStateImageBehavior = false;
            this.fieldList.View = System.Windows.Forms.View.Details;
            this.fieldList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.OnFieldListItemDrag);
            this.fieldList.SelectedIndexChanged += new System.EventHandler(this.OnFieldListSelectionChanged);
            this.fieldList.DoubleClick += new System.EventHandler(this.OnFieldListDoubleClick);
            //
            // nameCH
            //
            resources.ApplyResources(this.nameCH, "nameCH");
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.removeFieldButton);
            this.panel2.Controls.Add(this.editFieldButton);
            this.panel2.Controls.Add(this.addFieldButton);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // removeFieldButton
            // 
            resources.ApplyResources(this.removeFieldButton, "removeFieldButton");
            this.removeFieldButton.Name = "removeFieldButton";
            this.removeFieldButton.UseVisualStyleBackColor = true;
            this.removeFieldButton.Click += new System.EventHandler(this.OnDeleteFieldClicked);
            // 
            // editFieldButton
            // 
            resources.ApplyResources(this.editFieldButton, "editFieldButton");
            this.editFieldButton.Name = "editFieldButton";
            this.editFieldButton.Click += new System.EventHandler(this.OnEditFieldClicked);
            // 
            // addFieldButton
            // 
            resources.ApplyResources(this.addFieldButton, "addFieldButton");
            this.addFieldButton.Name = "addFieldButton";
            this.addFieldButton.Click += new System.EventHandler(this.OnAddFieldClicked);
            // 
            // _fieldHeaderPanel
            // 
            this._fieldHeaderPanel.Controls.Add(this.label3);
            this._fieldHeaderPanel.Controls.Add(this._editDefaultLabelDisplayProperties);
            resources.ApplyResources(this._fieldHeaderPanel, "_fieldHeaderPanel");
            this._fieldHeaderPanel.Name = "_fieldHeaderPanel";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _editDefaultLabelDisplayProperties
            // 
            resources.ApplyResources(this._editDefaultLabelDisplayProperties, "_editDefaultLabelDisplayProperties");
            this._editDefaultLabelDisplayProperties.Name = "_editDefaultLabelDisplayProperties";
            this._editDefaultLabelDisplayProperties.TabStop = true;
            this._editDefaultLabelDisplayProperties.VisitedLinkColor = this._editDefaultLabelDisplayProperties.LinkColor;
            this._editDefaultLabelDisplayProperties.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(OnEditDefaultLabelDisplayPropertiesClicked);
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // studyPanel
            // 
            this.studyPanel.AllowDrop = true;
            resources.ApplyResources(this.studyPanel, "studyPanel");
            this.studyPanel.Labels = ((System.Collections.ArrayList)(resources.GetObject("studyPanel.Labels")));
            this.studyPanel.Name = "studyPanel";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // seriesPanel
            // 
            this.seriesPanel.AllowDrop = true;
            resources.ApplyResources(this.seriesPanel, "seriesPanel");
            this.seriesPanel.Labels = ((System.Collections.ArrayList)(resources.GetObject("seriesPanel.Labels")));
            this.seriesPanel.Name = "seriesPanel";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // imagePanel
            // 
            this.imagePanel.Controls.Add(this.lowerRightImagePanel);
            this.imagePanel.Controls.Add(this.lowerLeftImagePanel);
            this.imagePanel.Controls.Add(this.upperRightImagePanel);
            this.imagePanel.Controls.Add(this.upperLeftImagePanel);
            resources.ApplyResources(this.imagePanel, "imagePanel");
            this.imagePanel.Name = "imagePanel";
            this.imagePanel.SizeChanged += new System.EventHandler(this.OnImagePanelSizeChanged);
            // 
            // lowerRightImagePanel
            // 
            this.lowerRightImagePanel.AllowDrop = true;
            resources.ApplyResources(this.lowerRightImagePanel, "lowerRightImagePanel");
            this.lowerRightImagePanel.Labels = ((System.Collections.ArrayList)(resources.GetObject("lowerRightImagePanel.Labels")));
            this.lowerRightImagePanel.Name = "lowerRightImagePanel";
            // 
            // lowerLeftImagePanel
            // 
            this.lowerLeftImagePanel.AllowDrop = true;
            resources.ApplyResources(this.lowerLeftImagePanel, "lowerLeftImagePanel");
            this.lowerLeftImagePanel.Labels = ((System.Collections.ArrayList)(resources.GetObject("lowerLeftImagePanel.Labels")));
            this.lowerLeftImagePanel.Name = "lowerLeftImagePanel";
            // 
            // upperRightImagePanel
            // 
            this.upperRightImagePanel.AllowDrop = true;
            resources.ApplyResources(this.upperRightImagePanel, "upperRightImagePanel");
            this.upperRightImagePanel.Labels = ((System.Collections.ArrayList)(resources.GetObject("upperRightImagePanel.Labels")));
            this.upperRightImagePanel.Name = "upperRightImagePanel";
            // 
            // upperLeftImagePanel
            // 
            this.upperLeftImagePanel.AllowDrop = true;
            resources.ApplyResources(this.upperLeftImagePanel, "upperLeftImagePanel");
            this.upperLeftImagePanel.Labels = ((System.Collections.ArrayList)(resources.GetObject("upperLeftImagePanel.Labels")));
            this.upperLeftImagePanel.Name = "upperLeftImagePanel";
            // 
            // OptionsPageLabels
            // 
            this.Controls.Add(this.imagePanel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.seriesPanel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.studyPanel);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.modalityCenterPanel);
            this.Controls.Add(this.label1);
            this.Name = "OptionsPageLabels";
            resources.ApplyResources(this, "$this");
            this.Title = Strings.R_OptionsPageLabels0003;
            this.modalityCenterPanel.ResumeLayout(false);
            this.modalityCenterPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this._fieldHeaderPanel.ResumeLayout(false);
            this._fieldHeaderPanel.PerformLayout();
            this.imagePanel.ResumeLayout(false);
            this.imagePanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Maps the first, non-modality entry to an empty code and any other entry to its
        /// ModalityInfo code; it expects an item to be selected, which FillControls arranges.
        /// </summary>
        private string SelectedModality
        {
            get
            {
                if( modalityCombo.SelectedItem.ToString() == Strings.R_OptionsPageLabels0004 )
                    return "";
                else
                    return (modalityCombo.SelectedItem as ModalityInfo).Code;
            }
        }

        #region Private Methods

        // Remote dicom labels loading
        private void RefreshFieldList()
        {
            try
            {
                // Re-reads the labels for the selected modality after an add, edit or remove;
                // failures are shown in an error box and leave the list as it was.
                var dicomLabels = App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<IDicomLabelsData>().ReadDicomLabelsByModality(SelectedModality);
                PopulateFieldList(SelectedModality, dicomLabels);
            }
            catch(Exception x)
            {
                ErrorBox.Show(Strings.OptionsPageLabels0001, x, this.Text);
            }
        }


        /// <summary>
        /// Clears and rebuilds the list; each item's Tag holds its DicomLabelInfo, which the edit
        /// and delete handlers read back.
        /// </summary>
        private void PopulateFieldList(string modality, System.Collections.Generic.List<DicomLabelInfo> dicomLabels)
        {
            fieldList.BeginUpdate();
            fieldList.Items.Clear();
            for (int i = 0; i < dicomLabels.Count; i++)
            {
                var dicomLabel = dicomLabels[i];
                // The shown text comes from EnumRes.GetEnumLocaleName given the label's tag, cast
                // to the DICOM tag enum, and the label's Name.
                ListViewItem lvi = new ListViewItem(EnumRes.GetEnumLocaleName((Meltavex.Libraries.Dicom.DicomDataset.Tag)dicomLabel.DicomTag, dicomLabel.Name));
                lvi.Tag = dicomLabel;
                fieldList.Items.Add(lvi);
            }
            fieldList.EndUpdate();
        }


        private void FillControls()
        {
            // ModalityInfo entries show their Code, while the leading plain string shows as
            // itself.
            modalityCombo.DisplayMember = "Code";
            modalityCombo.Items.Add( Strings.R_OptionsPageLabels0004 );
            modalityCombo.SelectedItem = Strings.R_OptionsPageLabels0004;

            try
            {
                var modalities = App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<Meltavex.PACS.Services.IModalitiesData>().ReadModalities();
                foreach (ModalityInfo modality in modalities)
                {
                    modalityCombo.Items.Add(modality);
                    if (currentModality.Length > 0)
                        if (modality.Code == currentModality)
                            modalityCombo.SelectedItem = modality;
                }
            }
            catch (Exception e)
            {
                // Returning here skips loaded = true, so later modality changes won't save the
                // panels before switching.
                ErrorBox.Show(Strings.OptionsPageLabels0002, e, this.Text);
                return;
            }

            loaded = true;
        }

        #endregion

        #region Drag Drop

        private void OnFieldListItemDrag( object sender, ItemDragEventArgs e )
        {
            // The payload is the list's selected-items collection, whose item Tags carry
            // DicomLabelInfo; the panels accept drops because AllowDrop is set on them.
            this.DoDragDrop( fieldList.SelectedItems, DragDropEffects.Copy );
        }

        #endregion

        #region Misc methods

        /// <summary>
        /// Pushes labelPrefs to all six panels; the null checks let this run even before
        /// InitializeComponent has created them.
        /// </summary>
        private void UpdateLabelPanels()
        {
            if (studyPanel != null)
                studyPanel.UpdateLabelProperties(labelPrefs);
            if (seriesPanel != null)
                seriesPanel.UpdateLabelProperties(labelPrefs);
            if (upperLeftImagePanel != null)
                upperLeftImagePanel.UpdateLabelProperties(labelPrefs);
            if (upperRightImagePanel != null)
                upperRightImagePanel.UpdateLabelProperties(labelPrefs);
            if (lowerLeftImagePanel != null)
                lowerLeftImagePanel.UpdateLabelProperties(labelPrefs);
            if (lowerRightImagePanel != null)
                lowerRightImagePanel.UpdateLabelProperties(labelPrefs);
        }

        /// <summary>
        /// Forwards to each panel: isDelete true drops the label from it, false updates the panel's
        /// copy of it.
        /// </summary>
        private void DeleteOrUpdateLabel(DicomLabelInfo dicomLabel, bool isDelete) {
            if (studyPanel != null)
                studyPanel.DeleteOrUpdateLabel(dicomLabel, isDelete);
            if (seriesPanel != null)
                seriesPanel.DeleteOrUpdateLabel(dicomLabel, isDelete);
            if (upperLeftImagePanel != null)
                upperLeftImagePanel.DeleteOrUpdateLabel(dicomLabel, isDelete);
            if (upperRightImagePanel != null)
                upperRightImagePanel.DeleteOrUpdateLabel(dicomLabel, isDelete);
            if (lowerLeftImagePanel != null)
                lowerLeftImagePanel.DeleteOrUpdateLabel(dicomLabel, isDelete);
            if (lowerRightImagePanel != null)
                lowerRightImagePanel.DeleteOrUpdateLabel(dicomLabel, isDelete);
        }

        #region Event Handlers

        private void OnModalityChanged( object sender, EventArgs e )
        {
            // Saving must happen before lastModality is overwritten below, or the old panels would
            // be filed under the new modality.
            if (loaded) //check whether this is our first time fetching
            {
                //Save the state of all the panels
                SaveCurrentLabels();
            }
            lastModality = SelectedModality;
            try
            {
                var dicomLabels = App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<IDicomLabelsData>().ReadDicomLabelsByModality(lastModality);
                //Populate the FieldList
                PopulateFieldList(lastModality, dicomLabels);
                //Use the preferences to repopulate the panels
                ArrayList prefLabelList;
                // This local shadows the ListView field of the same name; inside this block
                // fieldList is the ArrayList of panel labels.
                ArrayList fieldList;

                // Each of the six panels follows the same pattern: stored tag preferences for the
                // modality, matched to archive labels, assigned as the panel's Labels.
                prefLabelList = labelPrefs.GetStudyLabelTags(lastModality);
                fieldList = GetFieldListFromPrefList(prefLabelList, dicomLabels);
                studyPanel.Labels = fieldList;

                prefLabelList = labelPrefs.GetSeriesLabelTags(lastModality);
                fieldList = GetFieldListFromPrefList(prefLabelList, dicomLabels);
                seriesPanel.Labels = fieldList;

                prefLabelList = labelPrefs.GetUpperLeftImageLabelTags(lastModality);
                fieldList = GetFieldListFromPrefList(prefLabelList, dicomLabels);
                upperLeftImagePanel.Labels = fieldList;

                prefLabelList = labelPrefs.GetUpperRightImageLabelTags(lastModality);
                fieldList = GetFieldListFromPrefList(prefLabelList, dicomLabels);
                upperRightImagePanel.Labels = fieldList;

                prefLabelList = labelPrefs.GetLowerLeftImageLabelTags(lastModality);
                fieldList = GetFieldListFromPrefList(prefLabelList, dicomLabels);
                lowerLeftImagePanel.Labels = fieldList;

                prefLabelList = labelPrefs.GetLowerRightImageLabelTags(lastModality);
                fieldList = GetFieldListFromPrefList(prefLabelList, dicomLabels);
                lowerRightImagePanel.Labels = fieldList;
            }
            catch(Exception x)
            {
                ErrorBox.Show(Strings.OptionsPageLabels0001, x, this.Text);
            }
        }

        /// <summary>
        /// Turns stored preferences into LabelPanel.Label entries, keeping their order and newline
        /// flags. A preference is kept only if an archive label matches both its tag and modality;
        /// for example three stored preferences, one of whose labels was removed, give a two-entry
        /// list.
        /// </summary>
        private ArrayList GetFieldListFromPrefList(ArrayList prefs, System.Collections.Generic.List<DicomLabelInfo> dicomLabels)
        {
            ArrayList fields = new ArrayList(prefs.Count);
            foreach( LabelPreferences.Preference pref in prefs )
            {
                var labelInfo = dicomLabels.Find(label => label.DicomTag == (long)pref.tag && label.Modality == pref.dicomLabelModality);
                if (labelInfo != null)
                    fields.Add(new LabelPanel.Label(pref.newLine, labelInfo));
            }
            return fields;
        }

        //Given a list of LabelPanel.Labels, this creates a list of LabelPreferences
        private ArrayList GetPrefListFromLabelList( ArrayList fields )
        {
            // Each Preference records lastModality as its owner together with the label's own
            // modality, its tag narrowed to uint and its newline flag, the values
            // GetFieldListFromPrefList matches on later.
            ArrayList prefs = new ArrayList( fields.Count );
            foreach( LabelPanel.Label field in fields )
                {
                prefs.Add( new LabelPreferences.Preference( lastModality, field.DicomLabel.Modality, (uint)field.DicomLabel.DicomTag, field.NewLine ) );
                }

            return prefs;
        }


        private void OnFieldListDoubleClick(object sender, EventArgs e)
        {
            // Double-clicking a row behaves like the Edit button.
            OnEditFieldClicked(sender, EventArgs.Empty);
        }

        private void OnEditFieldClicked(object sender, EventArgs e)
        {
            if (fieldList.SelectedItems.Count == 0)
                return;

            CreateDicomFieldDialog dialog = new CreateDicomFieldDialog();
            dialog.DicomLabel = fieldList.SelectedItems[0].Tag as DicomLabelInfo;
            // Property keys join the modality text with the tag's decimal text, e.g. modality "MR"
            // and tag 16 give "MR16".
            String currentLabel = dialog.DicomLabel.Modality + dialog.DicomLabel.DicomTag;
            if (labelPrefs.LabelProperties.ContainsKey(currentLabel))
                dialog.LabelProperties = (labelPrefs.LabelProperties[currentLabel] as LabelPreferences.DicomLabelProperties);

            // The dialog gets the label-level defaults so it can show what the label inherits when
            // it has no own properties.
            dialog.DefaultLabelLevelProperties = labelPrefs.LabelLevelProperties;

            if( dialog.ShowDialog(this) == DialogResult.OK)
                {
                DicomLabelInfo dicomLabel = dialog.DicomLabel;
                String newLabel = dicomLabel.Modality + dicomLabel.DicomTag.ToString();

                // The row is updated in place so the selection survives until RefreshFieldList
                // rebuilds the list below.
                fieldList.SelectedItems[0].Tag = dicomLabel;
                fieldList.SelectedItems[0].Text = EnumRes.GetEnumLocaleName((Meltavex.Libraries.Dicom.DicomDataset.Tag)dicomLabel.DicomTag, dicomLabel.Name);

                // A null result means the label has no own properties, so any stored entry is
                // removed; an existing entry is not replaced by the branch below.
                if (dialog.LabelProperties == null && !String.IsNullOrEmpty(newLabel))
                {
                    labelPrefs.LabelProperties.Remove(newLabel);
                }
                else if (!labelPrefs.LabelProperties.ContainsKey(newLabel) && dialog.LabelProperties != null)
                {
                    labelPrefs.LabelProperties.Add(newLabel, dialog.LabelProperties);
                }

                // The dialog's shouldDelete flag decides whether the panels drop the label or
                // refresh it.
                DeleteOrUpdateLabel(dicomLabel, dialog.shouldDelete);
                RefreshFieldList();
                UpdateLabelPanels();
                // Files the updated panel contents under the selected modality so the edit
                // outlasts a later modality change.
                SaveCurrentLabelsForModality(this.SelectedModality);
                }
            }

        private void OnDeleteFieldClicked(object sender, EventArgs e)
            {
            // Checked again here as well as in the button's Enabled state.
            if (!canRemoveFields)
                return;

            if (fieldList.SelectedItems.Count == 0)
                return;

            DicomLabelInfo dicomLabel = fieldList.SelectedItems[0].Tag as DicomLabelInfo;

            // Asks for confirmation with the label's name; anything but OK cancels before the
            // archive is touched.
            if (MessageBox.Show(this, String.Format(Strings.R_OptionsPageLabels0006, dicomLabel.Name), Strings.R_OptionsPageLabels0007, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.OK)
                return;

            var dicomLabelsData = App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<IDicomLabelsData>();
            String currentLabel = dicomLabel.Modality + dicomLabel.DicomTag.ToString();
            // The key is built before removal, then the label is removed on the archive before
            // local properties and panels are cleaned up.
            dicomLabelsData.RemoveDicomLabel(dicomLabel);

            labelPrefs.LabelProperties.Remove(currentLabel);

            // remove the label from all the displays
            DeleteOrUpdateLabel(dicomLabel, true);

            RefreshFieldList();
            UpdateLabelPanels();
            SaveCurrentLabelsForModality(this.SelectedModality);
            }

        private void OnAddFieldClicked(object sender, EventArgs e)
            {
            // Unlike edit, no panel contents are saved here, since a newly added label is not yet
            // on any panel.
            CreateDicomFieldDialog dialog = new CreateDicomFieldDialog();
            dialog.DefaultLabelLevelProperties = labelPrefs.LabelLevelProperties;

            if( dialog.ShowDialog(this) == DialogResult.OK )
                {
                DicomLabelInfo dicomLabel = dialog.DicomLabel;

                String newLabel = dicomLabel.Modality + dicomLabel.DicomTag.ToString();
                if (!labelPrefs.LabelProperties.ContainsKey(newLabel) && dialog.LabelProperties != null)
                {
                    labelPrefs.LabelProperties.Add(newLabel, dialog.LabelProperties);
                }

                UpdateLabelPanels();
                // Re-reads the archive's labels for the selected modality into the list.
                RefreshFieldList();

                }
            }

        private void OnEditDefaultLabelDisplayPropertiesClicked(System.Object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
            {
            // The editor starts from the current label-level defaults; only OK replaces them and
            // refreshes the panels.
            DefaultLabelPropertiesEditor pe = new DefaultLabelPropertiesEditor(this.labelPrefs.LabelLevelProperties);
            if (pe.ShowDialog(this) == DialogResult.OK)
                {
                this.labelPrefs.LabelLevelProperties = pe.LabelLevelProperties;
                UpdateLabelPanels();
                }
            }

        public override void OnSave( object sender, CancelEventArgs e )
        {
            // The shown modality's panels are written back first so its latest layout is part of
            // the preferences being published.
            SaveCurrentLabels();
            App.Instance.Preferences.Label = LabelPreferences;
            //update the labels that exist in the printing system
            App.Instance.LoadDicomLabels();
        }


        private void OnFieldListSelectionChanged(object sender, EventArgs e)
            {
                // Edit needs one selected row; remove also needs canRemoveFields.
                editFieldButton.Enabled = fieldList.SelectedItems.Count > 0;
                removeFieldButton.Enabled = (fieldList.SelectedItems.Count > 0) && canRemoveFields;
            }
        #endregion

        /// <summary>
        /// Stores all six panels under lastModality; OnModalityChanged and OnSave call it.
        /// </summary>
        private void SaveCurrentLabels()
        {
            ArrayList fields = null;
            //Get the labels as a list of LabelPanel.Label and set the preferences
            fields = studyPanel.Labels;
            labelPrefs.SetStudyLabelTags(lastModality, GetPrefListFromLabelList(fields));
            fields = seriesPanel.Labels;
            labelPrefs.SetSeriesLabelTags(lastModality, GetPrefListFromLabelList(fields));
            fields = upperLeftImagePanel.Labels;
            labelPrefs.SetUpperLeftImageLabelTags(lastModality, GetPrefListFromLabelList(fields));
            fields = upperRightImagePanel.Labels;
            labelPrefs.SetUpperRightImageLabelTags(lastModality, GetPrefListFromLabelList(fields));
            fields = lowerLeftImagePanel.Labels;
            labelPrefs.SetLowerLeftImageLabelTags(lastModality, GetPrefListFromLabelList(fields));
            fields = lowerRightImagePanel.Labels;
            labelPrefs.SetLowerRightImageLabelTags(lastModality, GetPrefListFromLabelList(fields));
        }
        /// <summary>
        /// Same as SaveCurrentLabels but under the modality passed in; the Preference entries still
        /// record lastModality as their owner.
        /// </summary>
        private void SaveCurrentLabelsForModality(string modality)
        {
            ArrayList fields = null;
            //Get the labels as a list of LabelPanel.Label and set the preferences
            fields = studyPanel.Labels;
            labelPrefs.SetStudyLabelTags(modality, GetPrefListFromLabelList(fields));
            fields = seriesPanel.Labels;
            labelPrefs.SetSeriesLabelTags(modality, GetPrefListFromLabelList(fields));
            fields = upperLeftImagePanel.Labels;
            labelPrefs.SetUpperLeftImageLabelTags(modality, GetPrefListFromLabelList(fields));
            fields = upperRightImagePanel.Labels;
            labelPrefs.SetUpperRightImageLabelTags(modality, GetPrefListFromLabelList(fields));
            fields = lowerLeftImagePanel.Labels;
            labelPrefs.SetLowerLeftImageLabelTags(modality, GetPrefListFromLabelList(fields));
            fields = lowerRightImagePanel.Labels;
            labelPrefs.SetLowerRightImageLabelTags(modality, GetPrefListFromLabelList(fields));
        }


        /// <summary>
        /// Splits the image panel into quadrants with integer division: a 301×200 panel gives four
        /// 150×100 panels, the right column starting at x=150 and one pixel column left uncovered.
        /// </summary>
        private void OnImagePanelSizeChanged(object sender, EventArgs e)
        {
            upperLeftImagePanel.Location = new Point(0, 0);
            upperLeftImagePanel.Size = new Size(imagePanel.Width / 2, imagePanel.Height / 2);

            upperRightImagePanel.Location = new Point(imagePanel.Width / 2, 0);
            upperRightImagePanel.Size = new Size(imagePanel.Width / 2, imagePanel.Height / 2);

            lowerLeftImagePanel.Location = new Point(0, imagePanel.Height / 2);
            lowerLeftImagePanel.Size = new Size(imagePanel.Width / 2, imagePanel.Height / 2);

            lowerRightImagePanel.Location = new Point(imagePanel.Width / 2, imagePanel.Height / 2);
            lowerRightImagePanel.Size = new Size(imagePanel.Width / 2, imagePanel.Height / 2);
        }
        #endregion
    }
}
