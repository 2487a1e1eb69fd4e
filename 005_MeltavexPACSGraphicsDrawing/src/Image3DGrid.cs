/*
 * Splits a distributer's pixel region into 3D textures and hangs one Image3DModel child on this
 * node per texture, once the node first gets a parent. When drawn, it orders those children by
 * their distance to the camera. If the distributer's orientation is artificial, a cross-plane
 * child placed at the region's far depth lets the user stretch this node along Z. The node draws
 * nothing itself and never hits the mouse.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Graphics;

#endregion

namespace Meltavex.PACS.Graphics.Drawing
{
	public class Image3DGrid : DrawingModel
	{
		private PixelDistributer _distributer;
		private PixelRegion _region;

		public Image3DGrid(PixelDistributer distributer)
		{
			DrawType = DrawType.Image;
			DrawStage = DrawStage.Stage2_Image;
			_region = distributer.PixelRegion;
			_distributer = distributer;
			if (distributer.PixelOrientation.ArtificialOrientation)
			{
				CrossPlaneForScaling scale = new CrossPlaneForScaling();
				scale.ToParentTransform = Matrix.Translation(0, 0, _region.Depth);
				Children.Add(scale);
				// Rescales Z by the ratio of the moved plane's depth to the region depth, then
				// snaps the plane back. For example, with depth 100 and the plane dragged to Z
				// 120, Z is multiplied by 1.2.
				scale.ChangeSignal.Fired += new EventHandler<ChangeSignalArgs>((a, b) =>
				{
					Plane xp = Plane.Transform(scale.CrossPlane, scale.ToParentTransform);
                    ToParentTransform = ToParentTransform * Matrix.Scaling(1, 1, xp.PointClosestToOrigin.Z / _region.Depth);
					scale.ToParentTransform = Matrix.Translation(0, 0, _region.Depth);
				});
			}
		}

		public PixelRegion PixelRegion
		{
			get { return _region; }
		}

		protected override void OnParentChanged()
		{
			base.OnParentChanged();
			if (Parent != null && _distributer != null)
			{
				foreach (ITexture3D texture in GraphicsProvider.CreateTextures3D(_region, 0))
				{
					Image3DModel model = new Image3DModel(texture, _distributer);
					model.ToParentTransform = Matrix.Translation(texture.PixelRegion.DrawBox.Minimum);
					Children.Add(model);
				}
				// Clearing the distributer means a later reparent does not create the textures
				// again.
				_distributer = null;
            }
        }

		public override bool ModelValid
		{
			get { return true; }
		}

		public override string Name
		{
			get { return "Image Volume Grid"; }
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

		public override IEnumerable<IDrawingModel> GetSortedChildren(IDrawingContainer container)
		{
			// Descending order puts the farthest volumes first; non-volume children get
			// float.MinValue and go last.
			return Children.OrderByDescending(m =>
			{
				return m is Image3DModel ?
					(m as Image3DModel).GetDistanceToCamera(container.Camera) :
					float.MinValue;
			});
		}

		public override void Draw(ImageDrawingArgs e)
		{
			
		}
	}
}
