/*
 * Draws a VertexList4D with the EffectDots shader, returning early if the list is missing or of
 * another type. With a drop shadow, the list is drawn twice in one pass: first with the shadow
 * parameters, then with the normal ones.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
	internal class EffectDots : EffectBase, IEffectDots
	{
		
		protected override string FX_FILE
		{
			get
			{
				return "Meltavex.PACS.Graphics.DirectX9.Resources.EffectDots.fx";
			}
		}
		
		public void Draw( IDotParams settings )
		{
			settings.PrepareForDrawing( _renderer.GraphicsProvider );
			if( settings.Vertices4D == null )
				return;
			VertexList4D vertexList = settings.Vertices4D as VertexList4D;
			if( vertexList == null )
			    return;
			Begin();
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
