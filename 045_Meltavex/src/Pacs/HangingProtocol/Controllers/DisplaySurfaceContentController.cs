/*
 * Hosts image box controls on a WinForms display surface and keeps three parties in step: a
 * lifetime manager that holds the ImageBoxControl instances, a layout manager that positions them,
 * and the surface that parents them. Changes to the lifetime manager's observable collection are
 * mirrored onto the surface's Controls and into the layout manager. The lifetime manager's suspend
 * and resume requests are forwarded to the layout manager. Each resize of the surface copies its
 * client rectangle to the layout manager, and the presentation group set here is passed through to
 * the lifetime manager. The controller disposes the surface and both managers when it is disposed
 * or the surface is replaced.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Common.ComponentModel;
using System.Collections.Specialized;
using Meltavex.Pacs.WPFCommon;
using Meltavex.Pacs.ViewerCore;

namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	internal sealed class DisplaySurfaceContentController : Model, IDisplaySurfaceContentController
	{
		#region Fields

		/// <summary>
		/// Owned by this controller: replacing or clearing it through the DisplaySurface setter
		/// disposes the previous surface.
		/// </summary>
		private StudyPresenterDisplaySurface _displaySurface;
		private DisplaySetPresentationGroupDefinitionViewModel _displaySetPresentationGroup;
		/// <summary>
		/// Both managers are set only in the constructor and released only in Dispose; either may
		/// be null, so most uses test for null first.
		/// </summary>
		private IImageBoxControlLayoutManager _controlLayoutManager;
		private IImageBoxControlLifetimeManager _controlLifetimeManager;

		#endregion

		#region Construction

		/// <summary>
		/// The layout manager is stored before the lifetime manager is initialized, so the controls
		/// the lifetime manager already holds reach the layout manager through
		/// ImageBoxControlAddedToLifetimeManager; the surface is assigned last.
		/// </summary>
		public DisplaySurfaceContentController(
			StudyPresenterDisplaySurface displaySurface,
			IImageBoxControlLifetimeManager controlLifetimeManager,
			IImageBoxControlLayoutManager controlLayoutManager)
		{
			if(displaySurface == null)
			{
				throw new ArgumentNullException("displaySurface");
			}

			// Set the control layout manager
			if ((_controlLayoutManager = controlLayoutManager) != null)
			{
				// At this point _controlLifetimeManager is still null, so ImageBoxControls returns
				// null and no controls are added here.
				InitializeImageBoxControlLayoutManager(_controlLayoutManager);
			}

			// Set the control lifetime manager
			if ((_controlLifetimeManager = controlLifetimeManager) != null)
			{
				InitializeImageBoxControlLifetimeManager(_controlLifetimeManager);
			}
			
			// Set the display surface
			DisplaySurface = displaySurface;
		}

		/// <summary>
		/// Teardown order: the lifetime manager first, which detaches its presentation group and
		/// unhooks this controller's handlers; then the layout manager; then the presentation
		/// group, whose deinitialization finds no lifetime manager left; and the surface last,
		/// which the DisplaySurface setter disposes.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				// Get rid of the CLM
				if (_controlLifetimeManager != null)
				{
					// Dispose
					DeinitializeImageBoxControlLifetimeManager(_controlLifetimeManager);
					_controlLifetimeManager.Dispose();

					_controlLifetimeManager = null;
				}

				// Dismiss CLyM
				if (_controlLayoutManager != null)
				{
					// Dispose
					DeinitializeImageBoxControlLayoutManager(_controlLayoutManager);
					_controlLayoutManager.Dispose();

					_controlLayoutManager = null;
				}

				DisplaySetPresentationGroup = null;
				DisplaySurface = null;
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The setter deinitializes, and so disposes, the old surface before wiring up the new one;
		/// assigning null only tears down.
		/// </summary>
		public StudyPresenterDisplaySurface DisplaySurface
		{
			get
			{
				return _displaySurface;
			}
			private set
			{
				if(_displaySurface != null)
				{
					DeinitializeDisplaySurface(_displaySurface);
				}

				if((_displaySurface = value) != null)
				{
					InitializeDisplaySurface(_displaySurface);
				}
			}
		}

		/// <summary>
		/// Assigning the current instance again does nothing; otherwise the old group is detached
		/// from the lifetime manager and the new one is handed to it.
		/// </summary>
		public DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup
		{
			get
			{
				return _displaySetPresentationGroup;
			}
			set
			{
				if(value != _displaySetPresentationGroup)
				{
					if(_displaySetPresentationGroup != null)
					{
						DeinitializeDisplaySetPresentationGroup(_displaySetPresentationGroup);
					}

					if((_displaySetPresentationGroup = value) != null)
					{
						InitializeDisplaySetPresentationGroup(_displaySetPresentationGroup);
					}
				}
			}
		}

		/// <summary>
		/// Null when there is no lifetime manager, so callers iterate only after a null check.
		/// </summary>
		public IObservableEnumerable<ImageBoxControl> ImageBoxControls
		{
			get
			{
				if(_controlLifetimeManager != null)
				{
					return _controlLifetimeManager.ImageBoxControls;
				}

				return null;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns at once once disposal has begun, so a late resize cannot reach released
		/// managers.
		/// </summary>
		private void OnDisplaySurfaceResized(Object sender, EventArgs e)
		{
			if(IsDisposed || IsDisposing)
			{
				return;
			}

			// This try catch statement is used to work around what are thought to be synchronization issues.  In 
			//        in any case, once we arrive here when we are disposing the object, we should just abandon the 
			//        entire pursuit.
			try
			{
				Form topLevelForm = DisplaySurface.TopLevelControl as Form;
				// The rectangle is copied when the surface has no top-level control, or when that
				// control is a Form that is not minimized; a minimized Form, or a top-level
				// control that is not a Form, leaves the layout area unchanged.
				if(DisplaySurface.TopLevelControl == null ||
					topLevelForm != null && topLevelForm.WindowState != FormWindowState.Minimized)
				{
					// Configure the display set presentation group to occupy display surface client space minus the
					// prerequisite client space for the overlay viewport.
					if (_controlLayoutManager != null)
					{
						_controlLayoutManager.ClientRectangle = DisplaySurface.ClientRectangle;
					}
				}
			}
			catch (ObjectDisposedException)
			{
				// Swallow it, because really there is no where else we can do anything about it, the 
				// app will fail shortly if we don't swallow this exception anyway.  This might 
				// cause more problems later...
			}
		}
		
		private void OnControlLifetimeManagerSuspendLayoutRequest(Object sende, EventArgs e)
		{
			if(_controlLayoutManager != null)
			{
				_controlLayoutManager.SuspendLayout();
			}
		}

		private void OnControlLifetimeManagerResumeLayoutRequest(Object sender, EventArgs e)
		{
			if (_controlLayoutManager != null)
			{
				// Resumes without forcing an immediate layout pass, unlike the resume after a
				// collection change.
				_controlLayoutManager.ResumeLayout(false);
			}
		}

		/// <summary>
		/// For a Replace change both OldItems and NewItems are set, so old controls leave the
		/// surface and layout manager before new ones arrive; a Reset carries neither list and so
		/// reaches only the clear-all branch.
		/// </summary>
		private void OnControlLifetimeManagerImageBoxControlsCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
		{
			// Remove Controls At Event Level
			if(e.OldItems != null)
			{
				foreach(ImageBoxControl control in e.OldItems)
				{
					ImageBoxControlRemovedFromLifetimeManager(control);
				}
			}

			// Add New Controls
			if(e.NewItems != null)
			{
				foreach(ImageBoxControl ibc in e.NewItems)
				{
					ImageBoxControlAddedToLifetimeManager(ibc);
				}
			}

			// Remove All Controls
			if(e.Action == NotifyCollectionChangedAction.Reset)
			{
				AllImageBoxControlsRemovedFromLifetimeManager();
			}

			// Re-Enable Layout ... but paint.
			_controlLayoutManager.ResumeLayout(true);
		}
		
		#endregion

		#region Private Methods - Initialization and Deinitialization

		/// <summary>
		/// Sets the layout area to the surface's current client area, forwards docking changes to
		/// the layout manager, fills the surface black, docks it to fill its parent, and parents
		/// every control the lifetime manager holds.
		/// </summary>
		private void InitializeDisplaySurface(StudyPresenterDisplaySurface displaySurface)
		{
			if (_controlLayoutManager != null)
			{
				_controlLayoutManager.ClientRectangle = displaySurface.ClientRectangle;
				displaySurface.DockingChanged += _controlLayoutManager.OnDockingChanged;
			}

			displaySurface.BackColor = Color.Black;
			displaySurface.Dock = DockStyle.Fill;
			displaySurface.Resize += OnDisplaySurfaceResized;

			if(ImageBoxControls != null)
			{
				foreach(ImageBoxControl ibc in ImageBoxControls)
				{
					displaySurface.Controls.Add(ibc);
				}
			}
		}

		/// <summary>
		/// Empties the layout area and unhooks the same events that InitializeDisplaySurface
		/// attached, then disposes the surface unless it is already disposed, so a replaced surface
		/// is not reused.
		/// </summary>
		private void DeinitializeDisplaySurface(StudyPresenterDisplaySurface displaySurface)
		{
			displaySurface.Resize -= OnDisplaySurfaceResized;

			if (_controlLayoutManager != null)
			{
				_controlLayoutManager.ClientRectangle = new Rectangle();
				displaySurface.DockingChanged -= _controlLayoutManager.OnDockingChanged;
			}

			if(!displaySurface.IsDisposed)
			{
				displaySurface.Dispose();
			}
		}
	
		/// <summary>
		/// Existing controls are registered before the CollectionChanged subscription, so controls
		/// already in the collection are handled once and later changes arrive only through the
		/// event.
		/// </summary>
		private void InitializeImageBoxControlLifetimeManager(IImageBoxControlLifetimeManager lifetimeManager)
		{
			// Add Current Collection of Controls
			foreach(ImageBoxControl ibc in lifetimeManager.ImageBoxControls)
			{
				ImageBoxControlAddedToLifetimeManager(ibc);
			}

			lifetimeManager.SuspendLayoutRequest += OnControlLifetimeManagerSuspendLayoutRequest;
			lifetimeManager.ResumeLayoutRequest += OnControlLifetimeManagerResumeLayoutRequest;
			lifetimeManager.ImageBoxControls.CollectionChanged += OnControlLifetimeManagerImageBoxControlsCollectionChanged;
		}

		private void DeinitializeImageBoxControlLifetimeManager(IImageBoxControlLifetimeManager lifetimeManager)
		{
			// Besides unhooking the handlers, detaches the presentation group from the manager.
			lifetimeManager.DisplaySetPresentationGroup = null;
			lifetimeManager.SuspendLayoutRequest -= OnControlLifetimeManagerSuspendLayoutRequest;
			lifetimeManager.ResumeLayoutRequest -= OnControlLifetimeManagerResumeLayoutRequest;
			lifetimeManager.ImageBoxControls.CollectionChanged -= OnControlLifetimeManagerImageBoxControlsCollectionChanged;
		}

		private void InitializeImageBoxControlLayoutManager(IImageBoxControlLayoutManager layoutController)
		{
			if(ImageBoxControls != null)
			{
				foreach(ImageBoxControl ibc in ImageBoxControls)
				{
					layoutController.AddImageBoxControl(ibc);
				}
			}
		}

		private void DeinitializeImageBoxControlLayoutManager(IImageBoxControlLayoutManager layoutController)
		{
			// Noop
		}

		/// <summary>
		/// Forwards the group to the lifetime manager; without one the group is only stored in the
		/// field.
		/// </summary>
		private void InitializeDisplaySetPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel dspgvm)
		{
			if (_controlLifetimeManager != null)
			{
				_controlLifetimeManager.DisplaySetPresentationGroup = dspgvm;
			}
		}

		private void DeinitializeDisplaySetPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel dspgvm)
		{
			if (_controlLifetimeManager != null)
			{
				_controlLifetimeManager.DisplaySetPresentationGroup = null;
			}
		}

		#endregion

		#region Private Methods - Helpers

		/// <summary>
		/// Parents the control on the surface, registers it for layout, and calls
		/// SendWmMouseActivateMessage on it when its data context is selected.
		/// </summary>
		private void ImageBoxControlAddedToLifetimeManager(ImageBoxControl ibc)
		{
			DisplaySurface.Controls.Add(ibc);

			if (_controlLayoutManager != null)
			{
				_controlLayoutManager.AddImageBoxControl(ibc);
			}

			if (ibc.DataContext != null && ibc.DataContext.IsSelected)
			{
				ibc.SendWmMouseActivateMessage();
			}
		}

		/// <summary>
		/// Reverse of adding: the layout manager drops the control before the surface does.
		/// </summary>
		private void ImageBoxControlRemovedFromLifetimeManager(ImageBoxControl ibc)
		{
			if (_controlLayoutManager != null)
			{
				_controlLayoutManager.RemoveImageBoxControl(ibc);
			}

			DisplaySurface.Controls.Remove(ibc);
		}

		/// <summary>
		/// Clears both the layout manager's list and every child control of the surface, not only
		/// image box controls.
		/// </summary>
		private void AllImageBoxControlsRemovedFromLifetimeManager()
		{
			if (_controlLayoutManager != null)
			{
				_controlLayoutManager.ClearImageBoxControls();
			}

			DisplaySurface.Controls.Clear();
		}

		#endregion
	}
}
