/*
 * Draws a fused view by rendering the scene once per image loader into an offscreen texture the
 * size of the control. Each render is then composited onto the real target as a full-target quad,
 * blended by that layer's blend factor. The offscreen texture is reused across loaders within a
 * pass. It is recreated when the control size changes and released in OnRenderEnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Properties;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class FusionContainer3D : DrawingContainer3D
    {
        //Constructors:
        public FusionContainer3D() { }
        public FusionContainer3D(SceneModel scene, ICamera camera)
            : base(scene, camera) 
        { 
            // Only this constructor sets the fusion capture description.
            _captureDescription = Strings.CaptureDescriptionFusion; 
        }

        protected override void SetupControlViewSettings(FixedView fixedView)
        {
            this.ControlSettings = Drawing.ControlSettings.GetDefaultFusionControlSettings();
            ViewSettings.SetDefaultMprViewSettings(this.ViewSettings);
        }

        /// <summary>
        /// Offscreen target shared by every loader in one render pass; null between passes.
        /// </summary>
        private ITexture2D _fusionSurface;
        protected override void OnRenderScene(IRenderer renderer)
        {
            renderer.Clear(PixelValue.FromByte(BackColor.R, BackColor.G, BackColor.B, BackColor.A));
            foreach (var loader in Scene.ImageLoaders)
            {
                // After the loop, ActiveLayer is left at the last loader's presentation ID.
                ActiveLayer = loader.PresentationId;

                if (_fusionSurface != null)
                {
                    if (_fusionSurface.PixelRegion.Width != Width || _fusionSurface.PixelRegion.Height != Height)//if the control size changed, the old texture is now invalid.
                    {
                        _fusionSurface.Dispose();
                        _fusionSurface = null;
                    }
                }

                // Created lazily at the control's size, both on first use and after a resize
                // disposed the old one.
                if (_fusionSurface == null)
                    _fusionSurface = GraphicsProvider.CreateSingleTexture2D(new PixelRegion(Width, Height, PixelType.ARGB), 1);

                // Base rendering is redirected into the texture and the previous target is
                // restored before compositing.
                renderer.SetRenderTarget(_fusionSurface);
                base.OnRenderScene(renderer);
                renderer.RestoreRenderTarget();

                Texture2DParams tParams = new Texture2DParams();
                // Written as a scale by 2 followed by a shift of -1, which maps coordinates 0 and
                // 1 to -1 and 1; with identity view and projection this spans clip space.
                tParams.Renderer.WorldTransform = Matrix.Scaling(2, 2, 1) * Matrix.Translation(-1, -1, 0);
                tParams.Renderer.ViewTransform = Matrix.Identity;
                tParams.Renderer.ProjectionTransform = Matrix.Identity;
                tParams.Image.Texture = _fusionSurface;
                // Intercept 0 and slope 1 pass texture values through unchanged.
                tParams.Image.Intercept = 0f;
                tParams.Image.Slope = 1f;
                
                // The blend factor is looked up per presentation ID and fixed view, so each layer
                // can blend differently.
                var blendfactor = Scene.GetVolumeSettingsByGuidAndFixedView(loader.PresentationId, FixedView).BlendFactor;

                tParams.Blending.BlendFactor = blendfactor;
                tParams.Blending.BlendingTechnique = BlendingTechnique.Average;

                tParams.Vertices3D = GraphicsProvider.UnitRectangle;

                renderer.Draw(tParams);
                
            }
        }

        /// <summary>
        /// Releases the offscreen texture once per pass so the next pass creates a fresh one.
        /// </summary>
        protected override void OnRenderEnd(IRenderer renderer)
        {            
            if (_fusionSurface != null)
            {
                _fusionSurface.Dispose();
                _fusionSurface = null;
            }
            base.OnRenderEnd(renderer);
        }

        /// <summary>
        /// Lists distinct presentation IDs in loader order; duplicates from several loaders appear
        /// once.
        /// </summary>
        public override List<string> ImageLayers
        {
            get 
            {
                List<string> output = new List<string>();

                foreach (var loader in Scene.ImageLoaders)
                    if (!output.Contains(loader.PresentationId))
                        output.Add(loader.PresentationId);
                        
                return output;
            }
        }

        protected override void AdjustZoom()
        {
            base.ZoomToFill();
        }

        /// <summary>
        /// The clone shares this scene and active layer but gets a new camera built from the fixed
        /// view.
        /// </summary>
        public override DrawingContainer3D CloneForSeriesCapture()
        {
            return new FusionContainer3D(Scene, CameraModel.CreateCamera(FixedView)) { ActiveLayer = ActiveLayer };
        }
    }
}
