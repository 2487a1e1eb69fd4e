/*
 * Declares the drawing surface of the graphics layer: factories for each kind of parameter set,
 * scene and render-target control, and one Draw overload per parameter type. It also has direct
 * calls for simple shapes, dots and text. Each New method returns the exact type one Draw overload
 * takes, so a set is created, filled, then drawn. The direct calls take a nullable world transform
 * that defaults to null, which is distinct from passing an identity matrix.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics {
	/// <summary>
	/// Draws the parameter sets into the current render target between BeginScene and EndScene.
	/// </summary>
	public interface IRenderer {
		IGraphicsProvider GraphicsProvider { get; }

		Viewport Viewport { get; }

		RendererDefaults Defaults { get; set; }

		ISimpleParams NewSimpleParams();

		IDotParams NewDotParams();

		ITextParams NewTextParams();

		ITexture2DParams NewTexture2DParams();

		ITexture3DParams NewTexture3DParams();

		IMath2DParams NewMath2DParams();

		IMath3DParams NewMath3DParams();

		void BeginScene();

		void Clear(PixelValue color);

		void EndScene();

		void Flush(bool isBlocking);

		void SetRenderTarget(ITexture2D texture);

		void RestoreRenderTarget();

		void Draw(ISimpleParams settings);

		void DrawSimple(DrawingType drawingType, IEnumerable<Vector3> vertices, PixelValue color, Matrix? worldTx = null);

		void DrawDots(IEnumerable<Vector4> vertices, PixelValue color, ITexture2D image = null, Matrix? worldTx = null);

		void DrawDot(Vector3 vertex, float size, PixelValue color, ITexture2D image = null, Matrix? worldTx = null);

		void DrawText(string text, System.Drawing.Font font, int x, int y, PixelValue color);

		void Draw(IDotParams settings);

		void Draw(ITextParams settings);

		void Draw(ITexture2DParams settings);

		void Draw(ITexture3DParams settings);

		void Draw(IMath2DParams settings);

		void Draw(IMath3DParams settings);
	}
}
