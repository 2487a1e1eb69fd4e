/*
 * Loads cursors and bitmaps embedded as resources next to the Bitmaps type, falling back instead
 * of throwing.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Resources 
{
	internal static class Bitmaps
	{
        internal static Cursor GetCursor(string iconFile)
        {
            Cursor cur = null;
            try
            {
                cur = new Cursor(typeof(Bitmaps), iconFile);
            }
            catch (Exception e)
            {
                // Any load failure yields the arrow cursor, and the message is written to trace
                // output.
                cur = Cursors.Arrow;
                System.Diagnostics.Trace.WriteLine(e.Message);
            }
            return cur;
        }

		[System.Diagnostics.DebuggerNonUserCode()]
        internal static System.Drawing.Bitmap GetBitmap(string name)
        {
            try
            {
                return new System.Drawing.Bitmap(typeof(Bitmaps), name);
            }
            catch (Exception)
            {
                //hide null
            }
            // Callers get null on any failure and must check for it.
            return null;
        }
	}
}
