/*
 * Replaces the trackbar's mouse-wheel handling: each wheel message moves Value by whole notches
 * times LargeChange, clamped to Minimum..Maximum, and every other message goes to the base
 * trackbar.
 */
using System;

using Meltavex.Libraries.WindowsControls.Win32;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Represents a trackbar control
    /// </summary>
    public class NovaTrackBar : System.Windows.Forms.TrackBar
    {
        /// <summary>
        /// Invokes certain Windows messages.
        /// </summary>
        /// <param name="m">The <see cref="System.Windows.Forms.Message"/>  that will be processed.</param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            const uint WM_MOUSEWHEEL = 0x20A;

            uint message = (uint)m.Msg;
            if (message == WM_MOUSEWHEEL) // WM_MOUSEWHEEL = 0x20A
            {
                // The high word of WParam is the wheel delta; integer division counts whole
                // notches, so 240 with LargeChange 5 gives 10, while a partial delta under 120
                // gives 0.
                int delta = Macros.HIWORD(m.WParam) / 120 * LargeChange;
               
                // Clamping keeps the Value setter from receiving an out-of-range number, which
                // TrackBar rejects with an exception.
                if (this.Value + delta < this.Minimum)
                {
                    this.Value = this.Minimum;
                }
                else if (this.Value + delta > this.Maximum)
                {
                    this.Value = this.Maximum;
                }
                else
                {
                    this.Value = this.Value + delta;
                }
                
                m.Result = IntPtr.Zero;
                // Returning without calling the base keeps the default wheel handling from
                // changing the value a second time.
                return;
            }
           
            base.WndProc (ref m);
        }
    }
}
