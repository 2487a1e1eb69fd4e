/*
 * Holds the image viewer's mouse-wheel vocabulary: the actions a wheel turn can trigger, the slots
 * that say which wheel direction plus modifier keys (or tool) produced the turn, and the handler
 * signature that receives a slot together with a tick count. The class itself keeps no state.
 */
using System.Windows;

using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    public sealed class MouseWheelProperties
    {
        #region MouseWheel Enums

        public enum MouseWheelMode
        {
            NONE,

            SHOW_PREVIOUS_IMAGE,
            SHOW_NEXT_IMAGE,
            SHOW_PREVIOUS_SERIES,
            SHOW_NEXT_SERIES,
            SHOW_PREVIOUS_STUDY,
            SHOW_NEXT_STUDY,
            SHOW_PREVIOUS_PAGE,
            SHOW_NEXT_PAGE,

            MAGNIFY_UP,
            MAGNIFY_DOWN,

            MAMMO_NEXT_STEP,
            MAMMO_PREVIOUS_STEP,

            WINDOW_LEVEL,
            ZOOM,
            WINDOW_LEVEL_WIDTH,
            SLICE,
            SERIES,
            ROTATE,
            THICKNESS,
            MIP_ROTATE,
        }

        public enum MouseWheelSlot
        {
            /// <summary>
            /// NONE is set to -1 so that it sits outside the zero-based range the real slots use.
            /// </summary>
            NONE = -1,

            // Generic Stuff
            DOWN = 0,
            UP = 1,
            /// <summary>
            /// Members after UP number themselves, so each modifier combination gets a DOWN/UP pair
            /// with DOWN even: CONTROL_DOWN is 2, CONTROL_SHIFT_ALT_UP is 15, and the tool slots
            /// carry on from 16.
            /// </summary>
            CONTROL_DOWN,
            CONTROL_UP,
            SHIFT_DOWN,
            SHIFT_UP,
            CONTROL_SHIFT_DOWN,
            CONTROL_SHIFT_UP,
            ALT_DOWN,
            ALT_UP,
            CONTROL_ALT_DOWN,
            CONTROL_ALT_UP,
            SHIFT_ALT_DOWN,
            SHIFT_ALT_UP,
            CONTROL_SHIFT_ALT_DOWN,
            CONTROL_SHIFT_ALT_UP,

            // Tool slots that MousePreferences gives default wheel modes.
            SCALE_AND_LEVEL,
            ZOOM,
            CONTRAST,
            SLICE,
            SERIES,
            ROTATE,
            MIP_THICKNESS,
            MIP_ROTATE,
        }

        #endregion

        #region Constructors

        public MouseWheelProperties()
        {
        }

        #endregion

        #region Delegates

        /// <summary>
        /// The handler gets the image box that received the turn, the resolved slot and the number
        /// of ticks.
        /// </summary>
        internal delegate void MouseWheelHandler(ImageBoxControl sender, MouseWheelSlot slot, int ticks);

        #endregion
    }
}
