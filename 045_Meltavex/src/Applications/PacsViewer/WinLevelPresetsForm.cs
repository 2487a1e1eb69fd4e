/*
 * Provides a single editing window for the per-modality window/level presets; ShowForm creates or
 * raises it, and OnClosed clears the shared instance. On load it clones the application's presets
 * and fills a modality list and a twelve-slot preset list. Choosing a modality and a slot selects
 * one Presets object and one index into it. From then on, the name box and the two number boxes
 * write straight into that slot as they change, and ReadControls flushes them before either
 * selection moves. OK assigns the edited clone to the application preferences and refreshes the
 * study toolbars, while Cancel closes without assigning it.
 */
namespace Meltavex.Applications.PacsViewer
{
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer;

/// <summary>
/// Summary description for WinLevelPresetsForm.
/// </summary>
public class WinLevelPresetsForm : NotificationForm
{
	/// <summary>
	/// Set only by ShowForm and cleared in OnClosed; the constructor never stores the new form
	/// here.
	/// </summary>
	private static WinLevelPresetsForm instance = null;
    private WinLevelPresets presets;            // Modality contains its 12 preset values in an array.
    /// <summary>
    /// Null until a modality is chosen, and every write-back handler checks it together with
    /// selectedPreset.
    /// </summary>
    private WinLevelPresets.Presets modalityPresets = null;  // Holds Currently selected presets.  Conatins arrays.
    /// <summary>
    /// -1 means no slot has been chosen yet; otherwise this is an index from 0 to 11 into the
    /// arrays of modalityPresets.
    /// </summary>
    private int selectedPreset = -1;            // Currently selected preset.

    private System.Windows.Forms.Label labelModality;
    private System.Windows.Forms.ComboBox comboBoxModality;
    private System.Windows.Forms.Label labelPreset;
    private System.Windows.Forms.ComboBox comboBoxPreset;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.TextBox textBoxName;
    private System.Windows.Forms.Label labelWindow;
    private System.Windows.Forms.Label labelLevel;
    private System.Windows.Forms.Button buttonCurrentWinLevel;
    private System.Windows.Forms.GroupBox groupBoxPresetValues;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.Button buttonCancel;
    private NumericUpDown numericUpDownWindow;
    private NumericUpDown numericUpDownLevel;
	private System.ComponentModel.Container components = null;

    public WinLevelPresetsForm()
    {
        // A form built directly while another one is registered raises the open form and closes
        // itself.
        if ( instance != null )
        {
            instance.BringToFront();
            Close();
        }

        // Required designer variable.
        InitializeComponent();
        FadeOnClose = false;
        InactiveOpacity = 0.5;

        // Initialize values for control max and mins.
        numericUpDownWindow.Minimum = 0;
        // These ranges replace the designer's Maximum of 0, so they must come after
        // InitializeComponent; they also keep every value inside int range, so decimal.ToInt32 in
        // the write-back handlers cannot overflow.
        numericUpDownWindow.Maximum = int.MaxValue;
        numericUpDownWindow.Value   = 0;

        numericUpDownLevel.Minimum = int.MinValue;
        numericUpDownLevel.Maximum = int.MaxValue;
        numericUpDownLevel.Value   = 0;
    }
    
    public static WinLevelPresetsForm Instance
    {
        get { return instance; }
    }
    
    public static void ShowForm()
    {
        // The first call creates and shows the form; later calls only bring the open form forward,
        // until OnClosed clears the field.
        if ( instance == null )
        {
            instance = new WinLevelPresetsForm();
            instance.Show();
        }
        else
        {
            instance.BringToFront();
        }
    }

	protected override void Dispose( bool disposing )
	{
        // Clean up any resources being used.
		if( disposing && (components != null) )
        {
            components.Dispose();
        }

		base.Dispose( disposing );
	}

	#region Windows Form Designer generated code

