/*
 * Exposes scene begin and end, clearing, flushing and render target switching. It hands out one
 * effect object per family, chosen by that family's technique mask from the Enums flag types; the
 * dots and simple effects take no mask.
 */
using System;

namespace Meltavex.PACS.Graphics {
	public interface IDriverRenderer {
		IGraphicsProvider GraphicsProvider { get; }

		Viewport Viewport { get; }

		void BeginScene();

		void Clear(PixelValue color);

		void EndScene();

		void Flush();

		void Flush(Boolean isBlocking);

		void SetRenderTarget(ITexture2D texture);

		void RestoreRenderTarget();


		IEffect2D       GetEffect2D(EffectTechnique2D technique);
		IEffect3D       GetEffect3D(EffectTechnique3D technique);
		IEffectMath2D   GetEffectMath2D(EffectTechniqueMath2D technique);
		IEffectMath3D	GetEffectMath3D(EffectTechniqueMath3D technique);
		IEffectDots     GetEffectDots();
		IEffectSimple   GetEffectSimple();
		IEffectText     GetEffectText(EffectTechniqueText technique);
	}
}
