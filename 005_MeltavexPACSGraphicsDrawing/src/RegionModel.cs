/*
 * Renders a grown region as a cloud of voxel dots and hit-tests mouse positions against the same
 * voxels. In planar and slab views it uses the surface edge voxels lying within a thin slab around
 * the view's drawing plane, converted into model voxel space. In 3D and volume views it uses
 * surface voxels whose normals are nearly perpendicular to the camera direction, which gives a
 * silhouette outline. Draw and DoesIntersect select voxels the same way and read a single Settings
 * instance. The "Settings..." context-menu item opens a dialog on that same instance, so edits
 * take effect on the next draw or hit test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Controls;

using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing
{
    #region public class RegionModel : DrawingModel
    public class RegionModel : DrawingModel
    {
        private GrownRegion _region;
        private Settings _settings = new Settings();

        #region public RegionModel(GrownRegion region)
        public RegionModel(GrownRegion region)
        {
            _region = region;
            // The model is offered only in the Euclidean view group by default.
            VisibleViews = FixedView.GroupEuclidean;
        }
        #endregion

        #region public GrownRegion Region
        public GrownRegion Region
        {
            get { return _region; }
        }
        #endregion

        #region public override bool ModelValid
        public override bool ModelValid
        {
            get { return _region != null; }
        }
        #endregion

        #region public override string Name
        public override string Name
        {
            get { return "Region"; }
        }
        #endregion

        #region public bool Hidden
        public bool Hidden { get; set; }
        #endregion

        #region public override bool IsVisibleInContainer(IDrawingContainer container)
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            // The model is hidden when the Hidden flag is set or when no region is attached.
            return !Hidden && ModelValid;
        }
        #endregion

        #region public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return Vector3.Zero;
        }
        #endregion

        #region public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
        public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
        {
            base.AddToolStripItems(menu, container);

            menu.Add(new ToolStripSeparator());

            var mnuShowGrid = new ToolStripMenuItem("Settings...");
            menu.Add(mnuShowGrid);
            mnuShowGrid.Click += (sender, e) =>
            {
                var dialog = new Controls.SettingsDialog(_settings);
                container.TrackDialog(dialog, DialogPositioning.DockControl);
                dialog.Show();
            };
        }
        #endregion

        #region public override bool Moveable
        /// <summary>
        /// Gets or sets whether or not the model can be moved.
        /// </summary>
        /// <value>
        /// true if the model is allowed to move, otherwise false.
        /// </value>
        public override bool Moveable { get { return false; } set { } }
        #endregion

        #region public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            // Holds the mouse radius squared, so 5 gives 25. In the planar branch, a voxel hits if
            // its squared voxel-space distance from the rounded mouse point is under 25, meaning
            // within 5 voxels. The 3D branch compares Ray.Distance against this same value.
            int closeness = (int)Math.Round(_settings.MouseRadiusPixels * _settings.MouseRadiusPixels);

            if ((container.FixedView & (FixedView.GroupPlanerSlab)) != FixedView.None)
            {
                // Projects the mouse onto the view's drawing plane, moves it into model voxel
                // coordinates and rounds it to a voxel, so it can be compared with Surface.Edges.
                var ptWorld = Vector3s.Round(Vector3.TransformCoordinate(container.TransformContainerToWorld(
                    mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane), FromWorldTransform));
                foreach (var v in EdgeIntersectingPlane(Plane.Transform(container.DefaultDrawingPlane, FromWorldTransform)))
                {
                    if ((v - ptWorld).LengthSq < closeness)
                        return true;
                }

            }
            else if ((container.FixedView & (FixedView.ThreeD)) != FixedView.None)
            {
                if (_region.Surface == null || _region.Surface.Normals == null)
                    return false;

                var cameraForward = Vector3.Normalize(Vector3.TransformNormalOrtho(container.Camera.CameraForward, FromWorldTransform));
                var closenessAngle = _settings.AngleCloseness;
                var ray = Ray.TransformDirected(container.UnprojectRay(mousePoint.X, mousePoint.Y), FromWorldTransform);

                foreach (var kvp in _region.Surface.Normals)
                {
                    // Only voxel groups whose normal is within the AngleCloseness band of
                    // perpendicular to the view are tested, which matches the silhouette that Draw
                    // shows. With 0.08 the band is about 4.6 degrees either side of perpendicular.
                    if (Math.Abs(Vector3.Dot(Grow.MaskToNormal(kvp.Key), cameraForward)) < closenessAngle)
                    {
                        foreach (var v in kvp.Value)
                        {
                            if (Ray.Distance(ray, v) < closeness)
                                return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion

        #region private List<Vector3s> EdgeIntersectingPlane(Plane modelPlane)
        /// <summary>
        /// Returns an empty list when the region has no surface.
        /// </summary>
        private List<Vector3s> EdgeIntersectingPlane(Plane modelPlane)
        {
            var list = new List<Vector3s>();
            if (_region.Surface == null) return list;

            // Uses fixed-point integer math: normal components and half the thickness are scaled
            // by 10000, so the test is |n·(v−p0)| < thickness/2. For example, with thickness 1 and
            // normal (0,0,1), th is 5000. A voxel on the plane's slice gives 0 and passes, while
            // one slice away gives 10000 and fails.
            var scale = 10000;
            // The plane is normalized so the dot product is a true distance in voxel units.
            var plane = Plane.Normalize(modelPlane);
            var th = (int)(scale * _settings.PlanarThickness/2);
            var a = (int)(scale * plane.Normal.X);
            var b = (int)(scale * plane.Normal.Y);
            var c = (int)(scale * plane.Normal.Z);
            var x0 = (int)plane.PointClosestToOrigin.X;
            var y0 = (int)plane.PointClosestToOrigin.Y;
            var z0 = (int)plane.PointClosestToOrigin.Z;

            foreach (var v in _region.Surface.Edges)
            {
                var x = v.X - x0;
                var y = v.Y - y0;
                var z = v.Z - z0;
                if (Math.Abs(a * x + b * y + c * z) < th)
                    list.Add(v);
            }

            return list;
        }
        #endregion

        #region public override void Draw(ImageDrawingArgs e)
        public override void Draw(ImageDrawingArgs e)
        {
            if (_region == null) return;
            var dots = new List<Vector4>();
            float pixelRatio = e.Container.GetScreenPixelSize(WorldCenter);
            // One model Z step's world length divided by the world size of a screen pixel gives
            // the on-screen size of a voxel. Dots are never smaller than PixelWidth.
            float size = Math.Max(_settings.PixelWidth, Vector3.TransformedLength(Vector3.UnitZ, ToWorldTransform) / pixelRatio);
            // Technically, it doesn't matter if we use the FromWorldTransform or the ToWorldTransform,
            // since rotations don't change, however if the FromWorldTransform can be invalid ...

            if ((e.Container.FixedView & (FixedView.GroupPlanerSlab)) != FixedView.None)
            {
                dots.AddRange(EdgeIntersectingPlane(
                    Plane.Transform(e.Container.DefaultDrawingPlane, FromWorldTransform))
                    .Select(v => new Vector4(v.X, v.Y, v.Z, size)));

            }
            else if ((e.Container.FixedView & (FixedView.GroupVolume)) != FixedView.None
                && _region.Surface != null && _region.Surface.Normals != null)
            {
                var cameraForward = Vector3.Normalize(Vector3.TransformNormalOrtho(e.Container.Camera.CameraForward, FromWorldTransform));
                var closeness = _settings.AngleCloseness;

                foreach (var kvp in _region.Surface.Normals)
                {
                    var normal = Grow.MaskToNormal(kvp.Key);
                    // A mask that maps to a zero normal would give a dot product of 0 and always
                    // pass the angle test, so it is excluded here.
                    if (normal != Vector3.Zero && Math.Abs(Vector3.Dot(normal, cameraForward)) < closeness)
                        dots.AddRange(kvp.Value.Select(v => new Vector4(v.X, v.Y, v.Z, size)));
                }
            }

            // Dot positions are in model voxel space, so ToWorldTransform places them in the
            // scene.
            e.Renderer.DrawDots(dots, Color, null, ToWorldTransform);
        }
        #endregion

        #region private class Settings : SettingsBase
        /// <summary>
        /// Plain mutable fields shared with the settings dialog and read on every draw and hit
        /// test.
        /// </summary>
        private class Settings : SettingsBase
        {
            public float PixelWidth = 1;

            #region public float PlanarThickness = 1;
            /// <summary>
            /// Slab thickness in model units around the drawing plane, halved on each side.
            /// </summary>
            public float PlanarThickness = 1;
            #endregion

            /// <summary>
            /// Upper bound on |normal·view direction| for a voxel to count as silhouette.
            /// </summary>
            public float AngleCloseness = .08f;

            public float MouseRadiusPixels = 5;

        }
        #endregion
    }
    #endregion
}
