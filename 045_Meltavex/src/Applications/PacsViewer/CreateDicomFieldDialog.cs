/*
 * Runs a dialog that adds a DICOM label field or edits an existing one, and sets the font size and
 * colour for that field. A caller sets DicomLabel, DefaultLabelLevelProperties and LabelProperties
 * before showing it; with no DicomLabel the dialog creates a new field. OnLoad fills the modality
 * list from the primary archive and copies the label's values into the controls, keeping a copy of
 * each shown value. OnOKClicked compares the entries with those copies to decide whether to remove
 * the old label, send an update, or do neither. It then leaves the result in DicomLabel and
 * LabelProperties, where LabelProperties is null when the display settings were not changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Libraries.Dicom;
using static Meltavex.Libraries.Dicom.DicomDataset;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;
using static Meltavex.Applications.PacsViewer.AppCore.Options.LabelPreferences;

namespace Meltavex.Applications.PacsViewer
{
  public class CreateDicomFieldDialog : System.Windows.Forms.Form
  {
    /// <summary>
    /// Set on OK to true when the chosen modality differs from the one shown at load. For a new
    /// field the stored modality is null, so this is always true.
    /// </summary>
    public bool shouldDelete;
    /// <summary>
    /// The original* fields hold the values shown in OnLoad for an existing label. They stay null,
    /// or 0 for the level, when the dialog creates a new field.
    /// </summary>
    private string originalName;
    private string originalLabel;
    private string originalModality;
    private string originalGroup;
    private string originalElement;
    private int originalLevel;

    private DicomLabelInfo _dicomLabel;

    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox groupTB;
    private System.Windows.Forms.TextBox elementTB;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox modalityCombo;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox nameTB;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.TextBox labelTB;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.ComboBox levelCombo;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components;
    /// <summary>
    /// Font size and colour chosen for this field. On OK this becomes null when the user changed
    /// nothing.
    /// </summary>
    private DicomLabelProperties _labelProperties;
    /// <summary>
    /// The per-level default that is passed to the display control as its default size and colour.
    /// </summary>
    private DicomLabelProperties _defaultLabelProperty;
    private LabelDisplayPropertiesControl _labelDisplayPropertiesCtrl = new LabelDisplayPropertiesControl();
    /// <summary>
    /// Per-level defaults, matched by comparing each entry's Type as an int with a level index.
    /// </summary>
    private List<DicomLabelLevelProperties> _defaultLabelProperties = new List<DicomLabelLevelProperties>();

    public CreateDicomFieldDialog()
    {
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      // Subscribed after InitializeComponent, so the handler only sees level changes made after
      // the form is built, such as the one OnLoad makes.
      this.levelCombo.SelectedIndexChanged += new EventHandler(this.OnSelectedLevelChanged);

      _labelDisplayPropertiesCtrl.AllowReset = true;
      // Placed below the designer controls. It is added here because the designer layout does not
      // create it.
      _labelDisplayPropertiesCtrl.Location = new Point(4, 152);
      this.Controls.Add(_labelDisplayPropertiesCtrl);
    }

    public DicomLabelInfo DicomLabel
    {
      get { return _dicomLabel; }
      set { _dicomLabel = value; }
    }

    /// <summary>
    /// Write-only. The setter replaces the previous list with a copy of the array's elements.
    /// </summary>
    public DicomLabelLevelProperties[] DefaultLabelLevelProperties
    {
      set
      {
        _defaultLabelProperties.Clear();
        _defaultLabelProperties.AddRange(value);
      }
    }

    public DicomLabelProperties LabelProperties
    {
      get { return _labelProperties; }
      set
      {
        // The check applies only when DicomLabel is already set, so callers must assign DicomLabel
        // before LabelProperties for it to run. Example: a label with tag 0x00100010 and modality
        // "CT" rejects properties that have tag 0x00100020 or modality "MR".
        if (_dicomLabel != null && value != null)
        {
          if ((uint)_dicomLabel.DicomTag != value.DicomTag || _dicomLabel.Modality != value.Modality)
            throw new ArgumentException(Strings.R_CreateDicomFieldDialog0008);
        }

        _labelProperties = value;
      }
    }

    private DicomLabelProperties GetDefaultLabelProperties()
    {
      if (this._dicomLabel != null)
      {
        // For an existing label, a matching per-level default wins. Without one, the fallback is
        // NORMAL size and the colour of ImageLabel.Brushes at the label's level index.
        DicomLabelLevelProperties labelLevelProp = _defaultLabelProperties.Find(delegate(DicomLabelLevelProperties labelProperty) { return (int)labelProperty.Type == this._dicomLabel.Level; });
        if (labelLevelProp != null)
        {
          return new DicomLabelProperties((uint)this._dicomLabel.DicomTag, this._dicomLabel.Modality, labelLevelProp.LevelProperties.FontSize, labelLevelProp.LevelProperties.LabelColor);
        }
        else
        {
          return new DicomLabelProperties((uint)this._dicomLabel.DicomTag, this._dicomLabel.Modality, DicomLabelFontSizes.NORMAL,
            ImageLabel.Brushes[this._dicomLabel.Level].Color);
        }
      }
      else if (this.levelCombo.SelectedIndex > -1)
      {
        DicomLabelLevelProperties labelLevelProp = _defaultLabelProperties.Find(delegate(DicomLabelLevelProperties labelProperty) 
          {
            return (int)labelProperty.Type == this.levelCombo.SelectedIndex; 
          });
        // For a new field, tag 0 and an empty modality are placeholders; OK replaces them with the
        // saved label's values.
        return new DicomLabelProperties(0, "", labelLevelProp.LevelProperties.FontSize, labelLevelProp.LevelProperties.LabelColor);
      }
      // No label and no level selected gives NORMAL size in white.
      return new DicomLabelProperties(0, "", DicomLabelFontSizes.NORMAL, Color.White);
    }

    private void OnSelectedLevelChanged(object sender, EventArgs e)
    {
      if (this.levelCombo.SelectedIndex > -1)
      {
        DicomLabelLevelProperties labelLevelProp = _defaultLabelProperties.Find(delegate(DicomLabelLevelProperties labelProperty)
        {
          return (int)labelProperty.Type == this.levelCombo.SelectedIndex;
        });
        // Picking a level always rebuilds the default from that level's entry, even when editing
        // an existing label.
        _defaultLabelProperty = new DicomLabelProperties(0, "", labelLevelProp.LevelProperties.FontSize, labelLevelProp.LevelProperties.LabelColor);
      }
      else
      {
        _defaultLabelProperty = GetDefaultLabelProperties();
      }

      // The shown size and colour follow the level only if there are no stored properties and the
      // user has not edited them. The defaults are refreshed in every case.
      if(_labelProperties == null && !_labelDisplayPropertiesCtrl.DisplayPropertyChanged)
      {
        _labelDisplayPropertiesCtrl.FontColor = _defaultLabelProperty.LabelColor;
        _labelDisplayPropertiesCtrl.FontSize = _defaultLabelProperty.FontSize;
      }
      _labelDisplayPropertiesCtrl.DefaultFontColor = _defaultLabelProperty.LabelColor;
      _labelDisplayPropertiesCtrl.DefaultFontSize = _defaultLabelProperty.FontSize;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateDicomFieldDialog));
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.levelCombo = new System.Windows.Forms.ComboBox();
      this.label6 = new System.Windows.Forms.Label();
      this.elementTB = new System.Windows.Forms.TextBox();
      this.groupTB = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.modalityCombo = new System.Windows.Forms.ComboBox();
      this.label4 = new System.Windows.Forms.Label();
      this.nameTB = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.labelTB = new System.Windows.Forms.TextBox();
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.levelCombo);
      this.groupBox1.Controls.Add(this.label6);
      this.groupBox1.Controls.Add(this.elementTB);
      this.groupBox1.Controls.Add(this.groupTB);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // levelCombo
      // 
      this.levelCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.levelCombo.Items.AddRange(new object[] {
      resources.GetString("levelCombo.Items"),
      resources.GetString("levelCombo.Items1"),
      resources.GetString("levelCombo.Items2"),
      resources.GetString("levelCombo.Items3")});
      resources.ApplyResources(this.levelCombo, "levelCombo");
      this.levelCombo.Name = "levelCombo";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // elementTB
      // 
      resources.ApplyResources(this.elementTB, "elementTB");
      this.elementTB.Name = "elementTB";
      // 
      // groupTB
      // 
      resources.ApplyResources(this.groupTB, "groupTB");
      this.groupTB.Name = "groupTB";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // modalityCombo
      // 
      this.modalityCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.modalityCombo, "modalityCombo");
      this.modalityCombo.Name = "modalityCombo";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // nameTB
      // 
      resources.ApplyResources(this.nameTB, "nameTB");
      this.nameTB.Name = "nameTB";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // labelTB
      // 
      resources.ApplyResources(this.labelTB, "labelTB");
      this.labelTB.Name = "labelTB";
      // 
      // okButton
      // 
      resources.ApplyResources(this.okButton, "okButton");
      this.okButton.Name = "okButton";
      this.okButton.Click += new System.EventHandler(this.OnOKClicked);
      // 
      // cancelButton
      // 
      resources.ApplyResources(this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      // 
      // CreateDicomFieldDialog
      // 
      this.AcceptButton = this.okButton;
      resources.ApplyResources(this, "$this");
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.labelTB);
      this.Controls.Add(this.nameTB);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.modalityCombo);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.groupBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CreateDicomFieldDialog";
      this.ShowInTaskbar = false;
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    protected override void OnLoad(EventArgs e)
    {
      try
      {
        // The "Universal" entry is a plain string placed first. The other items are ModalityInfo
        // objects shown by their Code.
        this.modalityCombo.DisplayMember = "Code";
        this.modalityCombo.Items.Add(Strings.R_CreateDicomFieldDialog0005);   // Universal

        foreach (ModalityInfo modality in App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<IModalitiesData>().ReadModalities())
        {
          this.modalityCombo.Items.Add(modality);

          // Preselects the archive modality whose code matches the label's modality.
          if (this._dicomLabel != null && this._dicomLabel.Modality == ((Meltavex.PACS.Services.Modality)modality).Code)
            this.modalityCombo.SelectedItem = modality;
        }
        if (_dicomLabel != null)
        {
          this.Text = Strings.R_CreateDicomFieldDialog0006;
          // The tag is cast through int to Tag so the localised name and label can be looked up,
          // with the stored Name and Label passed as the other argument.
          nameTB.Text = EnumRes.GetEnumLocaleName<Tag>((Tag)(int)(uint)_dicomLabel.DicomTag, _dicomLabel.Name);
          this.originalName = nameTB.Text;
          labelTB.Text = EnumRes.GetEnumLocaleLabel<Tag>((Tag)(int)(uint)_dicomLabel.DicomTag, _dicomLabel.Label);
          this.originalLabel = labelTB.Text;
          // An empty modality means the label applies to every modality, so the Universal entry is
          // selected.
          if (_dicomLabel.Modality == "")
          {
            this.modalityCombo.SelectedItem = Strings.R_CreateDicomFieldDialog0005;
          }
          // Taken from the combo text, which is the Code for archive modalities or the Universal
          // string. OK compares this against the same kinds of value.
          this.originalModality = this.modalityCombo.Text;
          // The upper 16 bits of the tag are the group and the lower 16 are the element. Example:
          // 0x00100020 gives group 0x0010 and element 0x0020, each formatted with a resource
          // format string.
          uint group = (uint)_dicomLabel.DicomTag >> 16;
          groupTB.Text = group.ToString(Strings.R_CreateDicomFieldDialog0007);
          this.originalGroup = groupTB.Text;
          group = (uint)_dicomLabel.DicomTag & 0xffff;
          elementTB.Text = group.ToString(Strings.R_CreateDicomFieldDialog0007);
          this.originalElement = elementTB.Text;
          // Assigning SelectedIndex raises OnSelectedLevelChanged when the index changes, which
          // sets _defaultLabelProperty.
          this.originalLevel = levelCombo.SelectedIndex = _dicomLabel.Level;
        }
      }
      catch (Exception ex)
      {
        // If loading fails, the error is shown and everything below, including base.OnLoad, is
        // skipped.
        ErrorBox.Show(Strings.CreateDicomFieldDialog0004, ex, this.Text);
        return;
      }

      // Stored properties take priority. Otherwise the computed default supplies both the current
      // and the default values.
      DicomLabelProperties labelProperties = this._labelProperties;
      if (labelProperties == null)
      {
        labelProperties = this._defaultLabelProperty = GetDefaultLabelProperties();
      }

      _labelDisplayPropertiesCtrl.FontSize = labelProperties.FontSize;
      _labelDisplayPropertiesCtrl.FontColor = labelProperties.LabelColor;
      _labelDisplayPropertiesCtrl.DefaultFontColor = _defaultLabelProperty.LabelColor;
      _labelDisplayPropertiesCtrl.DefaultFontSize = _defaultLabelProperty.FontSize;

      base.OnLoad(e);
    }

    private void OnOKClicked(object sender, EventArgs e)
    {
      // Name, modality, group, element and level are all required; the label text may be empty.
      if (this.nameTB.Text.Length == 0 ||
          this.modalityCombo.SelectedItem == null ||
          this.groupTB.Text.Length == 0 ||
          this.elementTB.Text.Length == 0 ||
          this.levelCombo.SelectedItem == null)
      {
        MessageBox.Show(this, Strings.CreateDicomFieldDialog0001);
        return;
      }

      string modality = this.modalityCombo.SelectedItem is string ?                   // start with the special case
                          (string)this.modalityCombo.SelectedItem :                   // it's the generic modalities case
                          ((Meltavex.PACS.Services.Modality)(ModalityInfo)modalityCombo.SelectedItem).Code;  // else get the modality from the items stored

      uint group, element;
      uint originalGroup = 0, originalElement = 0;
      bool originalGEExist = false;
      try
      {
        // Group and element are read as hex, so "0010" becomes 16. Invalid text or a value above
        // FFFFFFFF lands in the catch below.
        group = UInt32.Parse(groupTB.Text, System.Globalization.NumberStyles.HexNumber);
        element = UInt32.Parse(elementTB.Text, System.Globalization.NumberStyles.HexNumber);
        // Original group and element exist only when an existing label was loaded.
        if (!string.IsNullOrEmpty(this.originalGroup) && !string.IsNullOrEmpty(this.originalElement))
        {
          originalGroup = UInt32.Parse(this.originalGroup, System.Globalization.NumberStyles.HexNumber);
          originalElement = UInt32.Parse(this.originalElement, System.Globalization.NumberStyles.HexNumber);
          originalGEExist = true;
        }
      }
      catch
      {
        MessageBox.Show(this, Strings.CreateDicomFieldDialog0002);
        return;
      }

      try
      {
        bool delete = false;
        IDicomLabelsData dicomLabels = App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<IDicomLabelsData>();
        this.shouldDelete = !(modality == this.originalModality);
        if (originalGEExist == true)
        {

          // The old label is removed when the group, element or modality has changed, and only if
          // the archive supports removal.
          if (!(group == originalGroup && element == originalElement && this.shouldDelete == false))
          {
            if (App.Instance.DataSources.PrimaryArchive.SupportsFeature(FeatureListEnum.RemoveDicomLabel))
            {

              dicomLabels.RemoveDicomLabel(this.DicomLabel);
              delete = true;
            }
          }
        }

        // A new field always reaches the update, because originalName is null and the name was
        // required to be non-empty.
        if (delete || this.originalName != this.nameTB.Text ||  
            this.originalLabel != this.labelTB.Text ||
            this.originalLevel != this.levelCombo.SelectedIndex ||
            modality != this.originalModality)
        {           
          List<Meltavex.PACS.Services.DicomLabelInfo> dicomLabelInfo = dicomLabels.UpdateDicomLabel(new DicomLabel
                                                                                   {
                                                                                     DicomTag = ((uint)(group << 16) | element),
                                                                                     Modality = (modality == Strings.R_CreateDicomFieldDialog0005) ? "" : modality,
                                                                                     Name = nameTB.Text,
                                                                                     Label = labelTB.Text,
                                                                                     Level = (DicomLabelLevel)levelCombo.SelectedIndex
                                                                                   });
          // The first returned entry replaces DicomLabel, so the tag and modality used below come
          // from the saved label.
          this._dicomLabel = dicomLabelInfo[0];  
        }

        if (_labelDisplayPropertiesCtrl.DisplayPropertyChanged)
        {
          if (_labelProperties == null)
          {
            _labelProperties = new DicomLabelProperties((uint)this._dicomLabel.DicomTag,
                                                  this._dicomLabel.Modality,
                                                  this._labelDisplayPropertiesCtrl.FontSize,
                                                  this._labelDisplayPropertiesCtrl.FontColor);
          }
          else
          {
            // This mutates the existing object in place, so the tag and modality check in the
            // LabelProperties setter does not run.
            this.LabelProperties.LabelColor = this._labelDisplayPropertiesCtrl.FontColor;
            this.LabelProperties.FontSize = this._labelDisplayPropertiesCtrl.FontSize;
            this.LabelProperties.DicomTag = (uint)this._dicomLabel.DicomTag;
            this.LabelProperties.Modality = this._dicomLabel.Modality;
          }
        }
        else
        {
          // Null tells the caller the display settings were left alone.
          _labelProperties = null;
        }

        // Setting DialogResult closes the modal dialog with OK. On an exception it is not set, so
        // the dialog stays open.
        this.DialogResult = DialogResult.OK;
      }
      catch (Exception exn)
      {
        MessageBox.Show(this, String.Format(Strings.CreateDicomFieldDialog0003, exn.ToString()));
      }
    }
  }
}
