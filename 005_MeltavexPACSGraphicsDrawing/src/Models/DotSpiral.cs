/*
 * Draws a red dot pattern as a recursive spiral: a centre dot plus arms fanned around the origin,
 * where large dots sprout two smaller side arms. SpiralSettings drives every position and size.
 * The results are collected as 4D vertices (x, y, z, size) and sent to the renderer in a single
 * dot draw with identity world, view and projection transforms. The circle sprite is created on
 * the first draw from GraphicsProvider, which must be set by then. Dispose releases the sprite,
 * and the next draw recreates it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Meltavex.PACS.Graphics.TestPatterns;

namespace Meltavex.PACS.Graphics.Drawing.Models
{
    /// <summary>
    /// Model for drawing annotations, put on top of other stuff
    /// </summary>
    public class DotSpiral : IDrawable
    {
        private IGraphicsProvider _graphicsProvider;
        private ITexture2D _circle;

        /// <summary>
        /// The graphics provider used to create textures for drawing
        /// </summary>
        public IGraphicsProvider GraphicsProvider
        {
            get { return _graphicsProvider; }
            set { _graphicsProvider = value; }
        }

        private SpiralSettings _settings = new SpiralSettings();

        public SpiralSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
            }
        }

        /// <summary>
        /// Draws the model
        /// </summary>
        public void OnDraw(ImageDrawingArgs e)
        {
            // If there's no texture draw with, make one
            if (_circle == null)
            {
                _circle = _graphicsProvider.CreateSingleTexture2D(new PixelRegion(256, 256, PixelType.ARGB),
                                                                  1);
                // The write lock is released right after filling, before the texture reaches the
                // renderer.
                new CirclePattern(new PixelRegion(256,256,PixelType.ARGB)).Fill(_circle.LockForWriting());
                _circle.UnlockAll();
            }

            // Setup parameters
            IDotParams parameters = e.Renderer.NewDotParams();
            // Turn off culling
            parameters.Renderer.Culling = false;
            // Set transforms
            parameters.Renderer.WorldTransform = Matrix.Identity;
            parameters.Renderer.ViewTransform = Matrix.Identity;
            parameters.Renderer.ProjectionTransform = Matrix.Identity;

            // Set color and image to use for the dots
            parameters.Color = PixelValue.Red;
            parameters.Image = _circle;

            List<Vector4> vertices = new List<Vector4>();

            // W holds the dot size; the centre dot uses CenterSize.
            vertices.Add(new Vector4(0, 0, 0, _settings.CenterSize));

            float _currentAngle = _settings.StartAngle;
            float _sweepAngle = _settings.BendAngle;
            float _addAngle = _settings.AddAngle;
            float _startingDistance = _settings.StartDistance;

            // Draws one arm per AddAngle step over a full turn, so AddAngle must be positive for
            // the loop to end. E.g. AddAngle 2 gives arms at 0, 2, 4 and 6 radians. With the left
            // factor first, each arm is bent by BendAngle, pushed StartDistance out along X, then
            // turned to its arm angle.
            for (float _currentArm = 0; _currentArm < (float)(2*Math.PI); _currentArm+=_addAngle)
            {
                AddSpiralArm(vertices, 1,
                             Matrix.RotationZ(_sweepAngle)
                             * Matrix.Translation(_startingDistance, 0, 0)
                             * Matrix.RotationZ(_currentAngle + _currentArm));
            }
  
            parameters.SetVertices4D(vertices);

            e.Renderer.Draw(parameters);
        }

        protected void AddSpiralArm(List<Vector4> vertices, float scale, Matrix transform)
        {
            int numberDots = _settings.NumberDots;
            float gaussianHeight = _settings.GaussianHeight;
            float currentDistance = 0;
            Matrix currentTransform;

            for (int currentDot = 0; currentDot < numberDots; currentDot++)
            {
                float dotSize = Gaussian(
                    _settings.GaussianHeight,
                    _settings.GaussianCenter,
                    _settings.GuassianWidth,
                    currentDot);
                // The polar angle grows from 0 toward SweepAngle along the arm and is reshaped by
                // SweepPower. The radius is the running sum of earlier final dot sizes times
                // DistanceFactor, so bigger dots spread the arm out.
                float angle =
                    (float)Math.Pow(_settings.SweepAngle  * currentDot / numberDots, _settings.SweepPower);
                Vector3 dotPosition
                    = new Vector3(
                        (float)(currentDistance * _settings.DistanceFactor * Math.Cos(angle)),
                        (float)(currentDistance * _settings.DistanceFactor * Math.Sin(angle)),
                        0);
                Vector3 finalPosition = Vector3.TransformCoordinate(dotPosition, transform);

                float finalDotSize = dotSize * scale + _settings.DotSizeAdd;
                vertices.Add(new Vector4(finalPosition, finalDotSize));

                // A dot above RecursionCutoff spawns two child arms at its position: one a quarter
                // turn from the local direction and one facing the opposite way. Both use scale
                // RecursionFactor*scale*dotSize/GaussianHeight. Recursion ends only when sizes
                // drop to the cutoff, so that factor must shrink the scale and DotSizeAdd must
                // stay below RecursionCutoff.
                if (finalDotSize > _settings.RecursionCutoff)
                {
                    currentTransform
                        = Matrix.RotationZ(angle + (float)Math.PI / 2)
                          * Matrix.Translation(dotPosition)
                          * transform;
                    AddSpiralArm(vertices,
                                 _settings.RecursionFactor * scale * dotSize / gaussianHeight,
                                 currentTransform);
                    currentTransform
                        = Matrix.RotationZ((float)Math.PI) * currentTransform;
                    AddSpiralArm(vertices,
                                 _settings.RecursionFactor * scale * dotSize / gaussianHeight,
                                 currentTransform);
                }

                currentDistance += finalDotSize;
            }
        }

        /// <summary>
        /// Bell curve over the dot index, peaking at height when x equals center and falling off by
        /// width. E.g. height 10, center 5, width 2 gives 10 at x 5 and about 6.07 at x 7.
        /// </summary>
        protected float Gaussian(float height, float center, float width, float x)
        {
            return (float)(height*Math.Exp(-Math.Pow(x-center, 2)/2/width/width));
        }

        #region IDrawable Members

        /// <summary>
        /// Reports the largest possible Z index.
        /// </summary>
        public float ZIndex
        {
            get { return float.MaxValue; }
        }

        #endregion


        #region IDisposable Members

        public void Dispose()
        {
            if (_circle != null)
            {
                _circle.Dispose();
                _circle = null;
            }
        }

        #endregion

        #region IDrawable Members


        public DrawType DrawType
        {
            get { return DrawType.Annotation; }
        }

        #endregion
    }
}
