/*
 * Dialog for editing the set of local worklists. The caller fills Delete with the existing names,
 * shows the form, and reads Add and Delete once it closes with OK. OnOk turns the text box into
 * the name to add and the checked entries into the names to delete, and each becomes null when
 * there is nothing to report.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
/// <summary>
/// Summary description for WorkListEditorForm.
/// </summary>
public class WorkListEditorForm : Form
{
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Label labelSave;
    private System.Windows.Forms.TextBox textBoxSave;
    private System.Windows.Forms.CheckedListBox checkedListBoxDelete;
    private System.Windows.Forms.Label label1;
	private System.ComponentModel.Container components = null;

    /// <summary>
    /// Holds the names passed in until OK, and afterwards only the checked names, or null.
    /// </summary>
    private string[] delete;
    private string add;

	public WorkListEditorForm()
	{
		InitializeComponent();
	}

    public string[] Delete
    { 
        get { return delete; }
        set 
        { 
            delete = value;
            // Each new array replaces the list with every item unchecked, while null just empties
            // it.
            checkedListBoxDelete.Items.Clear();

            if ( delete != null )
            {
                for ( int i = 0; i < delete.Length; i++ )
                {
                    checkedListBoxDelete.Items.Add( delete[i], false );
                }
            }
        }
    }
    
    public string Add
    { 
        get { return add; }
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkListEditorForm));
        this.buttonOk = new System.Windows.Forms.Button();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.textBoxSave = new System.Windows.Forms.TextBox();
        this.labelSave = new System.Windows.Forms.Label();
        this.checkedListBoxDelete = new System.Windows.Forms.CheckedListBox();
        this.label1 = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // buttonOk
        // 
        resources.ApplyResources(this.buttonOk, "buttonOk");
        this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.buttonOk.Name = "buttonOk";
        this.buttonOk.Click += new System.EventHandler(this.OnOk);
        // 
        // buttonCancel
        // 
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";
        // 
        // textBoxSave
        // 
        resources.ApplyResources(this.textBoxSave, "textBoxSave");
        this.textBoxSave.Name = "textBoxSave";
        // 
        // labelSave
        // 
        this.labelSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
        resources.ApplyResources(this.labelSave, "labelSave");
        this.labelSave.Name = "labelSave";
        // 
        // checkedListBoxDelete
        // 
        this.checkedListBoxDelete.CheckOnClick = true;
        resources.ApplyResources(this.checkedListBoxDelete, "checkedListBoxDelete");
        this.checkedListBoxDelete.Name = "checkedListBoxDelete";
        // 
        // label1
        // 
        this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // WorkListEditorForm
        // 
        this.AcceptButton = this.buttonOk;
        resources.ApplyResources(this, "$this");
        this.CancelButton = this.buttonCancel;
        this.ControlBox = false;
        this.Controls.Add(this.label1);
        this.Controls.Add(this.buttonCancel);
        this.Controls.Add(this.buttonOk);
        this.Controls.Add(this.labelSave);
        this.Controls.Add(this.textBoxSave);
        this.Controls.Add(this.checkedListBoxDelete);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "WorkListEditorForm";
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.OnLoad);
        this.ResumeLayout(false);
        this.PerformLayout();

    }
	#endregion

    /// <summary>
    /// Cancel has no handler here, so after a cancelled dialog Add and Delete keep the values they
    /// held before.
    /// </summary>
    private void OnOk(object sender, EventArgs e)
    {
        // Set names of local worklist to add.
        add = null;
        // The text is not trimmed, so whitespace-only input still becomes the name to add.
        if ( textBoxSave.Text != null && textBoxSave.Text != "" )
        {
            add = textBoxSave.Text;
        }

        // Set names of local worklist to delete.
        delete = null;
        // When nothing is checked, Delete becomes null rather than an empty array.
        if ( checkedListBoxDelete.CheckedItems.Count > 0 )
        {
            delete = new string[ checkedListBoxDelete.CheckedItems.Count ];
            
            for ( int i = 0; i < checkedListBoxDelete.CheckedItems.Count; i++ )
            {
                // ToString gives back the string that the Delete setter added for this item.
                delete[i] = checkedListBoxDelete.CheckedItems[i].ToString();
            }
        }
    }

    private void OnLoad(object sender, System.EventArgs e)
    {
        // Puts the dialog's top-left corner at the cursor, using screen coordinates.
        this.Location = MousePosition;    
    }
}
}
