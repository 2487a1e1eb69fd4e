/*
 * Holds a grown vessel region: its start voxel, world position, grow points, radius and an Inside
 * bit stream.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class VesselRegion
    {
        public int Seeds { get; set; }
        public int Size { get; set; }
        public float Radius { get; set; }
        public int Edges { get; set; }
        public List<Vector3s> GrowPoints { get; set; }
        public int UnreachalbeGrowPoints { get; set; }
        public Vector3s Start { get; set; }
        public Vector3 Position { get; set; }

        public double GetSphereVolume()
        {
            // Radius 3 gives 36 pi, about 113.1.
            return Math.PI * 4.0 / 3.0 * Math.Pow(Radius, 3);
        }

        public override string ToString()
        {
            return string.Format("VesselRegion pos({0})  growpts({1})", Position, GrowPoints.Count());
        }

        /// <summary>
        /// Counts 8 bytes per grow point; a null GrowPoints throws here and in ToString.
        /// </summary>
        public long MemoryUsage { get { return GrowPoints.Count*8; } }

        public BitStreamSystem Inside { get; set; }
    }
}
