/*
 * Builds an editable box tool from a set of planes. Each plane becomes a BoxPlane child, and each
 * unordered pair of planes gets a yellow BoxPlaneIntersection child, so six planes give six plane
 * children and fifteen intersection children. The box itself draws nothing and takes no hits; its
 * children are what the user sees and drags. GetBoundingBox reads the extent back from the
 * intersection lines.
 */
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Box defined by six bounding planes
    /// </summary>
    public class Box : DrawingModel
    {
        /// <summary>
        /// Holds the planes in the order they were given; Initialize matches planes by this index,
        /// and BoxPlane.AllPlanes returns this same list.
        /// </summary>
        List<BoxPlane> _planes;

        public Box(IEnumerable<Plane> planes)
        {
            DrawType = DrawType.Tool;

            _planes = new List<BoxPlane>();
            foreach (var p in planes)
            {
                var b = new BoxPlane(p);
                _planes.Add(b);
                Children.Add(b);
            }

            // Pairs each plane with every later one, so each unordered pair is joined once; n
            // planes give n(n-1)/2 intersections.
            for (int i = 0; i < _planes.Count; i++)
            {
                for (int j = i + 1; j < _planes.Count; j++)
                {
                    var a = new BoxPlaneIntersection(_planes[i], _planes[j]);
                    a.Color = PixelValue.Yellow;
                    a.DrawType = DrawType.Tool;
                    Children.Add(a);
                }
            }
        }

        public Box(IEnumerable<BoxPlane> planes)
        {
            DrawType = DrawType.Tool;

            // Uses the caller's BoxPlane objects directly rather than wrapping new ones, so they
            // become children of this box.
            _planes = planes.ToList();
            foreach (var p in planes)
            {
                Children.Add(p);
            }

            for (int i = 0; i < _planes.Count; i++)
            {
                for (int j = i + 1; j < _planes.Count; j++)
                {
                    var a = new BoxPlaneIntersection(_planes[i], _planes[j]);
                    a.Color = PixelValue.Yellow;
                    a.DrawType = DrawType.Tool;
                    Children.Add(a);
                }
            }
        }

        public Box(BoundingBox box)
            :
            this(box.GetInwardPlanes())
        { }

        public override string Name
        {
            get
            {
                return "Box";
            }
        }

        public override bool ModelValid
        {
            get
            {
                return true;
            }
        }

        public List<BoxPlane> Planes
        {
            get
            {
                return _planes;
            }
        }
        
        /// <summary>
        /// Realigns the existing planes to a new bounding box without rebuilding children. Each
        /// plane's parent transform is reset to identity, and its cross plane is replaced by the
        /// inward plane at the same index.
        /// </summary>
        public void Initialize(BoundingBox box)
        {
            var planes = box.GetInwardPlanes();
            for (int i = 0; i < planes.Length; i++)
            {
                _planes[i].ToParentTransform = Matrix.Identity;
                _planes[i].CrossPlane = planes[i];
            }
        }

        public void Move(MouseDrawingArgs e)
        {
            DoMove(e);
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return Vector3.Zero;
        }

        /// <summary>
        /// The box takes no hits and is not shown by itself; mouse input and drawing go to its
        /// BoxPlane and intersection children.
        /// </summary>
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer drawingContainer)
        {
            return false;
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return false;
        }

        public override bool ShouldRedrawOnChange(IDrawingContainer container, ChangeSignalArgs e)
        {
            return true;
        }

        /// <summary>
        /// Gathers both endpoints of the world line of every PlaneIntersection child. With no such
        /// child, the result spans from float.MaxValue to float.MinValue.
        /// </summary>
        public BoundingBox GetBoundingBox()
        {
            List<Vector3> points = new List<Vector3>();
            foreach (var m in Children)
            {
                var a = m as PlaneIntersection;
                if (a != null)
                {
                    points.Add(a.WorldLine.Point1);
                    points.Add(a.WorldLine.Point2);
                }
            }

            Vector3 low = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 hi = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            // Low and hi are whole points, not per-axis extremes. The point with the smallest X
            // becomes low, and on an equal X it replaces low only when its Y and Z are both no
            // greater. For (0,5,5) and (1,0,0), low is (0,5,5) and hi is (1,0,0).
            foreach (var p in points)
            {
                if (p.X < low.X)
                {
                    low = p;
                }
                else if (p.X == low.X && p.Y <= low.Y && p.Z <= low.Z)
                {
                    low = p;
                }
                if (p.X > hi.X)
                {
                    hi = p;
                }
                else if (p.X == hi.X && p.Y >= hi.Y && p.Z >= hi.Z)
                {
                    hi = p;
                }
            }

            return new BoundingBox(low, hi);
        }

        public override void Draw(ImageDrawingArgs e)
        {
        }
    }
}
