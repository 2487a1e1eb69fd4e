/*
 * Base for slab-style slice models that provide their own triangles through GetDrawingVertices and
 * share one drawing routine. Draw looks up the volume settings for the container's active layer
 * and fixed view. When the blending technique is VR, it first draws the triangles with blending
 * off and Slope and Intercept forced to 1.0. It then draws them again with the normal effect from
 * SetupEffect.
 */
using System.Collections.Generic;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing
{
    public abstract class SlicesParallelSlab : SlicesBase
    {
        #region SlicesBase overrides
        protected abstract List<Vector3> GetDrawingVertices(ImageDrawingArgs e);

        public override void Draw(ImageDrawingArgs e)
        {
            if (ModelValid)
            {
                List<Vector3> vertices = this.GetDrawingVertices(e);
                // An empty vertex list skips both the settings lookup and drawing.
                if (vertices.Count > 0)
                {
                    var container = e.Container as DrawingContainerBase;
                    VolumeSettings volSettings = e.Container.Scene.GetVolumeSettingsByGuidAndFixedView(container.ActiveLayer, e.Container.FixedView);
                    // The fusion flag decides which blending technique the volume settings report.
                    bool isFusion = e.Container is FusionContainer3D;
                    if (volSettings.GetBlendingTechnique(isFusion) == BlendingTechnique.VR)
                        DrawWhiteSurface(e.Renderer, e.Container, vertices, volSettings);
                    ITexture3DParams param = SetupEffect(e.Renderer, e.Container);
                    (param as IVertex3DParams).SetVertices3D(vertices, DrawingType.TriangleList);
                    e.Renderer.Draw(param);
                }
            }
        }
        #endregion

        /// <summary>
        /// Same geometry and effect setup as the main pass, drawn before it, but with blending
        /// disabled and Slope and Intercept both set to 1.0.
        /// </summary>
        private void DrawWhiteSurface(IRenderer renderer, IDrawingContainer container, List<Vector3> vertices, VolumeSettings volSettings)
        {
            ITexture3DParams param = SetupEffect(renderer, container);
            param.Blending.BlendingTechnique = BlendingTechnique.None;
            param.Volume.Slope = 1.0f;
            param.Volume.Intercept = 1.0f;
            (param as IVertex3DParams).SetVertices3D(vertices, DrawingType.TriangleList);
            renderer.Draw(param);
        }
    }
}
