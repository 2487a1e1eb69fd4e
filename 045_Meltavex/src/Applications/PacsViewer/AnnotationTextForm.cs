/*
 * A modal dialog that collects one line of annotation text, opens at the mouse pointer and fills a
 * sorted drop-down list. The list holds lexicon entries read from the primary archive for the
 * current modality, then preference texts for that modality and for the one at Abbreviations[0].
 * The archive entries sit in a static cache that all instances share until Modality changes.
 * Picking an entry copies it into the text box. OK trims the text, can save it into the
 * preferences lexicon, and exposes it through TextValue.
 */
namespace Meltavex.Applications.PacsViewer {
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Forms;

	using PACS.Services;
	using Meltavex.Pacs.PacsViewer;
	using Meltavex.Libraries.WindowsControls;
	using Meltavex.Applications.PacsViewer.AppCore.Options;

	public class AnnotationTextForm : Form {

		private TextBox textBox;
		private Button buttonOk;
		private Button buttonCancel;
		private Label label1;
		private ComboBox comboBox;
		private GroupBox groupBox1;
		private bool ignoreEvent;
		private CheckBox checkBox;
		private string textValue = "";
		/// <summary>
		/// Archive lexicons shared by every instance; null means they must be read again on the
		/// next FillCombo.
		/// </summary>
		private static List<LexiconInfo> _lexicons;
		private static string modality;

		private LinkLabel linkEdit;

		/// <summary>Required designer variable.</summary>
		private Container components;

		public AnnotationTextForm() {
			// Required designer support.
			InitializeComponent();
		}

		public string TextValue {
			get {
				return textValue;
			}
		}

		/// <summary>
		/// Static, so set it before the form loads; assigning a different value drops the cached
		/// archive lexicons.
		/// </summary>
		public static string Modality {
			get {
				return modality;
			}
			set {
				if(modality != value) {
					_lexicons = null;
				}
				modality = value;
			}
		}

		/// <summary>Clean up any resources being used.</summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		///   Required method for support -- do not modify
		///   the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnnotationTextForm));
			this.textBox = new System.Windows.Forms.TextBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBox = new System.Windows.Forms.ComboBox();
			this.checkBox = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.linkEdit = new System.Windows.Forms.LinkLabel();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			//
			// textBox
			//
			resources.ApplyResources(this.textBox, "textBox");
			this.textBox.Name = "textBox";
			//
			// buttonOk
			//
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.Click += new System.EventHandler(this.OnOk);
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Name = "buttonOk";
			//
			// buttonCancel
			//
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			//
			// label1
			//
			resources.ApplyResources(this.label1, "label1");
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Name = "label1";
			//
			// comboBox
			//
			resources.ApplyResources(this.comboBox, "comboBox");
			this.comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox.Name = "comboBox";
			this.comboBox.Sorted = true;
			this.comboBox.SelectionChangeCommitted += new EventHandler(OnComboBoxSelectionChangeCommitted);
			//
			// checkBox
			//
			resources.ApplyResources(this.checkBox, "checkBox");
			this.checkBox.Name = "checkBox";
			//
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.textBox);
			this.groupBox1.Controls.Add(this.checkBox);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			//
			// linkEdit
			//
			resources.ApplyResources(this.linkEdit, "linkEdit");
			this.linkEdit.Name = "linkEdit";
			this.linkEdit.TabStop = true;
			this.linkEdit.Click += new EventHandler(OnEdit);
			//
			// AnnotationTextForm
			//
			this.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.ControlBox = false;
			this.Controls.Add(this.linkEdit);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.comboBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AnnotationTextForm";
			this.Load += new System.EventHandler(this.OnLoad);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		private void FillCombo() {
			this.Cursor = Cursors.WaitCursor;
			if(_lexicons == null) {
				try {
					// The archive is queried only while the cache is null; on failure the cache
					// stays null, the list gets only preference texts, and the next fill tries
					// again.
					_lexicons = App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<ILexiconData>().ReadLexicons(modality);
				}
				catch(Exception err) {
					_lexicons = null;
					string oops = err.Message;
				}
			}

			if(_lexicons != null) {
				for(int i = 0; i < _lexicons.Count; i++) {
					LexiconInfo l = _lexicons[i];
					ControlItem item = new ControlItem(l.Value, l);
					comboBox.Items.Add(item);
				}
			}
			
			// Preference texts for Abbreviations[0] are appended unless already present, so a text
			// in both lists appears once.
			ArrayList texts = App.Instance.Preferences.Lexicon.GetLexiconForModality(Modality);
			foreach(string s in App.Instance.Preferences.Lexicon.GetLexiconForModality(ModalityValues.Abbreviations[0])) {
				if (!texts.Contains(s)) {
					texts.Add(s);
				}
			}
			foreach(string s in texts) {
				LexiconValue lv = new LexiconValue(Modality, s);
				ControlItem item = new ControlItem(lv.Value, lv);
				comboBox.Items.Add(item);
			}
			this.Cursor = Cursors.Default;
		}
	
		private void OnLoad(object sender, EventArgs e) {
			Location = Control.MousePosition;
			FillCombo();
			if (comboBox.Items.Count > 0) {
				// The flag brackets the programmatic choice of the first item so the selection
				// handler leaves the text box empty.
				ignoreEvent = true;
				comboBox.SelectedIndex = 0;
				Application.DoEvents();
				ignoreEvent = false;
			}
		}

		private void OnComboBoxSelectionChangeCommitted(object sender, EventArgs e) {
			if(ignoreEvent) {
				return;
			}
			if(textBox != null && comboBox != null && comboBox.SelectedItem != null) {
				textBox.Text = comboBox.SelectedItem.ToString();
			}
		}

		private void OnEdit(object sender, EventArgs e) {
			AnnotationTextConfigForm form = new AnnotationTextConfigForm();
			form.ShowDialog();
			if(form.ChangesMade) {
				// FillCombo only appends, so the list is cleared first; archive entries come back
				// from the cache, not a new read.
				comboBox.Items.Clear();
				FillCombo();
			}
		}
	
		/// <summary>
		/// Runs before the dialog closes with OK. For example, " plaque " becomes "plaque" and is
		/// saved only when the box is ticked and the modality lexicon lacks it.
		/// </summary>
		private void OnOk(object sender, EventArgs e) {
			string value = textBox.Text.Trim();

			if(checkBox.Checked) {
				if(value.Length > 0) {
					if(!App.Instance.Preferences.Lexicon.GetLexiconForModality(Modality).Contains(value)) {
						App.Instance.Preferences.Lexicon.AddTextToLexicon(Modality, value);
					}
				}
			}
			textValue = value;
			// An empty box falls back to the selected list entry, so TextValue can be nonempty
			// without typing.
			if(textValue.Length == 0 && comboBox.SelectedIndex != -1) {
				textValue = comboBox.SelectedItem.ToString();
			}
		}
	}
}
