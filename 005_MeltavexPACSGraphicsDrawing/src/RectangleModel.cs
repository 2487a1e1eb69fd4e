namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// The unit rectangle [0, 1]^2 that a 2D image is drawn into; its ToParentTransform scales it
	/// to the image's size. It only carries that transform and never draws.
	/// </summary>
	public class RectangleModel : DummyModel
	{
		public override string Name
		{
			get { return "Rectangle"; }
		}
	}
}
