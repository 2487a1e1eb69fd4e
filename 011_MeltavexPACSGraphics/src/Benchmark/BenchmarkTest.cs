/*
 * Describes one benchmark session and its results, and is the root of the XML document. It records
 * when and by whom the session ran, the detected computer, which cards and renderers to test, the
 * stages to run and the summaries produced. A test built with doInit true gets the default stage
 * list, and StartBenchmark fills in the remaining fields.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Meltavex.PACS.Graphics.Hardware;

namespace Meltavex.PACS.Graphics.Benchmark
{
    [Serializable]
    public class BenchmarkTest
    {
        [XmlAttribute]
        public DateTime RunAt { get; set; }

        [XmlAttribute]
        public string Ver { get; set; }

        [XmlAttribute]
        public string User { get; set; }

        [XmlAttribute]
        public bool OnScreen { get; set; }

        [XmlAttribute]
        public string ChosenRenderer { get; set; }

        [XmlElement]
        public Computer Computer { get; set; }

        /// <summary>
        /// Neither constructor sets this list. StartBenchmark reads a null list as "test every
        /// card", and treats BenchmarkRenderers the same way.
        /// </summary>
        [XmlElement("TestCard")]
        public List<string> BenchmarkCards { get; set; }

        [XmlElement("TestRenderer")]
        public List<string> BenchmarkRenderers { get; set; }

        [XmlAttribute]
        public bool SoftwareRendering { get; set; }

        [XmlElement("TestStage")]
        public List<BenchmarkStage> BenchmarkStages { get; set; }

        [XmlElement("BenchmarkSummary")]
        public List<BenchmarkSummary> BenchmarkResults { get; set; }

        /// <summary>
        /// This is the constructor XmlSerializer uses, so it only creates the stage and result
        /// lists. Stages stored in the file are added by the serializer, not by InitStages.
        /// </summary>
        public BenchmarkTest()
        {
            BenchmarkResults = new List<BenchmarkSummary>();
            BenchmarkStages = new List<BenchmarkStage>();
        }

        public BenchmarkTest(bool doInit)
            : this()
        {
            if (doInit)
            {
                this.InitStages();
            }
        }

        /// <summary>
        /// Adds the tests that will be run to the list of stages.
        /// </summary>
        public void InitStages()
        {
            this.BenchmarkStages.Add(new TestPrecision() { Name = "Graphics Precision", RelativeDuration = 1.2f, Enabled = true });
            this.BenchmarkStages.Add(new Test2DFillrate() { Name = "2D Fillrate", RelativeDuration = 2.0f, Enabled = true });
            this.BenchmarkStages.Add(new Test2DTextureSize() { Name = "2D Texture Size", RelativeDuration = 7.1f, Enabled = true });
            this.BenchmarkStages.Add(new TestDots() { Name = "Point Sprites", RelativeDuration = 1.0f, Enabled = true });
            this.BenchmarkStages.Add(new Test3DFillrate() { Name = "3D Base Fillrate", RelativeDuration = 1.5f, Enabled = true });
            this.BenchmarkStages.Add(new TestSymetricTextureSize() { Name = "3D Texture Size", RelativeDuration = 2.2f, Enabled = true });
            this.BenchmarkStages.Add(new TestEffect3DFlags() { Name = "3D Effect Combinations", RelativeDuration = 5.5f, Enabled = true });
            this.BenchmarkStages.Add(new TestPlaneSpacing() { Name = "3D Varying Plane Sizes", RelativeDuration = 0.7f, Enabled = true });
            this.BenchmarkStages.Add(new TestAsymetricTextureSize3Axis() { Name = "3D Varying Texture Sizes", RelativeDuration = 0.8f, Enabled = true });
            this.BenchmarkStages.Add(new TestTriangles() { Name = "Triangle Test", RelativeDuration = 2.0f, Enabled = true });
            this.BenchmarkStages.Add(new TestCustom3DFillrate() { Name = "Combination Effects 3D Fillrate", RelativeDuration = .1f, Enabled = true });
        }
    }
}
