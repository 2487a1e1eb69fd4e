/*
 * Lets the user pick one voice annotation from the currently shown image and exposes it through
 * SelectedAnnotation. On load, the list is filled first with voice annotations from the image
 * view's overlays, then with those the annotation manager returns for the current frame. Each row
 * shows the creation time and user name and keeps the annotation in its Tag. Pressing OK or
 * activating a row reads the first selected row's Tag back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer
{
	public class AudioPlayerPickerForm : Form
	{        
		private ImageDocumentViewModel _imageDoc;

		/// <summary>
		/// Stays null unless OK or activation finds a selected row whose Tag is an AnnotationVoice.
		/// </summary>
		private Meltavex.Pacs.ViewerDicomImaging.AnnotationVoice annotationVoice;
		private ListViewEx listView;
		private Button buttonOk;
		private Button buttonCancel;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private Label labelSelect;
		private Container components = null;

		public AudioPlayerPickerForm(ImageDocumentViewModel imageDoc)
		{
			InitializeComponent();
			_imageDoc = imageDoc;
		}

		public AnnotationVoice SelectedAnnotation
		{
			get { return annotationVoice; }
		}

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AudioPlayerPickerForm));
			this.listView = new Meltavex.Libraries.WindowsControls.ListViewEx();
			this.columnHeader1 = new ColumnHeader();
			this.columnHeader2 = new ColumnHeader();
			this.buttonOk = new Button();
			this.buttonCancel = new Button();
			this.labelSelect = new Label();
			this.SuspendLayout();
			// 
			// listView
			// 
			resources.ApplyResources(this.listView, "listView");
			this.listView.Columns.AddRange(new ColumnHeader[] {
																  this.columnHeader1,
																  this.columnHeader2});
			this.listView.FullRowSelect = true;
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = View.Details;
			this.listView.ItemActivate += this.OnItemActivate;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.DialogResult = DialogResult.OK;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Click += this.OnOk;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			// 
			// labelSelect
			// 
			resources.ApplyResources(this.labelSelect, "labelSelect");
			this.labelSelect.FlatStyle = FlatStyle.System;
			this.labelSelect.Name = "labelSelect";
			// 
			// AudioPlayerPickerForm
			// 
			this.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.ControlBox = false;
			this.Controls.Add(this.labelSelect);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.listView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AudioPlayerPickerForm";
			this.Load += new EventHandler(OnLoad);
			this.ResumeLayout(false);
		}

		#endregion

		private void OnOk(object sender, EventArgs e)
		{
			// If no row is selected, the earlier value is kept and the dialog still closes with
			// OK.
			if(listView.SelectedItems.Count > 0)
			{
				ListViewItem selectedItem = listView.SelectedItems[0];
				annotationVoice = selectedItem.Tag as AnnotationVoice;
			}
		}

		private void FillControls()
		{
			// The list is cleared first so a refill never duplicates rows; with no image document
			// it stays empty.
			listView.Items.Clear();

			if (_imageDoc != null)
			{
				foreach (DicomImageView.OverlayView overlay in _imageDoc.ImageView.OverlayViews)
				{ 
					foreach (Annotation annotation in overlay.Annotations)
					{
						if (annotation.AnnotationType == AnnotationType.Voice)
						{
							ListViewItem voiceItem = new ListViewItem(annotation.CreationTime.ToString());
							voiceItem.Tag = annotation;
							voiceItem.SubItems.Add(annotation.AnnotationUserName);

							listView.Items.Add(voiceItem);
						}
					}
				}

				// Annotations stored on the image for the displayed frame are added after the
				// overlay ones, in the order returned.
				IEnumerable<Annotation> imageAnnotations = 
					_imageDoc.ImageView.DicomImage.AnnotationManager.GetAnnotations(_imageDoc.ImageView.DicomImage, _imageDoc.ImageView.FrameNumber);

				foreach (Annotation annotation in imageAnnotations)
				{
					if (annotation.AnnotationType == AnnotationType.Voice)
					{
						ListViewItem voiceItem = new ListViewItem(annotation.CreationTime.ToString());
						voiceItem.Tag = annotation;
						voiceItem.SubItems.Add(annotation.AnnotationUserName);

						listView.Items.Add(voiceItem);
					}
				}
			}
		}

		private void OnLoad(object sender, System.EventArgs e)
		{
			FillControls();
		}

		private void OnItemActivate(object sender, System.EventArgs e)
		{
			if(listView.SelectedItems.Count > 0)
			{
				ListViewItem selectedItem = listView.SelectedItems[0];
				annotationVoice = selectedItem.Tag as AnnotationVoice;
			}

			// Activation closes the dialog with OK directly and does not go through OnOk.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
