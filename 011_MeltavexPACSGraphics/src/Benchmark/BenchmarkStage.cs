/*
 * Abstract base for benchmark stages. Each stage has a name, an enabled flag, a relative duration
 * used only for progress and not saved, and the list of runs it has recorded. The XmlInclude list
 * names the concrete stage types, so a BenchmarkTest's stage list can be written out and read back
 * with each stage's real type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Benchmark
{
    [Serializable]
    [XmlInclude(typeof(TestCustom3DFillrate))]
    [XmlInclude(typeof(TestPrecision))]
    [XmlInclude(typeof(TestSymetricTextureSize))]
    [XmlInclude(typeof(TestAsymetricTextureSize3Axis))]
    [XmlInclude(typeof(TestPlaneSpacing))]
    [XmlInclude(typeof(Test3DFillrate))]
    [XmlInclude(typeof(TestEffect3DFlags))]
    [XmlInclude(typeof(TestDots))]
    [XmlInclude(typeof(TestTriangles))]
    [XmlInclude(typeof(Test2DTextureSize))]
    [XmlInclude(typeof(Test2DFillrate))]
    public abstract class BenchmarkStage
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool Enabled { get; set; }

        [XmlIgnore]
        public float RelativeDuration { get; set; }

        [XmlElement("Run")]
        public List<BenchmarkStageRun> StageRuns { get; set; }

        /// <summary>
        /// Called once per renderer/card pair. Implementations write overall figures into the
        /// summary and per-measurement detail into the run.
        /// </summary>
        public abstract void Run(BenchmarkSummary summary, BenchmarkStageRun run);

        public BenchmarkStage()
        {
            StageRuns = new List<BenchmarkStageRun>();
        }

    }
}
