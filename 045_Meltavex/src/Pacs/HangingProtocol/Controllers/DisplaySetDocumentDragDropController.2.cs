/*
 * Attaches drag-over and drag-drop handling to every image box that a display surface controller
 * exposes, and keeps that set in step as the surface's collection changes. The constructor
 * subscribes at once when a surface controller is given, and Dispose unhooks the boxes and the
 * collection before dropping its references to the other controllers. Dropping a series onto a box
 * maps it, through the assignment controller, to the display set holding that box, and the
 * navigation controller then brings it to the front.
 */
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	/// <summary>
	/// Defines the type that performs drag-drop operations on display set document view models.
	/// </summary>
	internal sealed partial class DisplaySetDocumentDragDropController : Model, IDisplaySetDocumentDragDropController
	{
		/// <summary>
		/// Lazily created through InternalImageBoxControls; it holds the boxes whose drag events
		/// this controller has hooked, so they can be unhooked later.
		/// </summary>
		private IList<ImageBoxControl> _imageBoxControls;
		private IDisplaySurfaceContentController _displaySurfaceContentMediator;
		private IDisplaySetDocumentAssignmentController _displaySetDocumentAssignmentController;
		private IDisplaySetDocumentNavigationController _displaySetDocumentPresentationController;
		private IStudyAssignmentController _studyAssignmentController;
		/// <summary>
		/// ProcessDropOperation reads its Studies when a dropped series has no assigned study, so
		/// it has to be set before such a drop.
		/// </summary>
		public Meltavex.Pacs.DicomViewer.Interfaces.IOpenStudiesManager OpenStudiesManager { get; set; } 

		public DisplaySetDocumentDragDropController(
			IDisplaySurfaceContentController displaySurfaceContentMediator,
			IDisplaySetDocumentAssignmentController displaySetDocumentAssignmentController,
			IDisplaySetDocumentNavigationController displaySetDocumentPresentationController,
			IStudyAssignmentController studyAssignmentController)
		{
			// The assignment inside the condition stores the mediator even when it is null; with
			// null, no boxes are hooked and drags are never handled.
			if ((_displaySurfaceContentMediator = displaySurfaceContentMediator) != null)
			{
				InitializeDisplaySurfaceContentMediator(_displaySurfaceContentMediator);
			}

			_displaySetDocumentAssignmentController = displaySetDocumentAssignmentController;
			_displaySetDocumentPresentationController = displaySetDocumentPresentationController;
			_studyAssignmentController = studyAssignmentController;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unhooks every box first; DeinitializeDisplaySurfaceContentMediator then repeats
				// this on the now empty list after unsubscribing from the collection.
				AllImageBoxControlsRemoved();

				if (_displaySurfaceContentMediator != null)
				{
					DeinitializeDisplaySurfaceContentMediator(_displaySurfaceContentMediator);
				}
				_displaySetDocumentAssignmentController = null;
				_displaySetDocumentPresentationController = null;
				_studyAssignmentController = null;
				_imageBoxControls = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The list is created on first access, so the add, remove and clear paths never see null,
		/// even after Dispose has reset the field.
		/// </summary>
		private IList<ImageBoxControl> InternalImageBoxControls
		{
			get
			{
				if (_imageBoxControls == null)
				{
					_imageBoxControls = new List<ImageBoxControl>();
				}
				return _imageBoxControls;
			}
		}
    }
}
