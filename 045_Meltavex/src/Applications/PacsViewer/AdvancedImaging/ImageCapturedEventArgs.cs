/*
 * Event data that carries a captured DICOM image view model, along with a public DisposeImage flag
 * that starts as true and that handlers can change.
 */
using System;

using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer.AdvancedImaging
{
	public class ImageCapturedEventArgs : EventArgs
	{
		private ImageDicomFileDocumentViewModel _image;
		public bool DisposeImage = true;

		public ImageCapturedEventArgs(ImageDicomFileDocumentViewModel image)
		{
			_image = image;
		}

		public ImageDicomFileDocumentViewModel Image
		{
			get { return _image; }
		}
	}
}
