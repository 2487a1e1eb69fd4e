/*
 * Renders textured geometry described by ITexture3DParams with the embedded Effect3D shader. Draw
 * prepares the settings and picks the vertex list. Each draw then runs Begin, ApplyParams,
 * CommitChanges, the draw and End, in that order.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
	internal class Effect3D : EffectBase, IEffect3D
	{
		protected override string FX_FILE
		{
			get
			{
				return "Meltavex.PACS.Graphics.DirectX9.Resources.Effect3D.fx";
			}
		}
		
		/// <summary>
		/// Clipping planes set through SetClipping during ApplyParams are cleared here, before the
		/// effect ends, so they do not carry over into later draws.
		/// </summary>
		protected override void End()
		{
			_renderer.ClearClippingPlanes();
			base.End();
		}
		
		public void Draw( ITexture3DParams settings )
		{
			settings.PrepareForDrawing( _renderer.GraphicsProvider );
			if( settings.Vertices3D != null )
				Draw( settings, settings.Vertices3D );
		    else if( settings.Vertices6D != null )
				Draw( settings, settings.Vertices6D );
		}
		
		protected void Draw( ITexture3DParams settings, IVertexList3D vertexList )
		{
			VertexList3D v3D = vertexList as VertexList3D;
			Begin();
			settings.ApplyParams( this );
			CommitChanges();
			v3D.Draw( _renderer );
			End();
		}
		
		protected void Draw( ITexture3DParams settings, IVertexList6D vertexList )
		{
			VertexList6D v6D = vertexList as VertexList6D;
			Begin();
			settings.ApplyParams( this );
			CommitChanges();
			v6D.Draw( _renderer );
			End();
		}
	}
}
