/*
 * XML-serializable containers for training data: a named history of batches, each holding a pixel
 * orientation, pixel info, a 3D integer region and a list of items of type T.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
    [Serializable]
    public class NHistory<T> : SerializingBase
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlElement("Batch")]
        public List<NBatch<T>> Batches { get; set; }
    }
    [Serializable]
    public class NBatch<T> : SerializingBase
    {
        [XmlElement]
        public PixelOrientation PixelOrientation { get; set; }
        [XmlElement]
        public PixelInfo PixelInfo { get; set; }
        [XmlElement]
        public Region3i Bounds { get; set; }
        [XmlElement("Item")]
        public List<T> Items { get; set; }
    }
}
