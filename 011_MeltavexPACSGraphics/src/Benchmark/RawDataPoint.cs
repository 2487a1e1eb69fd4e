/*
 * Holds one raw measurement from a 3D or 2D test: the effect flags tried, the texture dimensions,
 * the fill rate obtained and any error text. A point counts as passed only when its error text is
 * null or empty.
 */
using System;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Benchmark
{
    [Serializable]
    public struct RawDataPoint
    {
        [XmlAttribute]
        public EffectTechnique3D Flags { get; set; }

        [XmlAttribute]
        public int X { get; set; }

        [XmlAttribute]
        public int Y { get; set; }

        [XmlAttribute]
        public int Z { get; set; }

        [XmlAttribute]
        public float FillRate { get; set; }

        [XmlAttribute]
        public string Errors { get; set; }

        [XmlIgnore]
        public bool Passed
        {
            get
            {
                return String.IsNullOrEmpty(this.Errors);
            }
        }

        /// <summary>
        /// Chains to this() so the struct is fully initialized before its auto-properties are
        /// assigned, which C# requires in a struct constructor like this one. errors defaults to
        /// null, which means the point passed.
        /// </summary>
        public RawDataPoint(EffectTechnique3D flags, int x, int y, int z, float fillRate, string errors = null)
            : this()
        {
            this.Flags = flags;
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.FillRate = fillRate;
            this.Errors = errors;
        }

    }

    [Serializable]
    public struct RawDataPoint2D
    {
        [XmlAttribute]
        public EffectTechnique2D Flags { get; set; }

        [XmlAttribute]
        public int X { get; set; }

        [XmlAttribute]
        public int Y { get; set; }

        [XmlAttribute]
        public float FillRate { get; set; }

        [XmlAttribute]
        public string Errors { get; set; }

        [XmlIgnore]
        public bool Passed
        {
            get
            {
                return String.IsNullOrEmpty(this.Errors);
            }
        }

        /// <summary>
        /// Same as the 3D form but without a depth. A failed measurement can keep a fill rate of 0
        /// while errors holds the exception text.
        /// </summary>
        public RawDataPoint2D(EffectTechnique2D flags, int x, int y, float fillRate, string errors = null)
            : this()
        {
            this.Flags = flags;
            this.X = x;
            this.Y = y;
            this.FillRate = fillRate;
            this.Errors = errors;
        }

    }
}
