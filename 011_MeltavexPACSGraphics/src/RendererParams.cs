/*
 * Carries render state flags and the world, view and projection matrices, and pushes all of them
 * to an IParamSetter. The four flags start false and the three matrices start as identity.
 */
using System;

namespace Meltavex.PACS.Graphics
{
	public class RendererParams : IRendererParams, IParamApply, ICloneable<IRendererParams>
	{
		// Fields
		private bool culling;
		private bool wireframe;
		private bool multiSampling;
		private bool zbuffer;

		// Properties
		public bool Culling
		{
			get
			{
				return culling;
			}
			set
			{
				culling = value;
			}
		}
		
		public bool Wireframe
		{
			get
			{
				return wireframe;
			}
			set
			{
				wireframe = value;
			}
		}
		
		public bool MultiSampling
		{
			get
			{
				return multiSampling;
			}
			set
			{
				multiSampling = value;
			}
		}

		public bool ZBuffer
		{
			get
			{
				return zbuffer;
			}
			set
			{
				zbuffer = value;
			}
		}

		public Matrix WorldTransform { get; set; }

		public Matrix ViewTransform { get; set; }

		public Matrix ProjectionTransform { get; set; }

		public RendererParams()
		{
			WorldTransform = Matrix.Identity;
			ViewTransform = Matrix.Identity;
			ProjectionTransform = Matrix.Identity;
		}

		/// <summary>
		/// Returns a MemberwiseClone; deep is not consulted.
		/// </summary>
		public IRendererParams Clone(bool deep)
		{
			return (IRendererParams)MemberwiseClone();
		}

		public void ApplyParams(IParamSetter s)
		{
			s.SetCulling(Culling);
			s.SetWireframe(Wireframe);
			s.SetMultiSampling(MultiSampling);
			s.SetZbuffer(ZBuffer);
			s.SetWorld(WorldTransform);
			s.SetView(ViewTransform);
			s.SetProjection(ProjectionTransform);
			// The combined matrix is the product in world, view, projection order. Matrix products
			// do not commute, so changing the order changes the result. With the identity defaults
			// the product is identity.
			s.SetValue("WorldViewProj", WorldTransform * ViewTransform * ProjectionTransform);
		}
	}
}
