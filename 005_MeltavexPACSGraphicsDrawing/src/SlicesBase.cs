/*
 * Shared machinery for models that draw a 3D image volume as textured polygons cut through its
 * cube. Subclasses choose a starting plane, an advance vector and a slice limit, and
 * FindIntersections turns them into a triangle list in cube coordinates while counting the planes
 * that produced a polygon. SetupEffect gathers per-container volume settings, colour map,
 * lighting, highlight and clip textures into renderer parameters. For additive blending it reads
 * the plane count left by the most recent FindIntersections call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
	public abstract class SlicesBase: DrawingModelContainerSpecific
	{
        #region Properties

        protected Image3DModel _image3d;
		public Image3DModel Image3DModel 
        { 
            get { return _image3d; }
            set { _image3d = value; }
        }
		
		/// <summary>
		/// A model with no image, or with an invalid one, is never valid, which also hides it
		/// through IsVisibleInContainer.
		/// </summary>
		public override bool ModelValid { get { return _image3d != null && _image3d.ModelValid; } }

		public override string Name { get { return "Image Slices"; } }

        /// <summary>
        /// Number of planes that yielded a polygon in the last FindIntersections call; reset to
        /// zero at the start of each call.
        /// </summary>
        protected int _avgPlaneCount;

        protected float _planeSpacingLength;

        protected float _sliceSpacing;

        protected Plane _initialPlane;

        protected Vector3 _planeAdvanceAmt;

        protected int _maxSlice;
        #endregion Properties

        #region Methods

        public override bool IsVisibleInContainer(IDrawingContainer container)
		{
			// Drawn only when the container's active layer is this image's presentation id and the
			// image's trigger time is active there.
			return base.IsVisibleInContainer(container) && container.ActiveLayer == _image3d.PresentationId && _image3d.IsMyTriggerTimeActive(container) && ModelValid;
		}

		/// <summary>
		/// Slices take no part in picking: mouse points map to the origin and hit tests always
		/// fail.
		/// </summary>
		public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
		{
			return Vector3.Zero;
		}
		public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
		{
			return false;
		}

		#endregion Methods
        protected ColorMapTextureCache _textureCache;

        public SlicesBase()
            : base()
        {
            VisibleViews = FixedView.GroupAll;
            DrawType = DrawType.Image;
            DrawStage = DrawStage.Stage2_Image;
            _textureCache = new ColorMapTextureCache();
            TrackDisposable(_textureCache);
        }
        protected virtual ColorMap GetColorMap(IDrawingContainer container)
        {
            // Fusion containers show the fusion colour map from the image's volume settings; every
            // other container uses the regular one.
            var volSettings = container.GetVolumeSettings(_image3d.PresentationId);
            if (container is Drawing.Controls.FusionContainer3D)
                return volSettings.FusionColorMap;
            else
                return volSettings.ColorMap;
        }
        /// <summary>
        /// Builds a fresh parameter set per call from the renderer, filled from the container's
        /// volume and view settings and the image's textures and transforms. Subclasses override it
        /// to add flags on top of this result.
        /// </summary>
        protected virtual ITexture3DParams SetupEffect(IRenderer renderer, IDrawingContainer container)
        {
            var volSettings = container.GetVolumeSettings(_image3d.PresentationId);
            var Tex3Params = renderer.NewTexture3DParams();
            Tex3Params.Renderer.WorldTransform = _image3d.Cube.ToWorldTransform;

            #region Selection texture
            object selectionMap;
            // Applied only when the scene publishes a resource under this name; otherwise no
            // selection map is set.
            if (container.Scene.NamedResources.TryGetValue("IntensitySelection", out selectionMap))
            {
                Tex3Params.SelectionMap = (selectionMap as IntensitySelection).SelectionMapTexture;
            }
            #endregion

            #region Translation texture For Deformable registration

            IDeformableRegistration registrator;
            // The first deformable registration below the top model with the same presentation id
            // supplies a translation texture; with none, no translation map is set.
            if ((registrator = TopModel.GetAllDecendantsOfType<IDeformableRegistration>().Where(g => g.PresentationId == this.Image3DModel.PresentationId).FirstOrDefault()) != null)
            {
                Tex3Params.TranslationMap = registrator.GetTranslationTexture(Vector3.Zero, Vector3.AllOne);
            }
            #endregion

            #region Highlight texture
            // Highlighting needs the view setting, the model flag and a clip texture together;
            // clipping needs only the clip texture and a volume-group view. The texture itself is
            // assigned either way below.
            if (container.ViewSettings.ShowHighlights && _image3d.ClipTexture != null && _image3d.ShowHighlightTexture)
            {
                Tex3Params.UseHighlightTexture = true;
            }
            if (_image3d.ClipTexture != null && container.FixedView.HasFlag(FixedView.GroupVolume))
            {
                Tex3Params.UseClipTexture = true;
            }
            #endregion
            Tex3Params.ClipHighlightTexture = _image3d.ClipTexture;

            #region Pixel Shift Argb
            // ARGB volumes get fixed per-channel factors; other pixel types leave ArgbFactors
            // untouched.
            if (_image3d.PixelRegion.PixelType == PixelType.ARGB)
            {
               Tex3Params.ArgbFactors = new Vector4(0.00390625f, 0f, 0f, 1f); 
            }
            
            #endregion

            // Lighting is filled only for VR blending, with all directions expressed in the cube's
            // local space.
            if (volSettings.BlendingTechnique == BlendingTechnique.VR)
            {
                Tex3Params.Lighting.LightingTechnique = container.ViewSettings.LightingTechnique;
                Tex3Params.Lighting.LightingDirection = container.ViewSettings.LightingDirection;
                if (Tex3Params.Lighting.LightingDirection == LightingDir.Camera)
                {
                    // In camera-light mode the camera position, mapped into cube space, serves as
                    // both light and half direction.
                    var cameraPosition = Vector3.TransformCoordinate(container.Camera.CameraPosition, _image3d.Cube.FromWorldTransform);
                    Tex3Params.Lighting.LightDir = cameraPosition;
                    Tex3Params.Lighting.HalfDir = cameraPosition;
                }
                else
                {
                    // Otherwise the light direction goes from camera to world to cube space and is
                    // negated; the halfway vector is the normalized sum of it and the reversed
                    // view direction, as in Blinn-Phong shading.
                    var lightDir = Vector3.TransformNormal(container.Camera.LightDirection, container.Camera.ToWorldTransform);
                    lightDir = -Vector3.Normalize(Vector3.TransformNormal(lightDir, _image3d.Cube.FromWorldTransform));
                    var halfDir = Vector3.Normalize(Vector3.TransformNormal(-container.Camera.CameraForward, _image3d.Cube.FromWorldTransform));
                    var halfway = Vector3.Normalize(lightDir + halfDir);
                    Tex3Params.Lighting.LightDir = lightDir;
                    Tex3Params.Lighting.HalfDir = halfway;
                }
                Tex3Params.Lighting.TexelOffset = Vector3.TransformCoordinate(new Vector3(1f, 1f, 1f), _image3d.Cube.FromParentTransform);
                Tex3Params.Lighting.Ambient = volSettings.LightAmbient;
                Tex3Params.Lighting.Diffuse = volSettings.LightDiffuse;
                Tex3Params.Lighting.Shininess = volSettings.LightShininess;
                Tex3Params.Lighting.Specular = volSettings.LightSpecular;
                Tex3Params.Lighting.Cutoff = volSettings.LightCutoff;
            }

            #region number of planes
            // Additive blending divides the smallest world extent by PlaneSpacing and caps it with
            // _avgPlaneCount: extents 200, 150 and 100 with spacing 0.5 give 200, so a last count
            // of 180 yields 180. Every other technique uses one plane.
            if (volSettings.BlendingTechnique == BlendingTechnique.Add)
            {
                var displaySize = _image3d.WorldBoundingBox.Value.Maximum - _image3d.WorldBoundingBox.Value.Minimum;
                var displaySizeMinAbs = Math.Min(displaySize.X, Math.Min(displaySize.Y, displaySize.Z));
                var numPlanes = (int)(displaySizeMinAbs / container.ViewSettings.PlaneSpacing);
                var minNumPlaneCount = Math.Min(_avgPlaneCount, numPlanes);
                Tex3Params.PlaneCount = minNumPlaneCount;
            }
            else
                Tex3Params.PlaneCount = 1;
            #endregion

            #region intercept and slope, ColorMap, MagFilter

            // Set once a tissue colour map has produced slope and intercept, so the volume
            // settings do not overwrite them.
            bool doneIntensityStuff = false;

            ColorMap colorMap = GetColorMap(container);
            if (colorMap != null)
            {
                Tex3Params.ColorMap = _textureCache.GetTexture(renderer.GraphicsProvider, colorMap);
                // Tissue maps derive slope and intercept from the texture's sign shift, rescale
                // slope and rescale intercept.
                if (colorMap is ColorMapTissues)
                {
                    doneIntensityStuff = true;
                    float slope = 1f;
                    float intercept = 0;
                    (colorMap as ColorMapTissues).GetSlopeIntercept(_image3d.Texture.PixelRegion.PixelInfo.SignShifted, _image3d.Texture.PixelRegion.PixelInfo.RescaleSlope, _image3d.Texture.PixelRegion.PixelInfo.RescaleIntercept, out slope, out intercept);
                    Tex3Params.Volume.Slope = slope;
                    Tex3Params.Volume.Intercept = intercept;
                }
            }
            if (!doneIntensityStuff)
            {
                Tex3Params.Volume.Intercept = volSettings.GetIntercept(container);
                Tex3Params.Volume.Slope = volSettings.GetSlope(container);
            }
            var mag = container.ViewSettings.FilteringTechnique;
            Tex3Params.Volume.MagFilter = mag;
            Tex3Params.Volume.ParameterizedFilter_B = container.ViewSettings.ParameterizedFilter_B;
            Tex3Params.Volume.ParameterizedFilter_C = container.ViewSettings.ParameterizedFilter_C;
            if (_image3d.Texture.PixelRegion.PixelInfo.HasPixelPadding)
            {
                Tex3Params.Volume.HasPixelPadding = true;
                Tex3Params.Volume.PixelPaddingMax = _image3d.Texture.PixelRegion.PixelInfo.PixelPaddingMax.R;
                Tex3Params.Volume.PixelPaddingMin = _image3d.Texture.PixelRegion.PixelInfo.PixelPaddingMin.R;
            }
            #endregion intercept and slope, ColorMap

            Tex3Params.Volume.Texture = _image3d.Texture;
            var isFusion = container is Drawing.Controls.FusionContainer3D;
            Tex3Params.Blending.BlendingTechnique = volSettings.GetBlendingTechnique(isFusion);
            Tex3Params.AlphaMultiplier = 1f;
            return Tex3Params;
        }

        /// <summary>
        /// Steps a plane through the cube and collects every cut as triangles. The first plane is
        /// always tried because d starts at 0; after each step d becomes |D| of the moved plane.
        /// Cuts are computed only while d is below √3. The loop ends at maxSlice planes, or once d
        /// is at least √3 and no longer shrinking, so a plane starting outside can still walk in
        /// and through.
        /// </summary>
        protected List<Vector3> FindIntersections(Plane initPlane, Vector3 planeAdvanceAmt, int maxSlice)
        {
            List<Vector3> resultList = new List<Vector3>();
            int count = 0;
            float d = 0;
            float prevD = d;

            _avgPlaneCount = 0;
            Matrix blockTransMat = Matrix.Translation(planeAdvanceAmt);
            while (count < maxSlice && (d <= prevD || d < Math.Sqrt(3)))
            {
                count++;
                if (d < Math.Sqrt(3))
                {
                    var intersections = _image3d.Cube.GetIntersectionWithPlane(initPlane);
                    // Fewer than three intersection points form no polygon and are skipped without
                    // counting.
                    if (intersections != null && intersections.Length >= 3)
                    {
                        resultList.Add(intersections[0]);
                        resultList.Add(intersections[1]);
                        resultList.Add(intersections[2]);

                        //Handling polygon shape (higher than triangle)
                        if (intersections.Length > 3)
                        {
                            // Larger polygons are fanned from their first point: a pentagon 0..4
                            // becomes (0,1,2), (0,2,3), (0,3,4), nine vertices.
                            for (int index = 3; index < intersections.Length; index++)
                            {
                                resultList.Add(intersections[0]);
                                resultList.Add(intersections[index - 1]);
                                resultList.Add(intersections[index]);
                            }
                        }

                        _avgPlaneCount++;
                    }
                }
                // Translating by planeAdvanceAmt moves the plane one step; the normal stays and
                // only D changes, whose magnitude drives the loop test.
                initPlane = Plane.Transform(initPlane, blockTransMat);
                prevD = d;
                d = (float)Math.Abs(initPlane.D);
            }

            return resultList;
        }

        /// <summary>
        /// Image pixel size scaled by the view's PlaneSpacing, the same spacing SlicesMPR computes
        /// inline.
        /// </summary>
        protected float GetOptimalSpacing(IDrawingContainer container)
        {
            var imagePixelSize = _image3d.GetImagePixelSize();
            return imagePixelSize * container.ViewSettings.PlaneSpacing;
        }
    }
}
