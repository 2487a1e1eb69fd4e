using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// This is a singleton class which acts as a persistent storage mechanism for where dialogs open up
    /// </summary>
    [Serializable]
    public class DialogPositionMemory : SerializingBase
    {
        static DialogPositionMemory _singleton;
        public static DialogPositionMemory Singleton
        {
            // Created lazily on first access; the setter lets a loaded instance replace it.
            get { if (_singleton == null) _singleton = new DialogPositionMemory(); return _singleton; }
            set { _singleton = value; }
        }

        /// <summary>
        /// list of dialogs that have been opened. If reading this info from a file, it is assumed the file is always "current" with the monitor layout,
        /// so the list is created by multiple programs running on similar setups
        /// </summary>
        [XmlElement("Dialog")]
        public List<DialogPositions> Dialogs { get; set; }

        public DialogPositionMemory()
        {
            Dialogs = new List<DialogPositions>();
        }

        protected static XmlRectangle[] GetLayout()
        {
            // The layout is the bounds of every screen in system order, so reordering or resizing
            // monitors changes it.
            return Screen.AllScreens.Select(s => new XmlRectangle(s.Bounds)).ToArray();
        }

        /// <summary>
        /// Get the position memory for a particular dialog
        /// </summary>
        /// <param name="key">key identifying the dialog (instrumentid + database group + dialog type is recommended)</param>
        /// <param name="layout">identifies the current monitor layout</param>
        protected DialogPositions LookupDialog(string key, XmlRectangle[] layout)
        {
            foreach (var x in Dialogs)
                if (x.Key == key && x.Screens.SequenceEqual(layout))
                    return x;
            return null;
        }

        /// <summary>
        /// Lookup the position of this dialog in the database
        /// </summary>
        /// <param name="key">key identifying the dialog</param>
        /// <param name="parent">the parent object of the dialog</param>
        /// <param name="position">position information retreived from the lookup</param>
        public bool LookupPosition(string key, Rectangle parent, out Point position)
        {
            var layout = GetLayout();
            var dialog = LookupDialog(key, layout);

            if (dialog != null) return dialog.LookupPosition(parent, out position);

            position = new Point();
            return false;
        }

        /// <summary>
        /// Save the position of the dialog and associate it with the specified parent/key
        /// </summary>
        public void SavePosition(string key, Rectangle parent, Point position)
        {
            var layout = GetLayout();
            var dialog = LookupDialog(key, layout);

            if (dialog == null)
            {
                // Each key gets a separate entry per monitor layout, so positions saved on one
                // setup are kept when another is in use.
                dialog = new DialogPositions() { Key = key, Screens = layout };
                Dialogs.Add(dialog);
            }
            dialog.SavePosition(parent, position);
        }
    }
}
