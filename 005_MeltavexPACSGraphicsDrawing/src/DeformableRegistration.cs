using System;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Non-rigid registration: each movable volume gets a TranslationDCT deformation under its
    /// image grid, whose coefficients a Levenberg-Marquardt search fits so the deformed volume
    /// matches the fixed one (mean squared difference, rendered on the graphics card).
    /// DeformableTransformer then reads the deformation.
    /// </summary>
    public class DeformableRegistration : FixedRegistration
    {
        public class DeformableSettings : BaseSettings
        {
            /// <summary>
            /// Smoothing radius in mm the callers ask for; the score is taken on the volumes as
            /// they are.
            /// </summary>
            public float SmoothRadiusMM;

            public int MaxIterations;

            /// <summary>
            /// How far (texture units) a coefficient may move from where the search starts.
            /// </summary>
            public double MaxStep;

            /// <summary>
            /// Starts from no deformation instead of the one already on the volume.
            /// </summary>
            public bool ResetBeforeSearch;
        }

        public new void Run(IProgressTracker tracker)
        {
            var settings = Settings as DeformableSettings ?? new DeformableSettings();
            if (tracker != null)
                tracker.AddWork(MovableModels.Length);
            foreach (var moving in MovableModels)
            {
                var grid = moving.GetFirstAncestorsOfType<Image3DGrid>();
                var deformer = grid.Children.OfType<TranslationDCT>().FirstOrDefault();
                if (deformer == null)
                {
                    deformer = new TranslationDCT { ToParentTransform = Matrix.Scaling(grid.PixelRegion.Size) };
                    grid.Children.Add(deformer);
                    deformer.InitializeGrid();
                }
                else if (settings.ResetBeforeSearch)
                {
                    deformer.InitializeGrid();
                }

                Matrix placement = FixedModel.Cube.ToWorldTransform * moving.Cube.FromWorldTransform;
                var search = new LevenbergMarquardt
                {
                    StopMaxIterations = settings.MaxIterations,
                    MaxTotalStep = settings.MaxStep,
                    GradientCalcStep = settings.MaxStep > 0 ? settings.MaxStep / 10 : 1e-4
                };
                deformer.GridData = search.Run(deformer.GridData, data =>
                {
                    deformer.GridData = data;
                    return Score(placement, moving, 0, deformer.GetTranslationTexture(Vector3.Zero, Vector3.AllOne));
                });
                if (tracker != null)
                    tracker.AddDone(1);
            }
        }
    }
}
