/*
 * Collects one renderer/card pair's overall results: total time and errors, fill rates,
 * point-sprite and precision findings, and the graphs the stages produce. ShortName builds a
 * display label from the card and renderer names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Benchmark
{
    [Serializable]
    public class BenchmarkSummary
    {
        [XmlAttribute("Renderer")]
        public string RendererName { get; set; }

        [XmlAttribute("Card")]
        public string GraphicsCardName { get; set; }

        [XmlAttribute]
        public float TotalSeconds { get; set; }

        [XmlAttribute]
        public int TotalErrors { get; set; }

        [XmlAttribute]
        public float FillRate2D { get; set; }

        [XmlAttribute]
        public float FillRate3D { get; set; }

        [XmlAttribute]
        public float FillRateDots { get; set; }

        [XmlAttribute]
        public bool DotColor { get; set; }

        [XmlAttribute]
        public bool DotTexture { get; set; }

        [XmlAttribute]
        public int PrecisionBits { get; set; }

        [XmlElement("Graph")]
        public List<BenchmarkGraph> Graphs { get; set; }

        /// <summary>
        /// Joins the card name and the part of the renderer name after its last dot with " : ", and
        /// drops either side if it is null or empty. For example, card "Card A" with renderer
        /// "Lib.Render.GL" gives "Card A : GL". A dot at index 0 or 1 does not count as a
        /// separator, so the whole renderer name is kept.
        /// </summary>
        [XmlIgnore]
        public string ShortName
        {
            get
            {
                bool hasRenderer = !String.IsNullOrEmpty(RendererName);
                bool hasCard = !String.IsNullOrEmpty(this.GraphicsCardName);
                StringBuilder result = new StringBuilder();
                if (hasCard)
                {
                    result.Append(this.GraphicsCardName);
                }
                if (hasCard & hasRenderer)
                {
                    result.Append(" : ");
                }
                if (hasRenderer)
                {
                    int pos = RendererName.LastIndexOf('.');
                    if (pos > 1)
                    {
                        result.Append(RendererName.Substring(pos + 1));
                    }
                    else
                    {
                        result.Append(RendererName);
                    }
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// Graphs starts empty so that stages can add to it without a null check.
        /// </summary>
        public BenchmarkSummary()
        {
            Graphs = new List<BenchmarkGraph>();
        }
    }
}
