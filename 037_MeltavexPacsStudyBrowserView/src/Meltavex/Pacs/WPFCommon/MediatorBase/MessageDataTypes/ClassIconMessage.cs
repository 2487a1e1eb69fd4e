/*
 * Bundles an icon bitmap with its name, size and disabled flag.
 */
using System.Drawing;

namespace Meltavex.Pacs.WPFCommon.MediatorBase.MessageDataTypes
{
	public class ClassIconMessage
	{
		public string Name;
		public bool Disabled;
		public int Size;
		public Bitmap IconBitmap;
	}
}
