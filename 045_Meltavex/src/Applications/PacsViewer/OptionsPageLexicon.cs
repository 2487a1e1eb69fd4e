/*
 * Shows the annotation lexicon as a two-column list of text and modality, and lets the user add,
 * edit and delete entries. Each action calls the application-wide lexicon in Preferences directly,
 * then rebuilds the list with FillList, so the rows always mirror the lexicon and the page keeps
 * no copy of its own. The changesMade flag records that at least one action went through and is
 * exposed through ChangesMade.
 */
namespace Meltavex.Applications.PacsViewer
{
	using System;

	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Windows.Forms;
	using System.ComponentModel;
	using Meltavex.Libraries.WindowsControls;

	/// <summary>
	/// Manages the preferences page for the annotation lexicon.
	/// </summary>
	public class OptionsPageLexicon : OptionsPage
	{
		/// <summary>
		/// Set by a completed add, edit or delete and never cleared on this page.
		/// </summary>
		private bool changesMade = false;
		private Label label1;
		private Meltavex.Libraries.WindowsControls.ListViewEx listView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.ComponentModel.Container components = null;
		private Button buttonDelete;
		private Button buttonAdd;
		private Button buttonEdit;


		/// <summary>
		/// Creates an OptionsPageLexicon
		/// </summary>
		public OptionsPageLexicon()
		{
			InitializeComponent();
		}
		public bool ChangesMade
		{
			get { return changesMade; }
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPageLexicon));
			this.label1 = new System.Windows.Forms.Label();
			this.listView = new Meltavex.Libraries.WindowsControls.ListViewEx();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonEdit = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Name = "label1";
			// 
			// listView
			// 
			resources.ApplyResources(this.listView, "listView");
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.Name = "listView";
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.ItemActivate += new System.EventHandler(this.OnListViewItemActivate);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// buttonDelete
			// 
			resources.ApplyResources(this.buttonDelete, "buttonDelete");
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Click += new System.EventHandler(this.OnDelete);
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Click += new System.EventHandler(this.OnAdd);
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.Click += new System.EventHandler(this.OnEdit);
			// 
			// OptionsPageLexicon
			// 
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.listView);
			this.Controls.Add(this.label1);
			this.Name = "OptionsPageLexicon";
			resources.ApplyResources(this, "$this");
			this.Title = Strings.R_OptionsPageLexicon0001;
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);

		}
		#endregion
		private void OnLoad(object sender, EventArgs e)
		{
			FillList();
		
		}
		private void FillList()
		{
			listView.Items.Clear();

			ReadOnlyCollection<Meltavex.Applications.PacsViewer.AppCore.Options.LexiconValue> values = Array.AsReadOnly(Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Lexicon.LexiconValues);

			foreach (Meltavex.Applications.PacsViewer.AppCore.Options.LexiconValue value in values)
			{
				ListViewItem item = new ListViewItem( value.Value );
				// The row keeps its LexiconValue in Tag, so delete and edit get the modality and
				// text back from the row instead of reading the cells.
				item.Tag = value;
				item.SubItems.Add( value.Modality );
				listView.Items.Add( item );
				
			}

		
		}

		private void OnDelete(object sender, EventArgs e)
		{
			// Removing from the lexicon leaves listView untouched until FillList runs after the
			// loop, so SelectedItems keeps its indices while the loop walks it.
			for (int i = 0; i < listView.SelectedItems.Count; i++ )
			{
				if( listView.SelectedItems[i].Tag != null )
				{
					changesMade = true;
					
					Meltavex.Applications.PacsViewer.AppCore.Options.LexiconValue item = (Meltavex.Applications.PacsViewer.AppCore.Options.LexiconValue) listView.SelectedItems[i].Tag;

					Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Lexicon.RemoveTextFromLexicon( item.Modality, item.Value );
				}

			}
			
			// Since the flag is never reset, the list is also rebuilt when nothing was deleted now
			// but an earlier action had set it.
			if( changesMade )
			{
				FillList();
			}
		}

		private void OnAdd(object sender, EventArgs e)
		{
			AnnotationTextEditForm form = new AnnotationTextEditForm();
			form.Text = Strings.R_OptionsPageLexicon0002;
			if( DialogResult.OK == form.ShowDialog() )
			{
				// An entry missing either its text or its modality is dropped without adding
				// anything or flagging a change.
				if(form.LexiconText.Length > 0 && form.LexiconModality.Length > 0)
				{
					Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Lexicon.AddTextToLexicon( form.LexiconModality, form.LexiconText );
					FillList();
					changesMade = true;
				}
			}			
		}
		private void OnEdit(object sender, EventArgs e)
		{
			// Editing needs exactly one selected row; with none or several selected, the handler
			// does nothing.
			if( listView.SelectedItems.Count == 1)
			{
				Meltavex.Applications.PacsViewer.AppCore.Options.LexiconValue modalityValue = (Meltavex.Applications.PacsViewer.AppCore.Options.LexiconValue) listView.SelectedItems[0].Tag;
				AnnotationTextEditForm form = new AnnotationTextEditForm();
				form.Text = Strings.R_OptionsPageLexicon0003;
				form.LexiconModality = modalityValue.Modality;
				form.LexiconText = modalityValue.Value;
				if( DialogResult.OK == form.ShowDialog() )
				{
					// An edit is a removal of the old pair followed by an add of the new one, so
					// changing only the modality moves the text under another modality; the flag
					// is set even when OK is pressed with nothing changed.
					Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Lexicon.RemoveTextFromLexicon( modalityValue.Modality, modalityValue.Value );
					Meltavex.Pacs.PacsViewer.App.Instance.Preferences.Lexicon.AddTextToLexicon( form.LexiconModality, form.LexiconText );
					FillList();
					changesMade = true;
				}

			}


		}
		private void OnListViewItemActivate(object sender, EventArgs e)
		{
			// Activating a row reuses the edit path, which acts only when exactly one row is
			// selected.
			OnEdit(null,null);


		}

	}
}
