/*
 * Holds a highlighted image region with its name, series attribute, color, enabled flag and the
 * greyscale thresholds it covers, shaped for XML serialization. The Enabled, Name and Color
 * setters raise PropertyChanged only when the value really changes, so bound listeners see no
 * redundant events. ColorName mirrors Color as text, and the get-only Thresholds list is filled in
 * place through Addthresholds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class RegionHighlighting : INotifyPropertyChanged
    {
        private string _name;
        private HighlightColor _color;
        /// <summary>
        /// New regions start enabled until told otherwise.
        /// </summary>
        private bool _enabled = true;
        private List<float> _thresholds = new List<float>();

        public RegionHighlighting()
        {

        }

        /// <summary>
        /// Appends each value not already in the list, skipping duplicates both within the input
        /// and against existing entries; adding 1, 2, 2 to a list holding 2 leaves it as 2, 1.
        /// </summary>
        public void Addthresholds(IEnumerable<float> thresholds)
        {
            foreach (var i in thresholds)
            {
                if (!Thresholds.Contains(i))
                {
                    Thresholds.Add(i);
                }

            }
        }


        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }
        
         
        [XmlAttribute("name")]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        [XmlAttribute("series")]
        public string PresentationID { get; set; }

        public BitStreamSystem Region { get; set; }

        /// <summary>
        /// The color that the region is highlighted.
        /// </summary>
        [XmlAttribute("color")]
        public HighlightColor Color
        {
            get { return _color; }
            set
            {
                if (_color != value)
                {
                    _color = value;
                    OnPropertyChanged("Color");
                    // ColorName is derived from Color, so its listeners must be told as well.
                    OnPropertyChanged("ColorName");
                }
            }
        }

        /// <summary>
        /// String version of <see cref="Color"/> for XML serialization purposes.
        /// </summary>
        [XmlIgnore]
        public string ColorName
        {
            get { return Color.ToString(); }
            set
            {
                HighlightColor color;
                // Text that does not parse as a HighlightColor leaves Color unchanged instead of
                // throwing.
                if (Enum.TryParse(value, out color))
                {
                    Color = color;
                }
            }
        }

        /// <summary>
        /// The number of pixels in the region.  Insignificant, but useful for
        /// identifying regions by size.
        /// </summary>
        [XmlIgnore]
        public int Size
        {
            // Recounts by enumerating Region on every read, so Region must be assigned first.
            get { return Region.Count(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// All of the greyscale pixel value thresholds that this region covers.
        /// </summary>
        [XmlElement("threshold")]
        public List<float> Thresholds
        {
            // With no setter, deserialized threshold elements are added into this existing list.
            get { return _thresholds; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Skips raising the event when nothing has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
