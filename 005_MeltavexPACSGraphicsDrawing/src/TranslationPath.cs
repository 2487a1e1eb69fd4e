/*
 * Builds a warping curve whose spline runs through the unit cube along z, and turns its deviation
 * from the straight axis at x = y = 0.5 into a 1×1×64 float texture of offsets. The texture is
 * built lazily on first read of TranslationMap and thrown away whenever ChangeSignal fires, so any
 * edit to the curve leads to a rebuild on next use. A menu item resets the curve to its straight
 * initial shape.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics;
namespace Meltavex.PACS.Graphics.Drawing {
public class TranslationPath : SplineModel {
    private ITexture3D _translationMap;
    private Matrix _textureTransform;
    private int _initialSegments = 3;
    private int _mapWidth = 64;

    public TranslationPath(Matrix textureTransform)
        : base() {
        _textureTransform = textureTransform;
        InitializeSpline();
    }

    private void InitializeSpline() {
        // Creates four points along the z axis at 0, 1/3, 2/3 and 1, through the center in x and
        // y, so the initial curve is straight.
        var t = new List<Vector3>();
        for (int i = 0; i <= _initialSegments; i++) {
            Vector3 pt = new Vector3(0.5f, 0.5f, (float)i / _initialSegments);
            t.Add(pt);
        }
        SetSplineControlPoints(t);

        // Any change discards the cached map; the next TranslationMap read rebuilds it from the
        // current curve.
        this.ChangeSignal.Fired += delegate(object a, ChangeSignalArgs b) {
            if (_translationMap != null) {
                _translationMap.Dispose();
                _translationMap = null;
            }
        };
    }


    public override string Name {
        get {
            return "Warping Curve";
        }
    }

    public override bool ModelValid {
        get {
            return SplineIsValid;
        }
    }

    /// <summary>
    /// Shown only in MPR orthogonal views.
    /// </summary>
    public override bool IsVisibleInContainer(IDrawingContainer container) {
        return (container.FixedView & FixedView.GroupMprOrtho) != 0;
    }

    public ITexture3D TranslationMap {
        get {
            if (_translationMap == null) {
                BuildTranslationMap();
            }
            return _translationMap;
        }
    }

    protected override void DisposeManaged() {
        if (_translationMap != null) {
            _translationMap.Dispose();
            _translationMap = null;
        }
        base.DisposeManaged();
    }

    public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container) {
        var resetMenu = new ToolStripMenuItem(Strings.MenuItemReset);
        resetMenu.Click += delegate(object a, EventArgs b) {
            InitializeSpline();
        };
        menu.Add(resetMenu);

        base.AddToolStripItems(menu, container);
    }

    /// <summary>
    /// For each of the 64 texels, finds the curve location whose z matches the texel's even
    /// fraction along the map, takes the straight-axis position at a z interpolated from the start
    /// points around that location, and stores the difference from the curve position as an RGB
    /// offset.
    /// </summary>
    private void BuildTranslationMap() {
        int mapWidth = _mapWidth;

        PixelRegion region = new PixelRegion(1, 1, mapWidth, PixelType.ABGR32F);
        _translationMap = GraphicsProvider.CreateSingleTexture3D(region, 1);
        IPixelDestination container = _translationMap.LockForWriting();

        // compute path
        float totalLength = (float)Spline.TotalLength;
        // With 64 texels scale is 1/63, so texel iii targets z = iii/63, from 0 for the first
        // texel to 1 for the last.
        float scale = 1f / ((float)mapWidth - 1);

        // The search starts from the curve's midpoint by length, with a first step of a quarter of
        // its length.
        SplineLocation start = Spline.MoveAlong(new SplineLocation(0, 0), totalLength / 2);

        for (int iii = 0; iii < mapWidth; iii++) {
            SplineLocation loc = BinarySearch(start, totalLength / 4, iii * scale, scale / 100);

            Vector3 oldPos = Spline.GetPosition(loc);
            // Interpolates z between the start points after and two after the segment index by
            // loc.T, using the segment's own t.
            float newZ = _startPoints[(int)loc.Segment + 1].Z * (1 - loc.T) + _startPoints[loc.Segment + 2].Z * (loc.T);

            Vector3 iPos = new Vector3(0.5f, 0.5f, newZ);

            // The offset is expressed in texture coordinates and shifted by 0.5 so a zero offset
            // is stored as 0.5 in each channel.
            Vector3 offset = Vector3.TransformCoordinate(iPos - oldPos, _textureTransform);
            offset = offset + new Vector3(0.5f, 0.5f, 0.5f);
            container.SetPixelValue(PixelValue.FromFloat(offset.X, offset.Y, offset.Z, 1), 0, 0, iii);

            // Logs segment, t, curve position, straight position and stored offset for every
            // texel.
            Trace.WriteLine(String.Format("seg:{0}/{1:0.00} pos:({2}) start:({3}) offset:({4})", loc.Segment, loc.T, oldPos.ToString(), iPos.ToString(), offset.ToString()));
        }

        _translationMap.UnlockAll();
    }

    /// <summary>
    /// Steps along the curve toward the target z, halving the step each call, until z is within
    /// threshold or the step falls below threshold. This relies on z increasing along the curve;
    /// with a start step of a quarter length, the steps are 1/4, 1/8, ... of the total length.
    /// </summary>
    private SplineLocation BinarySearch(SplineLocation start, float delta, float targetZ, float threshold) {
        float newZ = Spline.GetPosition(start).Z;
        if (System.Math.Abs(newZ - targetZ) < threshold || delta < threshold) {
            return start;
        } else if (newZ < targetZ) {
            return BinarySearch(Spline.MoveAlong(start, delta), delta / 2, targetZ, threshold);
        } else {
            return BinarySearch(Spline.MoveAlong(start, -delta), delta / 2, targetZ, threshold);
        }
    }
}
}
