using System;
using System.Windows.Forms;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
	/// <summary>
	/// Shows a message box owned by a tiny, top-most, off-screen form so the dialog is raised above
	/// other windows. When the invoker's handle belongs to another thread, the call is first
	/// marshalled onto that thread.
	/// </summary>
	public static class MessageBoxOnTop
	{
		/// <summary>
		/// Uses an empty title and an OK button.
		/// </summary>
		public static DialogResult Show(Control invoker, String message)
		{
			return Show(invoker, message, String.Empty);
		}

		public static DialogResult Show(Control invoker, String message, String title)
		{
			return Show(invoker, message, title, MessageBoxButtons.OK);
		}

		public static DialogResult Show(Control invoker, String message, String title, MessageBoxButtons buttons)
		{
			if (invoker != null && invoker.InvokeRequired)
			{
				// Re-enters this overload on the invoker's UI thread and unboxes the returned
				// DialogResult.
				return (DialogResult) invoker.Invoke(new ShowDelegate(Show), invoker, message, title, buttons);
			}

			// A 1×1 owner placed 10 px beyond the bottom-right corner of the whole virtual screen,
			// so it is not visible.
			var f = new Form { Size = new System.Drawing.Size(1, 1),
				StartPosition = FormStartPosition.Manual,
				Location = new System.Drawing.Point(SystemInformation.VirtualScreen.Right + 10, SystemInformation.VirtualScreen.Bottom + 10 ),
				ShowInTaskbar = false,
				TopMost = true
			};
			f.Show();
			f.Focus();
			f.BringToFront();
			DialogResult result = MessageBox.Show(owner: f, text: message, caption: title, buttons: buttons);
			// The owner form is closed once the dialog returns.
			f.Close();
			return result;
		}

		/// <summary>
		/// Matches the four-argument Show so Control.Invoke can call it.
		/// </summary>
		public delegate DialogResult ShowDelegate(Control invoker, String message, String title, MessageBoxButtons buttons);
	}
}
