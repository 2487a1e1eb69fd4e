/*
 * Maps mouse-button chords and drag directions, plus the wheel, to viewer operations, each with a
 * step factor that scales the raw offset. Static factories build one preset binding table per
 * viewing mode. A caller passes the pressed-button mask and a drag offset to InterpretMouseEvent,
 * which finds the first binding whose buttons and direction match exactly and multiplies the
 * offset by its step. The wheel goes through WheelBinding instead. The internal Replace methods
 * rebuild only the left-button part of the current table when the mode changes, working from the
 * cloning MouseBindings getter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ControlSettings : SettingsBase
    {
        /// <summary>
        /// The live binding table. On an instance made with new it stays null until a factory or
        /// the MouseBindings setter fills it. GetMappedOperation copes with null, but the
        /// MouseBindings getter reads Count on it directly.
        /// </summary>
        private List<MouseBinding> _mouseBindings;

        public List<MouseBinding> MouseBindings
        {
            get
            {
                // Each element is cloned, so a caller editing the returned list or its bindings
                // leaves this table untouched. The setter, in contrast, stores the caller's own
                // list, so later edits to that list show through.
                List<MouseBinding> newList = new List<MouseBinding>(_mouseBindings.Count);
                foreach (MouseBinding unit in _mouseBindings)
                {
                    newList.Add(unit.Clone());
                }
                return newList;
            }
            set { _mouseBindings = value; }
        }

        /// <summary>
        /// Single binding for the wheel; InterperateMouseWheel ignores its Buttons and Direction.
        /// The 3D and 3D MIP factories leave it null, and then the wheel maps to None.
        /// </summary>
        public MouseBinding WheelBinding { get; set; }

        /// <summary>
        /// Scale factors multiplied into raw offsets. A negative step flips the sign, for example
        /// InOutStep -1 turns a drag of +5 into -5.
        /// </summary>
        private const float WindowStep = 0.000075f;
        private const float LevelStep = 0.0001f;
        private const float ZoomStep = 0.01f;
        private const float PitchStep = 0.01f;
        private const float YawStep = -0.01f;
        private const float RollStep = -0.01f;
        private const float HorizontalStep = 1.0f;
        private const float VerticalStep = 1.0f;
        private const float InOutStep = -1.0f;
        private const float ThicknessStep = 0.01f;
        private const float Blend0Step = 0.01f;
        private const float Blend1Step = -0.01f;
        private const float TimeStep = 0.1f;
        private const float WindowLevel = 0.1f;
        private const float LightLatitudeStep = -0.01f;
        private const float LightLongitudeStep = 0.01f;
        private const float CutStep = 0.01f;
        private const float FieldOfViewStep = 0.0001f;

        /// <summary>
        /// MPR preset with eleven bindings: a vertical left drag maps to InOut, middle to
        /// Horizontal and Vertical, right to Window and Level, XButton1 to Yaw and Pitch, the
        /// button chords to Zoom and Roll, and XButton2 to Time. The wheel maps to Thickness.
        /// </summary>
        public static ControlSettings GetDefaultMprControlSettings()
        {
            ControlSettings settings = new ControlSettings();

            settings._mouseBindings = new List<MouseBinding>(new MouseBinding[] {
                new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.InOut, InOutStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Horizontal, HorizontalStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Vertical, MovingOperation.Vertical, VerticalStep),
                new MouseBinding(MouseButtons.Right, MouseDirection.Horizontal, MovingOperation.Window, WindowStep),
                new MouseBinding(MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Level, LevelStep),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Horizontal, MovingOperation.Yaw, YawStep),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Vertical, MovingOperation.Pitch, PitchStep),
                new MouseBinding(MouseButtons.Left|MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Zoom, ZoomStep),
                new MouseBinding(MouseButtons.Left|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, RollStep),
                new MouseBinding(MouseButtons.Right|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, RollStep),
                new MouseBinding(MouseButtons.XButton2, MouseDirection.Vertical, MovingOperation.Time, TimeStep)
            });

            settings.WheelBinding = new MouseBinding(MouseButtons.None, MouseDirection.None, MovingOperation.Thickness, ThicknessStep);

            return settings;
        }

        /// <summary>
        /// The same bindings as the MPR preset without the XButton1 and XButton2 entries, eight in
        /// all.
        /// </summary>
        public static ControlSettings GetDefault2DControlSettings()
        {
            ControlSettings settings = new ControlSettings();

            settings._mouseBindings = new List<MouseBinding>(new MouseBinding[] {
                new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.InOut, InOutStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Horizontal, HorizontalStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Vertical, MovingOperation.Vertical, VerticalStep),
                new MouseBinding(MouseButtons.Right, MouseDirection.Horizontal, MovingOperation.Window, WindowStep),
                new MouseBinding(MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Level, LevelStep),
                new MouseBinding(MouseButtons.Left|MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Zoom, ZoomStep),
                new MouseBinding(MouseButtons.Left|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, RollStep),
                new MouseBinding(MouseButtons.Right|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, RollStep),
            });

            settings.WheelBinding = new MouseBinding(MouseButtons.None, MouseDirection.None, MovingOperation.Thickness, ThicknessStep);

            return settings;
        }

        /// <summary>
        /// Rotation preset: a left drag maps to Yaw horizontally (-0.0025) and Pitch vertically
        /// (+0.0025), both a quarter of YawStep. Window and Level are quartered too, Zoom is halved
        /// to 0.005, and XButton1 drives the light angles. No WheelBinding is set, so the wheel
        /// yields None.
        /// </summary>
        public static ControlSettings GetDefault3DControlSettings()
        {
            ControlSettings settings = new ControlSettings();

            settings._mouseBindings = new List<MouseBinding>(new MouseBinding[] {
                new MouseBinding(MouseButtons.Left, MouseDirection.Horizontal, MovingOperation.Yaw, YawStep/4),
                new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.Pitch, -YawStep/4),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Horizontal, HorizontalStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Vertical, MovingOperation.Vertical, VerticalStep),
                new MouseBinding(MouseButtons.Right, MouseDirection.Horizontal, MovingOperation.Window, WindowStep/4),
                new MouseBinding(MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Level, LevelStep/4),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Horizontal, MovingOperation.LightLongitude, LightLongitudeStep),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Vertical, MovingOperation.LightLatitude, -LightLatitudeStep),
                new MouseBinding(MouseButtons.Left|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, YawStep/4),
                new MouseBinding(MouseButtons.Right|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, YawStep/4),
                new MouseBinding(MouseButtons.Left|MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Zoom, ZoomStep/2),
                new MouseBinding(MouseButtons.XButton2, MouseDirection.Vertical, MovingOperation.Time, TimeStep)
            });

            return settings;
        }

        /// <summary>
        /// Like the 3D preset, but Yaw and Pitch have the opposite signs (Yaw +0.0025, Pitch
        /// -0.0025). The Left+Right chord maps to InOut with -1 instead of Zoom, and the wheel
        /// changes FieldOfView by 0.0001 per unit.
        /// </summary>
        public static ControlSettings GetDefaultEndoscopicControlSettings()
        {
            ControlSettings settings = new ControlSettings();

            settings._mouseBindings = new List<MouseBinding>(new MouseBinding[] {
                new MouseBinding(MouseButtons.Left, MouseDirection.Horizontal, MovingOperation.Yaw, -YawStep/4),
                new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.Pitch, YawStep/4),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Horizontal, HorizontalStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Vertical, MovingOperation.Vertical, VerticalStep),
                new MouseBinding(MouseButtons.Right, MouseDirection.Horizontal, MovingOperation.Window, WindowStep/4),
                new MouseBinding(MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Level, LevelStep/4),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Horizontal, MovingOperation.LightLongitude, LightLongitudeStep),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Vertical, MovingOperation.LightLatitude, -LightLatitudeStep),
                new MouseBinding(MouseButtons.Left|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, YawStep/4),
                new MouseBinding(MouseButtons.Right|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, YawStep/4),
                new MouseBinding(MouseButtons.Left|MouseButtons.Right, MouseDirection.Vertical, MovingOperation.InOut, -1.0f),
                new MouseBinding(MouseButtons.XButton2, MouseDirection.Vertical, MovingOperation.Time, TimeStep)
            });

            settings.WheelBinding = new MouseBinding(MouseButtons.None, MouseDirection.None, MovingOperation.FieldOfView, FieldOfViewStep);

            return settings;
        }

        /// <summary>
        /// Panorama preset: a vertical left drag maps to InOut with +1, the opposite sign of
        /// InOutStep, while Left+Right uses InOutStep -1. The middle button has only a horizontal
        /// Roll binding, so a vertical middle drag maps to None.
        /// </summary>
        public static ControlSettings GetDefaultPanoramaControlSettings()
        {
            ControlSettings settings = new ControlSettings();

            settings._mouseBindings = new List<MouseBinding>(new MouseBinding[] {
                new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.InOut, 1.0f),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, -YawStep/4),
                new MouseBinding(MouseButtons.Right, MouseDirection.Horizontal, MovingOperation.Window, WindowStep/4),
                new MouseBinding(MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Level, LevelStep/4),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Horizontal, MovingOperation.LightLongitude, LightLongitudeStep),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Vertical, MovingOperation.LightLatitude, -LightLatitudeStep),
                new MouseBinding(MouseButtons.Left|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, RollStep/4),
                new MouseBinding(MouseButtons.Right|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, -YawStep/4),
                new MouseBinding(MouseButtons.Left|MouseButtons.Right, MouseDirection.Vertical, MovingOperation.InOut, InOutStep),
                new MouseBinding(MouseButtons.XButton2, MouseDirection.Vertical, MovingOperation.Time, TimeStep)
            });

            settings.WheelBinding = new MouseBinding(MouseButtons.None, MouseDirection.None, MovingOperation.FieldOfView, FieldOfViewStep);

            return settings;
        }

        /// <summary>
        /// Fusion preset: the right button drives Blend0 (+0.01) and Blend1 (-0.01) instead of
        /// Window and Level. There is no Left+Middle binding, so that chord maps to None.
        /// </summary>
        public static ControlSettings GetDefaultFusionControlSettings()
        {
            ControlSettings settings = new ControlSettings();

            settings._mouseBindings = new List<MouseBinding>(new MouseBinding[] {
                new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.InOut, InOutStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Horizontal, HorizontalStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Vertical, MovingOperation.Vertical, VerticalStep),
                new MouseBinding(MouseButtons.Right, MouseDirection.Horizontal, MovingOperation.Blend0, Blend0Step),
                new MouseBinding(MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Blend1, Blend1Step),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Horizontal, MovingOperation.Yaw, YawStep),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Vertical, MovingOperation.Pitch, PitchStep),
                new MouseBinding(MouseButtons.Left|MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Zoom, ZoomStep),
                new MouseBinding(MouseButtons.Right|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, RollStep),
                new MouseBinding(MouseButtons.Right|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, RollStep),
                new MouseBinding(MouseButtons.XButton2, MouseDirection.Vertical, MovingOperation.Time, TimeStep)
            });

            settings.WheelBinding = new MouseBinding(MouseButtons.None, MouseDirection.None, MovingOperation.Thickness, ThicknessStep);

            return settings;
        }

        /// <summary>
        /// MIP preset with seven bindings: the left button is bound only for horizontal drags
        /// (Yaw), so a vertical left drag maps to None, and no wheel binding is set.
        /// </summary>
        public static ControlSettings GetDefault3DMIPControlSettings()
        {
            ControlSettings settings = new ControlSettings();

            settings._mouseBindings = new List<MouseBinding>(new MouseBinding[] {
                new MouseBinding(MouseButtons.Left, MouseDirection.Horizontal, MovingOperation.Yaw, YawStep/4),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Horizontal, HorizontalStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Vertical, MovingOperation.Vertical, VerticalStep),
                new MouseBinding(MouseButtons.Right, MouseDirection.Horizontal, MovingOperation.Window, WindowStep/4),
                new MouseBinding(MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Level, LevelStep/4),
                new MouseBinding(MouseButtons.Left|MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Zoom, ZoomStep/2),
                new MouseBinding(MouseButtons.XButton2, MouseDirection.Vertical, MovingOperation.Time, TimeStep)
            });

            return settings;
        }

        /// <summary>
        /// Six bindings with no XButton or Time entries; ReplaceLeftMouseBindings_Fusion uses this
        /// table as its whole InOut layout.
        /// </summary>
        public static ControlSettings GetDefaultFusionAlignmentControlSettings()
        {
            ControlSettings settings = new ControlSettings();

            settings._mouseBindings = new List<MouseBinding>(new MouseBinding[] {
                new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.InOut, InOutStep),
                new MouseBinding(MouseButtons.Left|MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Zoom, ZoomStep),
                new MouseBinding(MouseButtons.Right, MouseDirection.Horizontal, MovingOperation.Blend0, Blend0Step),
                new MouseBinding(MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Blend1, Blend1Step),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Horizontal, HorizontalStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Vertical, MovingOperation.Vertical, VerticalStep)
            });

            settings.WheelBinding = new MouseBinding(MouseButtons.None, MouseDirection.None, MovingOperation.Thickness, ThicknessStep);

            return settings;
        }

        /// <summary>
        /// Curved MPR preset: both left-drag directions map to CutAngle with the same 0.01 step, so
        /// either axis of a left drag changes CutAngle.
        /// </summary>
        public static ControlSettings GetDefaultCurvedMPRControlSettings()
        {
            ControlSettings settings = new ControlSettings();

            settings._mouseBindings = new List<MouseBinding>(new MouseBinding[] {
                new MouseBinding(MouseButtons.Left, MouseDirection.Horizontal, MovingOperation.CutAngle, CutStep),
                new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.CutAngle, CutStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Horizontal, HorizontalStep),
                new MouseBinding(MouseButtons.Middle, MouseDirection.Vertical, MovingOperation.Vertical, VerticalStep),
                new MouseBinding(MouseButtons.Right, MouseDirection.Horizontal, MovingOperation.Window, WindowStep),
                new MouseBinding(MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Level, LevelStep),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Horizontal, MovingOperation.Yaw, YawStep),
                new MouseBinding(MouseButtons.XButton1, MouseDirection.Vertical, MovingOperation.Pitch, PitchStep),
                new MouseBinding(MouseButtons.Left|MouseButtons.Middle, MouseDirection.Horizontal, MovingOperation.Roll, RollStep),
                new MouseBinding(MouseButtons.Left|MouseButtons.Right, MouseDirection.Vertical, MovingOperation.Zoom, ZoomStep),
                new MouseBinding(MouseButtons.XButton2, MouseDirection.Vertical, MovingOperation.Time, TimeStep)
            });

            settings.WheelBinding = new MouseBinding(MouseButtons.None, MouseDirection.None, MovingOperation.Thickness, ThicknessStep);

            return settings;
        }

        public MovingOperation InterpretMouseEvent(MouseButtons buttons, Point offset, bool horizontal, out float delta)
        {
            // The raw offset is chosen first. When no binding matches, delta keeps that unscaled
            // value while the return is None.
            delta = horizontal ? offset.X : offset.Y;

            // The lookup uses the full button mask. Example with the MPR preset: Right held,
            // offset (40, -10) and horizontal true give delta 40, which matches the Window binding
            // and is scaled to 40 × 0.000075 = 0.003.
            MouseBinding binding = GetMappedOperation(buttons, horizontal ? MouseDirection.Horizontal : MouseDirection.Vertical);
            if (binding == null)
            {
                return MovingOperation.None;
            }
            else
            {
                delta *= binding.Step;

                return binding.Operation;
            }
        }

        /// <summary>
        /// Wheel counterpart of InterpretMouseEvent. With the MPR preset an offset of 120 returns
        /// Thickness and a delta of 120 × 0.01 = 1.2. With no WheelBinding it returns None and
        /// leaves delta at the raw offset.
        /// </summary>
        public MovingOperation InterperateMouseWheel(float offset, out float delta)
        {
            MouseBinding binding = WheelBinding;

            delta = offset;

            if (binding == null)
            {
                return MovingOperation.None;
            }
            else
            {
                delta *= binding.Step;

                return binding.Operation;
            }
        }

        /// <summary>
        /// Linear search that returns the first binding whose Buttons equals the mask exactly, so a
        /// Left+Right chord never falls back to a Left-only binding. Returns null when the table is
        /// null or nothing matches. The result is the stored binding itself, not a clone.
        /// </summary>
        public MouseBinding GetMappedOperation(MouseButtons buttons, MouseDirection direction)
        {
            if (_mouseBindings != null)
            {
                foreach (MouseBinding unit in _mouseBindings)
                {
                    if (unit.Buttons == buttons && unit.Direction == direction)
                    {
                        return unit;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new list that holds the same binding objects, minus those whose Buttons is
        /// exactly Left. Chords that include Left, such as Left+Right, are kept.
        /// </summary>
        public static List<MouseBinding> GetBindingsWithoutLeftMouse(List<MouseBinding> list)
        {
            List<MouseBinding> result = new List<MouseBinding>();
            foreach (MouseBinding mouseBind in list)
                if (mouseBind.Buttons != MouseButtons.Left)
                    result.Add(mouseBind);
            return result;
        }

        /// <summary>
        /// Oblique mode drops the left-only bindings and adds new ones for the requested operation.
        /// Roll binds horizontal drag, Pitch binds horizontal Yaw plus vertical Pitch, and InOut
        /// binds vertical drag. Any other value adds nothing, which leaves the plain left button
        /// unbound.
        /// </summary>
        internal void ReplaceLeftMouseBindings_Oblique(MovingOperation newMovingOp)
        {
            // Reading through the MouseBindings getter means the kept bindings are clones, so the
            // new table shares no binding objects with the old one.
            List<MouseBinding> result = GetBindingsWithoutLeftMouse(this.MouseBindings);
            switch (newMovingOp)
            {
                case MovingOperation.Roll:
                    result.Add(new MouseBinding(MouseButtons.Left, MouseDirection.Horizontal, MovingOperation.Roll, RollStep));
                    break;
                case MovingOperation.Pitch:
                    result.Add(new MouseBinding(MouseButtons.Left, MouseDirection.Horizontal, MovingOperation.Yaw, ControlSettings.YawStep));
                    result.Add(new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.Pitch, ControlSettings.PitchStep));
                    break;
                case MovingOperation.InOut:
                    result.Add(new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.InOut, InOutStep));
                    break;
            }
            this._mouseBindings = result;
        }

        /// <summary>
        /// Fusion variant of the same rebuild. With keepOtherButtons false, the table ends up
        /// holding only the new left-button entries.
        /// </summary>
        internal void ReplaceLeftMouseBindings_Fusion(MovingOperation newMovingOp, bool keepOtherButtons)
        {
            List<MouseBinding> result;
            if (keepOtherButtons)
                result = GetBindingsWithoutLeftMouse(MouseBindings);
            else
                result = new List<MouseBinding>();
            switch (newMovingOp)
            {
                case MovingOperation.Roll:
                    result.Add(new MouseBinding(MouseButtons.Left, MouseDirection.Horizontal, MovingOperation.Roll, RollStep));
                    break;
                // Matches only when the caller passes exactly this combined value. Passing
                // Horizontal or Vertical alone falls to the default case and gets the vertical
                // InOut binding.
                case MovingOperation.Horizontal | MovingOperation.Vertical:
                    result.Add(new MouseBinding(MouseButtons.Left, MouseDirection.Horizontal, MovingOperation.Horizontal, ControlSettings.HorizontalStep));
                    result.Add(new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.Vertical, ControlSettings.VerticalStep));
                    break;
                case MovingOperation.InOut:
                    // Replaces the whole table with the fusion-alignment preset and drops the
                    // filtered list, whatever keepOtherButtons was.
                    result = ControlSettings.GetDefaultFusionAlignmentControlSettings()._mouseBindings;
                    break;
                case MovingOperation.Zoom:
                    result.Add(new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.Zoom, ZoomStep));
                    break;
                default:
                    result.Add(new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.InOut, InOutStep));
                    break;
            }
            this._mouseBindings = result;
        }

        internal void ReplaceLeftMouseBindings_ExtendMode()
        {
            // Extended mode keeps every non-left binding and binds a vertical left drag to Pitch
            // with step 0.01. A horizontal left drag then maps to None.
            IEnumerable<MouseBinding> result = GetExtendModeMouseBindings();
            this._mouseBindings = new List<MouseBinding>(result);
        }

        private IEnumerable<MouseBinding> GetExtendModeMouseBindings()
        {
            // The filtered list starts from cloned bindings, and the caller copies it once more
            // into a new List.
            List<MouseBinding> result = GetBindingsWithoutLeftMouse(MouseBindings);
            result.Add(new MouseBinding(MouseButtons.Left, MouseDirection.Vertical, MovingOperation.Pitch, PitchStep));
            return result;
        }
    }
}
