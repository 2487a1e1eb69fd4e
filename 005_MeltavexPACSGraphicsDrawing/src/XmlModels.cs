/*
 * Types that XmlSerializer can store for remembered dialog positions. One DialogPositions per key
 * maps each parent rectangle to a saved dialog location and tracks how often and how recently a
 * position was saved. XmlRectangle and MapItem hide their Rectangle and Point members from the
 * serializer and expose them as flat integer attributes instead.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
    [Serializable]
    public class DialogPositions : SerializingBase
    {
        [XmlAttribute("key")]
        public String Key { get; set; }
        [XmlAttribute("count")]
        public Int32 Count { get; set; }
        [XmlAttribute("last")]
        public DateTime LastUsed { get; set; }
        [XmlElement("Screen")]
        public XmlRectangle[] Screens { get; set; }
        [XmlElement("Map")]
        public List<MapItem> Map { get; set; }

        public DialogPositions()
        {
            Map = new List<MapItem>();
        }

        /// <summary>
        /// Linear search by exact rectangle equality; a parent that differs in any of position or
        /// size gets its own entry.
        /// </summary>
        protected MapItem LookupParent(Rectangle parent)
        {
            for (Int32 i = 0; i < Map.Count; i++)
            {
                if (Map[i].Parent == parent)
                {
                    return Map[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false with Point.Empty when no entry matches the parent.
        /// </summary>
        public Boolean LookupPosition(Rectangle parent, out Point position)
        {
            MapItem map = LookupParent(parent);
            if (map != null)
            {
                position = map.Position;
                return true;
            }
            position = Point.Empty;
            return false;
        }

        /// <summary>
        /// Each call bumps Count and the timestamp. An existing parent entry is overwritten, so
        /// each parent rectangle keeps exactly one entry.
        /// </summary>
        public void SavePosition(Rectangle parent, Point position)
        {
            Count++;
            LastUsed = DateTime.Now;
            MapItem map = LookupParent(parent);
            if (map == null)
            {
                Map.Add(new MapItem(parent, position));
            }
            else
            {
                map.Position = position;
            }
        }
    }

    /// <summary>
    /// Rectangle is stored as x, y, w and h attributes; each setter changes one component of the
    /// wrapped value.
    /// </summary>
    public struct XmlRectangle
    {
        private Rectangle _rect;
        public XmlRectangle(Rectangle rect)
        {
            _rect = rect;
        }
        [XmlIgnore]
        public Rectangle Rect
        {
            get { return _rect; }
            set { _rect = value; }
        }
        [XmlAttribute("x")]
        public Int32 X
        {
            get { return _rect.X; }
            set { _rect.X = value; }
        }
        [XmlAttribute("y")]
        public Int32 Y
        {
            get { return _rect.Y; }
            set { _rect.Y = value; }
        }
        [XmlAttribute("w")]
        public Int32 W
        {
            get { return _rect.Width; }
            set { _rect.Width = value; }
        }
        [XmlAttribute("h")]
        public Int32 H
        {
            get { return _rect.Height; }
            set { _rect.Height = value; }
        }
    }

    /// <summary>
    /// Saved pair of a parent rectangle and a dialog position, stored as six integer attributes.
    /// </summary>
    public class MapItem
    {
        private Rectangle _parent;
        private Point _position;
        /// <summary>
        /// XmlSerializer needs a parameterless constructor to create instances; the fields start as
        /// an empty rectangle and point.
        /// </summary>
        public MapItem() { }
        public MapItem(Rectangle parent, Point position)
        {
            _parent = parent;
            _position = position;
        }

        [XmlIgnore]
        public Rectangle Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }
        [XmlIgnore]
        public Point Position
        {
            get { return _position; }
            set { _position = value; }
        }
        /// <summary>
        /// The px, py, pw and ph attributes carry the parent rectangle; x and y carry the position.
        /// </summary>
        [XmlAttribute("px")]
        public Int32 PX
        {
            get { return _parent.X; }
            set { _parent.X = value; }
        }
        [XmlAttribute("py")]
        public Int32 PY
        {
            get { return _parent.Y; }
            set { _parent.Y = value; }
        }
        [XmlAttribute("pw")]
        public Int32 PW
        {
            get { return _parent.Width; }
            set { _parent.Width = value; }
        }
        [XmlAttribute("ph")]
        public Int32 PH
        {
            get { return _parent.Height; }
            set { _parent.Height = value; }
        }
        [XmlAttribute("x")]
        public Int32 X
        {
            get { return _position.X; }
            set { _position.X = value; }
        }
        [XmlAttribute("y")]
        public Int32 Y
        {
            get { return _position.Y; }
            set { _position.Y = value; }
        }
    }
}
