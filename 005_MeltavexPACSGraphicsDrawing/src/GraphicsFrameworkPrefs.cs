/*
 * Holds the graphics framework's user preferences in a shape XmlSerializer can persist, along with
 * the small types those settings are built from. The GraphicsFrameworkPrefs constructor fills in
 * defaults for grid visibility, colour maps and overlay flags. It then loads built-in layouts from
 * an XML resource embedded in the assembly through BuiltinPrefs.Load. That list is XmlIgnore, so
 * it is rebuilt on every construction and never saved with the user's settings. WindowProperties
 * pairs a fixed view with its view settings. MouseBinding maps a button combination and drag
 * direction to a moving operation with a step, and offers per-button flags and readable enum
 * lists.
 */
using System;
using System.Collections.Generic;
using Meltavex.PACS.Graphics.Drawing.Modules.Highlighting;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class GraphicsFrameworkPrefs : SerializingBase
    {
        /// <summary>
        /// Visible is a public field and the class has a parameterless constructor, so
        /// XmlSerializer can create and fill it; columns start visible.
        /// </summary>
        public class ColumnProperty
        {
            public bool Visible = true;
            public ColumnProperty() { }
        }
        public class RowProperty
        {
            public bool Visible = true;
            public RowProperty() { }
        }
        /// <summary>
        /// Colour map choice for one layer: the ColorMap object, its name in ColorMapName, and an
        /// Inverted flag that starts false.
        /// </summary>
        public class ColorMapProperty
        {
            public ColorMap ColorMap { get; set; }
            public string ColorMapName { get; set; }
            public bool Inverted = false;
            public ColorMapProperty() { }
        }
        /// <summary>
        /// Pairs a primary colour map with a fusion colour map.
        /// </summary>
        public class ColorMapContainer
        {
            public ColorMapProperty Color, FusionColor;
            public ColorMapContainer() { }
        }

        public GraphicsFrameworkPrefs()
        {
            string fusionColorMap = Strings.LUT_RAINRAMP;
            // Three columns and three rows, all visible by default, while both FusionMIP rows
            // start hidden.
            ColumnsProperties = new ColumnProperty[] { new ColumnProperty(), new ColumnProperty(), new ColumnProperty() };
            RowsProperties = new RowProperty[] { new RowProperty(), new RowProperty(), new RowProperty() };
            FusionMIP = new RowProperty[] { new RowProperty() { Visible = false }, new RowProperty() { Visible = false } };
            // Two containers. Both leave the primary ColorMap null, and only the second marks it
            // Inverted. Only the second gives its fusion map a named colour map and stores that
            // name next to it.
            ColorMapContainers = new ColorMapContainer[]
            {
                new ColorMapContainer() { Color = new ColorMapProperty() { ColorMap = null}, FusionColor = new ColorMapProperty() { ColorMap = null } },
                new ColorMapContainer(){Color = new ColorMapProperty() {ColorMap = null, Inverted = true}, FusionColor = new ColorMapProperty() { ColorMap = ColorMap.GetNamedColorMap(fusionColorMap), ColorMapName = fusionColorMap } },
            };
            CrossLocalizeVisible = false;
            PointCrossLocalizeVisible = false;
            ClippingPlaneVisible = false;
            PresetsToolbarAutoShow = true;

            // If the embedded resource can't be read or parsed, the exception is swallowed and
            // BuiltinSettings becomes an empty list, so this step cannot stop construction.
            try
            {
                BuiltinPrefs builtin = BuiltinPrefs.Load();
                BuiltinSettings = builtin.SavedSettings;
            }
            catch (Exception)
            {
                BuiltinSettings = new List<LayoutProperties>();
            }
        }
        #region Properties
        public bool CrossLocalizeVisible { get; set; }
        public bool PointCrossLocalizeVisible { get; set; }
        public bool ClippingPlaneVisible { get; set; }
        public bool PresetsToolbarAutoShow { get; set; }
        public ColumnProperty[] ColumnsProperties { get; set; }
        public RowProperty[] RowsProperties { get; set; }
        public RowProperty[] FusionMIP { get; set; }
        /// <summary>
        /// LayoutSplits is not set by the constructor, and neither are DialogPositionMemory,
        /// SavedSettings, HighlightMacros or AnnotationSettings. Each stays null until assigned or
        /// deserialized.
        /// </summary>
        public float[] LayoutSplits { get; set; }
        public ColorMapContainer[] ColorMapContainers { get; set; }
        /// <summary>
        /// Saved XML uses the element name DialogMemory rather than the property name. Changing the
        /// attribute would stop existing files from restoring this value.
        /// </summary>
        [XmlElement("DialogMemory")] // named for historical reasons
        public DialogPositionMemory DialogPositionMemory { get; set; }
        public List<LayoutProperties> SavedSettings { get; set; }
        public List<HighlightMacro> HighlightMacros { get; set; }
        /// <summary>
        /// Left out of serialization and always refilled by the constructor from the embedded
        /// resource.
        /// </summary>
        [XmlIgnore]
        public List<LayoutProperties> BuiltinSettings { get; set; }
        public SharedAnnotationSettings AnnotationSettings { get; set; }
        #endregion
    }

    [Serializable]
    public class WindowProperties : SerializingBase, ICloneable<WindowProperties>
    {
        public FixedView FixedView { get; set; }
        public ViewSettings ViewSettings { get; set; }
        /// <summary>
        /// MemberwiseClone copies every field. With deep set to true, only ViewSettings is replaced
        /// by its own clone; a shallow clone shares the ViewSettings instance with the source.
        /// </summary>
        public WindowProperties Clone(bool deep)
        {
            WindowProperties ret = this.MemberwiseClone() as WindowProperties;
            if (deep && ViewSettings != null)
                ret.ViewSettings = this.ViewSettings.Clone() as ViewSettings;
            return ret;
        }
    }

    [Serializable]
    public class BuiltinPrefs : SerializingBase
    {
        public List<LayoutProperties> SavedSettings { get; set; }
        public static BuiltinPrefs Load()
        {
            // This must match the embedded file's qualified resource name. If it doesn't, no
            // stream is found and loading fails inside the GraphicsFrameworkPrefs constructor's
            // try block.
            const string resourceName = "Meltavex.PACS.Graphics.Drawing.Resources.BuiltinPrefs.xml";
            System.Reflection.Assembly currentAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            using (System.IO.Stream s = currentAssembly.GetManifestResourceStream(resourceName))
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(BuiltinPrefs));
                BuiltinPrefs ret = serializer.Deserialize(s) as BuiltinPrefs;
                return ret;
            }
        }
    }

    /// <summary>
    /// Pairs an enum's integer value with display text, so a list can bind to plain int and string
    /// properties.
    /// </summary>
    public class EnumDescription
    {
        public int EnumInt { get; set; }
        public string EnumString { get; set; }
        public EnumDescription(int enumInt, string enumString)
        {
            this.EnumInt = enumInt;
            this.EnumString = enumString;
        }
    }
    public class MouseBinding
    {
        #region Properties
        public System.Windows.Forms.MouseButtons Buttons { get; set; }
        public MouseDirection Direction { get; set; }
        public MovingOperation Operation { get; set; }
        public float Step { get; set; }
        /// <summary>
        /// Integer views of Direction and Operation for binding and serialization. The setters cast
        /// without checking ranges, so an integer that no enum member defines is stored as is.
        /// </summary>
        public int DirectionInt { get { return (int)Direction; } set { Direction = (MouseDirection)value; } }
        public int OperationInt { get { return (int)Operation; } set { Operation = (MovingOperation)value; } }
        #endregion
        #region ConstructionAndProperties
        /// <summary>
        /// Step is not set here and stays 0.
        /// </summary>
        public MouseBinding()
        {
            Buttons = System.Windows.Forms.MouseButtons.None;
            Direction = MouseDirection.None;
            Operation = MovingOperation.None;
        }
        public MouseBinding(System.Windows.Forms.MouseButtons buttons, MouseDirection direction, MovingOperation operation, float step)
        {
            this.Buttons = buttons;
            this.Direction = direction;
            this.Operation = operation;
            this.Step = step;
        }
        /// <summary>
        /// Each button property tests or toggles a single bit of Buttons and leaves the others
        /// alone. For example, with Buttons = Left | Right, setting RightButton to false leaves
        /// Left.
        /// </summary>
        public bool RightButton
        {
            get { return (Buttons & System.Windows.Forms.MouseButtons.Right) != System.Windows.Forms.MouseButtons.None; }
            set
            {
                if (value)
                    Buttons |= System.Windows.Forms.MouseButtons.Right;
                else
                    Buttons &= ~System.Windows.Forms.MouseButtons.Right;
            }
        }
        public bool LeftButton
        {
            get { return (Buttons & System.Windows.Forms.MouseButtons.Left) != System.Windows.Forms.MouseButtons.None; }
            set
            {
                if (value)
                    Buttons |= System.Windows.Forms.MouseButtons.Left;
                else
                    Buttons &= ~System.Windows.Forms.MouseButtons.Left;
            }
        }
        public bool MiddleButton
        {
            get { return (Buttons & System.Windows.Forms.MouseButtons.Middle) != System.Windows.Forms.MouseButtons.None; }
            set
            {
                if (value)
                    Buttons |= System.Windows.Forms.MouseButtons.Middle;
                else
                    Buttons &= ~System.Windows.Forms.MouseButtons.Middle;
            }
        }
        public bool XButton1Button
        {
            get { return (Buttons & System.Windows.Forms.MouseButtons.XButton1) != System.Windows.Forms.MouseButtons.None; }
            set
            {
                if (value)
                    Buttons |= System.Windows.Forms.MouseButtons.XButton1;
                else
                    Buttons &= ~System.Windows.Forms.MouseButtons.XButton1;
            }
        }
        public bool XButton2Button
        {
            get { return (Buttons & System.Windows.Forms.MouseButtons.XButton2) != System.Windows.Forms.MouseButtons.None; }
            set
            {
                if (value)
                    Buttons |= System.Windows.Forms.MouseButtons.XButton2;
                else
                    Buttons &= ~System.Windows.Forms.MouseButtons.XButton2;
            }
        }
        #endregion

        #region Static Arrays/Lookups
        /// <summary>
        /// A new array is built on each read, so a caller can change its copy without affecting
        /// others. MouseDirection.None is not listed.
        /// </summary>
        public static EnumDescription[] DirectionDescriptions
        {
            get
            {
                return new EnumDescription[]
                {
                    new EnumDescription((int)MouseDirection.Horizontal, "Horizontal"),
                    new EnumDescription((int)MouseDirection.Vertical, "Vertical")
                };
            }
        }
        /// <summary>
        /// Also rebuilt on each read. Unlike the direction list, this one includes the None entry.
        /// </summary>
        public static EnumDescription[] OperationDescriptions
        {
            get
            {
                return new EnumDescription[]
                {
                    new EnumDescription((int)MovingOperation.None, "None"),
                    new EnumDescription((int)MovingOperation.Blend0, "Fusion Opacity of 1st Series"),
                    new EnumDescription((int)MovingOperation.Blend1, "Fusion Opacity of 2nd Series"),
                    new EnumDescription((int)MovingOperation.Horizontal, "Pan Image Horizontally"),
                    new EnumDescription((int)MovingOperation.InOut, "View Image Nearer or Further"),
                    new EnumDescription((int)MovingOperation.Level, "Level (Brightness)"),
                    new EnumDescription((int)MovingOperation.Pitch, "Tilt Camera Up/Down"),
                    new EnumDescription((int)MovingOperation.Roll, "Rotate Image"),
                    new EnumDescription((int)MovingOperation.Thickness, "Change Slab Thickness"),
                    new EnumDescription((int)MovingOperation.Vertical, "Pan Image Vertically"),
                    new EnumDescription((int)MovingOperation.Window, "Window (Contrast)"),
                    new EnumDescription((int)MovingOperation.Yaw, "Tilt Camera Right/Left"),
                    new EnumDescription((int)MovingOperation.Zoom, "Zoom Image In/Out"),
                    new EnumDescription((int)MovingOperation.Time, "Move Time Forward/Backward"),
                    new EnumDescription((int)MovingOperation.WindowLevel, "Change Window Level"),
                    new EnumDescription((int)MovingOperation.LightLatitude, "Move Light Vertically"),
                    new EnumDescription((int)MovingOperation.LightLongitude, "Move Light Horizontally"),
                    new EnumDescription((int)MovingOperation.CutAngle, "Rotate Curved MPR Angle"),
                    new EnumDescription((int)MovingOperation.FieldOfView, "Change Perspective Field of View"),
                };
            }
        }
        #endregion
        /// <summary>
        /// Copies all four values through the full constructor, so the clone can be changed without
        /// touching the original.
        /// </summary>
        public MouseBinding Clone()
        {
            return new MouseBinding(this.Buttons, this.Direction, this.Operation, this.Step);
        }
    }
}
