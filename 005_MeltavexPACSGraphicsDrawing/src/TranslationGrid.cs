/*
 * Editable lattice of control points covering a model's unit space, interpolated tri-cubically to
 * map points forward and backward. The lattice is rebuilt from the world spacing whenever the
 * parent changes. It is drawn as dots on planar slab views, and dragging moves the point nearest
 * the mouse within the layer near the drawing plane. Each edit disposes the cached 3D texture and
 * drops the inverse lattice. The texture is then rebuilt on demand, and the inverse is re-solved
 * as a whole with Levenberg–Marquardt when backward mapping is next used. GridData moves the
 * lattice in and out as flat double arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class TranslationGrid : DrawingModel, IDeformableRegistration
    {
        /// <summary>
        /// Positions in model space, indexed k·_wh + j·_w + i (x fastest). _rpoints is the inverse
        /// lattice and stays null until backward mapping needs it.
        /// </summary>
        protected Vector3[] _points, _rpoints;
        /// <summary>
        /// Index picked when a drag starts and reused for the rest of that drag.
        /// </summary>
        protected int _draggingPoint;
        protected int _w, _h, _d, _wh;

        /// <summary>
        /// Maps model coordinates to lattice index coordinates, taking the first lattice point to 0
        /// and the last to _w-1 on each axis.
        /// </summary>
        protected Matrix _toGridTransform;
        protected float _pointSize = 5f;
        /// <summary>
        /// Hit tolerance in screen pixels, turned into world size when testing.
        /// </summary>
        protected float _mouseSize = 10;
        /// <summary>
        /// Lattice spacing in world units, read when the grid is initialized.
        /// </summary>
        protected float _worldSpacing = 50;

        public override string Name
        {
            get { return "Translation Grid"; }
        }

        public override bool ModelValid
        {
            get { return _points != null; }
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return (FixedView.GroupPlanerSlab).HasFlag(container.FixedView);
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        /// <summary>
        /// Finds the visible point whose distance to the mouse ray is smallest, measured in model
        /// space. It then tests that point's world distance to the ray against 10 pixels' worth of
        /// world size at that point.
        /// </summary>
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            if (!ModelValid)
                return false;

            Ray view = container.UnprojectRay(mousePoint.X, mousePoint.Y);
            Ray modelRay = Ray.TransformDirected(view, this.FromWorldTransform);
            Plane modelPlane = Plane.Transform(container.DefaultDrawingPlane, this.FromWorldTransform);
            int closestIndex = FindVisibleIndices(modelPlane).MinElement(i => Ray.Distance(modelRay, _points[i]));

            Vector3 p = Vector3.TransformCoordinate(_points[closestIndex], this.ToWorldTransform);
            var screenDist = Ray.Distance(view, p);
            var modelDist = container.GetScreenPixelSize(p) * _mouseSize;
            return screenDist < modelDist;
        }

        /// <summary>
        /// The point is chosen only at drag start, from the previous mouse ray. Each move then adds
        /// the model-space difference between current and previous world positions. Texture and
        /// inverse are dropped because both derive from _points.
        /// </summary>
        protected override void DoMove(Meltavex.PACS.Graphics.Drawing.MouseDrawingArgs e)
        {
            Ray looklast = Ray.TransformDirected(e.DrawingContainer.UnprojectRay(e.ScreenLast.X, e.ScreenLast.Y), this.FromWorldTransform);
            Plane modelPlane = Plane.Transform(e.DrawingContainer.DefaultDrawingPlane, this.FromWorldTransform);
            
            Vector3 mShift = Vector3.TransformCoordinate(e.WorldCurrent, this.FromWorldTransform) - Vector3.TransformCoordinate(e.WorldLast, this.FromWorldTransform);
            if (e.DragOp == DragOp.Start)
                _draggingPoint = FindClosestIndex (modelPlane, looklast);

            _points[_draggingPoint] = _points[_draggingPoint] + mShift;

            if (_tex != null)
            {
                _tex.Dispose();
                _tex = null;
            }

            InvalidateReverse();
            ChangeSignal.Fire(e.DrawingContainer, true, Meltavex.PACS.Graphics.DrawStage.Stage2_Image, Meltavex.PACS.Graphics.DrawType.Image, null);
        }

        /// <summary>
        /// Every parent change rebuilds the lattice, discarding earlier edits.
        /// </summary>
        protected override void OnParentChanged()
        {
            base.OnParentChanged();
            InitializeGrid();
        }

        public override void Draw(Meltavex.PACS.Graphics.Drawing.ImageDrawingArgs e)
        {
            if (!ModelValid)
                return;

            Plane modelPlane = Plane.Transform(e.Container.DefaultDrawingPlane, this.FromWorldTransform);
            e.Renderer.DrawDots(FindVisibleIndices(modelPlane).Select(i => new Vector4(_points[i], _pointSize)), Color, null, this.ToWorldTransform);
        }

        /// <summary>
        /// Centres n+1 evenly spaced values over 0..1 with equal overhang on both sides. For
        /// example, spacing 0.3 gives n=4 and min=-0.1, so the values are -0.1, 0.2, 0.5, 0.8, 1.1.
        /// </summary>
        private IEnumerable<float> SplitDimension(Vector3 unitDirection)
        {
            float l = Vector3.TransformedLength(unitDirection * _worldSpacing, this.FromWorldTransform);
            int n = (int)Math.Ceiling(1f / l);
            float min = (1f - n * l) / 2;
            for (int i = 0; i <= n; ++i)
                yield return min + i * l;
        }

        protected IEnumerable<int> FindVisibleIndices(Plane modelPlane)
        {
            // A point counts as visible within a third of the world spacing from the drawing
            // plane. The plane distance is rescaled because the model-space plane is not
            // normalized. As a result, a parallel plane picks up only points near one layer.
            float threshold = _worldSpacing / 3f / Vector3.TransformedLength(modelPlane.Normal, this.ToWorldTransform);
            if (_points != null)
                for (int i = 0; i < _points.Length; ++i)
                {
                    Vector3 p = _points[i];
                    if (Math.Abs(Plane.DotCoordinate(modelPlane, p)) < threshold)
                    {
                        yield return i;
                    }
                }

        }

        protected int FindClosestIndex(Plane modelPlane, Ray modelRay)
        {
            return FindVisibleIndices(modelPlane).MinElement(i => Ray.Distance(modelRay, _points[i]));
        }

        /// <summary>
        /// Fills positions with i along x, j along y and k along z, then derives the index mapping.
        /// </summary>
        public virtual void InitializeGrid()
        {
            var dx = SplitDimension(Vector3.UnitX).ToArray();
            var dy = SplitDimension(Vector3.UnitY).ToArray();
            var dz = SplitDimension(Vector3.UnitZ).ToArray();
            _w = dx.Length;
            _h = dy.Length;
            _d = dz.Length;
            _wh = _w * _h;
            _points = new Vector3[_w * _h * _d];
            for (int i = 0; i < dx.Length; ++i)
                for (int j = 0; j < dy.Length; ++j)
                    for (int k = 0; k < dz.Length; ++k)
                        _points[k * _wh + j * _w + i] = new Vector3(dx[i], dy[j], dz[k]);

            // Using the example values -0.1..1.1 with 5 points, the scale is 4/1.2 ≈ 3.33 and the
            // offset is 0.33. A point at 0.5 therefore maps to index 2.
            Vector3 s = new Vector3(_w - 1, _h - 1, _d - 1) / (_points.Last() - _points.First());
            Vector3 o = s * -_points.First();
            _toGridTransform = Matrix.Scaling(s) * Matrix.Translation(o);
            InvalidateReverse();
        }

        /// <summary>
        /// Cached texture owned by this model: it is disposed whenever its source data changes and
        /// is also registered with TrackDisposable.
        /// </summary>
        protected ITexture3D _tex;

        /// <summary>
        /// Builds the texture on first request at _textureDim³. Later calls return the cache even
        /// if min and max differ.
        /// </summary>
        public virtual ITexture3D GetTranslationTexture(Vector3 min, Vector3 max)
        {
            if (_tex == null)
            {
                _tex = CreateTranslationTexture(min, max, new Vector3i(_textureDim, _textureDim, _textureDim));
                TrackDisposable(_tex);
            }
            return _tex;
        }

        protected int _textureDim = 16;

        protected virtual ITexture3D CreateTranslationTexture(Vector3 min, Vector3 max, Vector3i dim)
        {
            ITexture3D tex = GraphicsProvider.CreateSingleTexture3D(new PixelRegion(dim.X, dim.Y, dim.Z, PixelType.Float), 1);
            IPixelDestination dest = tex.LockForWriting();

            // With an override, the override values are sampled and stored as they are.
            if (_texturePointsOverride != null)
            {
                for (int z = 0; z < dim.Z; ++z)
                {
                    float zz = min.Z + (max.Z - min.Z) / dim.Z * z;
                    for (int y = 0; y < dim.Y; ++y)
                    {
                        float yy = min.Y + (max.Y - min.Y) / dim.Y * y;
                        for (int x = 0; x < dim.X; ++x)
                        {
                            float xx = min.X + (max.X - min.X) / dim.X * x;
                            Vector3 p = new Vector3(xx, yy, zz);

                            Vector3 v = Interpolation.SampleTriCubic(_texturePointsOverride, _w, _h, _d, p * _textureDim);
                            dest.SetPixelValue(PixelValue.FromFloat(v.X, v.Y, v.Z), x, y, z);
                        }
                    }
                }

            }
            else
            {
                for (int z = 0; z < dim.Z; ++z)
                {
                    float zz = min.Z + (max.Z - min.Z) / dim.Z * z;
                    for (int y = 0; y < dim.Y; ++y)
                    {
                        float yy = min.Y + (max.Y - min.Y) / dim.Y * y;
                        for (int x = 0; x < dim.X; ++x)
                        {
                            float xx = min.X + (max.X - min.X) / dim.X * x;
                            Vector3 p = new Vector3(xx, yy, zz);

                            // Samples the lattice at this coordinate and stores undeformed minus
                            // deformed, which is the offset back to p.
                            Vector3 dv = Interpolation.SampleTriCubic(_points, _w, _h, _d, Vector3.TransformCoordinate(p, _toGridTransform));
                            dv = p - dv;

                            dest.SetPixelValue(PixelValue.FromFloat(dv.X, dv.Y, dv.Z), x, y, z);
                        }
                    }
                }
            }

            tex.UnlockAll();
            return tex;
        }

        /// <summary>
        /// Requires the parent to be an Image3DGrid.
        /// </summary>
        public string PresentationId
        {
           get { return (Parent as Image3DGrid).PixelRegion.PresentationID; }
        }

        public float WorldSpacing
        {
           get { return _worldSpacing; }
            set { _worldSpacing = value; }
        }

        /// <summary>
        /// Returns the interpolated lattice position itself, not an offset.
        /// </summary>
        public virtual Vector3 TranslateForward(Vector3 v01space)
        {
            return Interpolation.SampleTriCubic(_points, _w, _h, _d, Vector3.TransformCoordinate(v01space, _toGridTransform));
        }

        public virtual Vector3 TranslateBackward(Vector3 v01space)
        {
            CreateReverseIfNeeded();
            return Interpolation.SampleTriCubic(_rpoints, _w, _h, _d, Vector3.TransformCoordinate(v01space, _toGridTransform));
        }

        /// <summary>
        /// Prints each z layer as rows of x, y, z triples, with a dashed rule around each layer.
        /// </summary>
        public virtual string ToTraceString()
        {
            var sb = new StringBuilder();
            for (int k = 0; k < _d; ++k) {
                sb.Append ('-', 2+22*_w);
                sb.AppendLine ();
                for (int j = 0; j < _h; ++j) {
                    sb.Append ("|");
                    for (int i = 0; i < _w; ++i) {
                        var v = _points [k * _wh + j * _w + i];
                        sb.AppendFormat ("  {0,6:0.00}{1,6:0.00}{2,6:0.00}  ", v.X, v.Y, v.Z);
                    }
                    sb.Append ("|\n");
                }
                sb.Append ('-', 2 + 22 * _w);
                sb.AppendLine ();
            }
            return sb.ToString ();
        }

        /// <summary>
        /// Writes interleaved x, y, z values; result must hold at least 3×points.Length entries.
        /// </summary>
        public static void GetData (Vector3[] points, double[] result)
        {
            for (int i = 0, j = 0; i != points.Length; ++i) {
                var v = points [i];
                result [j++] = v.X;
                result [j++] = v.Y;
                result [j++] = v.Z;
            }
        }

        /// <summary>
        /// The setter overwrites the existing lattice in place, so the grid must already be
        /// initialized. It needs at least 3×point-count values.
        /// </summary>
        public virtual double[] GridData
        {
            get { return GetData (_points); }
            set {
                SetData (_points, value);
                if (_tex != null) {
                    _tex.Dispose ();
                    _tex = null;
                }
                InvalidateReverse ();
            }
        }

        /// <summary>
        /// Clears only the inverse; callers dispose the texture themselves.
        /// </summary>
        protected virtual void InvalidateReverse()
        {
            _rpoints = null;
        }

        protected virtual void CreateReverseIfNeeded()
        {
            if (_rpoints != null) 
                return;
            
            // Seeds the inverse with the undeformed lattice by mapping each index back to model
            // space.
            Matrix rtrans = Matrix.Invert (_toGridTransform);
            _rpoints = new Vector3[_points.Length];

            for (int k = 0; k < _d; ++k)
                for (int j = 0; j < _h; ++j)
                    for (int i = 0; i < _w; ++i)
                        _rpoints [k * _wh + j * _w + i] = Vector3.TransformCoordinate (new Vector3 (i, j, k), rtrans);

            // Optimizes every coordinate of the inverse lattice at once. With 5³ points, that is
            // 375 unknowns.
            var lm = new LevenbergMarquardt {
                StopMaxIterations = 1000,
                StopMinGradient = 0.000000001,
                GradientCalcStep = 0.0001,
                MaxTotalStep = 0.5,
            };


            int iter = 0;
            // Each evaluation writes the candidate into _rpoints, pushes every node through the
            // forward lattice and back through the inverse, and sums the distances from the node
            // index. _rpoints therefore changes throughout the solve until the final SetData.
            Func<double[], double> errFunc = (double[] data) => {
                SetData (_rpoints, data);
                double sum = 0;
                for (int k = 0; k < _d; ++k)
                    for (int j = 0; j < _h; ++j)
                        for (int i = 0; i < _w; ++i) {
                            Vector3 q = new Vector3 (i, j, k);
                            Vector3 p = Vector3.TransformCoordinate (Interpolation.SamplePoint (_points, _w, _h, _d, i, j, k), _toGridTransform);
                            Vector3 s = Vector3.TransformCoordinate (Interpolation.SampleTriCubic (_rpoints, _w, _h, _d, p), _toGridTransform);
                            sum += (q - s).Length;
                        }
                // Traces progress once every 100 evaluations.
                if (iter++ % 100 == 0)
                    System.Diagnostics.Trace.WriteLine (String.Format("{0} Error: {1}",iter, sum));

                return sum;
            };

            double[] res = lm.Run(GetData (_rpoints), errFunc);
            SetData (_rpoints, res);
        }

        /// <summary>
        /// Needs at least 3×points.Length values and narrows each value to float.
        /// </summary>
        protected static void SetData(Vector3[] points, double[] data)
        {
            for (int i = 0; i < points.Length; ++i)
                points[i] = new Vector3((float)data[3 * i], (float)data[3 * i + 1], (float)data[3 * i + 2]);
        }

        protected static double[] GetData (Vector3[] points)
        {
            double[] res = new double[points.Length * 3];
            GetData (points, res);
            return res;
        }

        public Vector3i GetTextureDim()
        {
            return new Vector3i(_textureDim, _textureDim, _textureDim);
        }

        /// <summary>
        /// A non-null override replaces the lattice as the texture source, and null restores the
        /// lattice. The cached texture is disposed so the next request rebuilds it.
        /// </summary>
        public void SetTexturePoints(Vector3[] points)
        {
            _texturePointsOverride = points;
            if (_tex != null)
            {
                _tex.Dispose();
                _tex = null;
            }
        }

        protected Vector3[] _texturePointsOverride;

        /// <summary>
        /// Packs a vector for the solver.
        /// </summary>
        protected static double[] Vector2Double(Vector3 v)
        {
            return new double[] { v.X, v.Y, v.Z };
        }

        /// <summary>
        /// Reads the first three solver values back into a float vector.
        /// </summary>
        protected static Vector3 Double2Vector(double[] d)
        {
            return new Vector3((float)d[0], (float)d[1], (float)d[2]);
        }
    }
}
