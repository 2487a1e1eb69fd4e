/*
 * Draws a VertexList3D with the EffectSimple shader, returning early if the list is missing or of
 * another type. With a drop shadow, the list is drawn twice in one pass: first with the shadow
 * parameters, then with the normal ones.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
	internal class EffectSimple : EffectBase, IEffectSimple
	{
		
		protected override string FX_FILE
		{
			get
			{
				return "Meltavex.PACS.Graphics.DirectX9.Resources.EffectSimple.fx";
			}
		}
		
		public void Draw( ISimpleParams settings )
		{
			settings.PrepareForDrawing( _renderer.GraphicsProvider );
			if( settings.Vertices3D == null )
				return;
			VertexList3D vertexList = settings.Vertices3D as VertexList3D;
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
