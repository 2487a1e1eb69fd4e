/*
 * Settings for a flat single-colour draw with an optional drop shadow. ApplyParams sets up the
 * normal pass, and ApplyDropShadow reuses it before setting the position matrix and colour again
 * for the shadow pass.
 */
using System;

namespace Meltavex.PACS.Graphics
{
	public class SimpleParams : Vertex3DParams, ISimpleParams, IVertex3DParams, IVertexBaseParams, IParamApply, IDisposable, IParamApplyDropShadow, ICloneable<ISimpleParams>
	{
		// Properties
		public IRendererParams Renderer { get; private set; }

		public IShadowParams DropShadow { get; private set; }

		public PixelValue Color { get; set; }

		public SimpleParams()
		{
			DropShadow = new ShadowParams();
			Renderer = new RendererParams();
			Color = PixelValue.White;
		}

		public ISimpleParams Clone(bool deep)
		{
			var ent = (SimpleParams)MemberwiseClone();
			if (deep)
			{
				if (DropShadow != null)
				{
					ent.DropShadow = DropShadow.Clone(deep);
				}
				if (Renderer != null)
				{
					ent.Renderer = Renderer.Clone(deep);
				}
			}
			return ent;
		}

		public override void ApplyParams(IParamSetter s)
		{
			base.ApplyParams(s);
			Renderer.ApplyParams(s);
			s.SetValue("ForeColor", Color);
			s.SetBlending(BlendingTechnique.Add, 0.0f);
		}

		/// <summary>
		/// ApplyParams runs first, so the shadow's WorldViewProj and ForeColor are the last values
		/// set under those names. The factor 2 / size turns the pixel offset into a span of 2 units
		/// across the viewport; for example, offset (1, -1) on an 800x600 viewport gives (0.0025,
		/// -0.00333).
		/// </summary>
		public void ApplyDropShadow(IParamSetter s, Viewport viewport)
		{
			ApplyParams(s);
			s.SetValue("WorldViewProj", Renderer.WorldTransform * Renderer.ViewTransform * Renderer.ProjectionTransform * Matrix.Translation(2.0f * DropShadow.ShadowOffset.X / viewport.Width, 2.0f * DropShadow.ShadowOffset.Y / viewport.Height, 0.0f));
			s.SetValue("ForeColor", DropShadow.ShadowColor);
		}
	}
}
