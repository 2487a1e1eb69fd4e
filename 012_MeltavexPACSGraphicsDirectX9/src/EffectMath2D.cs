/*
 * Renders geometry described by IMath2DParams with the embedded EffectMath2D shader. Draw prepares
 * the settings, then draws the 3-component vertex list if set, else the 6-component one, else
 * nothing.
 */
using SlimDX;
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
	internal class EffectMath2D : EffectBase, IEffectMath2D
	{
		
		protected override string FX_FILE
		{
			get
			{
				return "Meltavex.PACS.Graphics.DirectX9.Resources.EffectMath2D.fx";
			}
		}
		
		public void Draw( IMath2DParams settings )
		{
			settings.PrepareForDrawing( _renderer.GraphicsProvider );
			if( settings.Vertices3D != null )
				Draw( settings, settings.Vertices3D );
		    else if( settings.Vertices6D != null )
				Draw( settings, settings.Vertices6D );
		}
		
		protected void Draw( IMath2DParams settings, IVertexList3D vertexList )
		{
			VertexList3D v3D = vertexList as VertexList3D;
			Begin();
			settings.ApplyParams( this );
			// Committing pushes the values staged by ApplyParams to the device before the vertices
			// are drawn.
			CommitChanges();
			v3D.Draw( _renderer );
			End();
		}
		
		protected void Draw( IMath2DParams settings, IVertexList6D vertexList )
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
