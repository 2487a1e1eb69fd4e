/*
 * Integer axis-aligned box with an inclusive lower corner (X1,Y1,Z1) and an exclusive upper corner
 * (X2,Y2,Z2). The public constructors take an origin and sizes. The size properties clamp at zero,
 * so a box whose corners are inverted reports zero extent and IsEmpty. Static helpers intersect
 * two boxes, or fit a box to the volume cut out by a set of planes. The Contains overloads test
 * half-open ranges, and equality compares all six coordinates. The fields are public and serialize
 * as XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics
{
    [Serializable]
    public class Region3i : IEquatable<Region3i>
    {
        [XmlAttribute]
        public int X1;

        [XmlAttribute]
        public int Y1;

        [XmlAttribute]
        public int Z1;

        [XmlAttribute]
        public int X2;

        [XmlAttribute]
        public int Y2;

        [XmlAttribute]
        public int Z2;

        public Region3i()
        {
        }

        /// <summary>
        /// Converts sizes to the exclusive upper corner; for example (2,3,0,4,5,1) gives X2=6,
        /// Y2=8, Z2=1.
        /// </summary>
        public Region3i(int x1, int y1, int z1, int width, int height, int depth)
        {
            X1 = x1;
            Y1 = y1;
            Z1 = z1;
            X2 = x1 + width;
            Y2 = y1 + height;
            Z2 = z1 + depth;
        }

        public Region3i(int width, int height, int depth) : this(0, 0, 0, width, height, depth)
        {
        }

        /// <summary>
        /// The 2D constructors put the region on slice 0 with depth 1, which is exactly what Is2D
        /// checks.
        /// </summary>
        public Region3i(int x1, int y1, int width, int height) : this(x1, y1, 0, width, height, 1)
        {
        }

        public Region3i(int width, int height) : this(0, 0, 0, width, height, 1)
        {
        }

        #region calculated properties

        public int Width
        {
            // Clamped so that inverted corners give 0; for example X1=5 and X2=3 give a Width of
            // 0, not -2.
            get { return Math.Max(X2 - X1, 0); }
        }

        public int Height
        {
            get { return Math.Max(Y2 - Y1, 0); }
        }

        public int Depth
        {
            get { return Math.Max(Z2 - Z1, 0); }
        }

        public int Volume
        {
            get { return Width * Height * Depth; }
        }

        /// <summary>
        /// True when any axis has zero or inverted extent, as for the intersection of two disjoint
        /// boxes.
        /// </summary>
        public bool IsEmpty
        {
            get { return X1 >= X2 || Y1 >= Y2 || Z1 >= Z2; }
        }

        /// <summary>
        /// True only for z range [0,1); a one-slice region at another z does not count.
        /// </summary>
        public bool Is2D
        {
            get { return Z1 == 0 && Z2 == 1; }
        }

        public Vector3i Location
        {
            get { return new Vector3i(X1, Y1, Z1); }
        }

        public Vector3i Size
        {
            get { return new Vector3i(Width, Height, Depth); }
        }

        public Vector3i Min
        {
            get { return new Vector3i(X1, Y1, Z1); }
        }

        public Vector3i Max
        {
            get { return new Vector3i(X2, Y2, Z2); }
        }

        #endregion

        #region static members

        /// <summary>
        /// Takes both corners directly, whereas the public constructors take sizes;
        /// FromIntersection needs corners.
        /// </summary>
        static Region3i NewRegion3i(int x1, int y1, int z1, int x2, int y2, int z2)
        {
            return new Region3i{X1 = x1, X2 = x2, Y1 = y1, Y2 = y2, Z1 = z1, Z2 = z2};
        }

        /// <summary>
        /// Overlap is the largest lower corner and the smallest upper corner on each axis; for
        /// example x ranges [0,10) and [5,20) give [5,10). Disjoint inputs give inverted corners,
        /// so the result IsEmpty.
        /// </summary>
        public static Region3i FromIntersection(Region3i a, Region3i b)
        {
            if (a == null || b == null)
            {
                throw new ArgumentNullException();
            }
            return NewRegion3i(
                Math.Max(a.X1, b.X1),
                Math.Max(a.Y1, b.Y1),
                Math.Max(a.Z1, b.Z1),
                Math.Min(a.X2, b.X2),
                Math.Min(a.Y2, b.Y2),
                Math.Min(a.Z2, b.Z2));
        }

        /// <summary>
        /// Builds lines from every pair of planes, clips each line by every plane, and takes the
        /// bounding box of the remaining segment endpoints, then limits it to reg. Null planes
        /// return reg itself. If there are no segments or the box has zero volume, the result is a
        /// new all-zero region.
        /// </summary>
        public static Region3i FromClipping(Region3i reg, IEnumerable<Plane> planes)
        {
            if (planes == null)
            {
                return reg;
            }
            var lines = new List<Line>();
            foreach (var plane1 in planes)
            {
                foreach (var plane2 in planes)
                {
                    Line intersection = Line.FromPlanesIntersection(plane1, plane2);
                    if (!intersection.IsEmpty)
                    {
                        lines.Add(intersection);
                    }
                }
            }
            foreach (var plane in planes)
            {
                for (var i = 0; i < lines.Count; i++)
                {
                    lines[i] = Line.Clip(lines[i], plane);
                }
            }
            var points = new List<Vector3>();
            foreach (var line in lines)
            {
                if (line.Type == LineType.Segment)
                {
                    points.Add(line.Point1);
                    points.Add(line.Point2);
                }
            }
            if (points.Count > 0)
            {
                var polyRegion = BoundingBox.FromPoints(points.ToArray());
                if (polyRegion.Volume > 0f)
                {
                    //Intersect with the given region
                    var min = Vector3i.Max(Vector3i.Ceiling(polyRegion.Minimum), reg.Location);
                    // The lower corner is rounded up and the upper corner rounded down to stay
                    // inside the clipped volume; for example min x 2 and max x 7.9 give size 7 - 2
                    // = 5. A negative size yields an empty region.
                    var size = Vector3i.Min(Vector3i.Floor(polyRegion.Maximum), reg.Max) - min;
                    return new Region3i(min.X, min.Y, min.Z, size.X, size.Y, size.Z);
                }
            }
            return new Region3i();
        }

        #endregion

        #region methods

        /// <summary>
        /// Half-open test: X2, Y2 and Z2 themselves lie outside.
        /// </summary>
        public bool Contains(int x, int y, int z)
        {
            return x >= X1 && x < X2 && y >= Y1 && y < Y2 && z >= Z1 && z < Z2;
        }

        public bool Contains(Vector3 v)
        {
            return v.X >= X1 && v.X < X2 && v.Y >= Y1 && v.Y < Y2 && v.Z >= Z1 && v.Z < Z2;
        }

        public bool Contains(Vector3i v)
        {
            return v.X >= X1 && v.X < X2 && v.Y >= Y1 && v.Y < Y2 && v.Z >= Z1 && v.Z < Z2;
        }

        public bool Contains(Vector3s v)
        {
            return v.X >= X1 && v.X < X2 && v.Y >= Y1 && v.Y < Y2 && v.Z >= Z1 && v.Z < Z2;
        }

        /// <summary>
        /// Shrinks the box by distance on every side; for example X1=0, X2=10 and distance 2 accept
        /// x in [2,8).
        /// </summary>
        public bool Contains(Vector3s v, int distance)
        {
            return v.X >= X1 + distance && v.X < X2 - distance && v.Y >= Y1 + distance && v.Y < Y2 - distance && v.Z >= Z1 + distance && v.Z < Z2 - distance;
        }

        #endregion

        #region equality stuff

        public bool Equals(Region3i other)
        {
            return other != null && X1 == other.X1 && Y1 == other.Y1 && Z1 == other.Z1 && X2 == other.X2 && Y2 == other.Y2 && Z2 == other.Z2;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Region3i);
        }

        /// <summary>
        /// Built by XOR so that regions equal under Equals always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return X1 ^ X2 ^ Y1 ^ Y2 ^ Z1 ^ Z2;
        }

        #endregion

        /// <summary>
        /// Prints the lower corner followed by the size, not the upper corner.
        /// </summary>
        public override string ToString()
        {
            return String.Format("({0}, {1}, {2}) ({3}, {4}, {5})", X1, Y1, Z1, Width, Height, Depth);
        }
    }
}
