using System.Windows.Forms;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
	/// <summary>
	/// Extends mouse event to allow handling to take place outside of the handler.
	/// </summary>
	public class MouseEventExtArgs : MouseEventArgs
	{
		/// <summary>
		/// False until a receiver sets Handled.
		/// </summary>
		bool handled;

		/// <summary>
		/// Constructs MouseEventExtArgs
		/// </summary>
		/// <param name="buttons">Buttons depressed during event.</param>
		/// <param name="clicks">Number of clicks.</param>
		/// <param name="x">X coordinate where event occured.</param>
		/// <param name="y">Y coordinate where event occured.</param>
		/// <param name="delta">Mouse wheel delta.</param>
		public MouseEventExtArgs(MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta)
		{
		}
		/// <summary>
		/// Copies button, clicks, position and wheel delta from an ordinary mouse event, so an
		/// existing event can be passed on with a Handled flag.
		/// </summary>
		internal MouseEventExtArgs(MouseEventArgs e) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{

		}

		/// <summary>
		/// Signals that the event was handled and no further action.
		/// </summary>
		public bool Handled
		{
			get
			{
				return handled;
			}
			set
			{
				handled = value;
			}
		}
	}
}
