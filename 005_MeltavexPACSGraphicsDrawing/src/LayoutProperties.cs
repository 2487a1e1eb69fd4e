/*
 * Describes a saved screen layout for XML serialization: its name, modality, split positions,
 * actions, icon, per-window properties, annotation and volume settings, and which saved properties
 * to ignore. The icon travels as BMP bytes through IconBytes, while Icon itself is skipped by the
 * serializer. Clone copies either by reference or, when deep, copies every collection and settings
 * object. IsLicensed checks the fixed view of every window unless FixedView is ignored.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics.Drawing.Controls;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    [Serializable]
    public class LayoutProperties : SerializingBase, ICloneable<LayoutProperties>
    {
        [XmlAttribute]
        public String Name { get; set; }
        [XmlAttribute]
        public String Modality { get; set; }
        [XmlAttribute]
        public LayoutType LayoutType { get; set; }
        public float[] LayoutSplits { get; set; }
        [XmlElement("Action")]
        public List<String> Actions { get; set; }

        [XmlIgnore]
        public Image Icon { get; set; }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlElement("IconBytes")]
        public byte[] IconBytes
        {
            // Returns null both for a missing icon and for any failure while encoding it, so a
            // broken icon is dropped rather than stopping serialization.
            get 
            {
                if (Icon == null) return null;
                try
                {
                    using (MemoryStream stm = new MemoryStream())
                    {
                        this.Icon.Save(stm, ImageFormat.Bmp);
                        return stm.ToArray();
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
            set
            {
                // Null bytes clear the icon; any other bytes are decoded as an image.
                if (value == null)
                {
                    Icon = null;
                    return;
                }
                MemoryStream stm = new MemoryStream(value);
                Icon = new Bitmap(stm);
            }
        }

        List<WindowProperties> _windowProperties = new List<WindowProperties>();
        public List<WindowProperties> WindowProperties 
        {
            get { return _windowProperties; }
            set { _windowProperties = value; }
        }

        public SharedAnnotationSettings AnnotationSettings { get; set; }

        public VolumeSettings VolumeSettings3D { get; set; }
        public VolumeSettings VolumeSettingsEndo { get; set; }
        public VolumeSettings VolumeSettingsMPR { get; set; }

        [XmlAttribute("Ignore")]
        public SavedProperty Ignore { get; set; }

        public LayoutProperties Clone(bool deep)
        {
            // Strings and enums are shared safely by the memberwise copy. The deep branch replaces
            // each array, list, image and settings object so that edits to the clone do not reach
            // this layout. A null member stays null in the clone.
            LayoutProperties clone = (LayoutProperties)MemberwiseClone();
            if (deep)
            {
                if(this.LayoutSplits != null)
                {
                    clone.LayoutSplits = this.LayoutSplits.ToArray();
                }

                if(this.Actions != null)
                {
                    clone.Actions = this.Actions.ToList();
                }

                if(this.Icon != null)
                {
                    clone.Icon = this.Icon.Clone() as Bitmap;
                }

                if(this.AnnotationSettings != null)
                {
                    clone.AnnotationSettings = this.AnnotationSettings.Clone() as SharedAnnotationSettings;
                }

                if (this.VolumeSettings3D != null)
                {
                    clone.VolumeSettings3D = this.VolumeSettings3D.Clone(true);
                }

                if (this.VolumeSettingsEndo != null)
                {
                    clone.VolumeSettingsEndo = this.VolumeSettingsEndo.Clone(true);
                }

                if (this.VolumeSettingsMPR != null)
                {
                    clone.VolumeSettingsMPR = this.VolumeSettingsMPR.Clone(true);
                }

                if(this._windowProperties != null)
                {
                    // Each window entry is deep-cloned, not only the list that holds it.
                    clone._windowProperties = this._windowProperties.Select(wp => wp.Clone(true)).ToList();
                }
            }
            return clone;
        }
        
        /// <summary>
        /// Determines if this layout is entirely licensed.
        /// A layout is not licensed if it contains at least 1 window snapshot which is not licensed.
        /// If Ignore is set for FixedView, then this layout is licensed.
        /// </summary>
        public bool IsLicensed
        {
            get
            {
                if (!this.Ignore.HasFlag(SavedProperty.FixedView))
                {
                    // An empty window list passes, so a layout with no windows counts as licensed.
                    if(this.WindowProperties.Any(wp => !Licensing.IsLicensed(wp.FixedView)))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
