/*
 * Wraps one 3D texture as a drawable volume node and the voxel-level services built on it. When a
 * distributer is given, the texture stays write-locked from construction, each PixelSourceReady
 * fills it, and PixelsDone unlocks it on the UI thread and fires a change signal. Draw attaches
 * one slice-renderer child per container, chosen by view type. Sampling, ray casting, VOI and
 * export read through a shared, counted read lock taken by LockForReading and released by
 * UnlockForReading. Highlight and clip masks are kept per color as bit streams and merged into a
 * separate byte texture by UpdateClipTextureFromBuffer.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;

#endregion

namespace Meltavex.PACS.Graphics.Drawing
{
	public class Image3DModel : DrawingModel
	{
		private ITexture3D _texture;
		/// <summary>
		/// Byte texture rebuilt from _highlightMaps; it is null when no map exists or after
		/// ClearSculptingData.
		/// </summary>
		private ITexture3D _highlightTexture;

		/// <summary>
		/// Write lock held while pixels are still arriving; it is non-null only between
		/// construction and PixelsDone.
		/// </summary>
		private IPixelDestination _textureDestination;
		private TranslationPath _translationPath;
		/// <summary>
		/// One voxel mask per color; the Clip entry also marks voxels that RayCast steps over.
		/// </summary>
		private Dictionary<HighlightColor, BitStreamSystem> _highlightMaps = new Dictionary<HighlightColor, BitStreamSystem>();

		/// <summary>
		/// Read view shared by every sampling method; it is non-null only while at least one
		/// LockForReading is outstanding.
		/// </summary>
		private IPixelSource _pixSource;
		private Cube _cube;
		/// <summary>
		/// Inset corners of the region in local space, built on first perspective sort.
		/// </summary>
		private List<Vector3> _insideCorners;
		/// <summary>
		/// Number of outstanding LockForReading calls.
		/// </summary>
		private int _locked;
		
		/// <summary>
		/// Slice renderer per container, keyed by the container's hash code.
		/// </summary>
		private Dictionary<int, SlicesBase> _slices = new Dictionary<int, SlicesBase>();

		public Image3DModel(ITexture3D texture)
		{
			VisibleViews = FixedView.GroupAll;
			DrawType = DrawType.Image;
			DrawStage = DrawStage.Stage2_Image;
			_texture = texture;
			TrackDisposable(_texture);

			PixelRegion region = _texture.PixelRegion;
			_cube = new Cube();
			// Scaling the unit cube to the draw box size makes it the model's extent for
			// WorldBoundingBox and Contains.
			_cube.ToParentTransform = Matrix.Scaling(region.DrawBox.Size);
			_cube.Parent = this;
			TrackDisposable(_cube);
		}

		public Image3DModel(ITexture3D texture, PixelDistributer distributer) : this(texture)
		{
			// The write lock must exist before subscribing, because PixelSourceReady fills this
			// destination.
			if (_textureDestination == null)
			{
				_textureDestination = _texture.LockForWriting();
			}
			if (distributer != null)
			{

				distributer.PixelSourceReady += new EventHandler<PixelSourceArgs>(distributer_PixelSourceReady);
				distributer.PixelsDone += new EventHandler(distributer_PixelsDone);
			}
		}

		private void distributer_PixelsDone(object sender, EventArgs e)
		{
			if (_textureDestination != null)
			{
				// Releasing the lock and firing the change goes through the first open form's
				// thread when called from elsewhere; with no open form, or already on that thread,
				// it runs directly.
				Form f = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
				if (f != null && f.InvokeRequired)
				{
					f.Invoke(new MethodInvoker(() =>
					{
						_texture.UnlockAll();
						_textureDestination = null;
						ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image, PixelRegion.PixelInfo);
					}));
				}
				else
				{
					_texture.UnlockAll();
					_textureDestination = null;
					ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image, PixelRegion.PixelInfo);
				}
			}
		}

		private void distributer_PixelSourceReady(object sender, PixelSourceArgs e)
		{
			// Relies on the write lock taken in the constructor; every source is written into the
			// same locked texture.
			e.PixelSource.Fill(_textureDestination);
		}

		public string PresentationId
		{
			get { return _texture.PixelRegion.PresentationID; }
		}

		public Cube Cube
		{
			get { return _cube; }
		}

		public ITexture3D Texture
		{
			get { return _texture; }
			set
			{
				_texture = value;
				TrackDisposable(_texture);
			}
		}

		public TranslationPath TranslationPath
		{
			get { return _translationPath; }
			set { _translationPath = value; }
		}

		public ITexture3D ClipTexture
		{
			get { return _highlightTexture; }
		}

		public bool IsMyTriggerTimeActive(IDrawingContainer container)
		{
			int frame = container.ActiveFrame;

			// An active frame past the end of the trigger list counts as inactive instead of
			// indexing out of range.
			if (frame >= container.Scene.TriggerTimes.Count)
				return false;

			return Texture.PixelRegion.PixelInfo.TriggerTime == container.Scene.TriggerTimes[frame];

		}

		public int Width
		{
			get { return Texture.PixelRegion.Width; }
		}

		public int Height
		{
			get { return Texture.PixelRegion.Height; }
		}

		public int Depth
		{
			get { return Texture.PixelRegion.Depth; }
		}

		#region DrawingModel

		/// <summary>
		/// Acts only while the texture is still write-locked as a PixelStream. For each x,y column
		/// it rewrites the slices so that each original slice equals the mean of the new slice and
		/// the one after it. The new slice 0 is the original plus an offset, the new slice 1 is the
		/// original minus it, and each later slice follows from back = 2 * front - back. Example
		/// with two slices, where R0 = 4: the offset is 4 * 1 / 2 = 2, so the slices become 6 and
		/// 2, whose mean is 4.
		/// </summary>
		void FixZOverlap(float overlap)
		{
			if (_textureDestination != null && _textureDestination is PixelStream)
			{
				PixelStream set = _textureDestination as PixelStream;
				PixelValue pv;
				for (int y = 0; y < Height; y++)
				{
					for (int x = 0; x < Width; x++)
					{
						int count = Depth;
						set.GetPixelValue(x, y, 0, out pv);
						// The weights fall from count - 1 down to 0, so the last slice never
						// contributes; the signs after slice 0 alternate -2, +2, and so on.
						double average = pv.R * (count - 1);

						double sign = -2;

						for (int d = 1; d < count; d++)
						{
							set.GetPixelValue(x, y, d, out pv);
							average += sign * pv.R * (count - d - 1);
							sign *= -1;
						}
						average /= count;
						set.GetPixelValue(x, y, 0, out pv);
						float front = pv.R;
						float back = front + (float)average;

						set.SetPixelValue(PixelValue.FromFloat(back), x, y, 0);
						back = front - (float)average;
						for (int d = 1; d < count; d++)
						{
							set.GetPixelValue(x, y, d, out pv);
							front = pv.R;
							set.SetPixelValue(PixelValue.FromFloat(back), x, y, d);
							back = 2 * front - back;
						}
					}
				}
			}
		}

		public override bool ModelValid
		{
			// The model is drawable only once a texture exists and it reports no lock, so a volume
			// still loading under the write lock is skipped.
			get { return _texture != null && !_texture.IsLocked; }
		}

		public override string Name
		{
			get { return "Image Volume"; }
		}

		public override bool IsVisibleInContainer(IDrawingContainer container)
		{
			return true;
		}

		public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
		{
			return Vector3.Zero;
		}

		public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
		{
			return false;
		}

		public override BoundingBox? WorldBoundingBox
		{
			get { return (_cube != null ? _cube.WorldBoundingBox : null); }
		}

		/// <summary>
		/// Draw renders nothing directly; it makes sure the container has a matching slice child,
		/// which does the drawing.
		/// </summary>
		public override void Draw(ImageDrawingArgs e)
		{
			IDrawingContainer container = e.Container;

			// remove spherical rendering if setting has changed after closing
			if (container.FixedView == FixedView.Endoscopic && _slices.ContainsKey(container.GetHashCode()))
			{
				SlicesBase slicesBase = _slices[container.GetHashCode()];
				// If the spherical-shell setting no longer matches the renderer type, the renderer
				// is dropped so the block below rebuilds the right one.
				if ((slicesBase as SlicesEndoscopic != null && !container.ViewSettings.EndoscopicSphericalShells) ||
						 (slicesBase as SlicesVolume != null && container.ViewSettings.EndoscopicSphericalShells))
				{
					slicesBase.RemoveFromParent();
					slicesBase.Dispose();
					_slices.Remove(container.GetHashCode());
				}
			}

			if (!_slices.ContainsKey(container.GetHashCode()))
			{
				SlicesBase slices = null;
				// Views not listed here get no renderer, so this lookup runs again on every draw
				// for them.
				switch (container.FixedView)
				{
					case FixedView.Axial:
					case FixedView.Coronal:
					case FixedView.Sagittal:
					case FixedView.Oblique:
					case FixedView.CrossCurve:
						slices = new SlicesMPR();
						break;
					case FixedView.CurvedMPR:
					case FixedView.CurvedMPR_3D:
						slices = new SlicesCurvedMPR();
						break;
					case FixedView.Panorama:
					case FixedView.Endoscopic:
						slices = container.ViewSettings.EndoscopicSphericalShells ? new SlicesEndoscopic() : (SlicesBase)new SlicesVolume();
						break;
					case FixedView.ThreeD:
					case FixedView.ThreeDMIP:
						slices = new SlicesVolume();
						break;
					case FixedView.Orientation_3D:
						slices = new SlicesOrientation3D();
						break;
				}

				if (slices != null)
				{
					slices.Container = container;
					slices.Image3DModel = this;
					Children.Add(slices);
					_slices.Add(container.GetHashCode(), slices);
				}
			}
		}

		#endregion

		#region Sorting

		/// <summary>
		/// Used by Image3DGrid to sort volumes back to front. In perspective it returns the
		/// smallest squared distance, in model space, from the camera to any inset corner.
		/// Otherwise it returns the view-axis depth of the world center. Larger values sort
		/// earlier.
		/// </summary>
		public float GetDistanceToCamera(ICamera camera)
		{
			if (camera.ViewSettings.ProjectionType == ProjectionType.Perspective)
			{
				if (_insideCorners == null)
				{
					_insideCorners = new List<Vector3>(8);
					// The .01 inset keeps the corners just inside the voxel range. For example, a
					// width of 256 gives x from 0.01 to 255.99.
					float bump = .01f;
					float xmin = bump;
					float xmax = Texture.PixelRegion.Width - bump;
					float ymin = bump;
					float ymax = Texture.PixelRegion.Height - bump;
					float zmin = bump;
					float zmax = Texture.PixelRegion.Depth - bump;
					_insideCorners.Add(new Vector3(xmin, ymin, zmin));
					_insideCorners.Add(new Vector3(xmin, ymin, zmax));
					_insideCorners.Add(new Vector3(xmin, ymax, zmin));
					_insideCorners.Add(new Vector3(xmin, ymax, zmax));
					_insideCorners.Add(new Vector3(xmax, ymin, zmin));
					_insideCorners.Add(new Vector3(xmax, ymin, zmax));
					_insideCorners.Add(new Vector3(xmax, ymax, zmin));
					_insideCorners.Add(new Vector3(xmax, ymax, zmax));
				}
				// Moving the camera into model space lets the cached corners stay valid when the
				// model's transform changes.
				Vector3 campos = Vector3.TransformCoordinate(camera.CameraPosition, FromWorldTransform);

				return _insideCorners.Min(v => Vector3.DistanceSquared(v, campos));

			}
			else
			{
				return Vector3.Dot(camera.CameraForward, WorldCenter - camera.CameraPosition);
			}
		}

		#endregion

		#region Sampling API

		/// <summary>
		/// Only the first lock asks the texture for a read source; each successful call raises the
		/// count. Returns false, leaving the count unchanged, when the texture yields no source.
		/// Every true result must be matched by one UnlockForReading.
		/// </summary>
		public bool LockForReading()
		{
			if (_pixSource == null)
			{
				_pixSource = _texture.LockForReading(0);
			}
			if (_pixSource != null)
			{
				Interlocked.Increment(ref _locked);
				return true;
			}
			return false;
		}

		public void UnlockForReading()
		{
			// When the count drops below 1, the texture is unlocked and the shared source is
			// cleared, so later samples need a fresh lock.
			if (Interlocked.Decrement(ref _locked) < 1)
			{
				if (_pixSource != null)
				{
					_texture.UnlockAll();
					_pixSource = null;
				}
			}
		}

		public PixelRegion PixelRegion
		{
			get { return _texture.PixelRegion; }
		}

		public bool Contains(Vector3 worldCoord)
		{
			return _cube.Contains(worldCoord);
		}

		/// <summary>
		/// Reads raw source coordinates without the region offset that GetPixelIntensity adds; a
		/// read lock must be held.
		/// </summary>
		public void GetPixelIntensityGridSpace(Vector3s gridSpace, out PixelValue pixelValue)
		{
			_pixSource.GetPixelValue
			(
				gridSpace.X,
				gridSpace.Y,
				gridSpace.Z,
				out pixelValue
			);
		}

		/// <summary>
		/// Copies only when the source is a PixelStream; otherwise the destination is left
		/// untouched.
		/// </summary>
		public unsafe void GetPixelIntensities(int x, int y, int z, int length, float* pDestination)
		{
			if (_pixSource is PixelStream)
			{
				(_pixSource as PixelStream).GetPixelIntensities(x, y, z, length, pDestination);
			}
		}

		/// <summary>
		/// Takes the median of the (2r+1)^3 cube around the voxel. For example, radius 1 gives 27
		/// values, and the value at index 13 is taken. When the whole cube lies inside the region
		/// and the source is a stream, rows are copied in bulk; otherwise each voxel is read one by
		/// one. The buffer is stack-allocated, so its size grows with the cube of the radius.
		/// </summary>
		public unsafe void GetPixelIntensityGridSpaceMedianFiltered(Vector3s gridSpace, int radius, out PixelValue pixelValue)
		{
			int side = 2 * radius + 1;
			int neighbor = side * side * side;
			float* intensities = stackalloc float[neighbor];

			PixelValue pv;

			if (PixelRegion.Contains(gridSpace, radius) && _pixSource is PixelStream)
			{
				float* src = intensities;
				for (int z = gridSpace.Z - radius; z <= gridSpace.Z + radius; z++)
				{
					for (int y = gridSpace.Y - radius; y <= gridSpace.Y + radius; y++)
					{
						(_pixSource as PixelStream).GetPixelIntensities(gridSpace.X - radius, y, z, side, src);
						src += side;
					}
				}
			}
			else
			{
				int counter = 0;
				for (int z = gridSpace.Z - radius; z <= gridSpace.Z + radius; z++)
				{
					for (int y = gridSpace.Y - radius; y <= gridSpace.Y + radius; y++)
					{
						for (int x = gridSpace.X - radius; x <= gridSpace.X + radius; x++)
						{
							_pixSource.GetPixelValue(x, y, z, out pv);
							intensities[counter++] = pv.R;
						}
					}
				}
			}

			// Util.Select receives the first and last element pointers and this index.
			int indexOfMedian = neighbor / 2;

			PixelValue.SetFloat(Util.Select(intensities, intensities + neighbor - 1, indexOfMedian),
				out pixelValue);
		}

		/// <summary>
		/// Coordinates are relative to the texture and are shifted by the region origin. For
		/// example, X1 = 64 and texturex = 3 read source column 67.
		/// </summary>
		public void GetPixelIntensity(int texturex, int texturey, int texturez, out PixelValue pixelValue)
		{
			_pixSource.GetPixelValue
			(
				texturex + PixelRegion.X1,
				texturey + PixelRegion.Y1,
				texturez + PixelRegion.Z1,
				out pixelValue
			);
		}

		public void GetPixelIntensityNearest(Vector3 textureSpace, out PixelValue pixelValue)
		{
			// Math.Round uses banker's rounding by default, so 2.5 maps to 2 and 3.5 maps to 4.
			int textureX = (int)Math.Round(textureSpace.X);
			int textureY = (int)Math.Round(textureSpace.Y);
			int textureZ = (int)Math.Round(textureSpace.Z);

			GetPixelIntensity(textureX, textureY, textureZ, out pixelValue);
		}

		private Vector4 GetPixelIntensityV4(int x, int y, int z)
		{
			PixelValue pv;
			GetPixelIntensity(x, y, z, out pv);
			return (Vector4)pv;
		}

		/// <summary>
		/// Reads the eight voxels at floor and floor+1 on each axis, blending along Z first, then
		/// Y, then X. For example, (1.25, 2, 3.5) blends Z halfway, Y not at all, and X a quarter
		/// of the way toward x = 2.
		/// </summary>
		public void GetPixelIntensityTrilinear(Vector3 textureSpace, out PixelValue pixelValue)
		{
			int x0 = (int)Math.Floor(textureSpace.X);
			int x1 = x0 + 1;
			int y0 = (int)Math.Floor(textureSpace.Y);
			int y1 = y0 + 1;
			int z0 = (int)Math.Floor(textureSpace.Z);
			int z1 = z0 + 1;

			float lerp = textureSpace.Z - z0;
			Vector4 p0 = Vector4.Lerp(GetPixelIntensityV4(x0, y0, z0), GetPixelIntensityV4(x0, y0, z1), lerp);
			Vector4 p1 = Vector4.Lerp(GetPixelIntensityV4(x0, y1, z0), GetPixelIntensityV4(x0, y1, z1), lerp);
			Vector4 p2 = Vector4.Lerp(GetPixelIntensityV4(x1, y0, z0), GetPixelIntensityV4(x1, y0, z1), lerp);
			Vector4 p3 = Vector4.Lerp(GetPixelIntensityV4(x1, y1, z0), GetPixelIntensityV4(x1, y1, z1), lerp);

			lerp = textureSpace.Y - y0;
			Vector4 p01 = Vector4.Lerp(p0, p1, lerp);
			Vector4 p23 = Vector4.Lerp(p2, p3, lerp);

			lerp = textureSpace.X - x0;
			p01 = Vector4.Lerp(p01, p23, lerp);

			pixelValue.R = p01.X;
			pixelValue.G = p01.Y;
			pixelValue.B = p01.Z;
			pixelValue.A = p01.W;
		}

		public Vector4 GetPixelIntensityTrilinear_V4(Vector3 textureSpace)
		{
			PixelValue pv;
			GetPixelIntensityTrilinear(textureSpace, out pv);
			return (Vector4)pv;
		}

		/// <summary>
		/// Cubic B-spline filtering done with eight trilinear fetches instead of 64 voxel reads.
		/// The four weights per axis are folded into two sample points, h0 and h1, whose fractional
		/// offsets reproduce the weights. For example, with u = 0 the weights are 1/6, 2/3, 1/6 and
		/// 0, giving h0 = x0 - 0.2 and h1 = x0 + 1.
		/// </summary>
		public void GetPixelIntensityTriCubic(Vector3 textureSpace, out PixelValue pixelValue)
		{
			Vector3 xyz0 = new Vector3
			(
				(float)Math.Floor(textureSpace.X),
				(float)Math.Floor(textureSpace.Y),
				(float)Math.Floor(textureSpace.Z)
			);

			Vector3 uvw = textureSpace - xyz0;
			Vector3 uu = uvw * uvw;                       // x ^ 2 , y ^ 2 , z ^ 2
			Vector3 uvw0 = Vector3.AllOne - uvw;             // 1 - x , 1 - y , 1 - z
			Vector3 uvw0_2 = uvw0 * uvw0;                    // (1 - x) ^ 2 , (1 - y) ^ 2 , (1 - z) ^ 2
			Vector3 g0 = 1f / 6f * uvw0_2 * uvw0;            // (1/6) * ((1 - x) ^ 3 , (1 - y) ^ 3 , (1 - z) ^ 3)
			Vector3 g1 = 2f / 3f - .5f * uu * (2 - uvw);       // (2/3) - .5 * ((x^2 , y^2 , z^2) * (2 - x/y/z))
			Vector3 g2 = 2f / 3f - .5f * uvw0_2 * (2 - uvw0);  // (2/3) - .5 * (((1 - x) ^ 2 , (1 - y) ^ 2 , (1 - z) ^ 2) * (2 - (1 - x/y/z)))
			Vector3 g3 = 1f / 6f * uu * uvw;                 // (1/6) * ((x ^ 3 , y ^ 3 , z ^ 3))
			Vector3 g01 = g0 + g1;
			Vector3 g23 = g2 + g3;
			Vector3 h0 = g1 / g01 - 1 + xyz0;
			Vector3 h1 = g3 / g23 + 1 + xyz0;

			Vector4 p000 = GetPixelIntensityTrilinear_V4(new Vector3(h0.X, h0.Y, h0.Z));
			Vector4 p001 = GetPixelIntensityTrilinear_V4(new Vector3(h0.X, h0.Y, h1.Z));
			Vector4 p010 = GetPixelIntensityTrilinear_V4(new Vector3(h0.X, h1.Y, h0.Z));
			Vector4 p011 = GetPixelIntensityTrilinear_V4(new Vector3(h0.X, h1.Y, h1.Z));
			Vector4 p100 = GetPixelIntensityTrilinear_V4(new Vector3(h1.X, h0.Y, h0.Z));
			Vector4 p101 = GetPixelIntensityTrilinear_V4(new Vector3(h1.X, h0.Y, h1.Z));
			Vector4 p110 = GetPixelIntensityTrilinear_V4(new Vector3(h1.X, h1.Y, h0.Z));
			Vector4 p111 = GetPixelIntensityTrilinear_V4(new Vector3(h1.X, h1.Y, h1.Z));

			// Lerp(a, b, t) gives b weight t, so h0 samples get g01 and h1 samples get 1 - g01,
			// which equals g23 because the weights sum to 1.
			p000 = Vector4.Lerp(p001, p000, g01.Z);
			p010 = Vector4.Lerp(p011, p010, g01.Z);
			p100 = Vector4.Lerp(p101, p100, g01.Z);
			p110 = Vector4.Lerp(p111, p110, g01.Z);
			p000 = Vector4.Lerp(p010, p000, g01.Y);
			p100 = Vector4.Lerp(p110, p100, g01.Y);
			p000 = Vector4.Lerp(p100, p000, g01.X);

			pixelValue.R = p000.X;
			pixelValue.G = p000.Y;
			pixelValue.B = p000.Z;
			pixelValue.A = p000.W;
		}

		#endregion

		#region Ruler

		/// <summary>
		/// Returns the world length of one voxel step on its shortest axis. For example, spacing of
		/// 0.7, 0.7 and 1.5 gives 0.7.
		/// </summary>
		public float GetImagePixelSize()
		{
			float xSize = (Vector3.TransformCoordinate(Vector3.UnitX, ToWorldTransform) - Vector3.TransformCoordinate(Vector3.Zero, ToWorldTransform)).Length;
			float ySize = (Vector3.TransformCoordinate(Vector3.UnitY, ToWorldTransform) - Vector3.TransformCoordinate(Vector3.Zero, ToWorldTransform)).Length;
			float zSize = (Vector3.TransformCoordinate(Vector3.UnitZ, ToWorldTransform) - Vector3.TransformCoordinate(Vector3.Zero, ToWorldTransform)).Length;
			return Math.Min(xSize, Math.Min(ySize, zSize));
		}

		#endregion

		#region Highlighting Intensities and Clipping

		/// <summary>
		/// Returns null unless a read lock is held and the source is a PixelStream.
		/// </summary>
		public BitStream GetThreshold(float threshold)
		{
            PixelStream pixels = _pixSource as PixelStream;
            if (pixels != null)
            {
                return pixels.GetThreshold(threshold);
            }
			return null;
		}

		/// <summary>
		/// Other highlight colors are kept, but the texture stays null until
		/// UpdateClipTextureFromBuffer rebuilds it.
		/// </summary>
		public void ClearSculptingData()
		{
			if (_highlightTexture != null)
			{
				_highlightTexture.Dispose();
				_highlightTexture = null;
			}
			ClearHighlight(HighlightColor.Clip);
		}

		/// <summary>
		/// Keeps the Clip map; the highlight texture is not rebuilt here.
		/// </summary>
		public void ClearHighlights()
		{
			foreach (HighlightColor color in Enum.GetValues(typeof(HighlightColor)))
			{
				if (_highlightMaps != null && _highlightMaps.ContainsKey(color) && color != HighlightColor.Clip)
				{
					_highlightMaps.Remove(color);
				}
			}
		}

		public void ClearHighlight(HighlightColor color)
		{
			if (_highlightMaps != null && _highlightMaps.ContainsKey(color))
			{
				_highlightMaps.Remove(color);
			}
		}

		public void CreateClipMapIfNeeded()
		{
			CreateHighlightMapIfNeeded(HighlightColor.Clip);
		}

		public void CreateHighlightMapIfNeeded(HighlightColor color)
		{
			if (!_highlightMaps.ContainsKey(color))
				_highlightMaps[color] = new BitStreamSystem();
		}

		/// <summary>
		/// Rebuilds the whole byte texture over the same region on each call. Each map is passed to
		/// Fill together with its color's integer value. With no maps left, the texture stays null.
		/// </summary>
		protected void UpdateClipTextureFromBuffer()
		{
			if (_highlightTexture != null)
			{
				_highlightTexture.Dispose();
				_highlightTexture = null;
			}

			if (_highlightMaps.Count > 0)
			{
				// Swap clip textures.
				_highlightTexture = GraphicsProvider.CreateSingleTexture3D(new PixelRegion(PixelRegion.X1, PixelRegion.Y1, PixelRegion.Z1,
					Width, Height, Depth, new PixelInfo(PixelType.UnsignedByte)), 1);

				TrackDisposable(_highlightTexture);

				IPixelDestination dest = _highlightTexture.LockForWriting();
				foreach (KeyValuePair<HighlightColor, BitStreamSystem> pair in _highlightMaps)
				{
					pair.Value.Fill(dest, (int)pair.Key);
				}
				_highlightTexture.UnlockAll();
			}
		}

		/// <summary>
		/// A null argument clears the clip data and rebuilds from the remaining colors; otherwise
		/// the given map becomes the Clip map and the texture is rebuilt.
		/// </summary>
		public void UpdateClipTextureFromBuffer(BitStreamSystem updateFromBitstream)
		{
			if (updateFromBitstream == null) // clear highlighter
			{
				ClearSculptingData();
				UpdateClipTextureFromBuffer();
			}
			else
			{
				_highlightMaps[HighlightColor.Clip] = updateFromBitstream;
				UpdateClipTextureFromBuffer();
				
			}
		}

		/// <summary>
		/// The Clip map alone does not count. For example, a Clip map alone gives false, while a
		/// Clip map plus one other color gives true.
		/// </summary>
		public bool ShowHighlightTexture
		{
			get
			{
				if (!_highlightMaps.ContainsKey(HighlightColor.Clip))
					return (_highlightMaps.Count > 0);
				else
					return (_highlightMaps.Count > 1);
			}
		}

		public void AddHighlightPixel(Vector3s gridSpace, HighlightColor color)
		{
			CreateHighlightMapIfNeeded(color);

			// Voxels outside the region are ignored, but the color's map has already been created.
			if (PixelRegion.Contains(gridSpace))
			{
				_highlightMaps[color][gridSpace] = true;
			}
		}

		public void AddHighlightPixel(IBitStream bits, HighlightColor color)
		{
			CreateHighlightMapIfNeeded(color);
			// ORs every stream into the existing map, so repeated calls add to it.
			foreach (BitStream bit in bits.GetBitStreams())
			{
				_highlightMaps[color].OrBits(bit);
			}
		}

		public void ClipPixel(Vector3s gridSpace)
		{
			AddHighlightPixel(gridSpace, HighlightColor.Clip);
		}

		public void ClipPixel(IBitStream bits)
		{
			AddHighlightPixel(bits, HighlightColor.Clip);
		}

		/// <summary>
		/// Returns false when no Clip map exists.
		/// </summary>
		public bool IsPixelClipped(Vector3s gridSpace)
		{
			return _highlightMaps != null &&
				_highlightMaps.ContainsKey(HighlightColor.Clip) &&
				_highlightMaps[HighlightColor.Clip][gridSpace];
		}

		public BitStreamSystem GetClipMap()
		{
			BitStreamSystem bss;
			_highlightMaps.TryGetValue(HighlightColor.Clip, out bss);
			return bss;
		}

		#endregion

		/// <summary>
		/// Call after a batch of highlight or clip edits so that the byte texture reflects them.
		/// </summary>
		public void FinishHightlight()
		{
			UpdateClipTextureFromBuffer();
		}

		/// <summary>
		/// Maps the overlap of the world box and the sphere's bounds into voxel indices, using
		/// floor for the minimum, ceiling for the maximum, and an exclusive upper bound. It tests
		/// each voxel's world position against the sphere and adds the intensities under a read
		/// lock that the finally block releases. If the lock fails, an empty new calculation is
		/// returned.
		/// </summary>
		internal VOICalculation CalculateVoi(BoundingSphere worldSphere)
		{
			BoundingBox worldBox = WorldBoundingBox.Value;
			if (BoundingBox.Contains(worldBox, worldSphere) == ContainmentType.Contains)
			{
				return VOICalculation.Empty;
			}
			{
				BoundingBox boundingBox = BoundingBox.FromSphere(worldSphere);
				BoundingBox intersect = BoundingBox.Transform(BoundingBox.GetIntersection(worldBox, boundingBox), FromWorldTransform);

				int xmin = (int)Math.Floor(intersect.Minimum.X);
				int xmax = (int)Math.Ceiling(intersect.Maximum.X);
				int ymin = (int)Math.Floor(intersect.Minimum.Y);
				int ymax = (int)Math.Ceiling(intersect.Maximum.Y);
				int zmin = (int)Math.Floor(intersect.Minimum.Z);
				int zmax = (int)Math.Ceiling(intersect.Maximum.Z);
				Matrix toWorld = ToWorldTransform;
				VOICalculation calc = new VOICalculation();
				if (LockForReading())
				{
					try
					{
						for (int z = zmin; z < zmax; z++)
						{
							for (int y = ymin; y < ymax; y++)
							{
								for (int x = xmin; x < xmax; x++)
								{
									Vector3 inside = Vector3.TransformCoordinate(new Vector3(x, y, z), toWorld);
									if (BoundingSphere.Contains(worldSphere, inside) != ContainmentType.Contains)
									{
										PixelValue pv;
										GetPixelIntensity(x, y, z, out pv);
										calc.Add(pv.R);
									}
								}
							}
						}
					}
					finally
					{
						UnlockForReading();
					}
				}
				return calc;

			}
		}

        /// <summary>
        /// Estimates the work for one draw: the screen area of a square as wide as the volume,
        /// capped at the viewport, times the number of slices. For example, a width of 512 at 0.5
        /// gives 256 units, or 1024 pixels at 0.25 per pixel. That squares to 1,048,576, which is
        /// capped at 480,000 for an 800x600 view. A depth of 100 at 0.5 with spacing 1 gives 50
        /// slices, for a total of 24,000,000.
        /// </summary>
        public uint GetPixelsDrawn(IDrawingContainer container)
        {
            float imagePixelSize = GetImagePixelSize();
            float xyWidth = (Width * imagePixelSize);
            float screenPixelSize = container.GetScreenPixelSize(WorldCenter);
            float xyPixels = (float)Math.Pow(xyWidth / screenPixelSize, 2);
            int width = container.Viewport.Width;
            int height = container.Viewport.Height;
            uint screenpixels = (uint)Math.Min(width * height, xyPixels);
            float sliceSpacing = container.ViewSettings.PlaneSpacing;
            float zNumber = (Depth * imagePixelSize) / sliceSpacing;
            return (uint)(screenpixels * zNumber);
        }

		/// <summary>
		/// Moves the ray into model space, enters the voxel box and marches in half-voxel steps.
		/// Each sample is rescaled by slope and intercept, then its color-map alpha is composited
		/// front to back. The first sample that pushes opacity above 0.75 gives the hit point, in
		/// world space, and its value. Clipped voxels are stepped over.
		/// </summary>
		public bool RayCast(Ray ray, IDrawingContainer container, out Vector3 intersection, out PixelValue pixelValue)
		{
			intersection = Vector3.Zero;
			pixelValue = PixelValue.Transparent;
			BoundingBox box = new BoundingBox(Vector3.Zero, new Vector3(Width, Height, Depth));
			Ray worldRay = Ray.TransformDirected(ray, FromWorldTransform);
			float distance;
			if (!Ray.Intersects(worldRay, box, out distance))
			{
				return false;
			}
			if (LockForReading())
			{
				try
				{
					Vector3 pos = worldRay.Position + worldRay.Direction * distance;
					Vector3 dir = worldRay.Direction * .5f;
					VolumeSettings vs = container.GetVolumeSettings(PresentationId);
					float slope = vs.GetSlope(container);
					float intercept = vs.GetIntercept(container);
					// Fusion containers sample the fusion color map; a tissue color map replaces
					// the slope and intercept with its own values.
					ColorMap c = container is Meltavex.PACS.Graphics.Drawing.Controls.FusionContainer3D ? vs.FusionColorMap : vs.ColorMap;
					if (c is ColorMapTissues)
					{
						(c as ColorMapTissues).GetSlopeIntercept
						(
							Texture.PixelRegion.PixelInfo.SignShifted,
							Texture.PixelRegion.PixelInfo.RescaleSlope, 
							Texture.PixelRegion.PixelInfo.RescaleIntercept,
							out slope, out intercept
						);
					}

					double opacity = 0;
					do 
					{
						Vector3s p = Vector3s.Round(pos);
						if (IsPixelClipped(p))
						{
							pos += dir;
							continue;
						}

						PixelValue tempValue;
						GetPixelIntensity(p.X, p.Y, p.Z, out tempValue);
						float tex = tempValue.R * slope + intercept;
						// Without a color map every sample is opaque, so the first unclipped voxel
						// is the hit.
						float trans = c == null ? 1 : c.Sample(tex).A;
						// With alpha 0.5 per sample, opacity goes 0.5, 0.75, 0.875, so the third
						// sample returns, because 0.75 is not above the limit.
						opacity += (1 - opacity) * trans;
						if (opacity > .75)
						{
							intersection = Vector3.TransformCoordinate(pos, ToWorldTransform);
							pixelValue = tempValue;
							return true;
						}
						pos += dir;
					} while (BoundingBox.Contains(box, pos) != ContainmentType.Contains);
				}
				finally
				{
					UnlockForReading();
				}
			}
			return false;
		}

        /// <summary>
        /// Returns null if the lock fails or the source is not a PixelStream.
        /// </summary>
        public byte[] GetImageData()
        {
            byte[] buffer = null;
            if (LockForReading())
            {
                PixelStream pixelstream = _pixSource as PixelStream;
                if (pixelstream != null)
                {
                    buffer = pixelstream.ToByte3D();
                }
                UnlockForReading();
            }
            return buffer;
        }
	}
}
