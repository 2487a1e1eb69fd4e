/*
 * Deformation grid whose displacements are parameterized by a small block of DCT coefficients
 * rather than by individually dragged points. The coefficient counts per axis come from the world
 * spacing. These coefficients are lazily expanded into a fixed 16³ displacement grid, in 0..1
 * units, which feeds forward mapping and texture creation. The backward grid is solved from the
 * forward grid one node at a time with Levenberg–Marquardt. Any change to the coefficients drops
 * the expanded grid, the backward grid and the texture together, so each is rebuilt on next use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class TranslationDCT : TranslationGrid
    {
        public TranslationDCT ()
        {
            // Hidden in every view.
            VisibleViews = FixedView.None;
        }

        public override string Name { get { return "Translation DCT"; } }

        /// <summary>
        /// DCT coefficients stored x-fastest in a _dw×_dh×_dd block; this is what GridData reads
        /// and writes.
        /// </summary>
        Vector3[] _dpoints;
        int _dw, _dh, _dd;
        /// <summary>
        /// Edge length of the expanded grid that is sampled and textured.
        /// </summary>
        int _gridDim = 16;

        /// <summary>
        /// Counts how many spacing steps fit along one axis of model space. For example, if the
        /// spacing spans 0.25 of model space, the result is ceil(4) = 4.
        /// </summary>
        int ComputeWavelengths(Vector3 unitDirection)
        {
            float screenAccuracy = Vector3.TransformedLength(unitDirection * _worldSpacing, this.FromWorldTransform);
            return (int)Math.Ceiling(1f / screenAccuracy);
        }

        /// <summary>
        /// Allocates a zeroed coefficient block and fixes the expanded grid at 16³.
        /// _toGridTransform then just scales 0..1 to 0..16. InvalidateReverse clears _points, so
        /// the expanded grid is built lazily later.
        /// </summary>
        public override void InitializeGrid()
        {
            _dw = ComputeWavelengths (Vector3.UnitX);
            _dh = ComputeWavelengths (Vector3.UnitY);
            _dd = ComputeWavelengths (Vector3.UnitZ);

            _dpoints = new Vector3[_dw*_dh*_dd];

            _w = _h = _d = _gridDim;
            _wh = _w * _h;
            _toGridTransform = Matrix.Scaling(_w, _h, _d);
            InvalidateReverse();
        }

        public override ITexture3D GetTranslationTexture(Vector3 min, Vector3 max)
        {
            if (_tex == null)
            {
                _tex = CreateTranslationTexture(min, max, new Vector3i(_textureDim, _textureDim, _textureDim));
                TrackDisposable(_tex);
            }
            return _tex;
        }

        protected override ITexture3D CreateTranslationTexture(Vector3 min, Vector3 max, Vector3i dim)
        {
            // When the whole unit cube is requested at the native grid size, the expanded samples
            // are copied straight in without resampling.
            if (min == Vector3.Zero && max == Vector3.AllOne && dim.X == _gridDim && dim.Y == _gridDim && dim.Z == _gridDim && _gridDim == _textureDim)
                return CreateTranslationTexture01();
            ITexture3D tex = GraphicsProvider.CreateSingleTexture3D(new PixelRegion(dim.X, dim.Y, dim.Z, PixelType.Float), 1);
            IPixelDestination dest = tex.LockForWriting();

            Vector3[] result = new Vector3[dim.X * dim.Y * dim.Z];
            CreateForwardIfNeeded ();

            // Each z slice writes its own disjoint range of result, so slices can run in parallel.
            // The pixel writes happen afterward on one thread.
            Parallel.For (0, dim.Z, (z) => {
                // Sample steps are (max-min)/dim, so the last sample falls one step short of max.
                // With min 0, max 1 and dim 16, coordinates are 0..15/16, which scale to grid
                // nodes 0..15.
                float zz = min.Z + (max.Z - min.Z) / dim.Z * z;
                for (int y = 0; y < dim.Y; ++y) {
                    float yy = min.Y + (max.Y - min.Y) / dim.Y * y;
                    // Row start index, in the same x-fastest order that the copy loop below reads
                    // back.
                    int i = z * dim.X * dim.Y + y * dim.X;
                    for (int x = 0; x < dim.X; ++x) {
                        float xx = min.X + (max.X - min.X) / dim.X * x;
                        Vector3 p = new Vector3 (xx*_gridDim, yy*_gridDim, zz*_gridDim);
                        result [i++] = Interpolation.SampleTriCubic (_points, _gridDim, _gridDim, _gridDim, p);
                    }
                }
            });

            int k = 0;
            for (int z = 0; z < dim.Z; ++z)
                for (int y = 0; y < dim.Y; ++y)
                    for (int x = 0; x < dim.X; ++x) {
                        Vector3 cp = result [k++];
                        dest.SetPixelValue (PixelValue.FromFloat (cp.X, cp.Y, cp.Z), x, y, z);
                    }

            tex.UnlockAll();
            return tex;
        }

        protected ITexture3D CreateTranslationTexture01()
        {
            ITexture3D tex = GraphicsProvider.CreateSingleTexture3D(new PixelRegion(_gridDim, _gridDim, _gridDim, PixelType.Float), 1);
            IPixelDestination dest = tex.LockForWriting();

            CreateForwardIfNeeded();
            // A texture override, when set, replaces the expanded grid and must hold at least 16³
            // entries.
            Vector3[] points = _texturePointsOverride ?? _points;

            int k = 0;
            for (int z = 0; z < _gridDim; ++z)
                for (int y = 0; y < _gridDim; ++y)
                    for (int x = 0; x < _gridDim; ++x)
                    {
                        Vector3 cp = points[k++];
                        dest.SetPixelValue(PixelValue.FromFloat(cp.X, cp.Y, cp.Z), x, y, z);
                    }

            tex.UnlockAll();
            return tex;
        }

        /// <summary>
        /// Exposes the DCT coefficients, not the expanded grid, as interleaved x, y, z values. The
        /// setter needs InitializeGrid to have run and at least 3×coefficient-count values. It then
        /// discards all derived data.
        /// </summary>
        public override double[] GridData
        {
            get
            {
                List<double> values = new List<double>(_dpoints.Length * 3);
                foreach (var v in _dpoints)
                {
                    values.Add(v.X);
                    values.Add(v.Y);
                    values.Add(v.Z);
                }
                return values.ToArray();
            }
            set
            {
                for (int i = 0; i < _dpoints.Length; ++i)
                    _dpoints[i] = new Vector3((float)value[3 * i], (float)value[3 * i + 1], (float)value[3 * i + 2]);
                InvalidateReverse();
            }
        }

        /// <summary>
        /// Dumps the coefficients one z slice at a time, with a dashed rule above and below each
        /// slice.
        /// </summary>
        public override string ToTraceString()
        {
            var sb = new System.Text.StringBuilder();
            for (int k = 0; k < _dd; ++k)
            {
                sb.Append('-', 2 + 22 * _dw);
                sb.AppendLine();
                for (int j = 0; j < _dh; ++j)
                {
                    sb.Append("|");
                    for (int i = 0; i < _dw; ++i)
                    {
                        var v = _dpoints[k * _dw * _dh + j * _dw + i];
                        sb.AppendFormat("  {0,10:0.00000}{1,10:0.00000}{2,10:0.00000}  ", v.X, v.Y, v.Z);
                    }
                    sb.Append("|\n");
                }
                sb.Append('-', 2 + 22 * _dw);
                sb.AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>
        /// The sample is a displacement in 0..1 units, so it is added to the input point. The input
        /// is scaled by 16 to address grid nodes.
        /// </summary>
        public override Vector3 TranslateForward(Vector3 v01space)
        {
            CreateForwardIfNeeded();
            return v01space + Interpolation.SampleTriCubic (_points, _gridDim, _gridDim, _gridDim, _gridDim * v01space);
        }

        public override Vector3 TranslateBackward(Vector3 v01space)
        {
            CreateReverseIfNeeded();
            return v01space + Interpolation.SampleTriCubic (_rpoints, _gridDim, _gridDim, _gridDim, _gridDim * v01space);
        }

        /// <summary>
        /// Also clears the expanded grid and texture, because both derive from the coefficients.
        /// </summary>
        protected override void InvalidateReverse()
        {
            _rpoints = null;
            _points = null;
            if (_tex != null)
            {
                _tex.Dispose ();
                _tex = null;
            }
        }

        protected void CreateForwardIfNeeded()
        {
            if (_points != null)
                return;

            // Resizes the coefficient block up to 16³ with DCT.Resize, then runs DCT.DCT3D to turn
            // it into displacement samples.
            var inter = DCT.Resize (DFunc.DCT3n, _dpoints, _dw, _dh, _dd, _gridDim, _gridDim, _gridDim);
            var points = DCT.DCT3D (new DCT.DCTMatrix (DCT.DCTMatrix3n), inter, _gridDim, _gridDim, _gridDim);
            _points = points;
        }

        /// <summary>
        /// Shared by every node solve; it is created on first use if a caller has not supplied one.
        /// </summary>
        public LevenbergMarquardt ReverseSolver {get;set;}

        protected override void CreateReverseIfNeeded()
        {
            if (_rpoints != null)
                return;
            CreateForwardIfNeeded ();

            Vector3[] forward = this._points;
            Vector3[] rres = new Vector3[forward.Length];
            for (int z = 0; z < _gridDim; ++z)
                for (int y = 0; y < _gridDim; ++y)
                    for (int x = 0; x < _gridDim; ++x) {
                        // Target node in grid coordinates, 0..15, which also serves as the
                        // solver's starting guess.
                        Vector3 target0n = new Vector3 (x, y, z);
                        double[] startCoords = TranslationGrid.Vector2Double (target0n);

                        double[] res;
                        if (ReverseSolver == null)
                            ReverseSolver = new LevenbergMarquardt(){ StopMaxIterations = 200, StopMinGradient = 0.01, StopMinStep = 0.00001, GradientCalcStep = 0.001, MaxTotalStep = 10 };
                        // Searches for the source s whose forward image s + 16·disp(s) lands on
                        // the target. The displacement is scaled by 16 because it is stored in
                        // 0..1 units.
                        res = ReverseSolver.Run(startCoords, (coords0n) => {
                            Vector3 sourcePos0n = Double2Vector (coords0n);
                            Vector3 disp = Interpolation.SampleTriCubic(forward, _gridDim, _gridDim, _gridDim, sourcePos0n);
                            return Vector3.Distance(sourcePos0n + _gridDim*disp, target0n);
                        });

                        // Stores the backward displacement in 0..1 units. For example, target
                        // (4,4,4) solved to source (3.2,4,4) gives (-0.05,0,0), so
                        // TranslateBackward(target/16) returns source/16.
                        var r = (Double2Vector (res) - target0n) / _gridDim;
                        rres [z * _gridDim * _gridDim + y * _gridDim + x] = r;
                    }
            _rpoints = rres;
        }
    }
}
