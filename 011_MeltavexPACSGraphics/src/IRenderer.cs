namespace Meltavex.PACS.Graphics {
	/// <summary>
	/// Draws the parameter sets into the current render target between BeginScene and EndScene.
	/// </summary>
	public interface IRenderer {
		IGraphicsProvider GraphicsProvider { get; }

		void BeginScene();

		void Clear(PixelValue color);

		void EndScene();

		void Flush(bool isBlocking);

		void SetRenderTarget(ITexture2D texture);

		void RestoreRenderTarget();

		void Draw(ISimpleParams settings);

		void Draw(IDotParams settings);

		void Draw(ITextParams settings);

		void Draw(ITexture2DParams settings);

		void Draw(ITexture3DParams settings);

		void Draw(IMath2DParams settings);

		void Draw(IMath3DParams settings);
	}
}
