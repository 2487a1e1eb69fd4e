/*
 * Holds a window's state, size and desktop location as a serializable value, stored in user
 * settings and applied back to the main form.
 */
using System.Drawing;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace DicomViewer {

    /// <summary>
    /// The public parameterless constructor lets XmlSerializer create instances; these start at
    /// 500x500 at (100,100).
    /// </summary>
    public class WindowPreferences {

        // m_size
        private Size m_size = new Size(500, 500);

        // m_deskTopLocation
        private Point m_deskTopLocation = new Point(100, 100);
        
        /// <summary>
        /// Metodo constructor por defecto.
        /// </summary>
        public WindowPreferences() {
        }

        public WindowPreferences(FormWindowState state, Size size, Point point) {
            this.m_size = size;
            this.m_state = state;
            this.m_deskTopLocation = point;
        }

        public Size Size {
            get { return this.m_size; }
            set { this.m_size = value; }
        }

        /// <summary>
        /// Serialized as an XML attribute rather than an element. The unset default is Normal, the
        /// zero value of FormWindowState.
        /// </summary>
        [XmlAttribute]
        public FormWindowState WindowState {
            get { return this.m_state; }
            set { this.m_state = value; }
        }

        public Point DeskTopLocation {
            get { return this.m_deskTopLocation; }
            set { m_deskTopLocation = value; }
        }

        // m_state    
        private FormWindowState m_state;
    }
}
