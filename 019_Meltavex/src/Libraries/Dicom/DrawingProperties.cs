using System.Drawing;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Provides information about how to draw DicomImages.
    /// </summary>
    public class DrawingProperties
    {
        /// <summary>
        /// Stock System.Drawing brushes are shared and immutable, so setting their Color throws.
        /// Callers must assign a new SolidBrush rather than change a default one.
        /// </summary>
        private static readonly Brush WhiteBrush = Brushes.White;
        private static readonly Brush BlackBrush = Brushes.Black;
        /// <summary>
        /// A single font object is handed to every instance, so disposing it through one instance
        /// affects all the others.
        /// </summary>
        private static readonly Font DefaultFont = SystemFonts.DefaultFont;

        /// <summary>
        /// Setters store references as given, with no copy and no null check.
        /// </summary>
        private Font m_TextFont;
        private SolidBrush m_TextBrush;
        private Font m_WarningTextFont;
        private SolidBrush m_WarningTextBrush;
        private Pen m_GraphicPen;
        private SolidBrush m_GraphicBrush;
        private Pen m_GraphicOutlinePen;

        #region Constructors
        /// <summary>
        /// Initalizes an instance of DrawingProperties.
        /// </summary>
        public DrawingProperties()
        {
            // Brushes.White is a SolidBrush, so this cast succeeds. Every instance shares this
            // object until a setter replaces it.
            m_GraphicBrush = (SolidBrush)WhiteBrush;
            // Pens are created per instance, unlike the brushes and font, which are shared
            // statics.
            m_GraphicOutlinePen = new Pen(BlackBrush);
            m_GraphicPen = new Pen(WhiteBrush);
            m_TextBrush = (SolidBrush)WhiteBrush;
            m_TextFont = DefaultFont;
            m_WarningTextBrush = (SolidBrush)WhiteBrush;
            m_WarningTextFont = DefaultFont;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the font and size used to draw text in the actual size window.
        /// </summary>
        /// <value>A Font describing the font and size of the text to draw on the scene.</value>
        public Font TextFont
        {
            get
            {
                return m_TextFont;
            }
            set
            {
                m_TextFont = value;
            }
        }

        /// <summary>
        /// Gets or sets the brush used to draw text in the actual size window.
        /// </summary>
        /// <value>A SolidBrush containing the color used to draw text in the actual size window.</value>
        public SolidBrush TextBrush
        {
            get
            {
                return m_TextBrush;
            }
            set
            {
                m_TextBrush = value;
            }
        }

        /// <summary>
        /// Gets or sets the font and size used to draw warning text in the actual size window.
        /// </summary>
        /// <value>A Font describing the font and size of the warning text to draw on the scene.</value>
        public Font WarningTextFont
        {
            get
            {
                return m_WarningTextFont;
            }
            set
            {
                m_WarningTextFont = value;
            }
        }

        /// <summary>
        /// Gets or sets the brush used to draw warning text in the actual size window.
        /// </summary>
        /// <value>A SolidBrush containing the color used to draw warning text in the actual size window.</value>
        public SolidBrush WarningTextBrush
        {
            get
            {
                return m_WarningTextBrush;
            }
            set
            {
                m_WarningTextBrush = value;
            }
        }

        /// <summary>
        /// Gets or sets the pen used to draw lines in the actual size window.
        /// </summary>
        /// <value>A Pen containing the color used to draw lines in the actual size window.</value>
        public Pen GraphicPen
        {
            get
            {
                return m_GraphicPen;
            }
            set
            {
                m_GraphicPen = value;
            }
        }

        /// <summary>
        /// Gets or sets the Brush containing the color of overlay graphics in the actual size window.
        /// </summary>
        /// <value>A Brush containing the color of overlay graphics in the actual size window.</value>
        public SolidBrush GraphicBrush
        {
            get
            {
                return m_GraphicBrush;
            }
            set
            {
                m_GraphicBrush = value;
            }
        }

        /// <summary>
        /// Gets or sets the Pen containing the color of overlay graphics in the actual size window.
        /// </summary>
        /// <value>A Pen containing the color of overlay graphics in the actual size window.</value>
        public Pen GraphicOutlinePen
        {
            get
            {
                return m_GraphicOutlinePen;
            }
            set
            {
                m_GraphicOutlinePen = value;
            }
        }

        #endregion

        /// <summary>
        /// Duplicates this instance of DrawingProperties
        /// </summary>
        /// <returns>A new instance of DrawingProperties that is a duplicate of the current instance.</returns>
        public DrawingProperties Clone()
        {
            // This is a shallow copy: the clone holds the same Font, Brush and Pen objects.
            // Changing a pen's Color or Width through one instance shows in both, so assign new
            // objects to make them differ.
            var duplicate = new DrawingProperties
            {
                GraphicBrush = GraphicBrush,
                GraphicPen = GraphicPen,
                GraphicOutlinePen = GraphicOutlinePen,
                TextBrush = TextBrush,
                TextFont = TextFont,
                WarningTextBrush = WarningTextBrush,
                WarningTextFont = WarningTextFont
            };
            return duplicate;
        }
    }
}
