/*
 * Holds a Filter together with its own copy of the visibility flags.
 */
namespace Meltavex.Applications.PacsViewer
{
	public class SavedFilter
	{
		public Filter filter;
		public bool[] filterVisible = new bool[0];

		public SavedFilter( Filter f, bool[] fVis)
		{
			filter = f;

			// Null keeps the empty array; otherwise the flags are copied element by element.
			if (fVis != null)
			{
				filterVisible = new bool[fVis.Length];
				for (int i = 0; i < fVis.Length; i++)
				{
					filterVisible[i] = fVis[i];
				}
			}
		}
	}
}
