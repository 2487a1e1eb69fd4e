/*
 * Writes one trace line per window message that is not in the ignore list. Each line holds the
 * message name, the x and y taken from LParam, and either the wheel delta for 0x20A or the
 * key-state flags from WParam. The most recent line is also kept in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class EventTracer
    {
        private static String _lastmessage = "";

        static List<WindowMessageEnum> ignoreMsg = new List<WindowMessageEnum>();

        private EventTracer()
        {

        }

        public static void TraceMessage(Message msg)
        {
            if (ignoreMsg.Contains((WindowMessageEnum)msg.Msg)) { return; }
            string msgName = ((WindowMessageEnum)msg.Msg).ToString();
            int notAnEnumit;
            // An enum value without a name prints as its number, so a successful parse means the
            // code is unnamed, and it is shown in hex instead: 1025 becomes "401".
            if (Int32.TryParse(msgName, out notAnEnumit))
            {
                msgName = string.Format("{0:X}", msg.Msg);
            }
            System.Drawing.Point p = new System.Drawing.Point(Macros.GET_X_LPARAM(msg.LParam), Macros.GET_Y_LPARAM(msg.LParam));
            int wheel = Macros.GET_WHEEL_DELTA_WPARAM(msg.WParam);
            MK key = Macros.GET_KEYSTATE_WPARAM(msg.WParam);

            _lastmessage = "EventTracer" + " " + msgName.ToString() + "  ( " + p.X + "  " + p.Y + " )   " +
                (msg.Msg == 0x20A ? wheel.ToString() : key.ToString());

            System.Diagnostics.Trace.WriteLine(_lastmessage);


        }
    }
}
