using System;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Rigid registration: each movable volume is moved (translation and rotation) onto the fixed
    /// volume by the search of ImageRegistrationModule, scored on the graphics card as the mean
    /// squared difference. The result is applied to the movable models' transforms.
    /// </summary>
    public class FixedRegistration : ImageRegistrationModule
    {
        public class FixedSettings : BaseSettings
        {
            /// <summary>
            /// Smoothing radius in mm the callers ask for; the score is taken on the volumes as
            /// they are.
            /// </summary>
            public float SmoothRadiusMM;

            /// <summary>
            /// The search runs from the coarsest level (DownsampleMax: depth halved that many
            /// times) to the finest (DownsampleMin).
            /// </summary>
            public int DownsampleMin;
            public int DownsampleMax;

            /// <summary>
            /// Starts every volume from no movement instead of from the result of the volume
            /// before it.
            /// </summary>
            public bool ResetBeforeSearch;
        }

        public Image3DModel FixedModel { get; set; }

        public Image3DModel[] MovableModels { get; set; }

        public void Run(IProgressTracker tracker)
        {
            var settings = Settings as FixedSettings ?? new FixedSettings();
            if (tracker != null)
                tracker.AddWork(MovableModels.Length);
            float[] start = (float[])Starts.Clone();
            foreach (var moving in MovableModels)
            {
                if (settings.ResetBeforeSearch)
                    start = (float[])Starts.Clone();
                // Texture coordinates of the fixed volume to those of the moving one, as placed now.
                Matrix placement = FixedModel.Cube.ToWorldTransform * moving.Cube.FromWorldTransform;
                float[] pars = start;
                for (int level = Math.Max(settings.DownsampleMax, settings.DownsampleMin); level >= settings.DownsampleMin; level--)
                {
                    int l = level;
                    pars = FindBestRegistrationParams(pars, (float[])Steps.Clone(), (float[])Thresholds.Clone(),
                        p => Score(ComputeTransformFromParameters(p, _width, _height, _depth) * placement, moving, l));
                }
                ApplyToModel(moving, ComputeTransformFromParameters(pars, _width, _height, _depth));
                start = pars;
                if (tracker != null)
                    tracker.AddDone(1);
            }
        }

        /// <summary>
        /// The mean squared difference between the fixed volume and the moving one sampled through
        /// tx, at the given level of detail.
        /// </summary>
        protected float Score(Matrix tx, Image3DModel moving, int level, ITexture3D translationMap = null)
        {
            float slope = 1.0f / Math.Max(1, _planeCount);
            var mp = new Math3DParams();
            mp.DoSum = true;
            mp.DoSquare = true;
            mp.Blending.BlendingTechnique = BlendingTechnique.Average;
            mp.Volume.Texture = FixedModel.Texture;
            mp.Volume.Slope = slope;
            mp.Volume.Intercept = 0;
            mp.Volume.TextureTransform = Matrix.Identity;
            mp.Volume2.Texture = moving.Texture;
            mp.Volume2.Slope = -slope;
            mp.Volume2.Intercept = 0;
            mp.Volume2.TextureTransform = tx;
            mp.TranslationMap = translationMap;
            mp.UseTextureCoords = true;
            var sum = new Summation(PixelType.Float);
            RenderToSurface(mp, sum, level);
            return (float)(sum.R / sum.Count);
        }

        /// <summary>
        /// A fixed texture coordinate t samples the moving volume at t * p * placement; the moving
        /// model is moved so that point lands where t is in the world. In world space that is the
        /// inverse of p taken through the fixed volume's texture space.
        /// </summary>
        private void ApplyToModel(Image3DModel moving, Matrix p)
        {
            Matrix world = FixedModel.Cube.FromWorldTransform * Matrix.Invert(p) * FixedModel.Cube.ToWorldTransform;
            var parent = moving.Parent as DrawingModel;
            Matrix parentToWorld = parent != null ? parent.ToWorldTransform : Matrix.Identity;
            Matrix worldToParent = parent != null ? parent.FromWorldTransform : Matrix.Identity;
            moving.ToParentTransform = moving.ToParentTransform * parentToWorld * world * worldToParent;
        }
    }
}
