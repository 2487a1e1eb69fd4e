/*
 * Adapts a Voxar3D viewing control for this viewer: it rewrites raw mouse messages, applies user
 * preferences, routes context-menu choices and owns a cine dialog. PreprocessMessage catches
 * button and move messages and decides, from the buttons and modifier keys in each message,
 * whether to forward a plain left press or to switch temporarily to a mapped tool (scroll, pan,
 * window/level, zoom) and forward a left press under it. Every synthetic left press is paired with
 * a later left release through _needLButtonUp, and the user's chosen tool, kept in _currentTool,
 * is restored once the mapped drag ends. A right-button release with no drag and little movement
 * opens the context menu, whose items set viewing modes, tools and display options. Preferences
 * are pushed into the control after images load, on reset and after the properties dialog closes
 * with OK.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Meltavex.Libraries.DicomControls;
using Meltavex.Libraries.WindowsControls.Win32;
using Meltavex.Libraries.Viewer.Extensions.Resources;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D.Dialogs;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences;
using System.Windows.Forms;
using System.Threading;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging
{
	using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

	public class VoxarControl : Voxar3DControl
	{
		#region Public Constructors

		public VoxarControl(IMprPreferences preferences)
			: base(preferences)
		{
			// The menu needs a reference back to this control, and its selections come back
			// through OnContextMenuItemSelected.
			_contextMenu.VoxarControl = this;
			_contextMenu.MenuItemSelected +=
				new VoxarContextMenu.MenuItemSelectedHandler(OnContextMenuItemSelected);
		}

		#endregion Public Constructors

		#region Public Properties

		/// <summary>
		/// True while a cine dialog exists. Setting it true creates and shows the dialog owned by
		/// this control, or brings an open one to the front; setting it false closes the dialog,
		/// and OnCineDialogClosed then clears the field.
		/// </summary>
		public bool CineEnabled
		{
			get { return _cineDialog != null; }
			set
			{
				if (value)
				{
					if (_cineDialog == null)
					{
						_cineDialog = new CineDialog();
						_cineDialog.FormClosed += new FormClosedEventHandler(OnCineDialogClosed);
						_cineDialog.VoxarControl = this;
						_cineDialog.Show(this);
					}
					else
						_cineDialog.BringToFront();
				}
				else
				{
					if (_cineDialog != null)
						_cineDialog.Close();
				}
			}
		}

		/// <summary>
		/// Width and height of the box, centred on the last button press, within which a release
		/// still counts as a click; IsClickEvent uses it.
		/// </summary>
		public Size ClickRect
		{ get { return _clickRect; } set { _clickRect = value; } }

		#endregion Public Properties

		#region Protected Methods

		protected override void OnImagesLoaded()
		{
			base.OnImagesLoaded();
			// Preferences are applied before zooming, so the zoom works on the preferred layout
			// and mode.
			ApplyPreferences();

			try
			{
				ZoomOrthosShowVOI();
				ZoomSpecializedShowVOI();
			}
			catch
			{
			}
		}

		protected override void OnResetControl()
		{
			base.OnResetControl();
			ApplyPreferences();
		}

		protected override void OnToolChanged()
		{
			base.OnToolChanged();
			UpdateShowCrosshairs();

			// _currentTool tracks the user's own choice only while no mapped drag is active, so
			// the temporary tools that StartMappedOperation sets are not remembered and the user's
			// tool can be restored when the buttons are released.
			if (_mappedMode == DicomImageControl.DragMode.None)
				_currentTool = MprMode;

			// Text annotation takes keyboard input, so the control takes focus to receive it.
			if (MprMode == MprMode.TextAnnotation)
				this.Focus();
		}

		/// <summary>
		/// Matches the selected item's Name against the resource strings in turn; the first match
		/// acts and returns, and a name that matches none does nothing.
		/// </summary>
		private void OnContextMenuItemSelected(ToolStripMenuItem item)
		{
			if (item.Name == Strings.MenuItem_Mode2DCompare)
			{
				ViewingMode = ViewingMode.Compare2D;
				return;
			}
			else if (item.Name == Strings.MenuItem_Mode2DReview)
			{
				ViewingMode = ViewingMode.Review2D;
				return;
			}
			else if (item.Name == Strings.MenuItem_Mode3DReview)
			{
				ViewingMode = ViewingMode.Review3D;
				return;
			}
			else if (item.Name == Strings.MenuItem_Mode3DSegmentation)
			{
				ViewingMode = ViewingMode.Segmentation3D;
				return;
			}
			else if (item.Name == Strings.MenuItem_Mode3DTargeted)
			{
				ViewingMode = ViewingMode.Targeted3D;
				return;
			}
			else if (item.Name == Strings.MenuItem_ModeMprCrossCurve)
			{
				ViewingMode = ViewingMode.MPRCrossCurve;
				return;
			}
			else if (item.Name == Strings.MenuItem_ModeMprCurved)
			{
				ViewingMode = ViewingMode.MPRCurved;
				return;
			}
			else if (item.Name == Strings.MenuItem_ModeMprEndoscopic)
			{
				ViewingMode = ViewingMode.MPREndoscopic;
				return;
			}
			else if (item.Name == Strings.MenuItem_ModeMprOblique)
			{
				ViewingMode = ViewingMode.MPROblique;
				return;
			}
			else if (item.Name == Strings.MenuItem_ModeMprStandard)
			{
				ViewingMode = ViewingMode.MPRStandard;
				return;
			}
			else if (item.Name == Strings.MenuItem_ModeMprVessel)
			{
				ViewingMode = ViewingMode.MPRVessel;
				return;
			}
			else if (item.Name == Strings.MenuItem_ActionPanToCrosshairs)
			{
				PanToCrosshairs();
				return;
			}
			else if (item.Name == Strings.MenuItem_ActionResetAll)
			{
				ResetAll();
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsAlignOrthos)
			{
				MprMode = MprMode.AlignOrthos;
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsArrowAnnotation)
			{
				MprMode = MprMode.ArrowAnnotation;
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsCapture)
			{
				MprMode = MprMode.Capture;
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsRapidscroll)
			{
				MprMode = MprMode.RapidScroll;
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsCine)
			{
				// Toggles the dialog: opens it if closed, closes it if open.
				CineEnabled = !CineEnabled;
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsMeasureAngle)
			{
				MprMode = MprMode.MeasureAngle;
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsMeasureEllipse)
			{
				MprMode = MprMode.MeasureEllipse;
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsMeasureLine)
			{
				MprMode = MprMode.MeasureLine;
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsPan)
			{
				MprMode = MprMode.Pan;
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsTextAnnotation)
			{
				MprMode = MprMode.TextAnnotation;
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsWindowLevel)
			{
				MprMode = MprMode.WindowLevel;
				return;
			}
			else if (item.Name == Strings.MenuItem_ToolsZoom)
			{
				MprMode = MprMode.Zoom;
				return;
			}
			else if (item.Name == Strings.MenuItem_DefaultRotation)
			{
				Rotate(MPRViewRotation.Default);
				return;
			}
			else if (item.Name == Strings.MenuItem_DisplayOptionsSlabThickness)
			{
				EditSlabThickness();
				return;
			}
			else if (item.Name == Strings.MenuItem_DisplayOptionsSlabRenderingMethodMIP)
			{
				SlabRenderingMethod = SlabRenderingMethod.MIP;
				return;
			}
			else if (item.Name == Strings.MenuItem_DisplayOptionsSlabRenderingMethodsMinIP)
			{
				SlabRenderingMethod = SlabRenderingMethod.MinIP;
				return;
			}
			else if (item.Name == Strings.MenuItem_DisplayOptionsSlabRenderingMethodAvIP)
			{
				SlabRenderingMethod = SlabRenderingMethod.AvIP;
				return;
			}
			else if (item.Name == Strings.MenuItem_DisplayOptionsSlabRenderingMethodVR)
			{
				SlabRenderingMethod = SlabRenderingMethod.VR;
				return;
			}
			else if (item.Name == Strings.MenuItem_AlignOrthosWithAcquiredSlices)
			{
				AlignOrthoViews(AlignOrthos.AcquiredSlices);
				return;
			}
			else if (item.Name == Strings.MenuItem_AlignOrthosWithPatientLabels)
			{
				AlignOrthoViews(AlignOrthos.PatientLabels);
				return;
			}
			else if (item.Name == Strings.MenuItem_DisplayOptionsVrShadingNone)
			{
				VrShading = VrShading.None;
				return;
			}
			else if (item.Name == Strings.MenuItem_DisplayOptionsVrShadingSpecularOff)
			{
				VrShading = VrShading.SpecularOff;
				return;
			}
			else if (item.Name == Strings.MenuItem_DisplayOptionsVrShadingSpecularLow)
			{
				VrShading = VrShading.SpecularLow;
				return;
			}
			else if (item.Name == Strings.MenuItem_DisplayOptionsVrShadingSpecularMedium)
			{
				VrShading = VrShading.SpecularMedium;
				return;
			}
			else if (item.Name == Strings.MenuItem_DisplayOptionsVrShadingSpecularHigh)
			{
				VrShading = VrShading.SpecularHigh;
				return;
			}
			else if (item.Name == Strings.MenuItem_DisplayOptionsVrShadingSpecularVeryHigh)
			{
				VrShading = VrShading.SpecularVeryHigh;
				return;
			}
			else if (item.Name == Strings.MenuItem_Undo)
			{
				Undo();
				return;
			}
			else if (item.Name == Strings.MenuItem_Redo)
			{
				Redo();
				return;
			}
			else if (item.Name == Strings.MenuItem_Properties)
			{
				EditProperties();
				return;
			}
		}

		/// <summary>
		/// The handler is unhooked and the field cleared, so CineEnabled reads false and a later
		/// request creates a fresh dialog.
		/// </summary>
		private void OnCineDialogClosed(object sender, FormClosedEventArgs e)
		{
			_cineDialog.FormClosed -= new FormClosedEventHandler(OnCineDialogClosed);
			_cineDialog = null;
		}

		protected override void Dispose(bool disposing)
		{
			// Closing the cine dialog here, before the base dispose, keeps it from outliving the
			// control it drives.
			if (disposing)
				CineEnabled = false;

			base.Dispose(disposing);
		}

		#endregion Protected Methods

		#region Private Methods

		/// <summary>
		/// The default tool is applied first, then each display setting is copied from Preferences.
		/// Most Update methods only write a setting when its Voxar dispatch ID is enabled.
		/// </summary>
		private void ApplyPreferences()
		{
			MprMode = Preferences.DefaultMode;

			UpdateImageLayout();
			UpdateBackgroundColor();
			UpdateEmphasizeLines();
			UpdateOrientationLabelFormat();
			UpdateOrthoCineIndex();
			UpdateRotationStepDegrees();
			UpdateShowAnnotations();
			UpdateShowBorders();
			UpdateShowCrosshairs();
			UpdateShowLabels();
			UpdateShowScale();
			UpdateShowTitles();
			UpdateShowVoiOutline();
			UpdateSpecializedCineIndex();
			UpdateSlabThickness();
			UpdateSlabRenderingMethod();
			UpdateVrShading();
		}

		/// <summary>
		/// Returns true for button presses and releases, which are fully handled here by forwarding
		/// rewritten left-button messages; mouse moves are only altered and still return false.
		/// </summary>
		protected override bool PreprocessMessage(ref Message msg)
		{
			bool result = false;

			if (!(msg.Msg == (int)WM.LBUTTONDOWN || msg.Msg == (int)WM.MBUTTONDOWN ||
				msg.Msg == (int)WM.RBUTTONDOWN || msg.Msg == (int)WM.XBUTTONDOWN ||
				msg.Msg == (int)WM.LBUTTONUP || msg.Msg == (int)WM.MBUTTONUP ||
				msg.Msg == (int)WM.RBUTTONUP || msg.Msg == (int)WM.XBUTTONUP ||
				msg.Msg == (int)WM.MOUSEMOVE))
				return result;

			bool specializedShowing = SpecializedIsPresent;

			switch ((WM)msg.Msg)
			{
				case WM.LBUTTONDOWN:
				case WM.MBUTTONDOWN:
				case WM.RBUTTONDOWN:
				case WM.XBUTTONDOWN:
					// For a press message the pressed button's own flag is already set in wParam,
					// so a count of 1 means this is the only button held.
					int nButtonsDown = ButtonDownCount(msg);

					if (nButtonsDown == 1)
						ProcessSingleButtonDown(ref msg);
					else
						ProcessMultipleButtonsDown(ref msg);

					_mouseClickLocation = new Point(Macros.GET_X_LPARAM(msg.LParam), Macros.GET_Y_LPARAM(msg.LParam));
					// Holding two or more buttons at once is treated as a drag, so releasing them
					// cannot open the context menu.
					_dragging = (nButtonsDown > 1) ? true : false;
					result = true;
					break;

				case WM.LBUTTONUP:
				case WM.MBUTTONUP:
				case WM.RBUTTONUP:
				case WM.XBUTTONUP:
					if (ButtonDownCount(msg) == 0)
						ProcessButtonUpNoButtonsStillDown(ref msg);
					else
						ProcessButtonUpButtonsStillDown(ref msg);

					result = true;
					break;

				// While any button is held, the move is rewritten as a left-button-only move
				// (MK_LBUTTON is 1), matching the left press that was forwarded for a mapped tool.
				case WM.MOUSEMOVE:
					if (ButtonDownCount(msg) != 0)
						msg.WParam = Macros.MAKEWPARAM((uint)1u, 0u);
					break;
			}

			// If we process any of these mouse messages and there are one or more frames on cine
			// any key presses like shift or alt can reset mouse button state.
			if (result)
			{
				// The 250 ms pause applies when no specialized view was showing, or when one was
				// showing while the cine dialog is open.
				bool needDelay = false;

				if (!specializedShowing)
					needDelay = true;
				else if (specializedShowing && (_cineDialog != null))
					needDelay = true;

				if (needDelay)
					Thread.Sleep(250);
			}

			// SpecializedIsPresent is compared before and after the message was handled, so a
			// click that opens or closes the specialized view triggers the matching setup or
			// cleanup.
			if (!specializedShowing && SpecializedIsPresent)
				OnShowSpecializedView();
			else if (specializedShowing && !SpecializedIsPresent)
				OnHideSpecializedView();

			return result;
		}

		private void OnShowSpecializedView()
		{
			// A default thickness of zero or less leaves the specialized view non-slab; the
			// rendering method is applied either way.
			if (Preferences.DefaultSlabThicknessMM > 0.0)
			{
				SpecializedIsSlab = true;
				SlabThickness = Preferences.DefaultSlabThicknessMM;
			}

			SlabRenderingMethod = Preferences.SlabRenderingMethod;
			SpecializedOrientationAutoApplyDefault = false;

			UpdateRotationStepDegrees();
			// The specialized view starts with the same window and level as the orthogonal views.
			SpecializedWindow = OrthoWindow;
			SpecializedLevel = OrthoLevel;
		}

		/// <summary>
		/// The cine dialog is closed when the specialized view goes away.
		/// </summary>
		private void OnHideSpecializedView()
		{
			if (_cineDialog != null)
				_cineDialog.Close();
		}


		/// <summary>
		/// Counts the left, right, middle and two extra buttons flagged in wParam. For a release
		/// message the released button is no longer flagged, so 0 means every button is up.
		/// </summary>
		private int ButtonDownCount(Message msg)
		{
			int nButtonDown = 0;

			MK state = Macros.GET_KEYSTATE_WPARAM(msg.WParam);
			if ((state & MK.LBUTTON) != 0) nButtonDown++;
			if ((state & MK.RBUTTON) != 0) nButtonDown++;
			if ((state & MK.MBUTTON) != 0) nButtonDown++;
			if ((state & MK.XBUTTON1) != 0) nButtonDown++;
			if ((state & MK.XBUTTON2) != 0) nButtonDown++;

			return nButtonDown;
		}

		/// <summary>
		/// With the default 4x4 size and a press at (100,50), the box starts at (98,48), so
		/// releases from (98,48) up to (101,51) count as clicks and (102,50) does not. While no
		/// press has been recorded (location still (0,0)) nothing counts as a click.
		/// </summary>
		private bool IsClickEvent(int x, int y)
		{
			bool isClick = false;

			if (_mouseClickLocation != new Point())
			{
				Point ptStart = new Point(_mouseClickLocation.X - _clickRect.Width / 2, _mouseClickLocation.Y - _clickRect.Height / 2);
				Rectangle clickRect = new Rectangle(ptStart, ClickRect);

				if (clickRect.Contains(x, y))
					isClick = true;
			}

			return isClick;
		}

		/// <summary>
		/// True only when the left button is held and none of the other four buttons is.
		/// </summary>
		private bool IsLeftButtonOnlyPressed(Message msg)
		{
			long state = (long)msg.WParam;

			bool bIsFlagPresent = (state & (long)MK.LBUTTON) != 0;

			if ((state & (long)(MK.RBUTTON | MK.MBUTTON | MK.XBUTTON1 | MK.XBUTTON2)) != 0)		// If any other mouse button is down...
				bIsFlagPresent = false;					// Then the left mouse button isn't the only button down...

			return bIsFlagPresent;
		}

		/// <summary>
		/// Left-button-only input never maps and returns None. Otherwise buttons and modifiers are
		/// packed into flags: left 1, right 2, middle 4, extra 8 and 16, Shift 256, Ctrl 512. Right
		/// plus Shift gives 2|256 = 258, which is passed to
		/// DicomImageControl.LookupDragModeFromMouseState.
		/// </summary>
		private DicomImageControl.DragMode LookupMappedOperation(Message msg)
		{
			DicomImageControl.DragMode mode = DicomImageControl.DragMode.None;
			long state = (long)msg.WParam;

			if (!IsLeftButtonOnlyPressed(msg))
			{
				int vkFlags = 0;

				if ((state & (long)MK.LBUTTON) != 0) vkFlags |= 1;
				if ((state & (long)MK.RBUTTON) != 0) vkFlags |= 2;
				if ((state & (long)MK.MBUTTON) != 0) vkFlags |= 4;
				if ((state & (long)MK.XBUTTON1) != 0) vkFlags |= 8;
				if ((state & (long)MK.XBUTTON2) != 0) vkFlags |= 16;
				if ((state & (long)MK.SHIFT) != 0) vkFlags |= 256;
				if ((state & (long)MK.CONTROL) != 0) vkFlags |= 512;

				mode = DicomImageControl.LookupDragModeFromMouseState(vkFlags);
			}

			return mode;
		}

		private void StartMappedOperation(DicomImageControl.DragMode operation, Message msg)
		{
			// _mappedMode is set before MprMode changes, so that if the tool change reaches
			// OnToolChanged, _currentTool keeps the user's tool.
			_mappedMode = operation;

			switch (_mappedMode)
			{
				case DicomImageControl.DragMode.Scroll:
					MprMode = MprMode.RapidScroll;
					break;

				case DicomImageControl.DragMode.Pan:
					MprMode = MprMode.Pan;
					break;

				case DicomImageControl.DragMode.WindowLevel:
					MprMode = MprMode.WindowLevel;
					break;

				case DicomImageControl.DragMode.Zoom:
					MprMode = MprMode.Zoom;
					break;
			}

			// Any mapped mode other than these four leaves the tool unchanged but still starts a
			// left drag.
			SendLButtonDown(msg);
		}

		/// <summary>
		/// A lone non-left button starts its mapped operation if it has one and is otherwise
		/// swallowed; a lone left button is forwarded as a normal left press. In both forwarding
		/// cases a left release is owed later.
		/// </summary>
		private void ProcessSingleButtonDown(ref Message msg)
		{
			if ((Macros.GET_KEYSTATE_WPARAM(msg.WParam) & MK.LBUTTON) == 0)
			{
				DicomImageControl.DragMode mode = LookupMappedOperation(msg);

				if (mode != DicomImageControl.DragMode.None)
				{
					StartMappedOperation(mode, msg);
					_needLButtonUp = true;
				}
			}
			else
			{
				SendLButtonDown(msg);
				_needLButtonUp = true;
			}

			msg.Result = IntPtr.Zero;
		}

		/// <summary>
		/// When the new combination maps to nothing, any pending left drag is closed and the user's
		/// tool restored. Otherwise the combination's mapped operation starts, replacing the
		/// current one.
		/// </summary>
		private void ProcessMultipleButtonsDown(ref Message msg)
		{
			DicomImageControl.DragMode mode = LookupMappedOperation(msg);

			if (mode == DicomImageControl.DragMode.None)
			{
				if (_needLButtonUp)
				{
					SendLButtonUp(msg);
					_needLButtonUp = false;
				}

				if (MprMode != _currentTool)
					MprMode = _currentTool;

				_mappedMode = DicomImageControl.DragMode.None;
			}
			else
			{
				StartMappedOperation(mode, msg);
				_needLButtonUp = true;
			}

			msg.Result = IntPtr.Zero;
		}

		/// <summary>
		/// Runs when the last button is released: it closes any pending left drag, restores the
		/// user's tool and clears the mapped mode before deciding about the context menu.
		/// </summary>
		private void ProcessButtonUpNoButtonsStillDown(ref Message msg)
		{
			if (_needLButtonUp)
			{
				SendLButtonUp(msg);
				_needLButtonUp = false;
			}

			if (MprMode != _currentTool)
				MprMode = _currentTool;

			_mappedMode = DicomImageControl.DragMode.None;

			// The menu opens only for a right release with no drag, landing within ClickRect of
			// the press.
			if (!_dragging && msg.Msg == (int)WM.RBUTTONUP &&
				IsClickEvent(Macros.GET_X_LPARAM(msg.LParam), Macros.GET_Y_LPARAM(msg.LParam)))
			{
				_contextMenu.UpdateMenuItemState();
				_contextMenu.Show(Control.MousePosition);
			}

			// Drag state is cleared so the next press starts fresh.
			_dragging = false;

			msg.Result = IntPtr.Zero;
		}

		/// <summary>
		/// Handles a release that leaves other buttons held. The remaining buttons decide the next
		/// step: a mapped combination restarts its operation, and a lone left button resumes a
		/// plain left drag under the user's tool.
		/// </summary>
		private void ProcessButtonUpButtonsStillDown(ref Message msg)
		{
			DicomImageControl.DragMode mode = LookupMappedOperation(msg);
			bool leftButtonOnlyPressed = IsLeftButtonOnlyPressed(msg);

			// The pending left drag is kept open when the left button alone remains held, since
			// that drag continues.
			if (_needLButtonUp && !leftButtonOnlyPressed)
			{
				SendLButtonUp(msg);
				_needLButtonUp = false;
			}

			if (mode == DicomImageControl.DragMode.None)
			{
				if (MprMode != _currentTool)
					MprMode = _currentTool;

				_mappedMode = DicomImageControl.DragMode.None;

				if (leftButtonOnlyPressed)
				{
					SendLButtonDown(msg);
					_needLButtonUp = true;
				}
			}
			else
			{
				// The new mapped operation starts 350 ms after the previous drag was closed.
				System.Threading.Thread.Sleep(350);

				StartMappedOperation(mode, msg);
				_needLButtonUp = true;
			}

			msg.Result = IntPtr.Zero;
		}

		/// <summary>
		/// Marks a drag once a held button moves outside the click box around the press, and always
		/// returns false so the move is not consumed.
		/// </summary>
		private bool ProcessMouseMove(ref Message msg)
		{
			if (ButtonDownCount(msg) > 0 && !_dragging &&
				!IsClickEvent(Macros.GET_X_LPARAM(msg.LParam), Macros.GET_Y_LPARAM(msg.LParam)))
			{
				_dragging = true;
			}

			return false;
		}

		/// <summary>
		/// Message is a struct, so rewriting msg here leaves the caller's copy alone; the
		/// coordinates in LParam are kept and only the message ID and button state change.
		/// </summary>
		private void SendLButtonDown(Message msg)
		{
			msg.Msg = (int)WM.LBUTTONDOWN;
			msg.WParam = Macros.MAKEWPARAM((uint)MK.LBUTTON, 0u);
			DispatchMessageToVoxar3D(msg);
		}

		private void SendLButtonUp(Message msg)
		{
			// Workaround for MR-24944, kill just a bit of time to let the package settle down after drags
			// so the buttonup events are picked up OK.
			if (_currentTool == MprMode.Capture)
				System.Threading.Thread.Sleep(250);

			msg.Msg = (int)WM.LBUTTONUP;
			msg.WParam = Macros.MAKEWPARAM((uint)MK.LBUTTON, 0u);
			DispatchMessageToVoxar3D(msg);
		}

		private void EditProperties()
		{
			PropertiesDialog dlg = new PropertiesDialog();
			dlg.Preferences = Preferences;

			// The dialog's preferences are adopted and reapplied only on OK; Cancel leaves
			// everything as it was.
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				Preferences = dlg.Preferences;
				ApplyPreferences();
			}
		}

		private void EditSlabThickness()
		{
			SlabThicknessDialog dlg = new SlabThicknessDialog();
			dlg.Text = Strings.MenuItem_DisplayOptionsSlabThickness;
			dlg.StartPosition = FormStartPosition.CenterParent;
			// Rounding to two places and then casting to int drops the fraction, so 3.456 becomes
			// 3.46 and then 3.
			dlg.SlabThickness = (int)Math.Round(SlabThickness, 2, MidpointRounding.AwayFromZero);

			if (dlg.ShowDialog() == DialogResult.OK)
				SlabThickness = dlg.SlabThickness;
		}

		private void PlayCine()
		{
			if (_cineDialog == null)
			{
				_cineDialog = new CineDialog();
				_cineDialog.FormClosed += new FormClosedEventHandler(OnCineDialogClosed);
				_cineDialog.VoxarControl = this;
				_cineDialog.Show(this);
			}
			else
				_cineDialog.BringToFront();
		}

		/// <summary>
		/// Each of these setters runs only when its dispatch ID is enabled and the value differs
		/// from the preference, so unchanged settings are not written again.
		/// </summary>
		private void UpdateBackgroundColor()
		{
			if (IsDispatchEnabled(VoxarDispatchID.SharedBackgroundColor) &&
				BackgroundColor != Preferences.BackgroundColor)
				BackgroundColor = Preferences.BackgroundColor;
		}

		private void UpdateEmphasizeLines()
		{
			if (IsDispatchEnabled(VoxarDispatchID.SharedEmphasizeOverlays) &&
				EmphasizeLines != Preferences.EmphasizeLines)
				EmphasizeLines = Preferences.EmphasizeLines;
		}

		private void UpdateOrientationLabelFormat()
		{
			if (IsDispatchEnabled(VoxarDispatchID.SharedOrientationLabelsFormat) &&
				OrientationLabelFormat != Preferences.OrientationLabelFormat)
				OrientationLabelFormat = Preferences.OrientationLabelFormat;
		}

		private void UpdateOrthoCineIndex()
		{
			// Unlike the show/hide updates, this and the slab thickness and rotation step updates
			// write the preference whenever the dispatch ID is enabled, without comparing first.
			if (IsDispatchEnabled(VoxarDispatchID.MprOrthoCineIndex))
			{
				OrthoCineDelta = Preferences.OrthoDeltaMM;
			}
		}

		private void UpdateSlabThickness()
		{
			if (IsDispatchEnabled(VoxarDispatchID.MprSlabThickness))
				SlabThickness = Preferences.DefaultSlabThicknessMM;
		}

		/// <summary>
		/// Image layout has no dispatch gate and is applied whenever it differs.
		/// </summary>
		private void UpdateImageLayout()
		{
			if (ImageLayout != Preferences.ImageLayout)
				ImageLayout = Preferences.ImageLayout;
		}

		private void UpdateRotationStepDegrees()
		{
			if (IsDispatchEnabled(VoxarDispatchID.ModalRotationStepDegrees))
				RotationStepDegrees = Preferences.RotationStepDegrees;
		}

		private void UpdateShowAnnotations()
		{
			if (IsDispatchEnabled(VoxarDispatchID.SharedShowAnnotations) &&
				ShowAnnotations != Preferences.ShowAnnotations)
				ShowAnnotations = Preferences.ShowAnnotations;
		}

		private void UpdateShowBorders()
		{
			if (IsDispatchEnabled(VoxarDispatchID.SharedShowBorders) &&
				ShowBorders != Preferences.ShowBorders)
				ShowBorders = Preferences.ShowBorders;
		}

		private void UpdateShowCrosshairs()
		{
			if (IsDispatchEnabled(VoxarDispatchID.MprSharedShowCrosshairs) &&
				ShowCrosshairs != Preferences.ShowCrosshairs)
				ShowCrosshairs = Preferences.ShowCrosshairs;
		}

		private void UpdateShowLabels()
		{
			if (IsDispatchEnabled(VoxarDispatchID.SharedShowDemographics) &&
				ShowLabels != Preferences.ShowLabels)
				ShowLabels = Preferences.ShowLabels;
		}

		private void UpdateShowScale()
		{
			if (IsDispatchEnabled(VoxarDispatchID.SharedShowScale) &&
				ShowScale != Preferences.ShowScale)
				ShowScale = Preferences.ShowScale;
		}

		private void UpdateShowTitles()
		{
			if (IsDispatchEnabled(VoxarDispatchID.SharedShowTitles) &&
				ShowTitles != Preferences.ShowTitles)
				ShowTitles = Preferences.ShowTitles;
		}

		private void UpdateShowVoiOutline()
		{
			if (IsDispatchEnabled(VoxarDispatchID.ModalShowVoiOutline) &&
				ShowVOIOutline != Preferences.ShowVoiOutline)
				ShowVOIOutline = Preferences.ShowVoiOutline;
		}

		private void UpdateSlabRenderingMethod()
		{
			try
			{
				if (SlabRenderingMethod != Preferences.SlabRenderingMethod)
					SlabRenderingMethod = Preferences.SlabRenderingMethod;
			}
			catch
			{
			}
		}

		private void UpdateSpecializedCineIndex()
		{
			if (IsDispatchEnabled(VoxarDispatchID.MprSpecializedCineIndex))
				SpecializedCineDelta = Preferences.SpecializedDeltaMM;
		}

		private void UpdateVrShading()
		{
			try
			{
				if (VrShading != Preferences.VRShading)
					VrShading = Preferences.VRShading;
			}
			catch
			{
			}
		}

		private CineDialog _cineDialog;

		/// <summary>
		/// Default click tolerance box, 4 by 4 pixels.
		/// </summary>
		private Size _clickRect = new Size(4, 4);

		private VoxarContextMenu _contextMenu = new VoxarContextMenu();
		/// <summary>
		/// Position of the last button press; IsClickEvent measures release positions against it.
		/// </summary>
		private Point _mouseClickLocation;

		/// <summary>
		/// The tool the user chose, restored after each mapped drag ends.
		/// </summary>
		private MprMode _currentTool;
		/// <summary>
		/// True while a synthetic left press has been sent to Voxar3D without its matching release.
		/// </summary>
		private bool _needLButtonUp;
		/// <summary>
		/// Set when two or more buttons are held; suppresses the right-click context menu on
		/// release.
		/// </summary>
		private bool _dragging;
		/// <summary>
		/// The drag mode currently mapped from a button combination, or None when the user's own
		/// tool is active.
		/// </summary>
		private DicomImageControl.DragMode _mappedMode;

		#endregion Private Methods
	}
}
