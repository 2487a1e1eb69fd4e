/*
 * Annotation display and mouse settings that are saved as XML and shared across views. Most
 * members are plain fields with defaults. PointCrossLocalizeVisible is a boolean view of
 * LeftClickMode, and GetDropShadowSettings copies the drop-shadow values into renderer defaults.
 */
using System;
using System.Configuration;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class SharedAnnotationSettings : SettingsBase
    {
        public DrawType DrawTypes = DrawType.GroupAll;
        public Boolean LabelVisible = true;
        public Boolean ShowThickness = true;
        public Boolean CrossLocalizeVisible = true;
        public Boolean ClippingPlaneVisible = true;

        public Boolean DropShadowText = true;
        public Boolean DropShadowLines = true;
        public Boolean DropShadowDots = true;
        /// <summary>
        /// The shadow offsets are limited to -3 to 3 in steps of 0.01; alpha runs from 0 to 1.
        /// </summary>
        [LinearRange(-3, 3, 0.01)]
        public Single DropShadowX = 1;
        [LinearRange(-3, 3, 0.01)]
        public Single DropShadowY = -1;
        [LinearRange(0, 1, 0.01)]
        public Single DropShadowAlpha = 0.7f;

        public LeftClickMode LeftClickMode;
        /// <summary>
        /// Reading tests for PointCrossLocalize. Setting false resets LeftClickMode to None, even
        /// when another mode was active.
        /// </summary>
        public Boolean PointCrossLocalizeVisible
        {
            get { return LeftClickMode == LeftClickMode.PointCrossLocalize; }
            set
            {
                if (value)
                    LeftClickMode = LeftClickMode.PointCrossLocalize;
                else
                    LeftClickMode = LeftClickMode.None;
            }
        }

        public Boolean TrainingMode;
        public Single MouseCloseInPixels = 20f;
        /// <summary>
        /// Square of the pixel threshold; the default 20 gives 400.
        /// </summary>
        public Single MouseCloseSquared { get { return MouseCloseInPixels * MouseCloseInPixels;} }

        public Single EndoscopicAnnotationDistance = 18.0f;
        public Int32 ColonSculptPixels = 2;

        public Boolean ShouldUseSmartWL;
        public Boolean ShouldUseSmartZoom;
        public SessionStartup SessionStartupBehavior;

        /// <summary>
        /// DropShadowLines maps to DropShadowWithSimple. The dot and text flags keep their own
        /// names.
        /// </summary>
        public RendererDefaults GetDropShadowSettings()
        {
            return new RendererDefaults()
            {
                DropShadowX         = this.DropShadowX,
                DropShadowY         = this.DropShadowY,
                DropShadowAlpha     = this.DropShadowAlpha,
                DropShadowWithSimple= this.DropShadowLines,
                DropshadowWithDots  = this.DropShadowDots,
                DropShadowWithText  = this.DropShadowText,
            };
        }
    }
}
