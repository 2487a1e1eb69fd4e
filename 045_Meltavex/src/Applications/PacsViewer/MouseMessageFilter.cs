/*
 * Application-wide message filter that turns raw Windows mouse messages into three plain events.
 * One event is for movement, one for any press, release or double-click of the left, right or
 * middle button, and one for wheel rotation. Handlers receive EventArgs.Empty, so they learn only
 * that activity happened, not where or with which button. PreFilterMessage always returns false,
 * so every message still reaches its target control.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    public class MouseMessageFilter : IMessageFilter
    {
        const int WM_MOUSEMOVE = 0x0200;

        const int WM_LBUTTONDOWN = 0x0201;   // left button
        const int WM_RBUTTONDOWN = 0x0204;   // right button
        const int WM_MBUTTONDOWN = 0x0207;   // middle button

        const int WM_LBUTTONUP = 0x0202;     // left button
        const int WM_RBUTTONUP = 0x0205;     // right button
        const int WM_MBUTTONUP = 0x0208;     // middle button

        const int WM_LBUTTONDBLCLK = 0x0203; // left button
        const int WM_RBUTTONDBLCLK = 0x0206; // right button
        const int WM_MBUTTONDBLCLK = 0x0209; // middle button

        const int WM_MOUSEWHEEL = 0x020A;    // mouse wheel

        #region IMessageFilter Members

        // mouse move event handler 
        public event EventHandler MouseMoveEventHandler;

        // mouse up and down click messages event handler
        public event EventHandler MouseClickEventHandler;

        // mouse wheel messages event handler
        public event EventHandler MouseWheelEventHandler;

        /// <summary>
        /// Called for each message taken from the thread's queue while the filter is installed;
        /// messages not listed fall through the switch untouched.
        /// </summary>
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            bool retVal = false;

            switch (m.Msg)
            {
                case WM_MOUSEMOVE:
                    if (MouseMoveEventHandler != null)
                        MouseMoveEventHandler(this,EventArgs.Empty);
                    break;

                // All nine button messages share one event, so subscribers cannot tell down from
                // up or which button was used.
                case WM_LBUTTONDOWN:
                case WM_LBUTTONUP:
                case WM_LBUTTONDBLCLK:
                case WM_RBUTTONDOWN:
                case WM_RBUTTONUP:
                case WM_RBUTTONDBLCLK:
                case WM_MBUTTONDOWN:
                case WM_MBUTTONUP:
                case WM_MBUTTONDBLCLK:
                    if (MouseClickEventHandler != null)
                        MouseClickEventHandler(this, EventArgs.Empty);
                    break;

                case WM_MOUSEWHEEL:
                    if (MouseWheelEventHandler != null)
                        MouseWheelEventHandler(this, EventArgs.Empty);
                    break;
            }

            return retVal;
        }

        #endregion
    }
}