	/// <summary> 
    /// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WinLevelPresetsForm));
        this.labelModality = new System.Windows.Forms.Label();
        this.comboBoxModality = new System.Windows.Forms.ComboBox();
        this.labelPreset = new System.Windows.Forms.Label();
        this.comboBoxPreset = new System.Windows.Forms.ComboBox();
        this.labelName = new System.Windows.Forms.Label();
        this.textBoxName = new System.Windows.Forms.TextBox();
        this.labelWindow = new System.Windows.Forms.Label();
        this.labelLevel = new System.Windows.Forms.Label();
        this.buttonCurrentWinLevel = new System.Windows.Forms.Button();
        this.groupBoxPresetValues = new System.Windows.Forms.GroupBox();
        this.numericUpDownWindow = new System.Windows.Forms.NumericUpDown();
        this.numericUpDownLevel = new System.Windows.Forms.NumericUpDown();
        this.buttonOk = new System.Windows.Forms.Button();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.groupBoxPresetValues.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWindow)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLevel)).BeginInit();
        this.SuspendLayout();
        // 
        // labelModality
        // 
        this.labelModality.FlatStyle = System.Windows.Forms.FlatStyle.System;
        resources.ApplyResources(this.labelModality, "labelModality");
        this.labelModality.Name = "labelModality";
        // 
        // comboBoxModality
        // 
        this.comboBoxModality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        resources.ApplyResources(this.comboBoxModality, "comboBoxModality");
        this.comboBoxModality.Name = "comboBoxModality";
        this.comboBoxModality.SelectedIndexChanged += new System.EventHandler(this.OnModalitySelectedIndexChanged);
        // 
        // labelPreset
        // 
        this.labelPreset.FlatStyle = System.Windows.Forms.FlatStyle.System;
        resources.ApplyResources(this.labelPreset, "labelPreset");
        this.labelPreset.Name = "labelPreset";
        // 
        // comboBoxPreset
        // 
        this.comboBoxPreset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        resources.ApplyResources(this.comboBoxPreset, "comboBoxPreset");
        this.comboBoxPreset.Name = "comboBoxPreset";
        this.comboBoxPreset.SelectedIndexChanged += new System.EventHandler(this.OnPresetSelectedIndexChanged);
        // 
        // labelName
        // 
        this.labelName.FlatStyle = System.Windows.Forms.FlatStyle.System;
        resources.ApplyResources(this.labelName, "labelName");
        this.labelName.Name = "labelName";
        // 
        // textBoxName
        // 
        resources.ApplyResources(this.textBoxName, "textBoxName");
        this.textBoxName.Name = "textBoxName";
        this.textBoxName.Validating += new System.ComponentModel.CancelEventHandler(this.OnNameValidating);
        this.textBoxName.TextChanged += new System.EventHandler(this.OnNameTextChanged);
        // 
        // labelWindow
        // 
        this.labelWindow.FlatStyle = System.Windows.Forms.FlatStyle.System;
        resources.ApplyResources(this.labelWindow, "labelWindow");
        this.labelWindow.Name = "labelWindow";
        // 
        // labelLevel
        // 
        this.labelLevel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        resources.ApplyResources(this.labelLevel, "labelLevel");
        this.labelLevel.Name = "labelLevel";
        // 
        // buttonCurrentWinLevel
        // 
        resources.ApplyResources(this.buttonCurrentWinLevel, "buttonCurrentWinLevel");
        this.buttonCurrentWinLevel.Name = "buttonCurrentWinLevel";
        this.buttonCurrentWinLevel.Click += new System.EventHandler(this.OnApplyCurrentWL);
        // 
        // groupBoxPresetValues
        // 
        this.groupBoxPresetValues.Controls.Add(this.labelWindow);
        this.groupBoxPresetValues.Controls.Add(this.labelName);
        this.groupBoxPresetValues.Controls.Add(this.buttonCurrentWinLevel);
        this.groupBoxPresetValues.Controls.Add(this.labelLevel);
        this.groupBoxPresetValues.Controls.Add(this.textBoxName);
        this.groupBoxPresetValues.Controls.Add(this.numericUpDownWindow);
        this.groupBoxPresetValues.Controls.Add(this.numericUpDownLevel);
        this.groupBoxPresetValues.FlatStyle = System.Windows.Forms.FlatStyle.System;
        resources.ApplyResources(this.groupBoxPresetValues, "groupBoxPresetValues");
        this.groupBoxPresetValues.Name = "groupBoxPresetValues";
        this.groupBoxPresetValues.TabStop = false;
        // 
        // numericUpDownWindow
        // 
        resources.ApplyResources(this.numericUpDownWindow, "numericUpDownWindow");
        this.numericUpDownWindow.Maximum = new decimal(new int[4] {
            0,
            0,
            0,
            0});
        this.numericUpDownWindow.Name = "numericUpDownWindow";
        this.numericUpDownWindow.ValueChanged += new System.EventHandler(this.OnWindowValueChanged);
        // 
        // numericUpDownLevel
        // 
        resources.ApplyResources(this.numericUpDownLevel, "numericUpDownLevel");
        this.numericUpDownLevel.Name = "numericUpDownLevel";
        this.numericUpDownLevel.ValueChanged += new System.EventHandler(this.OnLevelValueChanged);
        // 
        // buttonOk
        // 
        this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.buttonOk, "buttonOk");
        this.buttonOk.Name = "buttonOk";
        this.buttonOk.Click += new System.EventHandler(this.OnOk);
        // 
        // buttonCancel
        // 
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.Click += new System.EventHandler(this.OnCancelClicked);
        // 
        // WinLevelPresetsForm
        // 
        this.AcceptButton = this.buttonOk;
        resources.ApplyResources(this, "$this");
        this.CancelButton = this.buttonCancel;
        this.Controls.Add(this.buttonCancel);
        this.Controls.Add(this.buttonOk);
        this.Controls.Add(this.groupBoxPresetValues);
        this.Controls.Add(this.comboBoxPreset);
        this.Controls.Add(this.labelPreset);
        this.Controls.Add(this.comboBoxModality);
        this.Controls.Add(this.labelModality);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "WinLevelPresetsForm";
        this.Closed += new System.EventHandler(this.OnClosed);
        this.Load += new System.EventHandler(this.OnLoad);
        this.groupBoxPresetValues.ResumeLayout(false);
        this.groupBoxPresetValues.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWindow)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLevel)).EndInit();
        this.ResumeLayout(false);

    }
	#endregion

    /// <summary>
    /// Populates the form controls
    /// </summary>
    private void FillControls()
    {
        // Populate modality and preset drop-downs.
        for ( int i = 1; i < 24; i++ )
        {
            // Lists modality indices 1 to 23, and each item's context value is its index, later
            // cast to Modality and used to look up the abbreviation.
            ControlItem item = new ControlItem( ModalityValues.Abbreviations[i] + " - " + ModalityValues.Descriptions[i], i,
                ControlItem.ItemPurpose.PermanentDataItem, false );
            comboBoxModality.Items.Add( item );
        }

        // There are 12 presets in the NovaPACS system
        for ( int i = 0; i < 12; i++ )
        {
            // Context value i is the slot index into the twelve-entry arrays that the
            // three-argument Presets constructor creates.
            ControlItem item = new ControlItem( "W/L Preset " + (i + 1).ToString(), i, ControlItem.ItemPurpose.PermanentDataItem, false );
            comboBoxPreset.Items.Add( item );
        }
    }

    private void OnLoad(object sender, EventArgs e)
    {
        // Clone the local settings.
        presets = App.Instance.Preferences.WinLevel.WinLevelPresets.Clone();

        // All edits made in this form go to the clone taken above, which reaches the preferences
        // only when OnOk assigns it.
        FillControls();
    }

    /// <summary>
    /// Display the current preset values currently selected in the drop-downs.
    /// </summary>
    private void ShowPresetValues()
    {
        // Callers check that a slot is chosen first, since selectedPreset is -1 until then.
        // Setting each control raises its change handler, which writes the same value back into
        // the slot, storing the name trimmed.
        if ( modalityPresets != null )
        {
            textBoxName.Text              = modalityPresets.MenuItemNames[selectedPreset];
            numericUpDownWindow.Value = modalityPresets.Windows[selectedPreset];
            numericUpDownLevel.Value   = modalityPresets.Levels[selectedPreset];
        }
    }

    private void OnModalitySelectedIndexChanged(Object sender, EventArgs e)
    {
        // Read controls first.
        ReadControls();

        if ( comboBoxModality.SelectedIndex != -1 )
        {
            // Enable this control.
            comboBoxPreset.Enabled = true;

            // Get selected modality.  It is there for sure.
            Modality m = (Modality)((ControlItem)comboBoxModality.SelectedItem).contextValue;
            // The item's context value is the modality index, so casting it back to int picks the
            // abbreviation from the same table that filled the list.
            modalityPresets = presets.LookupPresetsByModality( ModalityValues.Abbreviations[(int)m] );

            // A modality with no entry gets twelve slots of 100/100 and is stored in the clone at
            // once through SetPresets and its authorization call.
            if ( modalityPresets == null ) 
            {
                // Create default properties for this modality.
                modalityPresets = new WinLevelPresets.Presets( ModalityValues.Abbreviations[(int)m], 100, 100 );
                presets.SetPresets( modalityPresets );
            }

            // If a slot was chosen earlier, that slot's values are now shown for the newly chosen
            // modality.
            if ( comboBoxPreset.SelectedIndex != -1 )
            {
                ShowPresetValues();
            }
        }
    }
    
    private void OnPresetSelectedIndexChanged(object sender, EventArgs e)
    {
        // Read controls first.
        ReadControls();

        // ReadControls above has already flushed the controls into the previous slot, so that edit
        // is kept before selectedPreset changes.
        if ( comboBoxPreset.SelectedIndex != -1 ) 
        {
            // Get preset index.
            selectedPreset = (int)((ControlItem)comboBoxPreset.SelectedItem).contextValue;

            // Enable these controls.
            textBoxName.Enabled            = true;
            numericUpDownLevel.Enabled = true;
            numericUpDownWindow.Enabled  = true;
            buttonCurrentWinLevel.Enabled  = true;

            // Shows nothing while no modality is chosen, since modalityPresets is still null then.
            ShowPresetValues();
        }
    }

    private void OnNameValidating(object sender, CancelEventArgs e)
    {
        // Mono validates every control when the form closes, disabled ones too (.NET only the
        // focused one); the name is edited only once a preset is chosen.
        if ( !textBoxName.Enabled )
        {
            return;
        }

        // Text must not be empty.
        string presetName = textBoxName.Text = textBoxName.Text.Trim();

        // Because the trimmed text is written back first, a blank name such as "   " becomes ""
        // and is refused; cancelling the validation keeps focus in the box.
        if ( presetName.Length == 0 )
        {
            MessageBox.Show( this, Strings.WinLevelPresetsForm0001,Strings.WinLevelPresetsForm0003 );
            e.Cancel = true;
            return;
        }

        if ( modalityPresets != null && selectedPreset != -1 ) 
        {
            // Update modalityPresets.
            modalityPresets.MenuItemNames[selectedPreset] = presetName;
        }
    }

    /// <summary>
    /// Write the values in the drop-downs to the current preset.
    /// </summary>
    private void ReadControls()
    {
        // Calls the three change handlers directly; they ignore the sender and arguments, and each
        // does nothing until both a modality and a slot are chosen.
        OnNameTextChanged( null, EventArgs.Empty );
        OnWindowValueChanged( null, EventArgs.Empty );
        OnLevelValueChanged( null, EventArgs.Empty );
    }


    private void OnNameTextChanged(object sender, EventArgs e)
    {
        if ( modalityPresets != null && selectedPreset != -1 ) 
        {
            // Update modalityPresets.
            modalityPresets.MenuItemNames[selectedPreset] = this.textBoxName.Text.Trim();
        }
    }

    private void OnWindowValueChanged(object sender, EventArgs e)
    {
        if ( modalityPresets != null && selectedPreset != -1 ) 
        {
            // decimal.ToInt32 truncates toward zero, so a value of 399.7 would be stored as 399.
            modalityPresets.Windows[selectedPreset] = decimal.ToInt32( this.numericUpDownWindow.Value );
        }
    }

    private void OnLevelValueChanged(object sender, EventArgs e)
    {
        if ( modalityPresets != null && selectedPreset != -1 ) 
        {
            // Unlike the window, the level may be negative, as in the CT lung default of -500.
            modalityPresets.Levels[selectedPreset] = decimal.ToInt32( this.numericUpDownLevel.Value );
        }
    }

    /// <summary>
    /// Applies the W/L values of the current patient image.
    /// </summary>
    private void OnApplyCurrentWL(object sender, EventArgs e)
    {
        // Get current patient image for W/L values.
        ImageDocumentViewModel dvm = CommandProcessor.GetActiveImageDocument();
        IDicomImageView iv = null;
        
        if ( dvm != null ) 
        {
            iv = dvm.ImageView;
        }
        
        if ( iv != null) 
        {
            // Setting Value raises ValueChanged, so the image's width and center also land in the
            // selected slot through the handlers above.
            this.numericUpDownWindow.Value = (decimal)iv.WindowWidth;
            this.numericUpDownLevel.Value  = (decimal)iv.WindowCenter;
        }
        else 
        {
            // Shown when there is no active image document or when that document has no image
            // view.
            MessageBox.Show( Strings.WinLevelPresetsForm0002 );
        }
    }

    private void OnOk(object sender, EventArgs e)
    {
        if ( App.Instance.MainForm != null ) 
        {
            // Flushes the controls so the last edit reaches the clone before it is assigned.
            ReadControls();

            // Only set the WinLevel preferences if we have a MainForm.  This could be in the third
            // party skeleton where the UI is not shown.
            App.Instance.Preferences.WinLevel.WinLevelPresets = presets;

            if ( App.Instance.MainForm.ToolManager != null)
            {
                App.Instance.MainForm.ToolManager.UpdateStudyFormToolbars();
            }
        }

        // Closes whether or not the presets were assigned.
        Close();
    }
 
    private void OnClosed(object sender, EventArgs e)
    {
        // Clears the shared field only when it points at this form, so a second form that closed
        // itself in the constructor leaves the open one registered.
        if ( instance != null && this == instance )
        {
            instance = null;
        }
    }

    private void OnCancelClicked(object sender, EventArgs e)
    {
        // Closes without assigning the clone to the preferences.
        Close();
    }
}
}
