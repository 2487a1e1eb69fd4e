/*
 * Adds undo and redo buttons for one image control's annotation history. Each click takes one step
 * if the image view allows it, repaints the control, then enables only the buttons that still have
 * a step to take.
 */
using System;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Steps back and forth through the annotation history of one image.
	/// </summary>
	public partial class AnnotationHistoryForm : Form
	{
		private readonly ImageControl _imageControl;

		public AnnotationHistoryForm(ImageControl imageControl, StudyDocumentViewModel study)
		{
			InitializeComponent();
			_imageControl = imageControl;
			undoButton.Click += OnUndo;
			redoButton.Click += OnRedo;
			// Sets the starting state: with no image view, or no history, both buttons start
			// disabled.
			UpdateButtons();
		}

		private void OnUndo(object sender, EventArgs e)
		{
			if (_imageControl.ImageView.CanUndoAnnotation())
				_imageControl.ImageView.UndoAnnotation();
			// Repaints so the restored annotations show at once.
			_imageControl.Invalidate();
			UpdateButtons();
		}

		private void OnRedo(object sender, EventArgs e)
		{
			if (_imageControl.ImageView.CanRedoAnnotation())
				_imageControl.ImageView.RedoAnnotation();
			_imageControl.Invalidate();
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			undoButton.Enabled = _imageControl.ImageView != null && _imageControl.ImageView.CanUndoAnnotation();
			redoButton.Enabled = _imageControl.ImageView != null && _imageControl.ImageView.CanRedoAnnotation();
		}
	}
}
