/*
 * Renders a curved multiplanar reformat: the image is resampled along a finished spline, as a flat
 * strip in the curved view or as a wireframe surface in the 3D curved view. Draw samples the
 * spline, sets two parallel planes either side of its centerline, and projects each sample between
 * them into triangles whose y falls from 1 as projected distance accumulates. The planes, samples
 * and y values kept by Draw feed the coordinate, transform and sync lookups, so those need a prior
 * Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
	public class SlicesCurvedMPR: SlicesBase
	{
		private Plane Plane1 { get; set; }
		private Plane Plane2 { get; set; }
		public ICameraCurve CurvedCamera { get; private set; }
		public SplineModel SplineModel { get; private set; }
		private List<SplineLocation> SplineLocations { get; set; }

        public SlicesCurvedMPR()
        {
			VisibleViews = FixedView.CurvedMPR | FixedView.CurvedMPR_3D;		
        }

		/// <summary>
		/// Vertices carry their own texture coordinates, and sampling is clipped at the texture
		/// edge.
		/// </summary>
		protected override ITexture3DParams SetupEffect(IRenderer renderer, IDrawingContainer container)
		{
			var Tex3Params = base.SetupEffect(renderer, container);
			Tex3Params.UseTextureCoords = true;
			Tex3Params.ClipTextureEdge = true;
			return Tex3Params;
		}

        /// <summary>
        /// One y coordinate per spline sample from the last Draw, descending from 1 and in the same
        /// order as SplineLocations; FindSyncSplineLocation searches it.
        /// </summary>
        private List<float> _yCoordinates;
        public override void Draw(ImageDrawingArgs e)
        {
            var container = e.Container;
            CurvedCamera = container.Camera as ICameraCurve;        
		    SplineModel = CurvedCamera.SplineCurve as SplineModel;
		    if (SplineModel != null && SplineModel.ModelFinished && SplineModel.SplineIsValid)
		    {
			SplineLocations = SplineModel.ComputeSplineSubsegmentLocations(2f).ToList();
			List<Vertex6> forIdmpr = GetCurvedMPR_DrawingVertices(container, SplineModel);
                if (forIdmpr.Count > 0)
			    {
				    var Tex3Params = SetupEffect(e.Renderer, container);
				    // The 3D curved view places cube-space vertices into the world as a wireframe;
				    // the flat view already has its vertices in view coordinates, hence the
				    // identity.
				    if (container.FixedView == FixedView.CurvedMPR_3D)
                    {
					    Tex3Params.Renderer.WorldTransform = _image3d.Cube.ToWorldTransform;
					    Tex3Params.Renderer.Wireframe = true;
                    }
				    else
					    Tex3Params.Renderer.WorldTransform = Matrix.Identity;

				    Tex3Params.SetVertices3D(forIdmpr, DrawingType.TriangleList);
				    e.Renderer.Draw(Tex3Params);
                }
            }
        }

		private List<Vertex6> GetCurvedMPR_DrawingVertices(IDrawingContainer container, SplineModel splineMod)
		{
			List<Vertex6> nateVec = new List<Vertex6>();
			if (splineMod != null && splineMod.ModelFinished && splineMod.SplineIsValid)
			{
				var splineCenterline = splineMod.FindCenterline();
				var splineLength = (float)splineMod.Spline.TotalLength;

				// Both planes share one normal, GetANormal of the centerline direction turned
				// about that direction by the cut angle, and sit half the spline length either
				// side of the centerline centre.
				Vector3 nen = Vector3.GetANormal(splineCenterline.Direction);
				Matrix cutplaneRoMatrix = Matrix.RotationAxis(splineCenterline.Direction, splineMod.CutAngle);
				var normalvector = Vector3.Normalize(Vector3.TransformNormalOrtho(nen, cutplaneRoMatrix));
				var lengthvector = normalvector * splineLength / 2f;
				Plane1 = new Plane(splineCenterline.Center + lengthvector, normalvector);
				Plane2 = new Plane(splineCenterline.Center - lengthvector, normalvector);

				nateVec.AddRange(GetProjectedSplinePoints(splineMod, SplineLocations, Plane1, Plane2, container));
			}
			return nateVec;
		}

		private List<Vertex6> GetProjectedSplinePoints(ISplineModel splineMod, List<SplineLocation> splineLocations, Plane plane1, Plane plane2, IDrawingContainer container)
		{
			List<Vertex6> resultList = new List<Vertex6>();
			Vector3 lastIntersection = Vector3.Zero;
			List<Vertex6> lastNate = null;
			float totalDistance = 0;
			float splineLength = (float)splineMod.Spline.TotalLength;

            var viewSettings = container.ViewSettings;

            // The 3D curved view borrows thickness and spacing from the scene's first CameraXY
            // when there is one.
            if (container.FixedView == FixedView.CurvedMPR_3D)
            {
                var cameraXY = container.Scene.GetFirstDecendantOfType<CameraXY>();
                if (cameraXY != null)
                {
                    viewSettings = cameraXY.ViewSettings;
                }
            }
            _yCoordinates = new List<float>();
			float thickness = viewSettings.Thickness;
			float planeSp = viewSettings.PlaneSpacing;

			// Each sample gets round(thickness/spacing)+1 offsets across the slab: thickness 4 and
			// spacing 2 give 3 offsets at -2, 0 and 2 along posmtb.
			int thicknessSlices = (int)Math.Round(thickness / planeSp) + 1;
			for (int SplineLocs = 0; SplineLocs < splineLocations.Count; SplineLocs++)
			{
				List<Vertex6> positionListThing = new List<Vertex6>();

				SplineLocation splineLocation = splineLocations[SplineLocs];
				Vector3 position = splineMod.GetWorldPosition(splineLocation);
				Vector3 t = splineMod.GetWorldTangent(splineLocation);

				// Get Y
				Line line = Line.NewLine(position, plane1.Normal);
				// The line along the plane normal through the sample meets plane1 and plane2 at
				// the two ends of this row.
				Vector3 intersection;
				Line.Intersects(line, plane1, out intersection);
				Vector3 intersection2;
				Line.Intersects(line, plane2, out intersection2);

				// The first sample adds no distance; later ones add the gap between successive
				// plane1 hits, which totalDistance subtracts.
				float distance = (lastIntersection == Vector3.Zero) ?
						0f :
						(lastIntersection - intersection).Length;


				totalDistance = totalDistance - distance;
				lastIntersection = intersection;

				// Maps accumulated distance onto y: 1 at the first sample, 0 at half the spline
				// length, -1 once the gaps sum to the full length.
				float yCoord = 1 + 2 * totalDistance / splineLength;
				_yCoordinates.Add(yCoord);

				// Thickness offsets run along the tangent crossed with the plane normal.
				var posmtb = Vector3.Normalize(Vector3.Cross(t, plane1.Normal));

				for (int slices = 0; slices < thicknessSlices; slices++)
				{
					float thickEs = thickness * (slices / (float)(thicknessSlices - 1) - .5f);
					Vector3 lawlz = Vector3.TransformCoordinate(intersection + (thickEs) * posmtb, _image3d.Cube.FromWorldTransform);
					Vector3 nate = Vector3.TransformCoordinate(intersection2 + (thickEs) * posmtb, _image3d.Cube.FromWorldTransform);

					// In the flat view the plane1 end sits at x -1 and the plane2 end at x 1, with
					// cube coordinates as texture coordinates; in 3D both position and texture
					// coordinate are the cube point.
					if (container.FixedView == FixedView.CurvedMPR)
					{
						//	in TexCoords, x:0-1
						positionListThing.Add(new Vertex6(new Vector3(-1, yCoord, 0), lawlz));
						positionListThing.Add(new Vertex6(new Vector3(1, yCoord, 0), nate));
					}
					else
					{
						positionListThing.Add(new Vertex6(lawlz, lawlz));
						positionListThing.Add(new Vertex6(nate, nate));
					}
				}
				// From the second sample on, each offset pair is joined to the previous sample's
				// pair by two triangles, so n samples with k offsets give 6k(n-1) vertices.
				if (lastNate != null)
				{
					for (int T = 0; T < positionListThing.Count; T += 2)
					{
						resultList.Add(positionListThing[T]);
						resultList.Add(positionListThing[T + 1]);
						resultList.Add(lastNate[T]);

						resultList.Add(lastNate[T]);
						resultList.Add(positionListThing[T + 1]);
						resultList.Add(lastNate[T + 1]);
					}
				}
				lastNate = positionListThing;
			}
			return resultList;
		}

		/// <summary>
		/// Walks the stored samples, accumulating distance as GetProjectedSplinePoints does, until
		/// the first sample at or past splineLoc; there splineLoc itself is projected. x is its
		/// position between the planes mapped to -1..1, y the distance-based coordinate, both
		/// clamped to [-1,1]. With no qualifying sample, or no prior Draw, both stay 0.
		/// </summary>
		public Vector2 ComputeCoordinatesInCurvedMPRView(ISplineModel splineMod, SplineLocation splineLoc)
		{
			float splineLength = (float)splineMod.Spline.TotalLength;
			Vector3 lastIntersection = Vector3.Zero;
			float totalDistance = 0;
			float yCoord = totalDistance;
			float yLoc = 0;
			if (SplineLocations != null)
			{
				for (int SplineLocs = 0; SplineLocs < SplineLocations.Count; SplineLocs++)
				{
					SplineLocation splineLocation = SplineLocations[SplineLocs];
					if ((splineLocation.Segment == splineLoc.Segment && splineLocation.T >= splineLoc.T) || splineLocation.Segment > splineLoc.Segment)
					{
						var position = splineMod.GetWorldPosition(splineLoc);
						Line line = Line.NewLine(position, Plane1.Normal);
						Vector3 intersection;
						Line.Intersects(line, Plane1, out intersection);
						Vector3 intersection2;
						Line.Intersects(line, Plane2, out intersection2);

						float distance = (SplineLocs == 0) ?
								0f :
								(lastIntersection - intersection).Length;


						totalDistance = totalDistance - distance;
						yCoord = 1 + 2 * totalDistance / splineLength;
						// A location midway between the planes gives 0, one on plane1 gives -1.
						yLoc = -1 + 2 * (position - intersection).Length / (intersection2 - intersection).Length;
						break;
					}
					else
					{
						var position = splineMod.GetWorldPosition(splineLocation);
						Line line = Line.NewLine(position, Plane1.Normal);
						Vector3 intersection;
						Line.Intersects(line, Plane1, out intersection);
						float distance = (lastIntersection == Vector3.Zero) ?
								0f :
								(lastIntersection - intersection).Length;
						totalDistance = totalDistance - distance;
						lastIntersection = intersection;
					}
				}
			}
			yLoc = Math.Abs(yLoc) > 1 ? yLoc < 0 ? -1 : 1 : yLoc;
			float yCord1 = Math.Abs(yCoord) > 1 ? yCoord < 0 ? -1 : 1 : yCoord;
			return new Vector2(yLoc, yCord1);
		}

		/// <summary>
		/// Locates splineLoc as ComputeCoordinatesInCurvedMPRView does and combines the translation
		/// (x, y, 0) with a rotation built from the spline tangent at that point.
		/// </summary>
		public Matrix ComputeTransformToCurvedMPRView(ISplineModel splineMod, SplineLocation splineLoc)
		{
			float splineLength = (float)splineMod.Spline.TotalLength;
			Vector3 lastIntersection = Vector3.Zero;
			float totalDistance = 0;
			float yCoord = totalDistance;
			float yLoc = 0;
			Matrix rotationMatspecial = Matrix.Identity;
			if (SplineLocations != null)
			{
				for (int SplineLocs = 0; SplineLocs < SplineLocations.Count; SplineLocs++)
				{
					SplineLocation splineLocation = SplineLocations[SplineLocs];
					if ((splineLocation.Segment == splineLoc.Segment && splineLocation.T >= splineLoc.T) || splineLocation.Segment > splineLoc.Segment)
					{
						var position = splineMod.GetWorldPosition(splineLoc);
						Line line = Line.NewLine(position, Plane1.Normal);
						Vector3 intersection;
						Line.Intersects(line, Plane1, out intersection);
						Vector3 intersection2;
						Line.Intersects(line, Plane2, out intersection2);

						float distance = (SplineLocs == 0) ?
								0f :
								 (lastIntersection - intersection).Length;


						totalDistance = totalDistance - distance;
						yCoord = 1 + 2 * totalDistance / splineLength;
						yLoc = -1 + 2 * (position - intersection).Length / ((intersection2 - intersection).Length);

						var preT = splineMod.Spline.GetTangent(splineLoc);
						// The arc cosine only reaches 0..π, so π is added when the tangent's X is
						// positive; the result plus the cut angle turns about the camera forward,
						// followed by a fixed turn about X.
						var difference = Math.Acos(Vector3.Dot(preT, new Vector3(0, 1, 0)));
						if (preT.X > 0)
							difference += Math.PI;
						rotationMatspecial = Matrix.RotationAxis(CurvedCamera.CameraForward, this.SplineModel.CutAngle + (float)difference) * Matrix.RotationAxis(new Vector3(1, 0, 0), 1.7453293f);

						break;
					}
					else
					{
						var position = splineMod.GetWorldPosition(splineLocation);
						Line line = Line.NewLine(position, Plane1.Normal);
						Vector3 intersection;
						Line.Intersects(line, Plane1, out intersection);
						float distance = (lastIntersection == Vector3.Zero) ?
								0f :
								(lastIntersection - intersection).Length;
						totalDistance = totalDistance - distance;
						lastIntersection = intersection;
					}
				}
			}
			yLoc = Math.Abs(yLoc) > 1 ? yLoc < 0 ? -1 : 1 : yLoc;
			float yCord1 = Math.Abs(yCoord) > 1 ? yCoord < 0 ? -1 : 1 : yCoord;
			var result = rotationMatspecial * Matrix.Translation(yLoc, yCord1, 0);

			return result;
		}

		/// <summary>
		/// Inverse of the y mapping: turns a y coordinate from the last Draw into a spline
		/// location. Values above the first y return the first sample and values below the last
		/// return the last sample; anything else is interpolated between the bracketing pair.
		/// </summary>
		public SplineLocation FindSyncSplineLocation(float yLoc, int prevSegment)
		{
			if (yLoc > _yCoordinates[0])
			{
				return SplineLocations[0];
			}
			if (yLoc < _yCoordinates[_yCoordinates.Count - 1])
			{
				return SplineLocations[SplineLocations.Count - 1];
			}
			Tuple<int, int> segments = FindSplineSegment(yLoc, _yCoordinates);
			if (segments != null)
			{
				float yLoc1 = _yCoordinates[segments.Item1];
				float yLoc2 = _yCoordinates[segments.Item2];
				// Fraction from the later sample toward the earlier one: y values 0.5 and 0.3 with
				// yLoc 0.35 give 0.25.
				float segT = (yLoc - yLoc2) / (yLoc1 - yLoc2);
				var segment1 = SplineLocations[segments.Item1];
				var segment2 = SplineLocations[segments.Item2];
				int finalseg;
				float finalT;
				// Across a segment boundary the sample whose T is 0 marks the boundary and the
				// result lands on the other sample's segment; if neither T is 0 an exception is
				// thrown.
				if (segment1.Segment != segment2.Segment)
				{
					if (segment1.T == 0)
					{
						finalseg = segment2.Segment;
						finalT = segment2.T + segT * (1 - segment2.T);
					}
					else if (segment2.T == 0)
					{
						finalseg = segment1.Segment;
						finalT = segment1.T + (1 - segT) * (1 - segment1.T);
					}
					else
					{
						throw new ArgumentException("Input is not valid or could not find the spline location.");
					}
				}
				else
				{
					finalseg = segment2.Segment;
					// Same segment: T moves from the later sample toward the earlier one, so T
					// values 0.2 and 0.6 with segT 0.25 give 0.5.
					finalT = segment2.T + segT * (segment1.T - segment2.T);
				}
				return new SplineLocation(finalseg, finalT);
			}
			throw new ArgumentException("Input is not valid or could not find the spline location.");
		}

		/// <summary>
		/// Binary search over the descending y list for adjacent indices with yCoordinates[left]
		/// &gt;= yLoc &gt;= yCoordinates[right]; out-of-range values and fewer than two samples
		/// return null.
		/// </summary>
		private Tuple<int, int> FindSplineSegment(float yLoc, List<float> yCoordinates)
		{
			if (yLoc > yCoordinates[0] || yLoc < yCoordinates[yCoordinates.Count - 1])
			{
				return null;
			}
			if (SplineLocations != null && SplineLocations.Count > 1)
			{
				int left = 0;
				int right = yCoordinates.Count - 1;
				while (true)
				{
					if (right - left == 1)
					{
						if (yCoordinates[left] >= yLoc && yLoc >= yCoordinates[right])
						{
							break;
						}
						return null;
					}
					var middle = (int)Math.Floor((left + right) / 2f);
					// The list descends, so a smaller middle value means yLoc lies toward the
					// start and a larger one toward the end.
					if (yCoordinates[middle] < yLoc)
					{
						right = middle;
						continue;
					}
					if (yCoordinates[middle] > yLoc)
					{
						left = middle;
						continue;
					}
					// An exact hit pairs the middle index with the one before it; middle is at
					// least 1 here because right minus left is at least 2.
					left = middle - 1;
					right = middle;
					break;
				}
				return new Tuple<int, int>(left, right);
			}
			return null;
		}
	}
}
