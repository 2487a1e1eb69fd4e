using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
	public class MouseFilter
	{
		public class Settings : SettingsBase
		{
			public bool WrapCursor = true;
			public bool HideCursor = true;
			public bool ReturnCursor = true;
			public bool LogMessages = true;
		}

		/// <summary>
		/// Settings and button/drag/cursor state are static, so every MouseFilter instance shares
		/// them and one filter's drag affects the others.
		/// </summary>
		private static Settings _settings = new Settings();
		public static Settings MouseSettings
		{
			get { return _settings; }
		}

		private Control _parent;

		private static MouseButtons _buttonsCurrent = MouseButtons.None;
		private static MouseButtons _buttonsDown = MouseButtons.None;

		private static bool _cursorHidden = false;

		private Point _mouseDown;
		private Point _mouseCurrent;
		private Point _mouseLast;

		private static bool _mouseDragged = false;

		public Control Parent
		{
			get { return _parent; }

			set
			{
				// Unhooks the old parent first so a control never sends events to two filters or
				// to this one twice.
				if (_parent != null)
				{
					_parent.MouseMove -= Parent_MouseMove;
					_parent.MouseDown -= Parent_MouseDown;
					_parent.MouseUp -= Parent_MouseUp;
					_parent.MouseLeave -= Parent_MouseLeave;
					_parent.MouseClick -= Parent_MouseClick;
					_parent.MouseDoubleClick -= Parent_MouseDoubleClick;
				}

				_parent = value;

				if (_parent != null)
				{
					_parent.MouseMove += Parent_MouseMove;
					_parent.MouseDown += Parent_MouseDown;
					_parent.MouseUp += Parent_MouseUp;
					_parent.MouseLeave += Parent_MouseLeave;
					_parent.MouseClick += Parent_MouseClick;
					_parent.MouseDoubleClick += Parent_MouseDoubleClick;
				}
			}
		}

		public event MouseEventHandler MouseDrag;
		public event MouseEventHandler MouseDragEnd;
		public event MouseEventHandler MouseDoubleClick;
		public event MouseEventHandler MouseClick;

		public bool CancelContextMenu
		{
			get
			{
				// Right-button menus are only let through when right was the sole button pressed
				// and the mouse did not move; any drag or chord suppresses them.
				return _buttonsDown != System.Windows.Forms.MouseButtons.Right
					|| _mouseDragged;
			}
		}

		// Wrapping also hides and returns the cursor
		public bool WrapMouse
		{
			get { return _settings.WrapCursor; }
			set
			{
				// Wrapping jumps the cursor back to the press point, so it is hidden and returned
				// with it to keep the jump invisible.
				_settings.HideCursor = value;
				_settings.ReturnCursor = value;
				_settings.WrapCursor = value;
			}
		}

		void Parent_MouseClick(object sender, MouseEventArgs e)
		{
			// Clicks are only reported when the released button is the whole pressed set, so a
			// chord or a drag produces no click.
			if (_buttonsDown == e.Button && !_mouseDragged)
			{
				OnMouseClick(e);
			}
		}

		void Parent_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (_buttonsDown == e.Button && !_mouseDragged)
			{
				OnMouseDoubleClick(e);
			}
		}

		void Parent_MouseLeave(object sender, EventArgs e)
		{
			ShowCursor();
		}

		void Parent_MouseUp(object sender, MouseEventArgs e)
		{
			UpdateMouseLocation(e);

			// Update the current mouse buttons
			_buttonsCurrent &= ~(e.Button);

			// If we've released the last of our mouse buttons
			if (_buttonsCurrent == MouseButtons.None) ResetState(e);
		}

		void Parent_MouseDown(object sender, MouseEventArgs e)
		{
			// Take control of the mouse events (also stops premature mouse up in the browser)
			if (!Parent.Capture)
				Parent.Capture = true;

			UpdateMouseLocation(e);

			// Update the current mouse buttons
			_buttonsCurrent |= e.Button;

			// Update the active mouse buttons
			_buttonsDown |= e.Button;

			// If this is the first mouse button, save this position for tracking
			if (_buttonsDown == e.Button)
				_mouseDown = _mouseCurrent;
		}

		void Parent_MouseMove(object sender, MouseEventArgs e)
		{
			UpdateMouseLocation(e);

			// Ignores moves with no real displacement, including the synthetic move produced when
			// the cursor is set back to the anchor.
			if (_mouseCurrent == _mouseLast)
				return;

			// Check for mouse down state not being updated
			// (e.g 2 buttons down, 1 button up without us knowing)
			if (e.Button == MouseButtons.None && _buttonsCurrent != MouseButtons.None) ResetState(e);

			// Clicking on the parent
			if (_buttonsCurrent != MouseButtons.None)
			{
				// Track this sequence as a drag
				_mouseDragged = true;

				// Remove the mouse cursor from the screen
				HideCursor();

				// If we're wrapping the cursor offscreen
				if (_settings.WrapCursor)
				{
					// Make sure we are within the screen
					// Create a rectangle centered wherever the mouse is (or should be)
					Screen screen = Screen.FromPoint(_mouseDown);

					// A 1x1 rectangle inflated by 40 becomes 81x81 around the cursor, so wrapping
					// triggers within 40 pixels of a screen edge and within 4 of a client edge.
					Size size = new Size(1, 1);
					Rectangle screenBounds = new Rectangle(_mouseCurrent, size);
					screenBounds.Inflate(40, 40);

					// Create a similar rectangle for our window
					Rectangle clientBounds = new Rectangle(Parent.PointToClient(_mouseCurrent), size);
					clientBounds.Inflate(4, 4);

					// If we are near the edge of the window or the screen, wrap it around
					if (!Parent.ClientRectangle.Contains(clientBounds) || !screen.Bounds.Contains(screenBounds))
					{
						// Restore the offset
						Point current = ComputeOffset(e.Location);

						// Reset the mouse position
						_mouseCurrent = _mouseDown;
						_mouseLast = new Point(
							_mouseDown.X - current.X,
							_mouseDown.Y - current.Y);

						// Moving the cursor raises another move event, which the equality check
						// above filters out.
						Cursor.Position = _mouseDown;
					}
				}

				// Inform listeners
				OnMouseDrag(e);
			}
		}

		private void UpdateMouseLocation(MouseEventArgs e)
		{
			_mouseLast = _mouseCurrent;
			// Uses screen coordinates from Cursor.Position rather than e.Location, so deltas stay
			// valid while captured and after wrapping.
			_mouseCurrent = Cursor.Position;
		}

		// Debug helper function
		protected void LogMessage(string msg)
		{
			if (_settings.LogMessages)
			{
				Point delta = new Point(
					_mouseCurrent.X - _mouseLast.X,
					_mouseCurrent.Y - _mouseLast.Y);

				Trace.WriteLine(string.Format(
					"{0}  cursor: {1}  current: {2}  offset: {3}",
					msg,
					Cursor.Position,
					_mouseCurrent,
					delta
					),
					"MouseFilter"
				);
			}
		}

		// Restores state after a drag operation (or mouse cancel)
		protected void ResetState(MouseEventArgs args)
		{
			// If this was a drag, inform the listener
			if (_mouseDragged)
				OnMouseDragEnd(args);

			_buttonsCurrent = MouseButtons.None;
			_buttonsDown = MouseButtons.None;

			_mouseDragged = false;
			// Releases the capture taken on mouse down so other controls receive mouse input
			// again.
			Parent.Capture = false;

			ShowCursor();
		}

		// Returns the movement for a mouse event
		public Point ComputeOffset(Point mouse)
		{
			// The argument is not used; the result is the screen delta between the last two
			// recorded positions.
			return new Point(
				_mouseCurrent.X - _mouseLast.X,
				_mouseCurrent.Y - _mouseLast.Y);
		}

		// Show the cursor if we're hiding it
		private void ShowCursor()
		{
			if (_cursorHidden)
			{
				// Reposition the cursor back where we started
				if (_settings.ReturnCursor)
				{
					// Puts the cursor back at the drag start so it reappears where the user
					// pressed.
					Cursor.Position = _mouseDown;
				}

				Cursor.Show();
				_cursorHidden = false;
			}
		}

		// Hide the cursor if we're not hiding it yet
		private void HideCursor()
		{
			if (!_cursorHidden && _settings.HideCursor)
			{
				Cursor.Hide();
				_cursorHidden = true;
			}
		}

		// Returns the position where the drag started
		public Point GetMouseDownLocation()
		{
			return _mouseDown;
		}

		// Wrapped drag event
		protected virtual void OnMouseDrag(MouseEventArgs e)
		{
			if (MouseDrag != null)
				MouseDrag(this, e);
		}

		// Wrapped drag event
		protected virtual void OnMouseDragEnd(MouseEventArgs e)
		{
			if (MouseDragEnd != null)
				MouseDragEnd(this, e);
		}

		// Wrapped click event
		protected virtual void OnMouseClick(MouseEventArgs e)
		{
			if (MouseClick != null)
				MouseClick(this, e);
		}

		// Wrapped double click event
		protected virtual void OnMouseDoubleClick(MouseEventArgs e)
		{
			if (MouseDoubleClick != null)
				MouseDoubleClick(this, e);
		}
	}
}
