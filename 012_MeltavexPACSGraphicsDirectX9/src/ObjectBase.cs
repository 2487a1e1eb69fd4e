/*
 * Gives DirectX 9 objects two kinds of helper: getting the SlimDX device out of a renderer
 * interface, and converting pixel types plus the graphics library's matrices, vectors, planes and
 * viewports to and from their SlimDX counterparts. Every conversion copies fields one to one, and
 * the overloads come in pairs, one for each direction, except for pixel types, which only map
 * toward SlimDX formats.
 */
using System;

namespace Meltavex.PACS.Graphics.DirectX9
{
	abstract class ObjectBase : DisposableBase
	{
		/// <summary>
		/// Only a DriverRenderer carries a device; any other implementation throws
		/// ArgumentException naming its type.
		/// </summary>
		protected SlimDX.Direct3D9.Device GetDevice(IDriverRenderer iRenderer)
		{
			if (iRenderer is DriverRenderer)
			{
				return (iRenderer as DriverRenderer).Device;
			}
			else
			{
				throw new ArgumentException("Not a DirectX 9 Device: " + iRenderer.GetType().ToString());
			}
		}

		/// <summary>
		/// Signed and unsigned 16-bit pixels both map to L16, so one format serves either sign; any
		/// type not listed throws.
		/// </summary>
		protected static SlimDX.Direct3D9.Format Convert(PixelType type)
		{
			switch (type)
			{
				case PixelType.ARGB: return SlimDX.Direct3D9.Format.A8R8G8B8;
				case PixelType.UnsignedByte: return SlimDX.Direct3D9.Format.L8;
				case PixelType.SignedShort:
				case PixelType.UnsignedShort: return SlimDX.Direct3D9.Format.L16;
				case PixelType.ABGR10: return SlimDX.Direct3D9.Format.A2B10G10R10;
				case PixelType.ABGR16: return SlimDX.Direct3D9.Format.A16B16G16R16;
				case PixelType.ABGR16F: return SlimDX.Direct3D9.Format.A16B16G16R16F;
				case PixelType.ABGR32F: return SlimDX.Direct3D9.Format.A32B32G32R32F;
				case PixelType.A8L8: return SlimDX.Direct3D9.Format.A8L8;
				default: throw new Exception("Unable to create pixel type " + type.ToString());
			}
		}

		/// <summary>
		/// Copies each element to the element of the same name, so row and column order are kept
		/// with no transpose.
		/// </summary>
		protected static SlimDX.Matrix Convert(Matrix src)
		{
			var result = new SlimDX.Matrix
			             {
				             M11 = src.M11,
				             M12 = src.M12,
				             M13 = src.M13,
				             M14 = src.M14,
				             M21 = src.M21,
				             M22 = src.M22,
				             M23 = src.M23,
				             M24 = src.M24,
				             M31 = src.M31,
				             M32 = src.M32,
				             M33 = src.M33,
				             M34 = src.M34,
				             M41 = src.M41,
				             M42 = src.M42,
				             M43 = src.M43,
				             M44 = src.M44,
			             };

			return result;
		}

		protected static Matrix Convert(SlimDX.Matrix src)
		{
			var result = new Matrix
			             {
				             M11 = src.M11,
				             M12 = src.M12,
				             M13 = src.M13,
				             M14 = src.M14,
				             M21 = src.M21,
				             M22 = src.M22,
				             M23 = src.M23,
				             M24 = src.M24,
				             M31 = src.M31,
				             M32 = src.M32,
				             M33 = src.M33,
				             M34 = src.M34,
				             M41 = src.M41,
				             M42 = src.M42,
				             M43 = src.M43,
				             M44 = src.M44,
			             };

			return result;
		}

		protected static SlimDX.Vector2 Convert(Vector2 src)
		{
			return new SlimDX.Vector2(src.X, src.Y);
		}

		protected static Vector2 Convert(SlimDX.Vector2 src)
		{
			return new Vector2(src.X, src.Y);
		}

		protected static SlimDX.Vector3 Convert(Vector3 src)
		{
			return new SlimDX.Vector3(src.X, src.Y, src.Z);
		}

		protected static Vector3 Convert(SlimDX.Vector3 src)
		{
			return new Vector3(src.X, src.Y, src.Z);
		}

		protected static SlimDX.Vector4 Convert(Vector4 src)
		{
			return new SlimDX.Vector4(src.X, src.Y, src.Z, src.W);
		}

		protected static Vector4 Convert(SlimDX.Vector4 src)
		{
			return new Vector4(src.X, src.Y, src.Z, src.W);
		}

		/// <summary>
		/// The normal goes through the Vector3 overload, and the distance D is copied as is.
		/// </summary>
		protected static SlimDX.Plane Convert(Plane src)
		{
			return new SlimDX.Plane(Convert(src.Normal), src.D);
		}

		protected static Plane Convert(SlimDX.Plane src)
		{
			return new Plane(Convert(src.Normal), src.D);
		}

		/// <summary>
		/// The depth range, MinZ and MaxZ, is carried along with the rectangle.
		/// </summary>
		protected static SlimDX.Direct3D9.Viewport Convert(Viewport src)
		{
			return new SlimDX.Direct3D9.Viewport(src.X, src.Y, src.Width, src.Height, src.MinZ, src.MaxZ);
		}

		protected static Viewport Convert(SlimDX.Direct3D9.Viewport src)
		{
			return new Viewport(src.X, src.Y, src.Width, src.Height, src.MinZ, src.MaxZ);
		}
	}
}
