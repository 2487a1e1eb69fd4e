/*
 * Holds benchmark results as XML-serializable plot data. A graph has a title, axis labels, scale
 * hints and a list of named series, and each series has a list of points. Callers add data only
 * through AddPoint, which finds a series by its label or creates it, so series keep the order in
 * which their first point arrived.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Benchmark
{
    [Serializable]
    public class BenchmarkGraph
    {
        [XmlAttribute]
        public string Title { get; set; }

        [XmlAttribute]
        public string XAxis { get; set; }

        [XmlAttribute]
        public string YAxis { get; set; }

        [XmlAttribute]
        public float XInterval { get; set; }

        [XmlAttribute]
        public float XMax { get; set; }

        [XmlAttribute]
        public float YInterval { get; set; }

        [XmlAttribute]
        public float YMax { get; set; }

        [XmlElement("Series")]
        public List<BenchmarkGraphSeries> Series { get; set; }

        /// <summary>
        /// Series starts empty rather than null, so AddPoint and the XML reader can append to it
        /// without a check.
        /// </summary>
        public BenchmarkGraph()
        {
            Series = new List<BenchmarkGraphSeries>();
        }

        /// <summary>
        /// Returns the first series whose label equals the given one under ordinal string
        /// comparison. If none matches, a new series with that label is appended and returned, so a
        /// repeated label never creates a duplicate. A null label matches a series whose label is
        /// also null.
        /// </summary>
        protected BenchmarkGraphSeries GetSeries(string label)
        {
            foreach (BenchmarkGraphSeries series in Series)
            {
                if (series.Label == label)
                {
                    return series;
                }
            }

            BenchmarkGraphSeries result = new BenchmarkGraphSeries();
            result.Label = label;
            Series.Add(result);
            return result;
        }

        public void AddPoint(string series, float x, float y, string label)
        {
            GetSeries(series).Points.Add(new BenchmarkGraphPoint(x, y, label));
        }

        /// <summary>
        /// Points added this way have a null label, and XmlSerializer writes no attribute for a
        /// null string.
        /// </summary>
        public void AddPoint(string series, float x, float y)
        {
            AddPoint(series, x, y, null);
        }
    }

    [Serializable]
    public class BenchmarkGraphSeries
    {
        [XmlAttribute]
        public string Label { get; set; }

        [XmlElement("Point")]
        public List<BenchmarkGraphPoint> Points { get; set; }

        public BenchmarkGraphSeries()
        {
            Points = new List<BenchmarkGraphPoint>();
        }
    }

    [Serializable]
    public class BenchmarkGraphPoint
    {
        [XmlAttribute]
        public float X { get; set; }

        [XmlAttribute]
        public float Y { get; set; }

        [XmlAttribute]
        public string Label { get; set; }

        public BenchmarkGraphPoint()
        {
            this.X = this.Y = 0;
            this.Label = null;
        }

        public BenchmarkGraphPoint(float x, float y, string label)
        {
            this.X = x;
            this.Y = y;
            this.Label = label;
        }
    }
}
