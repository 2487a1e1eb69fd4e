/*
 * Records one stenosis measurement on a vessel. It links a VesselPerimeter and a CurvedMPRLength
 * by id and takes the cross-curve camera's current and compare locations. From the cross-section
 * areas at those locations it derives a percent narrowing. The constructor sets up these links and
 * adds the stenosis as a child of the curved line. Calculate must then run to set MaxStenosis and
 * add the Sphere and LabelModel children that Draw looks for. Drawing happens only while the
 * curved line is shown, and the model never reports a mouse hit.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics.Drawing.RegionGrowing;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class Stenosis : DrawingModel
    {
        /// <summary>
        /// Only the ids are serialized; the Perimeter and CurvedLine properties resolve them lazily
        /// through TopModel after loading.
        /// </summary>
        [XmlAttribute("Perimeter")]
        public Guid PerimeterId;
        private VesselPerimeter _perimeter;

        [XmlAttribute("Line")]
        public Guid CurvedLineId;
        private CurvedMPRLength _curvedLine;

        public SplineLocation Reference;
        public SplineLocation Current;
        /// <summary>
        /// Holds float.MaxValue from construction until Calculate stores a percentage no lower than
        /// 0.
        /// </summary>
        public float MaxStenosis;

        [XmlIgnore]
        public VesselPerimeter Perimeter
        {
            get
            {
                if (_perimeter == null)
                {
                    // Resolved on first access and kept in the backing field for later reads.
                    _perimeter = TopModel.GetDecendantById<VesselPerimeter>(PerimeterId);
                }
                return _perimeter;
            }
            set
            {
                _perimeter = value;
                // Keeps the serialized id in step with the object; the setter reads value.Id, so
                // it expects a non-null perimeter.
                PerimeterId = value.Id;
            }
        }
        [XmlIgnore]
        public CurvedMPRLength CurvedLine
        {
            get
            {
                if (_curvedLine == null)
                {
                    _curvedLine = TopModel.GetDecendantById<CurvedMPRLength>(CurvedLineId);
                }
                return _curvedLine;
            }
            set
            {
                _curvedLine = value;
                CurvedLineId = value.Id;
            }
        }

        /// <summary>
        /// Name and validity are both taken from the perimeter's spline, so they depend on
        /// Perimeter resolving.
        /// </summary>
        public override string Name
        {
            get { return Perimeter.SplineModel.Name; }
        }
        public override bool ModelValid
        {
            get { return Perimeter.SplineModel.ModelValid; }
        }
        public override string ToString()
        {
            // s and e are the arc lengths of the curved line's two ends along the vessel spline;
            // Math.Abs of their difference gives the segment length whichever end comes first.
            double s = Perimeter.SplineModel.Spline.GetLengthAtLocation(CurvedLine.Start);
            double e = Perimeter.SplineModel.Spline.GetLengthAtLocation(CurvedLine.End);
            // Example: a position 84 mm along the spline, a 12.3 mm segment and 45.2 % narrowing
            // read "84 mm   12.3 mm   45.2%"; a stented line shows STENT in place of the
            // percentage.
            return CurvedLine.StentFlag == false ? string.Format("{0:0} mm   {1:0.0} mm   {2:0.0}%",
                Perimeter.SplineModel.Spline.GetLengthAtLocation(Current),
                Math.Abs(s - e),
                MaxStenosis) :
                string.Format("{0:0} mm   {1:0.0} mm   STENT",
                Perimeter.SplineModel.Spline.GetLengthAtLocation(Current),
                Math.Abs(s - e));
                

        }

        public Stenosis()
        {
            // Visible only in views whose FixedView flags overlap GroupThreeD, as tested in
            // IsVisibleInContainer.
            VisibleViews = FixedView.GroupThreeD;
            MaxStenosis = float.MaxValue;
        }

        public Stenosis(VesselPerimeter perimeter, CurvedMPRLength length)
            : this()
        {
            Perimeter = perimeter;
            CurvedLine = length;
            Color = CurvedLine.Color;
            // Reference comes from the camera's compare location and Current from its present
            // location; the text in ToString and in the label measures position from Current.
            Reference = perimeter.CrossCam.CompareLocation;
            Current = perimeter.CrossCam.SplineLocation;
            // Makes the stenosis a child of the curved line in the model tree.
            length.Children.Add(this);
            
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            ICamera camera = container.Camera;
            // Bitwise overlap test: visible when the camera's view flag shares any bit with
            // VisibleViews.
            return (container.Camera.FixedView
                    & (VisibleViews)) != FixedView.None;
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            // Always reports no hit, so a click never selects this model.
            return false;
        }

        public void Calculate()
        {
            double s = Perimeter.SplineModel.Spline.GetLengthAtLocation(CurvedLine.Start);

            double e = Perimeter.SplineModel.Spline.GetLengthAtLocation(CurvedLine.End);
            // Uses the metrics nearest the camera's current and compare locations: areas of 6 and
            // 20 mm² give 100 * (1 - 0.3) = 70; a current area larger than the reference clamps to
            // 0.
            MaxStenosis = 100 * (float)System.Math.Max(0f, 1f - Perimeter.FindMetricAtLocation(Perimeter.CrossCam.SplineLocation).Area / Perimeter.FindMetricAtLocation(Perimeter.CrossCam.CompareLocation).Area);
            // Each call appends new children, and Draw uses only the first Sphere and first
            // LabelModel it finds.
            this.Children.Add(new Sphere()
            {
                StartPoint = this.Perimeter.SplineModel.GetWorldPosition(CurvedLine.Start),
                EndPoint = this.Perimeter.SplineModel.GetWorldPosition(CurvedLine.End),
                Color = Color,
                ModelFinished = true,
                VisibleViews = FixedView.ThreeD,

            });
            // The label shows the percentage, the position along the spline divided by 10 to turn
            // mm into cm, and the segment length in mm; stented lines show STENT in place of the
            // percentage.
            this.Children.Add(new LabelModel()
            {
                Font = new GraphicsFont() { Size = 10 },
                Pad = 30,
                Color = Color,
                Alignment = System.Drawing.ContentAlignment.MiddleLeft,
                Text = CurvedLine.StentFlag == false ? string.Format("%   {0:0.0} \n D   {1:0.0} cm \n L   {2:0.0} mm", MaxStenosis, (Perimeter.SplineModel.Spline.GetLengthAtLocation(Current) / 10), Math.Abs(s - e)) : string.Format("STENT \n D   {0:0.0} cm \n L   {1:0.0} mm", (Perimeter.SplineModel.Spline.GetLengthAtLocation(Current) / 10), Math.Abs(s - e))

            });

        }
        #region DRAW
        public override void Draw(ImageDrawingArgs e)
        {

            if (CurvedLine.Show)
            {
                // Both children come from Calculate; before it has run, nothing is drawn.
                LabelModel labelModel = GetFirstDecendantOfType<LabelModel>();
                Sphere spheremodel = GetFirstDecendantOfType<Sphere>();
                if (labelModel != null && spheremodel != null)
                {
                    // The label is placed again on every draw because its anchor depends on the
                    // current camera orientation.
                    labelModel.ToParentTransform = Matrix.Translation(GetLabelAnchorPoint(e.Container, spheremodel));
                    labelModel.Draw(e);
                    
                    // Non-stented lines draw the sphere; stented lines instead draw a straight
                    // line strip between the curved line's two end points.
                    if (CurvedLine.StentFlag == false)
                    {
                        spheremodel.Draw(e);
                    }
                    else
                    {
                        Vector3[] arrow = new Vector3[] {Perimeter.SplineModel.GetWorldPosition(CurvedLine.Start), Perimeter.SplineModel.GetWorldPosition(CurvedLine.End)};
                        e.Renderer.DrawSimple(DrawingType.LineStrip, arrow, Color);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the label at the sphere's lower-right edge as seen on screen. It steps along down
        /// plus right in the sphere's frame, scaled by 0.7071 (about 1/√2), so the offset equals
        /// the radius when up and right are perpendicular. It then maps the point back to world
        /// space.
        /// </summary>
        private Vector3 GetLabelAnchorPoint(IDrawingContainer container, Sphere sphere)
        {
            Vector3 sphereCenter = sphere.GetModelCenterInContainer(container);
            float sphereRadius = sphere.GetModelRadiusInContainer(container);

            // TransformNormal moves the camera axes into the sphere's local frame without
            // translation; normalizing undoes any scale the transform adds.
            Vector3 inPlaneUp = Vector3.Normalize(Vector3.TransformNormal(
                container.Camera.CameraUp, sphere.FromWorldTransform));
            Vector3 inPlaneRight = Vector3.Normalize(Vector3.TransformNormal(
                container.Camera.CameraRight, sphere.FromWorldTransform));

            Vector3 wcLabelAnchor = sphereCenter +
                0.7071f * sphereRadius * (-inPlaneUp + inPlaneRight);
            return Vector3.TransformCoordinate(wcLabelAnchor, sphere.ToWorldTransform);
        }
    }
    #endregion
}
