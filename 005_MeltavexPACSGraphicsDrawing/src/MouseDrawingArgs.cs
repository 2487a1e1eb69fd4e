/*
 * Carries one mouse event to drawing code: the previous and current positions in world and screen
 * space, their differences, the button, a wheel delta, the container and a drag operation. World
 * positions sit behind Lazy wrappers, so the overloads that take Lazy values defer any world
 * conversion until WorldLast, WorldCurrent or WorldOffset is first read. Lazy then caches that
 * result for later reads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
	public class MouseDrawingArgs : EventArgs
	{

		private Lazy<Vector3> _worldLast;
		public Vector3 WorldLast { get { return _worldLast.Value; } }

		private Lazy<Vector3> _worldCurrent;
		public Vector3 WorldCurrent { get { return _worldCurrent.Value; } }

		/// <summary>
		/// Reading this forces both lazy world positions; the result points from the last position
		/// to the current one.
		/// </summary>
		public Vector3 WorldOffset { get { return _worldCurrent.Value - _worldLast.Value; } }

		private Point _screenLast;
		public Point ScreenLast { get { return _screenLast; } }

		private Point _screenCurrent;
		public Point ScreenCurrent { get { return _screenCurrent; } }

		/// <summary>
		/// Current minus last per axis: last (10,20) and current (15,18) give (5,-2).
		/// </summary>
		public Point ScreenOffset { get { return new Point(_screenCurrent.X - _screenLast.X, _screenCurrent.Y - _screenLast.Y); } }

		private int _wheelDelta;
		public int WheelDelta { get { return _wheelDelta; } }

		private MouseButtons _button;
		public MouseButtons Button { get { return _button; } }

		private IDrawingContainer _container;
		public IDrawingContainer DrawingContainer { get { return _container; } }

		private DragOp _dragOp;
		public DragOp DragOp { get { return _dragOp; } }

		/// <summary>
		/// Wheel-only form: the world fields stay null and the screen points, button and drag
		/// operation keep their defaults, so only WheelDelta and DrawingContainer carry values.
		/// </summary>
		public MouseDrawingArgs(int wheelDelta, IDrawingContainer container)
		{
			_container = container;
			_wheelDelta = wheelDelta;
		}

		public MouseDrawingArgs(Vector3 worldLast, Vector3 worldCurrent, Point screenLast, Point screenCurrent, MouseButtons button, IDrawingContainer container)
		{
			// Already known vectors are wrapped so every constructor fills the same Lazy field
			// type.
			_worldLast = new Lazy<Vector3>(()=>worldLast);
			_worldCurrent = new Lazy<Vector3>(()=>worldCurrent);
			_screenLast = screenLast;
			_screenCurrent = screenCurrent;
			_button = button;
			_container = container;
		}

		public MouseDrawingArgs(Lazy<Vector3> worldLast, Lazy<Vector3> worldCurrent, Point screenLast, Point screenCurrent, MouseButtons button, IDrawingContainer container)
		{
			_worldLast = worldLast;
			_worldCurrent = worldCurrent;
			_screenLast = screenLast;
			_screenCurrent = screenCurrent;
			_button = button;
			_container = container;
		}

		public MouseDrawingArgs(Vector3 worldLast, Vector3 worldCurrent, Point screenLast, Point screenCurrent, MouseButtons button, IDrawingContainer container, DragOp dragOp)
		{
			_worldLast = new Lazy<Vector3>(()=>worldLast);
			_worldCurrent = new Lazy<Vector3>(()=>worldCurrent);
			_screenLast = screenLast;
			_screenCurrent = screenCurrent;
			_button = button;
			_container = container;
			_dragOp = dragOp;
		}

		public MouseDrawingArgs(Lazy<Vector3> worldLast, Lazy<Vector3> worldCurrent, Point screenLast, Point screenCurrent, MouseButtons button, IDrawingContainer container, DragOp dragOp)
		{
			_worldLast = worldLast;
			_worldCurrent = worldCurrent;
			_screenLast = screenLast;
			_screenCurrent = screenCurrent;
			_button = button;
			_container = container;
			_dragOp = dragOp;
		}
	}
}
