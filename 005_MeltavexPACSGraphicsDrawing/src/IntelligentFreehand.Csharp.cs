/*
 * Implements a snap-edge freehand annotation: the first click sets a seed, a least-cost pixel path
 * from that seed follows the mouse, further clicks append the path and reseed, and a click near
 * the first one closes the outline. InitSnapEdge renders the container to 8-bit grayscale, and a
 * worker task in EdgeSnapper builds zero-crossing, gradient and direction costs, which LinkCost
 * combines per pixel and neighbour. Each seed starts a Dijkstra-style search on another task while
 * the UI thread reads finished predecessors for previews, with _snapLocker and _nodeLocker
 * guarding the shared state. A drag path instead adds raw points, optionally pulled to EdgeMap
 * pixels.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using System.Xaml;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Models;
using System.Drawing;
using System.Linq;

#endregion

namespace Meltavex.PACS.Graphics.Drawing
{
    public partial class IntelligentFreehand : Spline2DModel
    {
        #region Member Variables

        // Store previous mouse click point. 
        Point PrevPt;
        /// <summary>
        /// Optional bitmap used only by the drag-create path. FindClosestEdgePoint treats any pixel
        /// whose ARGB value is non-zero as an edge; while this is null, dragged points are taken as
        /// the mouse gives them.
        /// </summary>
        public Bitmap EdgeMap { get; set; }
        /// <summary>
        /// Half-width of the square window FindClosestEdgePoint scans, in screen pixels; 15 gives a
        /// 30 by 30 window around the mouse.
        /// </summary>
        private int RadiusMax = 15;
        /// <summary>
        /// Set by FindEdges to the container it was given.
        /// </summary>
        IDrawingContainer _edgeContainer;
        /// <summary>
        /// Marker bitmap and the RGB texture built from it in InitSnapEdge; Draw uses the texture
        /// to mark the seed, and both are handed to TrackDisposable.
        /// </summary>
        private Bitmap _markerImage;
        private ITexture2D _markerImgTexture;
        /// <summary>
        /// Holds the precomputed cost maps and the current search. It stays null until InitSnapEdge
        /// gets a DrawingContainer3D whose converted buffer is non-empty, and OnClickCreate checks
        /// it to decide whether to initialize.
        /// </summary>
        private EdgeSnapper _edgeSnapper;
        /// <summary>
        /// Taken around the creation of _edgeSnapper and the start of _initTask, and around the
        /// waits in OnClickCreate, so a click sees the snapper and its init task together.
        /// </summary>
        private readonly object _snapLocker = new object();
        /// <summary>
        /// Shared by reference: InitSnapEdge hands this same object to the EdgeSnapper, which
        /// passes it on to LinkCost, so edits from ShowParametersDialog reach both. Wz, Wd and Wg
        /// are read only when link costs are built, while RepositionRadius and the training fields
        /// are read when seeds are set.
        /// </summary>
        public SnapEdgeSettings Settings = new SnapEdgeSettings();

        /// <summary>
        /// Granularity is copied once from the default settings, so a later change to
        /// Settings.Granularity does not reach this model. ShouldSmoothCurve decides whether
        /// closing the outline by click calls ApproximateDrawnPointWithSpline.
        /// </summary>
        public IntelligentFreehand(bool shouldSmoothCurve)
        {
            this.Cursor = LeftClickCursor;

            this.Granularity = Settings.Granularity;

            // Set after the Granularity copy; it is read only when the outline is closed.
            this.Settings.ShouldSmoothCurve = shouldSmoothCurve;
        }

        public override string Name
        {
            get { return "Snap-edge Freehand"; }
        }

        #endregion

        #region ModelBase

        /// <summary>
        /// Draws the outline as the fitted spline once SplineIsValid holds and otherwise as a line
        /// list through DrawnPoints, which during creation holds the fixed segments plus the live
        /// preview. The seed marker follows only for MPR-group containers.
        /// </summary>
        public override void Draw(ImageDrawingArgs e)
        {
            IDrawingContainer target = e.Container;

            if (ModelValid)
            {
                if (SplineIsValid)
                    base.Draw(e);
                else
                    e.Renderer.DrawSimple(DrawingType.LineList, DrawnPoints, Color, ToWorldTransform);
            }

            // Any container with no MPR group bit set returns here, before the seed marker.
            if ((target.FixedView & FixedView.GroupMprAny) == 0)
                return;

            if (!ModelFinished && _seedSet)
            {
                // The marker appears only while creation is under way after the first click, at
                // _seedWorld, the raw first click in model space, not at the pixel the snapper
                // moved the seed to.
                e.Renderer.DrawDot(_seedWorld, 30f, PixelValue.Blue, _markerImgTexture, ToWorldTransform);
            }
        }

        /// <summary>
        /// Draws a texture over the whole view by placing a unit square in normalized device
        /// coordinates: with identity view and projection, the world matrix scales by 2 and -2 and
        /// then moves by -1 and 1, so texture corner (0,0) lands at (-1,1), the top left, and (1,1)
        /// at (1,-1). Slope 1 and intercept 0 keep texel values as they are, and the result is
        /// blended with the Average technique.
        /// </summary>
        void DrawOverlayTexture(IRenderer renderer, ITexture2D overlayTexture)
        {
            var ndc2DImage = renderer.NewTexture2DParams();
            ndc2DImage.Renderer.WorldTransform = Matrix.Scaling(2, -2, 1) * Matrix.Translation(-1, 1, 0);
            ndc2DImage.Renderer.ViewTransform = Matrix.Identity;
            ndc2DImage.Renderer.ProjectionTransform = Matrix.Identity;
            ndc2DImage.Image.Texture = overlayTexture;
            ndc2DImage.Image.Slope = 1;
            ndc2DImage.Image.Intercept = 0;
            ndc2DImage.Blending.BlendingTechnique = BlendingTechnique.Average;
            renderer.Draw(ndc2DImage);
        }

        /// <summary>
        /// Clicks build the outline while it is open; once ModelFinished is set the model is edited
        /// by dragging.
        /// </summary>
        public override AnnotationMouseMode MouseMode
        {
            get
            {
                if (!ModelFinished)
                    return AnnotationMouseMode.ClickCreate;
                return AnnotationMouseMode.DragEdit;
            }
        }

        #region Pixel by Pixel Freehand

        /// <summary>
        /// Handles left clicks while the outline is open. The first click records the seed and
        /// starts the seeded search in the background; later clicks append the path from the
        /// current seed to the click, stop the running search at the click, and either close the
        /// outline when the click lies within 10 pixels of the first click or start a new search
        /// seeded exactly at the click.
        /// </summary>
        public override void OnClickCreate(MouseDrawingArgs args)
        {
            if (ModelFinished)
                return;

            // Other buttons are ignored, so they neither seed nor fix points.
            var left = args.Button == System.Windows.Forms.MouseButtons.Left;

            if (!left)
                return;

            // Left-Mouse Click => save a spline point

            // Wait for Snap Edge initialization to complete
            lock (_snapLocker)
            {
                // Blocks the click until the background cost-map build finishes; the search needs
                // LinkCostMap, which is built at the end of that task.
                if (_edgeSnapper != null)
                    _initTask.Wait();
            }

            // _edgeSnapper is still null when InitSnapEdge has not run, got a container that is
            // not a DrawingContainer3D, or got an empty buffer. Initialization is tried here, and
            // an exception from it ends creation and removes the model.
            if (_edgeSnapper == null)
            {
                // Snap edge initialization failed previously. 
                try
                {
                    InitSnapEdge(args.DrawingContainer);
                }
                catch (Exception)
                {
                    ModelFinished = true;
                    RemoveFromParent();
                }

                // Wait for the new initialization
                lock (_snapLocker)
                {
                    // Waits for the build just started above, so the seed below is set against
                    // finished cost maps.
                    if (_edgeSnapper != null)
                        _initTask.Wait();
                }
            }

            // A fresh token source for each click; its token goes to the SetSeed task started
            // below and is checked inside the search loop.
            var cancelSource = new System.Threading.CancellationTokenSource();
            var cancelToken = cancelSource.Token;

            if (!_seedSet)
            {
                _seedSet = true;
                // _seedStart keeps the raw screen click, which IsCloseToStartSeed compares later
                // clicks with; the snapper itself seeds at the lowest-cost pixel nearby because
                // autoSnap is true.
                _seedStart = args.ScreenCurrent;

                // Converted once into model space so Draw can place the seed marker without the
                // container.
                _seedWorld = Vector3.TransformCoordinate(MouseToWorld(new Vector2(_seedStart.X, _seedStart.Y),
                                                                      args.DrawingContainer), FromWorldTransform);

                // The search runs on a worker task; meanwhile OnMouseMove gets null paths until
                // the mouse pixel is finalized, then draws the path as it becomes available.
                _lastTask =
                    System.Threading.Tasks.Task.Factory.StartNew(
                        () => _edgeSnapper.SetSeed(_seedStart.X, _seedStart.Y, true, cancelToken), cancelToken);

                
                // Fires a redraw so the seed marker appears.
                ChangeSignal.Fire(args.DrawingContainer, false, DrawStage, DrawType);
                return;
            }

            // Returns the path from the current seed to the click pixel, seed first and without
            // the click pixel itself, or null while the search has not finalized that pixel; in
            // that case nothing is appended for this click.
            var pathPoints = _edgeSnapper.FindShortestPath(args.ScreenCurrent);

            // A click on the seed pixel itself yields an empty path, which appends nothing.
            if (pathPoints != null && pathPoints.Count() > 0)
            {
                // Each screen pixel is mapped to world space by MouseToWorld and then into model
                // space with FromWorldTransform, the same conversion used for the seed.
                var worldPts = pathPoints.Select(point =>
                                                 Vector3.TransformCoordinate(MouseToWorld(new Vector2(point.X, point.Y),args.DrawingContainer), FromWorldTransform));

                // _fixedPts gathers every confirmed segment; DrawnPoints is rebuilt from it so the
                // live preview added by OnMouseMove is dropped.
                _fixedPts.AddRange(worldPts);
                DrawnPoints.Clear();
                DrawnPoints.AddRange(_fixedPts);

                ChangeSignal.Fire(args.DrawingContainer, true, DrawStage, DrawType);

                // The confirmed segment becomes the training sample: SetSeed builds cost scales
                // from its last points when EnableUserTraining is on.
                _edgeSnapper.PreviousPts = pathPoints;
            }

            // Adds the click as a stop node. If the search has not finalized it yet, the search
            // loop leaves once it dequeues that pixel, so waiting on _lastTask ends then rather
            // than after the whole image.
            if (!_edgeSnapper.SetStopNode(args.ScreenCurrent)) // Wait for the path computation to finish
            {
                _lastTask.Wait();
            }

            // A squared distance under 100 closes the outline: a click 6 and 7 pixels away (85)
            // closes it, one 6 and 8 pixels away (100) does not.
            if (_edgeSnapper.IsCloseToStartSeed(args.ScreenCurrent.X, args.ScreenCurrent.Y,_seedStart))
            {
                // ptInModel is a world position; CloseFreehand converts it to model space.
                var ptInModel = MouseToWorld(new Vector2(args.ScreenCurrent.X, args.ScreenCurrent.Y), args.DrawingContainer);

                CloseFreehand(ptInModel); // Force to close!
                // Spline fitting runs only when the model was created with shouldSmoothCurve.
                if (Settings.ShouldSmoothCurve)
                    ApproximateDrawnPointWithSpline(args.DrawingContainer);
                return;
            }

            // Later seeds are placed at the exact click pixel (autoSnap false), so the next
            // segment starts at the click rather than at a snapped pixel.
            _lastTask =
                       System.Threading.Tasks.Task.Factory.StartNew(
                           () => _edgeSnapper.SetSeed(args.ScreenCurrent.X, args.ScreenCurrent.Y, false, cancelToken),
                           cancelToken);
        }

        /// <summary>
        /// Ends creation: the closing point is converted from world to model space and appended,
        /// then the first drawn point is appended again so the line list ends where it started. The
        /// Add just before it means First() always finds a point.
        /// </summary>
        void CloseFreehand(Vector3 ptInWorld)
        {
            ModelFinished = true;

            DrawnPoints.Add(Vector3.TransformCoordinate(ptInWorld,FromWorldTransform));
            DrawnPoints.Add(DrawnPoints.First());
        }
        #endregion

        #region Pixel by Pixel Freehand

        /// <summary>
        /// Builds a raw freehand by dragging: every step before End appends the current point,
        /// pulled to the nearest EdgeMap edge pixel when one lies in the search window, and the
        /// Start step also appends the previous position. End appends the last point, finishes the
        /// model and fits a spline whatever ShouldSmoothCurve says.
        /// </summary>
        public override void OnDragCreate(MouseDrawingArgs e)
        {
            // "Down-Drag" event creates spline points and follows the mouse movement,
            // "MouseUp" triggers the end of the spline and makes "ModelFinished" = true;
            if (e.DragOp != DragOp.End)
            {
                PrevPt = e.ScreenCurrent;
                Point prevPt = FindClosestEdgePoint(e);
                // Point.Empty means no EdgeMap or no edge pixel in the window, and the original
                // arguments are kept; otherwise they are rebuilt with the snapped pixel as both
                // last and current point.
                if (prevPt != Point.Empty)
                {
                    var prevPtInWorld = MouseToWorld(new Vector2(prevPt.X, prevPt.Y),
                                                     e.DrawingContainer);
                    e = new MouseDrawingArgs(prevPtInWorld, prevPtInWorld, prevPt, prevPt, e.Button, e.DrawingContainer);
                    PrevPt = prevPt;
                }
                if (e.DragOp == DragOp.Start)
                {
                    // First point is part of the mesh.
                    DrawnPoints.Add(Vector3.TransformCoordinate(e.WorldLast, FromWorldTransform));
                }

                // Every non-End step adds one model-space point, so point density follows the
                // mouse event rate.
                DrawnPoints.Add(Vector3.TransformCoordinate(e.WorldCurrent, FromWorldTransform));
            }
            else if (e.DragOp == DragOp.End) // Close Spline
            {
                DrawnPoints.Add(Vector3.TransformCoordinate(e.WorldCurrent, FromWorldTransform));
                ModelFinished = true;
                // Unlike the click path, the drag path always fits a spline when it ends.
                ApproximateDrawnPointWithSpline(e.DrawingContainer);
            }
            ChangeSignal.Fire(e.DrawingContainer, true);
        }

        /// <summary>
        /// Draws the live preview while the outline is open: the path from the current seed to the
        /// mouse pixel is appended after the fixed points. When the search has not reached the
        /// mouse pixel yet, the last preview in _prevPts is reused, so the preview keeps its last
        /// shape until the search catches up.
        /// </summary>
        public override void OnMouseMove(MouseDrawingArgs args)
        {
            if (!ModelFinished && _seedSet)
            {
                var pathPts = _edgeSnapper.FindShortestPath(args.ScreenCurrent);

                if(pathPts == null)
                {
                    if (_prevPts == null)
                        return;
                    // A copy of the last path is taken; it is drawn from the seed of the search
                    // that produced it.
                    pathPts = new List<Point>(_prevPts);
                }
                else
                    _prevPts = pathPts;

                if (pathPts == null || pathPts.Count() == 0)
                    return;

                // Only every fourth path pixel is kept, the 4th, 8th and so on: a 10-pixel path
                // gives two preview points, at positions 4 and 8.
                var counter = 0;
                var worldPts = new List<Vector3>();

                foreach (var point in pathPts)
                {
                    counter++;
                    if (counter % 4 == 0)
                    {
                        worldPts.Add(Vector3.TransformCoordinate(
                            MouseToWorld(new Vector2(point.X, point.Y), args.DrawingContainer),
                            FromWorldTransform));
                    }
                }

                // Rebuilt on every move from _fixedPts, so earlier previews do not accumulate.
                DrawnPoints.Clear();
                DrawnPoints.AddRange(_fixedPts);
                DrawnPoints.AddRange(worldPts);

                ChangeSignal.Fire(args.DrawingContainer, true, DrawStage, DrawType);
            }
        }

        /// <summary>
        /// While the outline is open the model claims every mouse position, so clicks anywhere keep
        /// going to it, and the cursor is put back to the click cursor; once finished, hit testing
        /// falls to the base class.
        /// </summary>
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            // Incomplete freehand will not have a wide intersect area.
            if (!ModelFinished)
            {
                if (Cursor != LeftClickCursor)
                    Cursor = LeftClickCursor;

                return true;
            }

            return base.DoesIntersect(mousePoint, container);
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            //can only draw freehand in axial container
            //prevents drawing handles in non-axial mpr containers if model is being edited
            //in the axial view, when model visibility has changed
            if (!ModelFinished && (container.FixedView & FixedView.GroupMprAny) == 0)
                return false;

            // An open outline is hidden in containers without an MPR group bit; a finished one
            // follows the base rule.
            return base.IsVisibleInContainer(container);
        }

        /// <summary>
        /// The extra items exist only while the outline is open: one ends creation by setting
        /// ModelFinished without closing or fitting the outline, and the parameter dialog is
        /// offered only once a snapper exists.
        /// </summary>
        public override void AddToolStripItems(System.Windows.Forms.ToolStripItemCollection menu, IDrawingContainer container)
        {
            base.AddToolStripItems(menu, container);
            if (!ModelFinished)
            {
                var item1 = new System.Windows.Forms.ToolStripMenuItem(Strings.StopFreehand);
                item1.Click += (a, b) =>
                                   {
                                       ModelFinished = true;
                                   };
                menu.Add(item1);

                if (_edgeSnapper != null)
                {
                    menu.Add(item1 = new System.Windows.Forms.ToolStripMenuItem(Strings.ChangeSnapEdgeParameters));
                    item1.Click += (a, b) =>
                                       {
                                           ShowParametersDialog(container);
                                       };
                }
            }
        }

        /// <summary>
        /// Opens a settings dialog bound to the shared Settings object and docks it to the
        /// container. Because the snapper holds the same object, changes show up on its next reads,
        /// not in link costs already built.
        /// </summary>
        public void ShowParametersDialog(IDrawingContainer container)
        {
            var dialog = new SettingsDialog(new Dictionary<SettingsBase, string> { { Settings, "Snap-edge Algorithm Parameters" } });
            dialog.DialogApply += (a, b) =>
                                      {
                                      };
            container.TrackDialog(dialog, DialogPositioning.DockControl);
            dialog.Show();
        }

        #endregion

        #region IntelligentFreehand

        #region Member Variables

        /// <summary>
        /// Model-space points of every confirmed segment; created in InitSnapEdge only for a
        /// DrawingContainer3D.
        /// </summary>
        private List<Vector3> _fixedPts;
        /// <summary>
        /// Last non-null preview path, reused by OnMouseMove while the search is behind the mouse.
        /// </summary>
        private IEnumerable<Point> _prevPts;
        /// <summary>
        /// Set on the first click; Draw and OnMouseMove act only once it is set.
        /// </summary>
        private bool _seedSet;
        /// <summary>
        /// First click in screen pixels; _seedWorld below is the same point in model space.
        /// </summary>
        private Point _seedStart;
        private Vector3 _seedWorld;

        /// <summary>
        /// _initTask builds the cost maps; _lastTask is the latest seeded search, waited on when a
        /// click lands on a pixel it has not finalized.
        /// </summary>
        private Task _initTask;
        private Task _lastTask;
        #endregion

        /// <summary>
        /// Prepares the seed marker texture and, for a DrawingContainer3D, captures the rendered
        /// image as 8-bit grayscale and starts the cost-map build on a worker task. It returns
        /// before that task finishes; callers wait on _initTask under _snapLocker. For other
        /// containers only the marker is prepared and _edgeSnapper is left as it was.
        /// </summary>
        public void InitSnapEdge(IDrawingContainer drawContainer)
        {
            _markerImage = Resources.Bitmaps.GetBitmap("circle-2424.png");

            // The texture matches the bitmap size and is filled through a write lock that
            // UnlockAll releases.
            _markerImgTexture = GraphicsProvider.CreateSingleTexture2D(new PixelRegion(_markerImage.Width, _markerImage.Height, PixelType.RGB),1);
            PixelStream.FromBitmap(_markerImage).Fill(_markerImgTexture.LockForWriting());
            _markerImgTexture.UnlockAll();
            TrackDisposable(_markerImgTexture);
            TrackDisposable(_markerImage);

            var drawContainer3D = drawContainer as DrawingContainer3D;
            if (drawContainer3D != null)
            {
                // The container's image is rendered at its own width and height, so the cost maps
                // are in screen pixels; this is why clicks and mouse positions index them
                // directly.
                var imgBuf = drawContainer3D.RenderToByte(DrawType.Image);

                var singleChannelBuf = ImageProcessingHelper.ConvertARGBTo8Bit(imgBuf, drawContainer3D.Width, drawContainer3D.Height);

                _fixedPts = new List<Vector3>();


                var sw = new Stopwatch();
                // Run Snap Edge initialization on a separate thread.
                if (singleChannelBuf != null && singleChannelBuf.Length > 0)
                {
                    lock (_snapLocker)
                    {
                        // ImgParams describe the buffer just converted: unsigned 8-bit grayscale
                        // at container size.
                        _edgeSnapper = new EdgeSnapper();
                        _edgeSnapper.ImgParams = new ImageProcessingHelper.ImageParams
                        {
                            Height = drawContainer3D.Height,
                            Width = drawContainer3D.Width,
                            IsColorImage = false,
                            Signed = false,
                            Bpp = 8
                        };
                        // Shares the model's Settings object instead of the snapper's own default.
                        _edgeSnapper.Settings = Settings;
                        _initTask =
                            Task.Factory.StartNew(
                                () =>
                                    {
                                        sw.Start();
                                        _edgeSnapper.RunImageProcessing(singleChannelBuf);
                                        if (sw.IsRunning)
                                            sw.Stop();


                                        DebugMessage("---------- Snap Edge Initialization Completed ----------");
                                        DebugMessage("=============== Initial Snap Edge Timing: " +
                                                     (sw.ElapsedMilliseconds/1000f) + " seconds ==============");
                                    });

                        // With NotOnRanToCompletion and NotOnCanceled the continuation runs only
                        // when the build task faults, and then finishes and removes the model;
                        // ExecuteSynchronously runs it on the thread completing the task.
                        _initTask.ContinueWith(
                            antTask =>
                            {
                                if (sw.IsRunning)
                                    sw.Stop();
                                if (antTask.Exception != null)
                                {
                                    ModelFinished = true;
                                    RemoveFromParent();
                                    DebugMessage("ContinueWith Timestamp: " + DateTime.Now.TimeOfDay.TotalSeconds);
                                    DebugMessage(antTask.Exception.ToString());
                                }
                            },TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);

                    }
                }
            }
        }

        private static bool _debugMessage = true;

        private void DebugMessage(string msg)
        {
            if (_debugMessage)
                { }
        }


        #region OBSOLOTE
        /// <summary>
        /// Stores the given container in _edgeContainer.
        /// </summary>
        private void FindEdges(IDrawingContainer container)
        {
            _edgeContainer = container;

            var drawContainer3D = container as DrawingContainer3D;
            if (drawContainer3D != null)
            {
                if (EdgeMap == null)
                    return;
            }
        }

        /// <summary>
        /// Scans a square 2*RadiusMax wide whose top left is RadiusMax pixels up and left of the
        /// mouse, so with 15 it covers offsets -15 to +14, and returns the edge pixel at the
        /// smallest squared distance. A strict comparison keeps the first pixel found at a given
        /// distance. Point.Empty comes back when EdgeMap is null or no pixel qualifies.
        /// </summary>
        private Point FindClosestEdgePoint(MouseDrawingArgs e)
        {
            if (EdgeMap == null)
                return Point.Empty;

            Point closestPoint = System.Drawing.Point.Empty;
            float minDist = float.MaxValue;
            for (int iy = 0; iy < RadiusMax * 2; iy++)
            {
                for (int ix = 0; ix < RadiusMax * 2; ix++)
                {
                    int xPos = e.ScreenCurrent.X - RadiusMax + ix;
                    int yPos = e.ScreenCurrent.Y - RadiusMax + iy;
                    if (GetEdgeColor(xPos, yPos) != 0)
                    {
                        var xDiff = (e.ScreenCurrent.X - xPos);
                        var yDiff = (e.ScreenCurrent.Y - yPos);
                        var dist = xDiff * xDiff + yDiff * yDiff;
                        if (dist < minDist)
                        {
                            minDist = dist;
                            closestPoint = new Point(xPos, yPos);
                        }
                    }
                }
            }

            return closestPoint;
        }

        /// <summary>
        /// Any colour other than fully transparent black has a non-zero ARGB value and counts as an
        /// edge.
        /// </summary>
        private int GetEdgeColor(int x, int y)
        {
            return EdgeMap.GetPixel(x, y).ToArgb();
        }

        private List<Vector3> FindBestConnectingPoints(Vector3 start, Vector3 end)
        {
            return null;
        }
        #endregion
        #endregion
        
        #endregion

        #region IntelligentFreehand Helper Classes

        /// <summary>
        /// Encodes an offset as xOffset*10 + yOffset, the scheme the Direction values use: (-1,1)
        /// gives -9, DownLeft. (0,0) gives 0, which matches no member and makes
        /// NeighborCost.GetCost throw.
        /// </summary>
        private static Direction ConvertOffsetToDirection(int xOffset, int yOffset)
        {
            try
            {
                return (Direction)(xOffset * 10 + yOffset);
            }
            catch
            {
                throw new InvalidCastException("Invalid offset");
            }
        }

        /// <summary>
        /// Each value is x*10 + y with y growing downward, giving all eight neighbours distinct
        /// codes: Right 10, DownRight 11, Down 1, DownLeft -9, Left -10, UpLeft -11, Up -1, UpRight
        /// 9.
        /// </summary>
        enum Direction
        {
            Right = 1 * 10 + 0,
            DownRight = 1 * 10 + 1,
            Down = 0 * 10 + 1,
            DownLeft = -1 * 10 + 1,
            Left = -1 * 10 + 0,
            UpLeft = -1 * 10 + -1,
            Up = 0 * 10 + -1,
            UpRight = 1 * 10 + -1,
        }

        /// <summary>
        /// Holds one float per neighbour of a pixel, laid out as the 3 by 3 neighbourhood in row
        /// order without its centre: 0 up-left, 1 up, 2 up-right, 3 left, 4 right, 5 down-left, 6
        /// down, 7 down-right. The switches map directions to slots because the codes include
        /// negatives and cannot index the array.
        /// </summary>
        class NeighborCost
        {
            private float[] NeighborsDirectionCost = new float[8];

            /// <summary>
            /// A direction with no matching case changes no slot.
            /// </summary>
            public void SetCost(Direction dir, float cost)
            {
                switch (dir)
                {
                    case Direction.Right:
                        NeighborsDirectionCost[4] = cost;
                        break;
                    case Direction.DownRight:
                        NeighborsDirectionCost[7] = cost;
                        break;
                    case Direction.Down:
                        NeighborsDirectionCost[6] = cost;
                        break;
                    case Direction.DownLeft:
                        NeighborsDirectionCost[5] = cost;
                        break;
                    case Direction.Left:
                        NeighborsDirectionCost[3] = cost;
                        break;
                    case Direction.UpLeft:
                        NeighborsDirectionCost[0] = cost;
                        break;
                    case Direction.Up:
                        NeighborsDirectionCost[1] = cost;
                        break;
                    case Direction.UpRight:
                        NeighborsDirectionCost[2] = cost;
                        break;
                }
            }

            /// <summary>
            /// Uses the same x*10 + y code, so offset (1,1) lands in slot 7.
            /// </summary>
            public void SetCost(int xOffset, int yOffset, float cost)
            {
                var dir = (Direction) (xOffset*10 + yOffset);
                SetCost(dir, cost);
            }

            /// <summary>
            /// Unlike SetCost, an unknown direction throws InvalidOperationException; slots never
            /// set read as 0.
            /// </summary>
            public float GetCost(Direction dir)
            {
                switch (dir)
                {
                    case Direction.Right:
                        return NeighborsDirectionCost[4];
                    case Direction.DownRight:
                        return NeighborsDirectionCost[7];
                    case Direction.Down:
                        return NeighborsDirectionCost[6];
                    case Direction.DownLeft:
                        return NeighborsDirectionCost[5];
                    case Direction.Left:
                        return NeighborsDirectionCost[3];
                    case Direction.UpLeft:
                        return NeighborsDirectionCost[0];
                    case Direction.Up:
                        return NeighborsDirectionCost[1];
                    case Direction.UpRight:
                        return NeighborsDirectionCost[2];
                }

                throw new InvalidOperationException();
            }

            public float GetCost(int xOffset, int yOffset)
            {
                var dir = (Direction)(xOffset * 10 + yOffset);
                return GetCost(dir);
            }
        }

       

        /// <summary>
        /// Precomputes a gradient-direction cost for each neighbouring pixel pair once: every pixel
        /// stores costs only toward its right, down-right, down and down-left neighbours, and
        /// lookups toward the other four directions read the neighbour's stored cost in the
        /// opposite direction.
        /// </summary>
        class DirectionCost
        {
            private int _w;
            private int _h;
            private NeighborCost[] _dirCostBuf;

            /// <summary>
            /// gradientAngles must hold Width*Height angles in row order; the whole matrix is built
            /// in the constructor.
            /// </summary>
            public DirectionCost(float[] gradientAngles, ImageProcessingHelper.ImageParams imgParams)
            {
                _w = imgParams.Width;
                _h = imgParams.Height;
                _dirCostBuf = new NeighborCost[_w * _h];

                ComputeDirectionCostMatrix(gradientAngles,imgParams);
            }

            private void ComputeDirectionCostMatrix(float[] gradientAngles,ImageProcessingHelper.ImageParams imgParams)
            {
                // These four offsets suffice because the other four directions of each pair are
                // reached from the neighbouring pixel; neighbours outside the image leave their
                // slot at 0.
                var neighborOffsets = new Point[]
                                          {
                                              new Point(1, 0), new Point(1, 1),  new Point(0, 1),  new Point(-1, 1)
                                          };

                for (int y = 0; y < _h; y++)
                {
                    for (int x = 0; x < _w; x++)
                    {
                        var current = y * _w + x;
                        _dirCostBuf[current] = new NeighborCost();

                        foreach (var neighbor in neighborOffsets)
                        {
                            var xNeighbor = x + neighbor.X;
                            var yNeighbor = y + neighbor.Y;

                            // If neighbor is in bound.
                            if (xNeighbor >= 0 && xNeighbor < _w && yNeighbor >= 0 && yNeighbor < _h)
                            {
                                var directionCost = ComputeDirectionCost(gradientAngles, 
                                                                         new Point(x, y), new Point(xNeighbor, yNeighbor),imgParams);
               
                                _dirCostBuf[current].SetCost(neighbor.X, neighbor.Y, directionCost);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Returns float.MaxValue for a neighbour outside the image. A backward step reads the
            /// forward cost stored at the neighbour: from (5,5) to the left, the cost is the Right
            /// slot of (4,5), computed for the pair (4,5),(5,5).
            /// </summary>
            public float GetDirectionCostToNeighbor(int x, int y, int xOffset, int yOffset)
            {
                var currentNode = y * _w + x;

                var xNeighbor = x + xOffset;
                var yNeighbor = y + yOffset;

                // If neighbor is in bound.
                if (xNeighbor >= 0 && xNeighbor < _w && yNeighbor >= 0 && yNeighbor < _h)
                {
                    var neighborIndex = yNeighbor * _w + xNeighbor;

                    // Offset (0,0) matches none of the cases and falls to the default branch,
                    // where GetCost throws.
                    var dir = ConvertOffsetToDirection(xOffset, yOffset);

                    float dirCost = float.MaxValue;
                    switch (dir)
                    {
                        case Direction.Left:
                            dirCost = _dirCostBuf[neighborIndex].GetCost(Direction.Right);
                            break;
                        case Direction.UpLeft:
                            dirCost = _dirCostBuf[neighborIndex].GetCost(Direction.DownRight);
                            break;
                        case Direction.Up:
                            dirCost = _dirCostBuf[neighborIndex].GetCost(Direction.Down);
                            break;
                        case Direction.UpRight:
                            dirCost = _dirCostBuf[neighborIndex].GetCost(Direction.DownLeft);
                            break;
                        default:
                            dirCost = _dirCostBuf[currentNode].GetCost(dir);
                            break;
                    }

                    return dirCost;
                }
                return float.MaxValue;
            }
            

            /// <summary>
            /// Turns both gradient angles into edge directions by adding a quarter turn (negative
            /// results moved up by half a turn), folds the link direction into 0..π, and sums the
            /// two differences divided by π. With both gradients at angle 0 the edge directions are
            /// π/2: a vertical link (0,1) has direction π/2 and costs 0, while a horizontal link
            /// (1,0) has direction 0 and costs (π/2 + π/2)/π = 1.
            /// </summary>
            private static float ComputeDirectionCost(float[] gradientAngles,Point ptA, Point ptB,ImageProcessingHelper.ImageParams imgParams)
            {
                // Compute direction cost between current and its neighbor. Link (p, q) esn't increase much if 
                // q is in the same gradient direction as p
                var latGradientDir_A = gradientAngles[ptA.Y * imgParams.Width + ptA.X];
                var latGradientDir_B = gradientAngles[ptB.Y * imgParams.Width + ptB.X];

                latGradientDir_A += (float)Math.PI / 2;
                latGradientDir_B += (float)Math.PI / 2;
                latGradientDir_A = latGradientDir_A < 0 ? latGradientDir_A + (float)Math.PI : latGradientDir_A;
                latGradientDir_B = latGradientDir_B < 0 ? latGradientDir_B + (float)Math.PI : latGradientDir_B;

                var directionAB = new Point(ptB.X - ptA.X, ptB.Y - ptA.Y);
                var prevCurrDir = (float)Math.Atan2(directionAB.Y, directionAB.X);
                prevCurrDir = prevCurrDir < 0 ? prevCurrDir + (float)Math.PI : prevCurrDir;

                return (Math.Abs(latGradientDir_A - prevCurrDir) + Math.Abs(latGradientDir_B - prevCurrDir)) / (float)Math.PI;
            }
        }

        /// <summary>
        /// Orders heap entries by Weight alone; Data takes no part in comparisons.
        /// </summary>
        struct PriorityItem<TPriority, TValue> : IComparable<PriorityItem<TPriority, TValue>>
            where TPriority : IComparable<TPriority>
        {
            public TPriority Weight;
            public TValue Data;

            public PriorityItem(TPriority weight, TValue data)
            {
                Weight = weight;
                Data = data;
            }

            public int CompareTo(PriorityItem<TPriority, TValue> other)
            {
                return Weight.CompareTo(other.Weight);
            }
        }

        partial class PriorityQueueHeap<TPriority, TValue> where TPriority : IComparable<TPriority>
        {
            /// <summary>
            /// Binary min-heap in a list: the children of index i sit at 2i+1 and 2i+2, its parent
            /// at (i-1)/2, and no parent weighs more than its children, so the lightest item stays
            /// at index 0.
            /// </summary>
            private List<PriorityItem<TPriority, TValue>> _innerList = new List<PriorityItem<TPriority, TValue>>();

            public PriorityQueueHeap()
            {
            }

            public PriorityQueueHeap(int capacity)
            {
                this._innerList.Capacity = capacity;
            }
            
            protected void SwitchElements(int i, int j)
            {
                var h = this._innerList[i];
                this._innerList[i] = this._innerList[j];
                this._innerList[j] = h;
            }

            public int Count
            {
                get
                {
                    return this._innerList.Count;
                }
            }

            /// <summary>
            /// Appends at the end and swaps upward while the new weight is strictly lighter than
            /// its parent; an equal weight stops the climb. Example: weights [1,4,3] plus 2 at
            /// index 3 compare with index 1 (weight 4) and swap, then with index 0 (weight 1) and
            /// stop.
            /// </summary>
            public void Enqueue(TPriority weight, TValue data)
            {
                // enqueue as in binary heap
                int childIndex = this._innerList.Count;
                this._innerList.Add(new PriorityItem<TPriority, TValue>(weight, data));
                while (childIndex > 0) // is not root (resp. we didn't reached the root yet)
                {
                    int parentIndex = (childIndex - 1)/2;
                    if (weight.CompareTo(this._innerList[parentIndex].Weight)
                        >= 0) // child weight is higher than parent weight
                        break;
                    SwitchElements(childIndex, parentIndex);
                    childIndex = parentIndex;
                }
            }

            /// <summary>
            /// Takes the lightest item off the heap and returns its data.
            /// </summary>
            public TValue Dequeue()
            {
                // The last item is moved to the root before removal, so a one-item heap ends empty
                // and the loop stops at once; an empty heap throws on the first index.
                var result = this._innerList[0].Data;
                int last = this._innerList.Count - 1;
                this._innerList[0] = this._innerList[last];
                this._innerList.RemoveAt(last);
                int parentIndex = 0;
                while (true)
                {
                    // The item at parentIndex sinks to the lighter child until both are heavier.
                    int smallest = parentIndex;
                    // Children at or past Count are skipped, so a leaf ends the loop.
                    int left = 2 * parentIndex + 1, right = left + 1;
                    if (left < this._innerList.Count && this._innerList[left].CompareTo(this._innerList[smallest]) < 0)
                        smallest = left;
                    if (right < this._innerList.Count && this._innerList[right].CompareTo(this._innerList[smallest]) < 0)
                        smallest = right;
                    if (smallest == parentIndex)
                        break;
                    SwitchElements(parentIndex, smallest);
                    parentIndex = smallest;
                }
                return result;
            }

        }

        /// <summary>
        /// Owns the per-pixel cost maps for one rendered image and the LinkCost search built on
        /// them. RunImageProcessing must finish before SetSeed, FindShortestPath or the other path
        /// methods, which all go through LinkCostMap.
        /// </summary>
        public class EdgeSnapper
        {
            /// <summary>
            /// One byte per pixel, 0 for the strongest gradient and 255 for none; used for seed
            /// snapping, link costs and training.
            /// </summary>
            private byte[] _gradientMagCost;

            private LinkCost LinkCostMap;

            public ImageProcessingHelper.ImageParams ImgParams;
            public SnapEdgeSettings Settings;
            /// <summary>
            /// Last confirmed segment, set by the model after each click that yields a path;
            /// SetSeed trains on it when it has more than two points.
            /// </summary>
            public IEnumerable<Point> PreviousPts;

            public EdgeSnapper()
            {
                Settings = new SnapEdgeSettings();
            }

            /// <summary>
            /// Runs the zero-crossing filter and the gradient chain in parallel, since neither
            /// reads the other's buffers, then combines both into LinkCostMap. The direction matrix
            /// is built in a continuation that runs only if the gradient task completed; otherwise
            /// the continuation is cancelled, WaitAll throws, the exception is caught here and
            /// LinkCostMap stays null.
            /// </summary>
            public void RunImageProcessing(byte[] singleChannelBuf)
            {
                var zeroCrossBuffer = new byte[singleChannelBuf.Length];
                var gradientAngles = new float[singleChannelBuf.Length];
                _gradientMagCost = new byte[singleChannelBuf.Length];
                DirectionCost dirCostMap = null;

                var allTasks = new Task[2];
                allTasks[0] = Task.Factory.StartNew(
                                () => ApplyDifferenceOfGaussianFilter(singleChannelBuf, zeroCrossBuffer, ImgParams));

                allTasks[1] =
                    Task.Factory.StartNew(
                        () => FindGradientMagCost(singleChannelBuf, _gradientMagCost, gradientAngles, ImgParams)).
                        ContinueWith(
                            ant =>
                            {
                                dirCostMap = new DirectionCost(gradientAngles,ImgParams);
                                return dirCostMap;
                            }, TaskContinuationOptions.OnlyOnRanToCompletion);
                try
                {
                    // dirCostMap and zeroCrossBuffer are read only after both tasks have ended.
                    Task.WaitAll(allTasks);
                    LinkCostMap = new LinkCost(ImgParams)
                                      {
                                          Settings = Settings
                                      };
                    LinkCostMap.ComputeLinkCost(zeroCrossBuffer, dirCostMap, _gradientMagCost);
                }
                catch
                {
                }
            }

            /// <summary>
            /// Same render-and-convert step InitSnapEdge uses, for any DrawingContainer3D.
            /// </summary>
            public byte[] GetImageData(DrawingContainer3D c3d)
            {
                return ImageProcessingHelper.ConvertARGBTo8Bit(c3d.RenderToByte(DrawType.Image), c3d.Width, c3d.Height);
            }

            /// <summary>
            /// Blurs with a 15-tap Gaussian of sigma 9, applies a 3 by 3 Laplacian with signed
            /// output, then reinterprets the bytes as sbyte so negative responses keep their sign
            /// for FindZeroCrossing. The byte[] to sbyte[] cast through Array works because the
            /// runtime lets same-size integer arrays be viewed as each other.
            /// </summary>
            private void ApplyLaplacianOfGaussianFilter(byte[] srcBuffer, byte[] zeroCrossBuffer, ImageProcessingHelper.ImageParams imgParams)
            {
                var gaussianSigmaLaplacian = 9f;
                var gaussKernelSizeLaplacian = 15;

                var tempBuf = new byte[srcBuffer.Length];
                var LoGBuf = new byte[srcBuffer.Length];
                
                var gaussKernel = ImageProcessingHelper.CreateGaussian1DKernel(gaussianSigmaLaplacian, gaussKernelSizeLaplacian);
                ImageProcessingHelper.ApplySeparableKernel(srcBuffer, tempBuf, gaussKernel, gaussKernel, null, imgParams);

                var laplacianKernel = new[]
                                          {
                                              new[] {1f, 1, 1},
                                              new[] {1f, -8, 1},
                                              new[] {1f, 1, 1}
                                          };

                var laplacianKernelOffset = 1;

                // The result has to be signed because some edges are represented by negative pixel values.
                imgParams.Signed = true;
                ImageProcessingHelper.ApplyKernel(tempBuf, LoGBuf, laplacianKernel, laplacianKernelOffset, imgParams);
                imgParams.Signed = false;
                var LoGBufSigned = (sbyte[])(Array)LoGBuf;
                FindZeroCrossing(LoGBufSigned, zeroCrossBuffer, imgParams.Width, imgParams.Height);
            }

            /// <summary>
            /// Subtracts a sigma-3 blur from a sigma-1 blur, both 17 taps, into shorts so the
            /// difference keeps its sign, then marks zero crossings. Example: blurred values 120
            /// (sigma 1) and 130 (sigma 3) give -10.
            /// </summary>
            private void ApplyDifferenceOfGaussianFilter(byte[] srcBuffer, byte[] zeroCrossBuffer, ImageProcessingHelper.ImageParams imgParams)
            {
                var gaussianSigma = 3f;
                var gaussianKernelSize = 17;

                var gaussKernelSigma1 = ImageProcessingHelper.CreateGaussian1DKernel(gaussianSigma, gaussianKernelSize);
                var gaussedBufSigma1 = new byte[srcBuffer.Length];
                ImageProcessingHelper.ApplySeparableKernel(srcBuffer, gaussedBufSigma1, gaussKernelSigma1, gaussKernelSigma1, null, imgParams);

                var gaussianSigma2 = 1f;
                var gaussKernelSigma2 = ImageProcessingHelper.CreateGaussian1DKernel(gaussianSigma2, gaussianKernelSize);
                var gaussedBufSigma2 = new byte[srcBuffer.Length];
                ImageProcessingHelper.ApplySeparableKernel(srcBuffer, gaussedBufSigma2, gaussKernelSigma2, gaussKernelSigma2, null, imgParams);

                var DoGbuf = new short[srcBuffer.Length];
                for (int i = 0; i < srcBuffer.Length; i++)
                {
                    DoGbuf[i] = (short)(gaussedBufSigma2[i] - gaussedBufSigma1[i]);
                }

                FindZeroCrossing(DoGbuf, zeroCrossBuffer, imgParams.Width, imgParams.Height);
            }

            /// <summary>
            /// Writes 0 where the signed response changes sign and 255 elsewhere. Each non-zero
            /// pixel checks its 3 by 3 neighbourhood; of an opposite-signed pair, the one nearer
            /// zero is marked 0, so current 3 against neighbour -7 marks the current pixel and ends
            /// its search. If the neighbour is nearer zero it is marked and the search goes on, and
            /// a pixel never found nearer zero gets 255. Pixels equal to 0 are never written.
            /// </summary>
            private void FindZeroCrossing(sbyte[] srcBuffer, byte[] resultBuffer,int width, int height)
            {
                var zeroCrossingOffsets = new[] { -1, 0, 1 };
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var index = y * width + x;

                        var currValue = srcBuffer[index];
                        if (currValue != 0)
                        {
                            var hasZeroCrossedBeenFound = false;
                            for (int j = 0; j < zeroCrossingOffsets.Length && !hasZeroCrossedBeenFound; j++)
                            {
                                var yOffset = y + zeroCrossingOffsets[j];
                                if (yOffset >= 0 && yOffset < height) // If the neighbor is within bounds
                                {
                                    for (int i = 0; i < zeroCrossingOffsets.Length && !hasZeroCrossedBeenFound; i++)
                                    {
                                        var xOffset = x + zeroCrossingOffsets[i];
                                        if (xOffset >= 0 && xOffset < width)
                                        {
                                            var comparePixel = srcBuffer[yOffset * width + xOffset];

                                            if (currValue * comparePixel < 0)
                                            {
                                                if (Math.Abs(currValue) < Math.Abs(comparePixel))
                                                {
                                                    resultBuffer[index] = 0; // Black the current.
                                                    hasZeroCrossedBeenFound = true;
                                                }
                                                else
                                                    resultBuffer[yOffset * width + xOffset] = 0; // Black the comparePixel
                                            }
                                        }
                                    }
                                }
                            }

                            // If no edge has been found for this pixel, mark it with max value to denote no edge.
                            if (!hasZeroCrossedBeenFound)
                                resultBuffer[index] = 255;
                        }
                    }
                }
            }

            /// <summary>
            /// Same rule as the sbyte overload, for the short-valued DoG output. zeroCrossBuffer
            /// starts all 0, so pixels whose difference is exactly 0 stay 0 and count as crossings
            /// in the link costs.
            /// </summary>
            private void FindZeroCrossing(short[] srcBuffer, byte[] resultBuffer, int width, int height)
            {
                var zeroCrossingOffsets = new[] { -1, 0, 1 };
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var index = y * width + x;

                        var currValue = srcBuffer[index];
                        if (currValue != 0)
                        {
                            var hasZeroCrossedBeenFound = false;
                            for (int j = 0; j < zeroCrossingOffsets.Length && !hasZeroCrossedBeenFound; j++)
                            {
                                var yOffset = y + zeroCrossingOffsets[j];
                                if (yOffset >= 0 && yOffset < height) // If the neighbor is within bounds
                                {
                                    for (int i = 0; i < zeroCrossingOffsets.Length && !hasZeroCrossedBeenFound; i++)
                                    {
                                        var xOffset = x + zeroCrossingOffsets[i];
                                        if (xOffset >= 0 && xOffset < width)
                                        {
                                            var comparePixel = srcBuffer[yOffset * width + xOffset];

                                            if (currValue * comparePixel < 0)
                                            {
                                                if (Math.Abs(currValue) < Math.Abs(comparePixel))
                                                {
                                                    resultBuffer[index] = 0; // Black the current.
                                                    hasZeroCrossedBeenFound = true;
                                                }
                                                else
                                                    resultBuffer[yOffset * width + xOffset] = 0; // Black the comparePixel
                                            }
                                        }
                                    }
                                }
                            }

                            // If no edge has been found for this pixel, mark it with max value to denote no edge.
                            if (!hasZeroCrossedBeenFound)
                                resultBuffer[index] = 255;
                        }
                    }
                }
            }

            /// <summary>
            /// Turns gradient magnitude into a cost that falls as the edge gets stronger: cost =
            /// 255*(1 - magnitude/max). With max 200, a magnitude of 50 costs 255*0.75 = 191 after
            /// truncation, and the strongest pixel costs 0. Gradient angles are filled along the
            /// way for DirectionCost.
            /// </summary>
            private void FindGradientMagCost(byte[] srcBuffer, byte[] gradientMagCostBuf, float[] gradientAngles, ImageProcessingHelper.ImageParams imgParams)
            {
                var gradientMagBuf = new byte[srcBuffer.Length];

                ApplySobelOperator(srcBuffer, gradientMagBuf, gradientAngles, imgParams);

                // Without a gaussian filter.
                byte max = 0;
                for (int i = 0; i < gradientMagBuf.Length; i++)
                {
                    if (max < gradientMagBuf[i]) max = gradientMagBuf[i];
                }

                for (int i = 0; i < gradientMagBuf.Length; i++)
                {
                    gradientMagCostBuf[i] = (byte)(255f * (1 - ((float)gradientMagBuf[i] / (float)max)));
                }
            }

            /// <summary>
            /// Builds both Sobel responses from separable passes, one pairing the difference kernel
            /// with the 1-2-1 smoothing kernel and the other swapping them, then takes per pixel
            /// the magnitude sqrt(gx²+gy²) and the angle atan2(gy, gx). Because the responses are
            /// bytes, both are non-negative and every angle lies between 0 and π/2.
            /// </summary>
            private void ApplySobelOperator(byte[] srcBuffer, byte[] gradientMagBuf,float[] gradientAngles, ImageProcessingHelper.ImageParams imgParams)
            {
                float[] g = { 1, 2, 1 };
                float[] diff = { -1, 0, 1 };

                var gradX = new byte[srcBuffer.Length];
                var gradY = new byte[srcBuffer.Length];

                ImageProcessingHelper.ApplySeparableKernel(srcBuffer, gradX, diff, g,null,imgParams);
                ImageProcessingHelper.ApplySeparableKernel(srcBuffer, gradY, g, diff,null,imgParams);

                for (int y = 0; y < imgParams.Height; y++)
                {
                    for (int x = 0; x < imgParams.Width; x++)
                    {
                        var index = y * imgParams.Width + x;
                        gradientMagBuf[index] = (byte)Math.Sqrt(gradX[index] * gradX[index] + gradY[index] * gradY[index]);
                        gradientAngles[index] = (float)Math.Atan2(gradY[index], gradX[index]);
                    }
                }
            }

            /// <summary>
            /// Searches from click-r up to, but not including, click+r on both axes, clipped to the
            /// image, for the lowest gradient cost; with r 5 that is 10 by 10 pixels. Ties keep the
            /// first pixel in row order, and a window wholly outside the image returns Point.Empty.
            /// Throws until RunImageProcessing has built LinkCostMap.
            /// </summary>
            public Point FindMinGradMagPixelNear(int clickX, int clickY)
            {
                if (LinkCostMap == null)
                    throw new InvalidOperationException("Need to compute cost map first");

                var repositionRadius = Settings.RepositionRadius;

                var minPoint = Point.Empty;
                var minGradMagCost = float.MaxValue;
                float currGradMagCost;

                // How this works : Only checks the surrounding pixel of a given mouse position (clickX, clickY)
                // Searches for the minimum gradient cost within a given radius. 

                int loopStartX = Math.Max(0, clickX - repositionRadius);
                int loopEndWidth = Math.Min(ImgParams.Width, clickX + repositionRadius);
                int loopStartY = Math.Max(0, clickY - repositionRadius);
                int loopEndHeight = Math.Min(ImgParams.Height, clickY + repositionRadius);

                for (int y = loopStartY; y < loopEndHeight; y++)
                {
                    for (int x = loopStartX; x < loopEndWidth; x++)
                    {
                        currGradMagCost = (float)_gradientMagCost[y * ImgParams.Width + x];

                        if (minGradMagCost > currGradMagCost)
                        {
                            minGradMagCost = currGradMagCost;
                            minPoint = new Point(x, y);
                        }
                    }
                }
                return minPoint;
            }

            /// <summary>
            /// Prepares cost scales, trained from PreviousPts or all 1, hands them and the gradient
            /// costs to LinkCostMap, then runs the search from the seed. The call blocks until the
            /// search ends, is stopped by stop nodes or sees the token cancelled, which is why the
            /// model runs it on a task. With autoSnap the seed moves to the lowest-cost pixel
            /// within RepositionRadius.
            /// </summary>
            public void SetSeed(int screenX, int screenY, bool autoSnap, System.Threading.CancellationToken cancelToken)
            {
                // Screen Clicking => Seed path
                float[] costScales;
                // Training needs the setting and at least three previous points.
                if (Settings.EnableUserTraining && PreviousPts != null && PreviousPts.Count() > 2)
                {
                    var histogram = ComputeCostHistogram(PreviousPts);
                    costScales = ComputeScaledCostFactor(histogram);
                }
                else
                {
                    costScales = new float[256];
                    for (int i = 0; i < costScales.Length; i++)
                        costScales[i] = 1;
                }

                LinkCostMap.CostScales = costScales;
                LinkCostMap.GradientMagnitudeCosts = _gradientMagCost;

                var swSetSeed = new Stopwatch();

                swSetSeed.Start();

                if (autoSnap)
                {
                    var minGradPoint = FindMinGradMagPixelNear(screenX, screenY);
                    LinkCostMap.SetSeedPoint(minGradPoint.X, minGradPoint.Y, cancelToken);
                }
                else
                    LinkCostMap.SetSeedPoint(screenX, screenY, cancelToken);

                swSetSeed.Stop();
            }

            /// <summary>
            /// Delegates to LinkCost; null until the current search has finalized dest.
            /// </summary>
            public IEnumerable<Point> FindShortestPath(Point dest)
            {
                return LinkCostMap.FindShortestPath(dest);
            }

            public bool IsCloseToStartSeed(int mouseX, int mouseY, Point start)
            {
                // Squared distance avoids a square root; the threshold 100 is a 10-pixel radius,
                // exclusive.
                var dist = (start.X - mouseX)*(start.X - mouseX) + (start.Y - mouseY)*(start.Y - mouseY);

                var squareDistThreshold = 100; //10x10

                if (dist < squareDistThreshold)
                    return true;
                return false;
            }

            /// <summary>
            /// Returns true when the current search has already finalized the point, so the caller
            /// need not wait.
            /// </summary>
            public bool SetStopNode(Point stopNode)
            {
                return LinkCostMap.SetStopNode(stopNode);
            }

            /// <summary>
            /// For three control nodes, searches from the middle one until both outer nodes are
            /// finalized, then picks the point at posFraction along each path, counted from the
            /// middle node; for two nodes it does the same from the first toward the second.
            /// Example: a 20-point path with posFraction 0.5 gives index 10. Other counts return an
            /// empty list, and the search runs on the calling thread.
            /// </summary>
            public List<Point> FindMidPoints(List<Point> controlNodes, float posFraction, System.Threading.CancellationToken cancelToken)
            {
                var revertPoints = new List<Point>();

                if (controlNodes.Count == 3)
                {
                    var prevPoint = controlNodes[0];
                    var currPoint = controlNodes[1];
                    var nextPoint = controlNodes[2];

                    LinkCostMap.SetSeedPointWithStopNodes(currPoint.X, currPoint.Y,
                                                      new List<Point> { prevPoint, nextPoint }, cancelToken);

                    var path = new List<Point>(LinkCostMap.FindShortestPath(prevPoint));

                    if (path != null && path.Count > 0)
                        revertPoints.Add(path[(int)(path.Count * posFraction)]);

                    path = new List<Point>(LinkCostMap.FindShortestPath(nextPoint));

                    if (path != null && path.Count > 0)
                        revertPoints.Add(path[(int)(path.Count * posFraction)]);
                }
                else if (controlNodes.Count == 2)
                {
                    var point1 = controlNodes[0];
                    var point2 = controlNodes[1];

                    LinkCostMap.SetSeedPointWithStopNodes(point1.X, point1.Y,
                                                      new List<Point> { point2 }, cancelToken);

                    var path = new List<Point>(LinkCostMap.FindShortestPath(point2));

                    if (path != null && path.Count > 0)
                        revertPoints.Add(path[(int)(path.Count * posFraction)]);
                }

                return revertPoints;
            }

            /// <summary>
            /// Joins the paths from a middle control node to its two neighbours into one sequence.
            /// The first path is reversed so it ends at the middle node, and that last point, the
            /// middle node itself, is dropped because the second path starts there. Each path
            /// leaves out its end node, as FindShortestPath does.
            /// </summary>
            public List<Point> FindShortestPathBetween(List<Point> controlNodes, System.Threading.CancellationToken cancelToken)
            {
                var revertPoints = new List<Point>();

                if (controlNodes.Count == 3)
                {
                    var prevPoint = controlNodes[0];
                    var currPoint = controlNodes[1];
                    var nextPoint = controlNodes[2];

                    LinkCostMap.SetSeedPointWithStopNodes(currPoint.X, currPoint.Y,
                                                      new List<Point> { prevPoint, nextPoint },cancelToken);

                    IEnumerable<Point> path = LinkCostMap.FindShortestPath(prevPoint).Reverse();
                    revertPoints.AddRange(path);

                    if (revertPoints.Count > 0)
                        revertPoints.RemoveAt(revertPoints.Count-1);

                    path = LinkCostMap.FindShortestPath(nextPoint);
                    revertPoints.AddRange(path);
                }
                else if (controlNodes.Count == 2)
                {
                    var point1 = controlNodes[0];
                    var point2 = controlNodes[1];

                    LinkCostMap.SetSeedPointWithStopNodes(point1.X, point1.Y,
                                                      new List<Point> { point2 }, cancelToken);

                    IEnumerable<Point> path = LinkCostMap.FindShortestPath(point2);
                    revertPoints.AddRange(path);
                }

                return revertPoints;
            }

            /// <summary>
            /// Builds a 256-bin histogram of gradient costs along the last segmentSize points,
            /// segmentSize being TrainingSegmentSize capped by the point count, with weights rising
            /// toward the most recent point. Example: 4 points and a setting of 32 give segmentSize
            /// 4 and weights 0.25, 0.5, 0.75 and 1, oldest first.
            /// </summary>
            private float[] ComputeCostHistogram(IEnumerable<Point> previousPts)
            {
                var previousCosts = new byte[previousPts.Count()];
                var idx = 0;
                foreach (var point in previousPts)
                {
                    previousCosts[idx] = _gradientMagCost[point.Y * ImgParams.Width + point.X];
                    idx++;
                }

                var segmentSize = Math.Min(Settings.TrainingSegmentSize, previousCosts.Length);
                var confidenceWeight = new float[segmentSize];
                for (int i = 0; i < segmentSize; i++)
                {
                    confidenceWeight[i] = (i + 1.0f) / segmentSize;
                }

                var histogram = new float[256];

                // i counts down from segmentSize, so index Length - i walks from the oldest point
                // of the segment to the newest while the weight index walks from 0 up.
                for (int i = segmentSize; i > 0; i--)
                {
                    histogram[previousCosts[previousCosts.Length - i]] += confidenceWeight[segmentSize - i];
                }

                return histogram;
            }

            /// <summary>
            /// Smooths the histogram with a 5-tap Gaussian of sigma 2 through ApplyLinearKernel,
            /// then maps each bin to 1 - value/max: the most frequent cost scales to 0 and bins
            /// still 0 after smoothing scale to 1.
            /// </summary>
            private unsafe float[] ComputeScaledCostFactor(float[] histogram)
            {
                var tempHistogram = new float[histogram.Length];

                var sigma = 2f;
                var kernelSize = 5;

                var gaussianKernel = ImageProcessingHelper.CreateGaussian1DKernel(sigma, kernelSize);

                // fixed pins the three arrays so the raw pointers stay valid while the helper
                // runs.
                fixed (float* pBufHist = histogram)
                {
                    fixed (float* pTempHist = tempHistogram)
                    {
                        fixed (float* kn = gaussianKernel)
                        {

                            ImageProcessingHelper.ApplyLinearKernel((byte*)pBufHist, typeof(float), 1, histogram.Length, pTempHist,
                                    kn, gaussianKernel.Length);
                        }
                    }
                }

                // Normalize
                var max = float.MinValue;
                for (int i = 0; i < tempHistogram.Length; i++)
                {
                    if (max < tempHistogram[i]) max = tempHistogram[i];
                }
                for (int i = 0; i < tempHistogram.Length; i++)
                {
                    tempHistogram[i] = 1 - tempHistogram[i] / max;
                }

                return tempHistogram;
            }
        }

        /// <summary>
        /// Holds the combined cost of stepping from each pixel to each of its eight neighbours and
        /// runs the search over them. _paths stores each pixel's predecessor toward the seed,
        /// _totalCosts the best cost found, and _finalizedNodes which pixels have left the queue;
        /// the UI thread reads these while a worker writes them, with _nodeLocker around stop and
        /// finalized state.
        /// </summary>
        class LinkCost
        {
            int _w;
            int _h;
            NeighborCost[] _linkCostBuf;

            private Point _seed;
            private Point _stopNode = new Point(-1, -1);
            private List<Point> _stopNodes = new List<Point>();
            private Point[] _paths;
            private float[] _totalCosts;

            private bool[] _finalizedNodes;
            private bool _stopSet;

            public SnapEdgeSettings Settings; 
            public byte[] GradientMagnitudeCosts;
            public float[] CostScales;

            private readonly object _nodeLocker = new object();

            /// <summary>
            /// Settings gets a default here; EdgeSnapper replaces it with the shared object before
            /// ComputeLinkCost.
            /// </summary>
            public LinkCost(ImageProcessingHelper.ImageParams imgParams)
            {
                _w = imgParams.Width;
                _h = imgParams.Height;
                _linkCostBuf = new NeighborCost[_w * _h];
                _totalCosts = new float[_w * _h];
             
                Settings = new SnapEdgeSettings();
            }

            /// <summary>
            /// Returns a new array on each call, starting right and going clockwise with y
            /// downward.
            /// </summary>
            private Point[] GetNeighborsOffsets()
            {
                return new[]
                           {
                               new Point(1, 0), new Point(1, 1), new Point(0, 1), new Point(-1, 1), new Point(-1, 0),
                               new Point(-1, -1), new Point(0, -1), new Point(1, -1)
                           };
            }

            /// <summary>
            /// The step from a pixel to a neighbour costs wz*zc + wd*dir + wg*grad, using the
            /// neighbour's zero-crossing value and gradient cost and the pair's direction cost.
            /// With the default weights, a neighbour on a zero crossing (0) with gradient cost 10
            /// and direction cost 0.5 costs 0.215 + 1.4 = 1.615, while one off the crossings (255)
            /// starts at 109.65. Steps leaving the image are not stored and read as 0.
            /// </summary>
            public void ComputeLinkCost(byte[] zeroCrossBuffer, DirectionCost dirCostMap,byte[] gradientMagCost)
            {
                var wz = Settings.Wz;
                var wg = Settings.Wg;
                var wd = Settings.Wd;

                var neighborOffsets = GetNeighborsOffsets();

                for (int y = 0; y < _h; y++)
                {
                    for (int x = 0; x < _w; x++)
                    {
                        int index, col, row;
                        index = y*_w + x;
                        _linkCostBuf[index] = new NeighborCost();

                        foreach (var neighbor in neighborOffsets)
                        {
                            col = x + neighbor.X;
                            row = y + neighbor.Y;

                            // If neighbor is in bound.
                            if (col >= 0 && col < _w && row >= 0 && row < _h)
                            {
                                int current = row*_w + col;
                                var unscaledLinkCost = wz*zeroCrossBuffer[current] + wd*
                                                       dirCostMap.GetDirectionCostToNeighbor(x, y, neighbor.X, neighbor.Y) + wg*gradientMagCost[current];

                                _linkCostBuf[index].SetCost(neighbor.X, neighbor.Y, unscaledLinkCost);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Starts a new search: _paths is replaced, and stop nodes and the finalized map are
            /// cleared under the lock, so FindShortestPath returns null until the new search
            /// finalizes the asked pixel; the search then runs on the calling thread.
            /// </summary>
            public void SetSeedPoint(int x, int y, System.Threading.CancellationToken cancelToken)
            {
                _seed = new Point(x, y);
                _paths = new Point[_w * _h];

                lock (_nodeLocker)
                {
                    _stopSet = false;
                    _stopNode = new Point(-1, -1);
                    _stopNodes = new List<Point>();
                    _finalizedNodes = null;
                }

                ComputeTotalCostToSeed(cancelToken);
            }

            /// <summary>
            /// Like SetSeedPoint, but the stop nodes are registered before the search, so it ends
            /// once all of them are finalized.
            /// </summary>
            public void SetSeedPointWithStopNodes(int x, int y, List<Point> stopNodes, System.Threading.CancellationToken cancelToken)
            {
                _seed = new Point(x, y);
                _paths = new Point[_w * _h];

                lock (_nodeLocker)
                {
                    _stopSet = false;
                    _stopNode = new Point(-1, -1);
                    _stopNodes = new List<Point>();
                    _finalizedNodes = null;
                }

                SetStopNodes(stopNodes);

                ComputeTotalCostToSeed(cancelToken);
            }

            /// <summary>
            /// Dijkstra-style search from _seed over eight-connected pixels. A dequeued pixel is
            /// marked finalized; if it is a pending stop node it is removed, and the loop ends when
            /// none remain. isInQueue keeps a pixel from being queued twice.
            /// </summary>
            private void ComputeTotalCostToSeed(System.Threading.CancellationToken cancelToken)
            {
                var queue = new PriorityQueueHeap<float, Point>();

                // Once this is assigned, FindShortestPath starts answering for the pixels this
                // search finalizes.
                _finalizedNodes = new bool[_w * _h];
                var isInQueue = new bool[_w * _h];

                for (int i = 0; i < _totalCosts.Length; i++)
                    _totalCosts[i] = float.MaxValue;

                // The seed costs 0, so it is the first item dequeued.
                _totalCosts[_seed.Y*_w + _seed.X] = 0f;
                _paths[_seed.Y * _w + _seed.X] = Point.Empty;
                queue.Enqueue(0, _seed);

                isInQueue[_seed.Y * _w + _seed.X] = true;

                var neighborOffsets = GetNeighborsOffsets();
                while (queue.Count > 0)
                {
                    var top = queue.Dequeue();
                    var currentIndex = top.Y * _w + top.X;

                    lock (_nodeLocker)
                    {
                        _finalizedNodes[currentIndex] = true;

                        if (_stopSet && _stopNodes.Contains(top))
                        {
                            _stopNodes.Remove(top);
                            if (_stopNodes.Count == 0)
                                break;
                        }
                    }

                    // Cancel previous Dijkstra calculation.
                    if (cancelToken.IsCancellationRequested)
                    {
                        // Cancellation is checked after each finalized pixel and leaves the
                        // partial results in place.
                        return;
                    }

                    foreach (var offset in neighborOffsets)
                    {
                        var currX = top.X + offset.X;
                        var currY = top.Y + offset.Y;
                        var currNeighborIndex = currY * _w + currX;
                        // The bounds tests come first so the finalized lookup never indexes
                        // outside the array.
                        if (currX >= 0 && currX < _w && currY >= 0 && currY < _h && !_finalizedNodes[currNeighborIndex])
                        {
                            var costScale = 1f;

                            var newCost = _totalCosts[currentIndex] + costScale * _linkCostBuf[currentIndex].GetCost(offset.X,offset.Y);

                            // A cheaper route replaces both the total and the predecessor, keeping
                            // them in step.
                            if (newCost < _totalCosts[currNeighborIndex])
                            {
                                _totalCosts[currNeighborIndex] = newCost;
                                _paths[currNeighborIndex] = top;
                            }

                            if (!isInQueue[currNeighborIndex])
                            {
                                queue.Enqueue(newCost, new Point(currX, currY));
                                isInQueue[currNeighborIndex] = true;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Walks predecessors from dest back to the seed; only a finalized dest is followed,
            /// since a finalized pixel has a predecessor chain to the seed. Each predecessor is
            /// added after stepping, so the list holds the seed but not dest and is returned seed
            /// first; for dest equal to the seed it is empty.
            /// </summary>
            public IEnumerable<Point> FindShortestPath(Point dest)
            {
                lock (_nodeLocker)
                {
                    if (_finalizedNodes == null || (_finalizedNodes != null && !_finalizedNodes[dest.Y * _w + dest.X]))
                        return null;
                }

                var path = new List<Point>();
                var current = dest;
                while (current != _seed)
                {
                    current = _paths[current.Y * _w + current.X];
                    path.Add(current);
                }

                return path.Reverse<Point>();
            }

            /// <summary>
            /// Registers a stop node for the current search and returns true only when that search
            /// has already finalized it.
            /// </summary>
            public bool SetStopNode(Point stopNode)
            {
                lock (_nodeLocker)
                {
                    _stopNode = stopNode;
                    _stopSet = true;
                    _stopNodes.Add(stopNode);

                    // Check if already computed.
                    if (_finalizedNodes != null)
                    {
                        if (_finalizedNodes[stopNode.Y * _w + stopNode.X])
                            return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Returns true only when every given node is already finalized; false if any is
            /// pending or no search has started.
            /// </summary>
            public bool SetStopNodes(List<Point> stopNodes)
            {
                lock (_nodeLocker)
                {
                    _stopSet = true;
                    _stopNodes.AddRange(stopNodes);

                    // Check if already computed.
                    if (_finalizedNodes != null)
                    {
                        foreach (var node in stopNodes)
                        {
                            if (_finalizedNodes[node.Y * _w + node.X] == false)
                                return false;
                        }
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Multiplies each pixel's total cost by the scale for its gradient cost; scaleFactors
            /// needs 256 entries, one per byte value.
            /// </summary>
            public void ScaleTotalCost(float[] scaleFactors, byte[] gradientMagCost)
            {
                for (int iy = 0; iy < _h; iy++)
                {
                    for (int ix = 0; ix < _w; ix++)
                    {
                        _totalCosts[iy * _w + ix] *= scaleFactors[gradientMagCost[iy*_w + ix]];
                    }
                }
            }
        }
        /// <summary>
        /// Parameters shown in the settings dialog: Wz, Wd and Wg weight the zero-crossing,
        /// direction and gradient terms of each link cost and add up to 1 by default;
        /// RepositionRadius bounds the first-seed snap; TrainingSegmentSize caps how many recent
        /// path points feed training.
        /// </summary>
        public class SnapEdgeSettings : SettingsBase
        {

            public bool ShouldSmoothCurve;

            public bool EnableUserTraining;
            public float Wz = 0.43f;
            public float Wd = 0.43f;
            public float Wg = 0.14f;
            public int RepositionRadius = 5;
            public int Granularity = 5;

            public int TrainingSegmentSize = 32;

            public SnapEdgeSettings()
            {
            }
        }
        #endregion
    }
}
