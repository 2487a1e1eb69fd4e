/*
 * Declares a paused, forward or reverse movement state; Paused is the default value zero.
 */
using System.Drawing;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Modules.Atlas;


namespace Meltavex.PACS.Graphics.Drawing.RegionGrowing
{
	public enum MovementType
	{
		Paused,
		Forward,
		Reverse
	}
}
