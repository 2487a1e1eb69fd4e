/*
 * Records one stage's outcome for a single renderer and card: elapsed seconds, error count, and
 * the raw 3D and 2D measurements. It is saved as a Run element with Renderer and Card attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Benchmark
{
    [Serializable]
    public class BenchmarkStageRun
    {
        [XmlAttribute("Renderer")]
        public string RendererName { get; set; }

        [XmlAttribute("Card")]
        public string GraphicsCardName { get; set; }

        [XmlAttribute]
        public float Seconds { get; set; }

        [XmlAttribute]
        public int Errors { get; set; }

        [XmlElement("Data3D")]
        public List<RawDataPoint> DataPoints3D { get; set; }

        [XmlElement("Data2D")]
        public List<RawDataPoint2D> DataPoints2D { get; set; }

        /// <summary>
        /// Both lists start empty, so stages can add points directly.
        /// </summary>
        public BenchmarkStageRun()
        {
            DataPoints3D = new List<RawDataPoint>();
            DataPoints2D = new List<RawDataPoint2D>();
        }
    }
}
