namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// Parent of the per-texture Image2DModel blocks built from one distributer; the 2D companion of
	/// Image3DGrid. Each block is placed at its own offset in the image.
	/// </summary>
	public class Image2DGrid : DrawingModel
	{
		private PixelDistributer _distributer;
		private PixelRegion _region;
		private string _presentationId;

		public Image2DGrid(PixelDistributer distributer, string presentationId)
		{
			DrawType = DrawType.Image;
			DrawStage = DrawStage.Stage2_Image;
			_region = distributer.PixelRegion;
			_distributer = distributer;
			_presentationId = presentationId;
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
				// Blocks are created on the first parenting only, as in Image3DGrid.
				foreach (ITexture2D texture in GraphicsProvider.CreateTextures2D(_region, 0))
				{
					Image2DModel model = new Image2DModel(texture, _distributer, _presentationId);
					model.ToParentTransform = Matrix.Translation(texture.PixelRegion.DrawBox.Minimum);
					Children.Add(model);
				}
				_distributer = null;
			}
		}

		public override bool ModelValid
		{
			get { return true; }
		}

		public override string Name
		{
			get { return "Image Grid"; }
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

		public override void Draw(ImageDrawingArgs e)
		{
		}
	}
}
