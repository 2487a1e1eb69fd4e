/*
 * Draws the 3-component vertex list with the EffectText shader. With a drop shadow, the same list
 * is drawn twice inside one Begin and End: first with the shadow parameters, then with the normal
 * ones.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
	internal class EffectText : EffectBase, IEffectText
	{
		protected override string FX_FILE
		{
			get
			{
				return "Meltavex.PACS.Graphics.DirectX9.Resources.EffectText.fx";
			}
		}
		
		public void Draw( ITextParams settings )
		{
			settings.PrepareForDrawing( _renderer.GraphicsProvider );
			if( settings.Vertices3D == null )
				return;
			Begin();
			VertexList3D vertexList = settings.Vertices3D as VertexList3D;
			if( settings.DropShadow.DropShadow )
			{
				settings.ApplyDropShadow( this, _renderer.Viewport );
				CommitChanges();
				vertexList.Draw( _renderer );
			}
			settings.ApplyParams( this );
			CommitChanges();
			vertexList.Draw( _renderer );
			End();
		}
	}
}
