/*
 * Lets the user draw a closed spline on a viewing plane and turns it into a 3D sculpting mask over
 * the current image series. Dragging creates the loop. When the drag ends, the loop either offers
 * a right-click menu (mode None) or clips at once using the chosen mode. Clipping calls
 * ComputeClipPolygon to extrude the spline region through the volume, slice by slice, into a
 * bitmask. It then merges that mask into the scene's "3D Sculpting" highlight, removes and
 * disposes the loop, raises ClippingDone and asks the scene to redraw its image stage.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Sculpting
{
    public class SplineClippingLoop : Spline2DModel
    {
        /// <summary>
        /// Chooses what happens when the drag ends. None shows the menu, Inside clips the inside
        /// and Outside clips the outside.
        /// </summary>
        public enum ClippingMode
        {
            None,
            Inside,
            Outside
        }

        public ClippingMode Mode { get; set; }

        public event EventHandler ClippingDone;

        public SplineClippingLoop()
        {
            Spline.Closed = true;
            Cursor = RightDragCursor;
        }

        public override string Name
        {
            get { return Strings.ModelSplineClippingLoop; }
        }

        /// <summary>
        /// The loop is always visible, and hit testing always succeeds, so it takes every mouse
        /// event in its container while it exists.
        /// </summary>
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return true;
        }

        public override bool DoesIntersect(Meltavex.PACS.Graphics.Vector2 mousePoint, IDrawingContainer container)
        {
            return true;
        }

        public override BoundingBox? WorldBoundingBox
        {
            get
            {
                // A null world bounding box keeps the loop out of any bounds-based extent
                // calculation.
                return null;
            }
        }

        public override void OnDragCreate(MouseDrawingArgs e)
        {
            if (e.DragOp == DragOp.Start)
            {
                // On the first drag event the loop is tied to the container's planar reference.
                // The screen positions are then converted to world coordinates in that plane
                // before the base spline sees them.
                ToParentTransform = e.DrawingContainer.GetPlanarReferenceTransform();

                MouseDrawingArgs args = new MouseDrawingArgs(MouseToWorld(new Vector2(e.ScreenLast.X, e.ScreenLast.Y), e.DrawingContainer),
                                                             MouseToWorld(new Vector2(e.ScreenCurrent.X, e.ScreenCurrent.Y), e.DrawingContainer),
                                                             e.ScreenLast, e.ScreenCurrent, e.Button, e.DrawingContainer);

                base.OnDragCreate(args);
            }
            else
                base.OnDragCreate(e);

            if (e.DragOp == DragOp.End)
            {
                // With no preset mode the loop stays on screen and switches to the right-click
                // cursor. The user then picks inside, outside or cancel from the menu.
                if (Mode == ClippingMode.None)
                    Cursor = RightClickCursor;
                else
                    DoClip(Mode == ClippingMode.Outside);
            }
        }

        private MouseDrawingArgs ConvertArgs(MouseDrawingArgs args)
        {
            return new MouseDrawingArgs(args.WorldLast, args.WorldCurrent, 
                                        args.ScreenLast, args.ScreenCurrent, MouseButtons.Left, args.DrawingContainer);
        }

        public override bool HasClickMenu
        {
            get
            {
                // The menu is offered only in None mode. In the other modes clipping has already
                // happened when the drag ended.
                return Mode == ClippingMode.None;
            }
        }

        public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
        {
            // "Remove outside" passes true and "remove inside" passes false to DoClip. Cancel
            // removes the loop without changing any highlight and only signals a redraw.
            ToolStripMenuItem miClip = new ToolStripMenuItem(Strings.MenuItemSculptingRemoveOutside);
            miClip.Click += delegate
            {
                DoClip(true);
            };
            menu.Add(miClip);

            miClip = new ToolStripMenuItem(Strings.MenuItemSculptingRemoveInside);
            miClip.Click += delegate
            {
                DoClip(false);
            };
            menu.Add(miClip);

            menu.Add(new ToolStripSeparator());

            miClip = new ToolStripMenuItem(Strings.MenuItemSculptingCancel);
            miClip.Click += delegate
            {
                RemoveFromParent();
                if (container != null)
                    container.Scene.ChangeSignal.Fire(container, false);
            };
            menu.Add(miClip);
        }

        private void DoClip(bool clipOutside)
        {
            SceneModel scene = TopModel as SceneModel;

            // Add additional highlights in the 3D sculpt color
            BitStreamSystem hL = scene.GetHighlight("3D Sculpting");
            if (hL != null)
                hL = hL.Copy();
            else
                hL = new BitStreamSystem();

            BitStreamSystem highlight = ComputeClipPolygon(clipOutside);
            // A null mask means the spline was invalid. The highlight is left unchanged, but the
            // loop is still removed and ClippingDone still fires.
            if (highlight != null)
            {
                hL.OrBits(highlight);

                // Add a new highlight layer that has both the 3D sculpt name, and current series as the layer name.
                scene.AddHighlight(scene.CurrentSeriesID, hL, HighlightColor.Red, "3D Sculpting", true, null);
            }

            RemoveFromParent();

            if (ClippingDone != null)
                ClippingDone(this, new EventArgs());

            scene.ChangeSignal.Fire((IDrawingContainer)null, false, Meltavex.PACS.Graphics.DrawStage.Stage2_Image, DrawType.Image);

            base.Dispose();
        }

        public BitStreamSystem ComputeClipPolygon(bool clipOutside)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            // An invalid spline shows a warning and returns null. Callers must handle a null mask.
            if (!SplineIsValid)
            {
                MessageBox.Show("The specified selection is invalid. Please select again.",
                    "3D Sculpting",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return null;
            }
            SceneModel scene = TopModel as SceneModel;

            // Get the primary grid
            Image3DGrid grid = (from g in scene.GetAllDecendantsOfType<Image3DGrid>()
                                where g.PixelRegion.PresentationID == scene.CurrentSeriesID
                                select g).First();
            using (GraphicsPath gp = new GraphicsPath())
            {
                // Add the spline to graphics paths as a closed polygon for intersection
                var splinePoints = (from v in Spline.ControlPoints select new PointF(v.X, v.Y)).ToList();
                gp.AddClosedCurve(splinePoints.ToArray(), 0.5f);
                using (Region r = new Region(gp))
                {
                    // The spline plane's normal is expressed in the grid's voxel frame. The next
                    // steps compare it with each grid axis.
                    Vector3 gridXinSplineSpace = Vector3.TransformNormal(this.WorldPlane.Normal, grid.FromWorldTransform);

                    // Get what plane corresponds to the XY plane of the spline, and sets number of slices to clip
                    // based on width/height/depth.
                    float maxDot = Math.Abs(Vector3.Dot(gridXinSplineSpace, Vector3.UnitZ));
                    Vector3 axis = Vector3.UnitZ;
                    Matrix swap = Matrix.Identity;
                    int sliceCount = ((Region3i)grid.PixelRegion).Depth;

                    float dot = Math.Abs(Vector3.Dot(gridXinSplineSpace, Vector3.UnitX));
                    if (dot > maxDot)
                    {
                        maxDot = dot;
                        axis = Vector3.UnitX;
                        swap = Matrix.SwapXZ;
                        sliceCount = ((Region3i)grid.PixelRegion).Width;
                    }

                    dot = Math.Abs(Vector3.Dot(gridXinSplineSpace, Vector3.UnitY));
                    if (dot > maxDot)
                    {
                        maxDot = dot;
                        axis = Vector3.UnitY;
                        swap = Matrix.SwapYZ;
                        sliceCount = ((Region3i)grid.PixelRegion).Height;
                    }

                    // Spline-local space goes to world space, then to grid voxels, then is swapped
                    // so the chosen axis becomes Z. The inverse maps voxel centers back into the
                    // spline's own plane for the inside test.
                    Matrix spline2axis = this.ToWorldTransform * grid.FromWorldTransform * swap;
                    Matrix axis2spline = Matrix.Invert(spline2axis);

                    // The plane normal in the swapped voxel frame is the direction along which the
                    // spline region is extruded through the slices.
                    Vector3 splineprojection = Vector3.TransformNormalOrtho(this.Plane.Normal, spline2axis);

                    // Create a bounding box around the spline projection onto the z axis.
                    // We will create a bitmask for each slice, then respect the bounding box of the spline for a speedup.
                    var proj = Spline.ControlPoints.Select(v =>
                    {
                        Vector3 hit;
                        Line.Intersects(Line.NewLine(Vector3.TransformCoordinate(v, spline2axis), splineprojection), new Plane(Vector3.UnitZ, 0f), out hit);
                        return hit;
                    }).ToArray();
                    BoundingBox bbox = BoundingBox.FromPoints(proj);

                    // Instead of computing the real occlusion of the ray, we take a 5% padding of the box to
                    // make sure we aren't missing any points due to rounding errors in intersections etc.
                    bbox = BoundingBox.ScaleFromCenter(bbox, 1.05f);

                    // The box is widened to whole voxels: the minimum is floored and the size
                    // rounded up. These values set the 2D slice mask's origin and its width and
                    // height.
                    int xMin = (int)Math.Floor(bbox.Minimum.X);
                    int yMin = (int)Math.Floor(bbox.Minimum.Y);
                    int x = (int)Math.Ceiling(bbox.Size.X);
                    int y = (int)Math.Ceiling(bbox.Size.Y);
                    BitStream slice = new BitStream(x, y, 1);

                    // For each pixel in the bounding box
                    for (int iy = 0; iy < y; iy++)
                        for (int ix = 0; ix < x; ix++)
                        {
                            // The 0.5 offsets test each voxel's center. Only the X and Y of the
                            // back-transformed point are used, because the Region is a 2D curve in
                            // the spline plane.
                            Vector3 pt = Vector3.TransformCoordinate(new Vector3(0.5f + xMin + ix, 0.5f + yMin + iy, 0f), axis2spline);
                            if (r.IsVisible(pt.X, pt.Y))
                                slice[(short)ix, (short)iy, 0] = true;
                        }

                    BitStreamSystem bs = new BitStreamSystem();
                    // We do the iteration in the spline plane, but no real performance gains in doing this
                    // since we only compute the polygon per slice
                    for (int iz = 0; iz < sliceCount; iz++)
                    {
                        Vector3 zadvance = splineprojection;
                        int i = (int)Math.Round(xMin + iz * zadvance.X / zadvance.Z);
                        int j = (int)Math.Round(yMin + iz * zadvance.Y / zadvance.Z);
                        slice.OverridePosition(i, j, iz);
                        bs.OrBits(slice);
                    }
                    // Transpose XZ/YZ if necessary to recover mask in volumetric space
                    if (axis == Vector3.UnitX)
                        bs.TransposeXZ();
                    else if (axis == Vector3.UnitY)
                        bs.TransposeYZ();

                    // For outside clipping, the mask is inverted within the grid's bounds, so it
                    // marks everything outside the extruded spline.
                    if (clipOutside)
                        bs.InvertBits(grid.PixelRegion.Bounds);

                    Trace.WriteLine(string.Format("Sculpted {0}-Axis in {1} sec.",
                        axis == Vector3.UnitX ? "X" : axis == Vector3.UnitY ? "Y" : "Z",
                        sw.Elapsed.TotalSeconds));

                    return bs;
                }
            }
        }

        /// <summary>
        /// Reset the 3d sculpting mask (top series only)
        /// </summary>
        public void ResetSculpting()
        {
            SceneModel scene = TopModel as SceneModel;
            if (scene != null)
            {
                // This clears the whole "3D Sculpting" layer. It does nothing when the top model
                // is not a SceneModel.
                scene.ClearHighlight("3D Sculpting");
            }
        }
    }
}
