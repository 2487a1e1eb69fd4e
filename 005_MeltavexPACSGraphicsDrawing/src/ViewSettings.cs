/*
 * Per-view camera and rendering settings, kept as public fields for serialization. Range
 * attributes on numeric fields supply the limits and the step or factor used by the range helpers.
 * Static helpers overwrite selected fields to give endoscopic, panorama, MPR and curved MPR
 * defaults, leaving every other field as it was. The instance methods derive frustum extents at
 * the near plane, and panorama angle bounds, from a viewport size in pixels.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
    //simple settings, we should use int/float just mostly for easy serialization
    public class ViewSettings:SettingsBase
    {        
        #region Collapse
        [XmlAttribute("id")]
        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Each instance gets a fresh Guid, which deserialization overwrites through the ID
        /// property, stored as the XML attribute id.
        /// </summary>
        private Guid _id = Guid.NewGuid();
        
        public int BackColor =  PixelValue.Black.ToArgb();
        public ProjectionType ProjectionType;
        

        /// <summary>
        /// The field is private, so SettingFields, which lists only public fields, never includes
        /// it. With factor 1.1, GoUp from 1 gives 1.1.
        /// </summary>
        [LogRangeAttribute(0.001, 1000d, 1.1)]
        private float _zoom = 1;
        [LinearRangeAttribute(0.01, 1000, 0.01)]
        public float Near = 0.1f;
        [LinearRangeAttribute(10, 1000, 10)]
        public float Far = 1000f;
        [LinearRangeAttribute(1, 1000, 1)]
        public float Thickness = 1;
        public float LastThickness = 1;
        [LinearRangeAttribute(1, 10000, 1)]
        public float Distance = 500f;

        [LinearRangeAttribute(0, Math.PI, .1)]
        public float FieldOfView = (float)Math.PI / 2.0f;

        public FieldOfViewMethod FieldOfViewMethod = FieldOfViewMethod.Diagonal;

        [LogRangeAttribute(0.1, 1000, 1.25)]
        public float PlaneSpacing = 0.5f;

        [LogRangeAttribute(0.1, 1000, 3)]
        public float PlaneSpacingMoving = 1.0f; 

        //This is not a setting.  It's to store the serialized value of PlaneSpacing, because
        // the value of PlaneSpacing changes to Moving while rendering, in an attempt to provide
        // a faster zooming experience.
        public float PlaneSpacingDefault = 0.5f;

        public float Zoom
        {
            get { return _zoom; }
            // The setter does not clamp to ZoomMin or ZoomMax.
            set { _zoom = value; }
        }

        public float FOVDegrees
        {
            // For example, the default PI/2 gives 90.
            get { return FieldOfView * 180f / (float)Math.PI; }  //turning FOV from radians to degrees
        }
        public static void SetDefault3DViewSettings(ViewSettings viewSettings)
        {
            //No changes at the moment
        }
        #endregion
        #region Endoscopic stuff
        public bool EndoscopicSphericalShells = true;
        public int EndoscopicLatitudes = 20;
        public int EndoscopicLongatudes = 20;
        public int EndoscopicFramesPerSec = 10;
        public float EndoscopicMMPerSec = 15;
        public int EndoscopicMinSleepMS = 5; //if x is the desired frames per second, then 1000/x-n is the sleep time
        public EndoscopicDirection EndoscopicDirection;
        public float EndoscopicLookAhead;
        public float EndoscopicScaling;
        #endregion
        public static void SetDefaultEndoscopicViewSettings(ViewSettings viewSettings)
        {
            // Overwrites only these four fields; everything else on the instance keeps its current
            // value.
            viewSettings.ProjectionType = ProjectionType.Perspective;
            viewSettings.Near = 1;
            viewSettings.Far = 100;
            viewSettings.LightingDirection = LightingDir.Camera;
        }
        #region Panorama stuff
        public float PanoramaOverlap = (float)Math.PI / 3f;
        public IPanoramaParams CalculatePanoramaParams(int width, int height)
        {
            // The azimuth half-span is half a turn plus half the overlap, so the view covers a
            // full turn plus the overlap.
            float iHalfWidth = (float)(Math.PI + PanoramaOverlap / 2f);
            // Gives the pixels one full turn would take when the width spans 2*PI plus the
            // overlap. For example, overlap PI/3 and width 700 give 700 * 6/7 = 600.
            float iWidth = (float)(width * 2f * Math.PI / (2f * Math.PI + PanoramaOverlap));
            // The angular height keeps the pixel aspect. Height 300 with 600 pixels per turn gives
            // PI, so inclination runs from 0 to PI around PI/2.
            float iHeight = (float)(height / iWidth * 2f * Math.PI);
            return new PanoramaParams()
            {
                AzmithBounds = new Vector2(-iHalfWidth, iHalfWidth),
                InclinationBounds = new Vector2((float)(Math.PI / 2f - iHeight / 2f), (float)(Math.PI / 2f + iHeight / 2f)),
                RadiusBounds = new Vector2(0, Far),
            };
        }
        #endregion
        public static void SetDefaultPanoramaViewSettings(ViewSettings viewSettings)
        {
            viewSettings.ProjectionType = ProjectionType.Panorama;
            viewSettings.Near = 1;
            viewSettings.Far = 100;
            viewSettings.LightingDirection = LightingDir.Camera;
            // Beyond the endoscopic values, this also switches to spherical coordinates and
            // narrows the overlap to PI/12. It also sets zero look-ahead and SmoothTangentMM 10.
            viewSettings.SphericalCoord = true;
            viewSettings.PanoramaOverlap = (float)Math.PI / 12f;
            viewSettings.EndoscopicLookAhead = 0;
            viewSettings.SmoothTangentMM = 10;
        }
        public static void SetDefaultMprViewSettings(ViewSettings viewSettings)
        {
            viewSettings.Thickness = 1f;
        }


        public static void SetDefaultCurvedMPRSettings(ViewSettings viewSettings)
        {
            // MPR defaults are applied first and the projection type after, so curved MPR also
            // gets thickness 1.
            SetDefaultMprViewSettings(viewSettings);
            viewSettings.ProjectionType = ProjectionType.CurvedMPR;
        }
        #region Calculate fov width and height
        public void CalculateFovWidthAndHeight(int width,int height, out float fovWidth, out float fovHeight)
        {
            FieldOfViewMethod method = FieldOfViewMethod;
            if (method == FieldOfViewMethod.MaxOfWidthHeight)
            {
                // A tie picks Height here, and MinOfWidthHeight below also maps a tie to Height,
                // so a square viewport uses Height for both.
                method = width > height ? FieldOfViewMethod.Width : FieldOfViewMethod.Height;
            }
            if (method == FieldOfViewMethod.MinOfWidthHeight)
            {
                method = width >= height ? FieldOfViewMethod.Height : FieldOfViewMethod.Width;
            }
            if (method == FieldOfViewMethod.Diagonal)
            {

                //cI = 2*N*tan(fov/2)
                double c = 2 * Near * Math.Tan(FieldOfView / 2.0);
                //fov = 2 * atan((c/2)/N);
                double theta = Math.Atan((double)width / (double)height);
                // c is the diagonal extent at the near plane, and theta = atan(width/height)
                // splits it into the two sides. For example, Near 0.1 and FOV PI/2 give c = 0.2,
                // and a square viewport gets about 0.141 for each side.
                fovWidth = (float)(c * Math.Sin(theta));
                fovHeight = (float)(c * Math.Cos(theta));
            }
            else
                if (method == FieldOfViewMethod.Width)
                {
                    // The width follows from the angle and the height from the pixel aspect. For
                    // example, Near 0.1, FOV PI/2 and 800x600 give 0.2 by 0.15.
                    fovWidth = (float)(2.0 * Near * Math.Tan(FieldOfView / 2.0));
                    fovHeight = fovWidth * height / width;
                }
                else if (method == FieldOfViewMethod.Height)
                {
                    fovHeight = (float)(2.0 * Near * Math.Tan(FieldOfView / 2.0));
                    fovWidth = fovHeight * width / height;
                }
                else
                {
                    // Any other method returns the pixel sizes unchanged.
                    fovWidth = width;
                    fovHeight = height;
                }
        }

        public float CalculateDiagonalFieldOfView(int width,int height)
        {
            if (FieldOfViewMethod == FieldOfViewMethod.Diagonal)
            {
                // The stored value is already a diagonal angle, so nothing is recalculated.
                return FieldOfView;
            }
            float fovWidth,fovHeight;
            CalculateFovWidthAndHeight(width, height, out fovWidth, out fovHeight);
            float fovDiagonalLength = (float)Math.Sqrt(fovWidth * fovWidth + fovHeight * fovHeight);
            // Turns the diagonal extent back into an angle. For example, 0.2 by 0.15 gives 0.25,
            // and 2*atan(0.25/0.2) is about 1.79 radians.
            return 2 * (float)Math.Atan2(fovDiagonalLength, 2 * Near);
        }
        #endregion
        #region Highlight
        public bool ShowHighlights = true;
        #endregion
        #region Lighting
        //this requires a call to shader recompile when the user changes it
        public LightingTechnique LightingTechnique;
        public LightingDir LightingDirection;
        #endregion
        #region UI Related Settings
        public float ZoomMax = 2f;
        public float ZoomMin = .04f;
        #endregion

        /// <summary>
        /// Static, so one value is shared by all instances and XmlSerializer skips it, yet
        /// SettingFields still lists it as a public field.
        /// </summary>
        public static decimal LineWidth = 2.0m;

        public bool MultiSampling = false;
        public FilteringTechnique FilteringTechnique = FilteringTechnique.Linear;

		#region MPRFiltering
        public float ParameterizedFilter_B = 2.7f;
        public float ParameterizedFilter_C = -1;
		#endregion
        #region Spherical Coorinates
        
        public bool SphericalCoord = false;
        public float SmoothTangentMM = 5;
        #endregion
    }
    

}
