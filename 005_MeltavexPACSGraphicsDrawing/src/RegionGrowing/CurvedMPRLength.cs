namespace Meltavex.PACS.Graphics.Drawing.RegionGrowing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Used to measure the length of the spline.
    /// </summary>
    public class CurvedMPRLength : DrawingModel
    {
        /// <summary>
        /// Drag end points in curved MPR camera space, recomputed from the spline locations on
        /// every finished draw.
        /// </summary>
        private Vector3 _start;
        private Vector3 _end;
        /// <summary>
        /// A (0, 0) pair for both locations means "not yet resolved"; OnDragCreate only searches
        /// the spline when both still hold it.
        /// </summary>
        private SplineLocation _splineStart;
        private SplineLocation _splineEnd;
        private SplineModel _splineModel;
        private LabelModel _labelModel;
        /// <summary>
        /// Holds the Catmull-Rom curve drawn over the measured stretch; FindSplineLocations fills
        /// it and UpdateDrawSpline replaces it.
        /// </summary>
        private SplineCatmullRom<Vector3> _drawSpline = new SplineCatmullRom<Vector3>();
        /// <summary>
        /// Written on each drag step but never read in this class.
        /// </summary>
        private float _xCoord;
        private bool _show;
        private bool _stent;

        /// <summary>
        /// Initializes a new instance of the <see cref="CurvedMPRLength" /> class.
        /// </summary>
        public CurvedMPRLength()
        {
            this.VisibleViews = FixedView.CurvedMPR;
            this.DrawType = DrawType.Annotation;
            this.DrawStage = DrawStage.Stage3_PostImage;
            this.Color = PixelValue.Green;
            this.Cursor = this.RightDragCursor;
            this.ModelFinished = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurvedMPRLength" /> class.
        /// </summary>
        /// <param name="spline">The spline</param>
        public CurvedMPRLength(SplineModel spline)
        {
            // Setting the property also records SplineId, so the parent link survives
            // serialisation.
            this.SplineModel = spline;
            // Both locations start at (0, 0) so the first finished drag runs the spline search.
            this._splineStart = new SplineLocation(0, 0);
            this._splineEnd = new SplineLocation(0, 0);

            this.VisibleViews = FixedView.CurvedMPR;
            this.DrawType = DrawType.Annotation;
            this.DrawStage = DrawStage.Stage3_PostImage;
            this.Color = PixelValue.Green;
            this.Cursor = this.RightDragCursor;
            this.ModelFinished = false;
            this._show = false;
            this._stent = false;
        }

        /// <summary>
        /// Stent variant: drawn in red instead of green and created with the stent flag set.
        /// </summary>
        public CurvedMPRLength(SplineModel spline, bool stentFlag)
        {
            this.SplineModel = spline;
            this._splineStart = new SplineLocation(0, 0);
            this._splineEnd = new SplineLocation(0, 0);

            this.VisibleViews = FixedView.CurvedMPR;
            this.DrawType = DrawType.Annotation;
            this.DrawStage = DrawStage.Stage3_PostImage;
            this.Color = PixelValue.Red;
            this.Cursor = this.RightDragCursor;
            this.ModelFinished = false;
            this._show = false;
            this._stent = true;
        }

        /// <summary>
        /// Gets or sets the Id of this objects <see cref="SplineModel" /> parent.
        /// </summary>
        [XmlAttribute(AttributeName = "Spline")]
        public Guid SplineId { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="SplineModel" /> parent of this drawing model.
        /// </summary>
        private SplineModel SplineModel
        {
            get
            {
                // Lazily resolved from SplineId, which covers models restored from XML without a
                // live reference.
                if (this._splineModel == null)
                {
                    this._splineModel = this.TopModel.GetDecendantById<SplineModel>(this.SplineId);
                }

                return this._splineModel;
            }

            set
            {
                this._splineModel = value;
                // Throws on null because value.Id is read with no check.
                this.SplineId = value.Id;
            }
        }

        public bool Show
        {
            get { return this._show; }
            set { this._show = value; }
        }

        public SplineLocation Start
        {
            get { return this._splineStart; }
            set { this._splineStart = value; }
        }

        public SplineLocation End
        {
            get { return this._splineEnd; }
            set { this._splineEnd = value; }
        }

        [XmlAttribute(AttributeName = "Stent")]
        public bool StentFlag
        {
            get { return this._stent; }
            set { this._stent = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this object has a Right-Click pop-up menu.
        /// </summary>
        /// <returns>True if the object has a Right-Click pop-up menu, False otherwise.</returns>
        public override bool HasClickMenu
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the Mouse mode of this object.
        /// </summary>
        /// <returns>The Mouse mode of this object.</returns>
        public override AnnotationMouseMode MouseMode
        {
            get
            {
                // Only an unfinished model takes drag-create input; once finished, mouse input no
                // longer reaches it.
                if (!this.ModelFinished)
                {
                    return AnnotationMouseMode.DragCreate;
                }

                return AnnotationMouseMode.None;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the model geometry is valid.
        /// </summary>
        public override bool ModelValid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the name of this drawing object.
        /// </summary>
        public override string Name
        {
            get { return "Curve Length"; }
        }

        /// <summary>
        /// Check if this object should be visible in the given container.
        /// </summary>
        /// <param name="container">
        /// IDrawingContainer which contains this drawing model.
        /// </param>
        /// <returns>
        /// True if this object is visible in the given container, False otherwise.
        /// </returns>
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return (container.FixedView & this.VisibleViews) != 0;
        }

        /// <summary>
        /// Convert a mouse click to a world position.
        /// </summary>
        /// <param name="mousePoint">The Point you want to convert.</param>
        /// <param name="container">
        /// The IDrawingContainer which the Point is relative to.
        /// </param>
        /// <returns>
        /// A Vector3 Point converted from a mouse click point.
        /// </returns>
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return Vector3.Zero;
        }

        /// <summary>
        /// Check if a Point intersects the model.  For use mainly from clicking with the mouse.
        /// </summary>
        /// <param name="mousePoint">The Point to check if it intersects this model.</param>
        /// <param name="container">
        /// The IDrawingContainer which the Point is relative to.
        /// </param>
        /// <returns>
        /// True if the given Point intersects the drawing model, False otherwise
        /// </returns>
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            // Claims every click until the drag finishes, so the first drag in the view creates
            // this measurement.
            return !this.ModelFinished;
        }

        /// <summary>
        /// Draw the spline with start and end points.
        /// </summary>
        /// <param name="e">
        /// Drawing arguments.
        /// </param>
        public override void Draw(ImageDrawingArgs e)
        {
            // Needs a full chain of spline, perimeter and cross camera; if any link is null,
            // nothing is drawn and the label is left as it is.
            if (this.SplineModel != null && this.SplineModel.VesselPerimeter != null && this.SplineModel.VesselPerimeter.CrossCam != null)
            {                
                // Called before the checks so the label child exists even when this measurement is
                // hidden.
                this.SetupLengthLabel();
                // Drawn only while this measurement's spline is the one shown by the cross camera;
                // other vessels' measurements stay hidden.
                if ((this.ModelValid == true) && (this._show == true) && (this.SplineModel == this.SplineModel.VesselPerimeter.CrossCam.SplineCurve))
                {
                    // Half-width of each end tick in curved-view units, so each tick spans 0.04
                    // across the start or end point.
                    float offset = 0.02f;
                    ISimpleParams param = e.Renderer.NewSimpleParams();
                    param.Color = this.Color;
                    param.Renderer.ProjectionTransform = Matrix.Identity;
                    param.Renderer.ViewTransform = Matrix.Identity;
                    // Vertices are in curved-camera space; this transform maps them into the view,
                    // which is why projection and view are reset to identity.
                    param.Renderer.WorldTransform = this.SplineModel.VesselPerimeter.CrossCam.CurvedCam.FromWorldTransform;

                    // Shows the length of the stenosis directly on the Curved Multiple Planar View and displays the curve of the stenosis.
                    if (this.ModelFinished)
                    {
                        // Measurement of the new start and end locations.
                        this._start = new Vector3(this.ComputeCoordinatesInCurvedMPRView(this._splineStart), 0);
                        // Z is 0 because curved-view coordinates are two-dimensional.
                        this._end = new Vector3(this.ComputeCoordinatesInCurvedMPRView(this._splineEnd), 0);

                        // Updates the drawSpline to the newest spline locations from start to finish drag points.
                        this.UpdateDrawSpline();

                        // Draws the Selected Curve region of interest.
                        SplineModel.DrawSpline(e, this._drawSpline, this.Color, Matrix.Identity);
                        
                        // Displays the length of the new spline.
                        this.DisplayLineLength();                        
                        
                        // Make the label visible.
                        this._labelModel.Visible = true;
                    }

                    // Two short horizontal segments, one through the start and one through the
                    // end, drawn as a line list (pairs of vertices).
                    List<Vector3> vertices = new List<Vector3>()
                    {
                        new Vector3(this._start.X + offset, this._start.Y, 0),
                        new Vector3(this._start.X - offset, this._start.Y, 0),
                        new Vector3(this._end.X + offset, this._end.Y, 0),
                        new Vector3(this._end.X - offset, this._end.Y, 0),
                    };

                    param.SetVertices3D(vertices, DrawingType.LineList);

                    // Draw!
                    e.Renderer.Draw(param);
                }
                else
                {
                    // Doesn't display the lengths if the spline drag points don't intersect the spline.
                    if (this._show == false || this.SplineModel != this.SplineModel.VesselPerimeter.CrossCam.SplineCurve)
                    {
                        if (this._labelModel != null)
                        {
                            this._labelModel.Visible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Respond to a Drag of the Model
        /// </summary>
        /// <param name="args">
        /// The drag arguments.
        /// </param>
        public override void OnDragCreate(MouseDrawingArgs args)
        {
            base.OnDragCreate(args);

            Vector3 startPoint = new Vector3(0, 0, 0);
            Vector3 endPoint = new Vector3(0, 0, 0);

            if (args.DragOp == DragOp.Start)
            {
                // A new drag makes the measurement visible again and makes sure the label exists
                // before any length is shown.
                this.Show = true;
                this.SetupLengthLabel();
                startPoint = new Vector3(args.ScreenLast.X, args.ScreenLast.Y, 0);
                // Window point to viewport to curved-camera world; only the drag's first point
                // sets the start.
                this._start = Vector3.TransformCoordinate(startPoint, args.DrawingContainer.Viewport.FromWindowTransform * this.SplineModel.VesselPerimeter.CrossCam.CurvedCam.ToWorldTransform);
            }

            endPoint = new Vector3(args.ScreenCurrent.X, args.ScreenCurrent.Y, 0);
            // The end follows the cursor on every drag step, so the tick pair stretches live.
            this._end = Vector3.TransformCoordinate(endPoint, args.DrawingContainer.Viewport.FromWindowTransform * this.SplineModel.VesselPerimeter.CrossCam.CurvedCam.ToWorldTransform);

            this._xCoord = this._start.X;

            if (args.DragOp == DragOp.End)
            {
                this.ModelFinished = true;
                // Runs the search only for an unresolved measurement, so a finished drag never
                // adds a second Stenosis for the same model.
                if (this._splineStart.Equals(new SplineLocation(0, 0)) && this._splineEnd.Equals(new SplineLocation(0, 0)))
                {
                    this.FindSplineLocations();
                }

                this.DisplayLineLength();
            }

            // The second argument is true while the drag is still running and false on the final
            // step.
            this.ChangeSignal.Fire(args.DrawingContainer, args.DragOp != DragOp.End, DrawStage.Stage3_PostImage, DrawType.Annotation, null);
        }

        /// <summary>
        /// Searches through camera curved MPR button model children for the spline between
        /// the two start points.
        /// </summary>
        public void FindSplineLocations()
        {
            if (this._start.Y < this._end.Y)
            {
                Vector3 temp = this._start;
                this._start = this._end;
                this._end = temp;
            }

            // Each SlicesCurvedMPR whose curved camera is a direct CameraCurveMPR2D child of the
            // top model yields its own Stenosis, so two matching views add two.
            List<SlicesCurvedMPR> cameraModels = this.SplineModel.TopModel.GetAllDecendantsOfType<SlicesCurvedMPR>();
            IEnumerable<IDrawingModel> curvedCameraModels = from c in this.SplineModel.TopModel.Children where c is CameraCurveMPR2D select c;

            // Searches in the camera curve models for any that use the same curved camera buttons.
            if (cameraModels != null)
            {
                int index = 0;
                foreach (var model in cameraModels)
                {
                    if (curvedCameraModels.Contains(model.CurvedCamera))
                    {
                        SplineLocation location = new SplineLocation(0, 0);
                        Vector2 coordinates = model.ComputeCoordinatesInCurvedMPRView(this.SplineModel, location);

                        // Loops from the start of the spline to the end to find the beginning and end points of the spline.
                        float increment = .5f;
                        // Stops once both end points are passed or the walk reaches the spline's
                        // total length, so a drag below the spline still ends.
                        while ((coordinates.Y > this._start.Y || coordinates.Y > this._end.Y) && this.SplineModel.Spline.GetLengthAtLocation(location) != this.SplineModel.Spline.TotalLength) // Moves the spline.
                        {
                            location = this.SplineModel.Spline.MoveAlong(location, increment);
                            coordinates = model.ComputeCoordinatesInCurvedMPRView(this.SplineModel, location);

                            // Finds the location of the first point to measure from.
                            if (coordinates.Y > this._start.Y)
                            {
                                this._splineStart = location;
                            }

                            // Finds the location of the last point to measure from.
                            if (coordinates.Y > this._end.Y)
                            {
                                this._splineEnd = location;
                            }

                            // Finds the location of the first and  last points to measure from.
                            if (coordinates.Y < this._start.Y && coordinates.Y > this._end.Y)
                            {
                                // Closed is set while control points are added and cleared after
                                // the walk.
                                this._drawSpline.Closed = true;
                                this._drawSpline.AddControlPoint(index, new Vector3(model.ComputeCoordinatesInCurvedMPRView(this.SplineModel, location), 0));
                                index++; // Increments each time a new control point is entered.
                            }
                        }

                        this._drawSpline.Closed = false;

                        // Create new Stenosis and add it below the Perimeter
                        Stenosis stenosis = new Stenosis(this.SplineModel.VesselPerimeter, this);
                        this.SplineModel.VesselPerimeter.Children.Add(stenosis);

                        // Calculates the perimeter, area, and diameter of the new stenosis.
                        stenosis.Calculate();
                        // The perimeter analysis is refreshed after the new stenosis is calculated
                        // so its results include it.
                        this.SplineModel.VesselPerimeter.UpdateAnalysis();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the original points of the spline of the length to the new points that need to be measured.
        /// </summary>
        private void UpdateDrawSpline()
        {
            List<Vector3> points = this._drawSpline.ControlPoints.ToList();
            // Replaced with a fresh instance rather than edited, so no control points from the
            // last frame remain.
            this._drawSpline = new SplineCatmullRom<Vector3>();
            List<SlicesCurvedMPR> cameraModels = this.SplineModel.TopModel.GetAllDecendantsOfType<SlicesCurvedMPR>();

            // Searches in the camera curve models for any that use the same curved camera buttons.
            if (cameraModels != null)
            {
                int index = 0;
                foreach (var model in cameraModels)
                {
                    if (model.CurvedCamera is CameraCurveMPR2D)
                    {
                        float increment = .5f;

                        // Prevents the control point from being on the starting spline point.
                        SplineLocation location = this.SplineModel.Spline.MoveAlong(this._splineStart, -increment);
                        Vector2 coordinates = model.ComputeCoordinatesInCurvedMPRView(this.SplineModel, location);
                        points.Clear();

                        // Adds the new points in the curve of the spline from start to finish.
                        while (coordinates.Y >= this._end.Y && this.SplineModel.Spline.GetLengthAtLocation(location) != this.SplineModel.Spline.TotalLength) // Moves the spline.
                        {
                            points.Add(new Vector3(model.ComputeCoordinatesInCurvedMPRView(this.SplineModel, location), 0));
                            index++; // Increments each time a new control point is entered.
                            location = this.SplineModel.Spline.MoveAlong(location, increment);
                            coordinates = model.ComputeCoordinatesInCurvedMPRView(this.SplineModel, location);
                        }

                        // Prevents the control point from being on the ending spline point.
                        points.Add(new Vector3(model.ComputeCoordinatesInCurvedMPRView(this.SplineModel, location), 0));
                        this._drawSpline.SetControlPoints(points, false);
                    }
                }
            }           
        }

        /// <summary>
        /// Computes the curved MPR view coordinates of the given spline location.
        /// </summary>
        /// <param name="loc">Spline location to compute camera coordinates with.</param>
        /// <returns>Vector2 of the coordinates in the curved MPR view.</returns>
        public Vector2 ComputeCoordinatesInCurvedMPRView(SplineLocation loc)         
        {
            Vector2 coordinates = new Vector2();
            List<SlicesCurvedMPR> cameraModels = this.SplineModel.TopModel.GetAllDecendantsOfType<SlicesCurvedMPR>();

            // Searches in the camera curve models for any that use the same curved camera buttons.
            if (cameraModels != null)
            {
                foreach (var model in cameraModels)
                {                    
                    coordinates = model.ComputeCoordinatesInCurvedMPRView(this.SplineModel, loc);
                }
            }

            return coordinates;  
        }

        /// <summary>
        /// Sets up the label model for the length.
        /// </summary>
        protected virtual void SetupLengthLabel()
        {
            if (this._labelModel == null)
            {
                this._labelModel = new LabelModel();
                this._labelModel.Color = this.Color;
                this._labelModel.Alignment = System.Drawing.ContentAlignment.MiddleRight;  
                this._labelModel.VisibleViews = FixedView.CurvedMPR;
                // The label is rebuilt on demand, so it is kept out of saved output.
                this._labelModel.ShouldSave = false;
                this.Children.Add(this._labelModel);
            }
        }

        /// <summary>
        /// Calculates and displays the distance between the original points of the spline.
        /// </summary>
        protected virtual void DisplayLineLength()
        {
            this.SetupLengthLabel();
            // The label sits at the midpoint of the two end ticks.
            this._labelModel.ToParentTransform = Matrix.Translation((this._start.X + this._end.X) / 2, (this._start.Y + this._end.Y) / 2, 0);
            // Length is the arc-length difference along the spline, not the straight distance
            // between the ticks. For example, locations at 12.0 and 27.5 show "15.5 mm". Abs keeps
            // it positive whichever end lies further along.
            this._labelModel.Text = string.Format("{0:0.0} mm", Math.Abs(this.SplineModel.Spline.GetLengthAtLocation(this._splineEnd) - this.SplineModel.Spline.GetLengthAtLocation(this._splineStart)));
        }        
    }
}
