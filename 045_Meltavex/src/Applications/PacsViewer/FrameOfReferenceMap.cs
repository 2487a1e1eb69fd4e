using System.Collections;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer
{
	// <summary>
	// This class maintains a two-dimensional map of frame-of-reference offsets
	// between our current display and the overlay that will be laid on top of it.
	// </summary>
	public class FrameOfReferenceMap
	{
		// FrameOfReferenceUID -> (FrameOfReferenceUIDand->Offset)
		private Hashtable map = new Hashtable(2);

		#region Constructors and Destructor

		public FrameOfReferenceMap()
		{

		}

		#endregion

		#region Methods

		// <summary>
		// Calculate the linear-space offset between the current image and the
		// image which will be overlaid upon the current image.
		// </summary>
		// <param name="ourImage">Our current image</param>
		// <param name="theirImage">Their image that will be overlaid upon our image.</param>
		public void SyncSlices( ImageDicomFileDocumentViewModel ourImage, ImageDicomFileDocumentViewModel theirImage )
		{
			// The outer table is keyed by our frame-of-reference UID. Each value is an inner table
			// keyed by their UID, holding our slice location minus theirs.
			Hashtable otherFORTable = (Hashtable)map[ourImage.FrameOfReferenceUID];
			if (otherFORTable == null)
			{
				otherFORTable = new Hashtable(2);
				map[ourImage.FrameOfReferenceUID] = otherFORTable;
			}

			// The offset is stored for one direction only; the reverse pair is not recorded.
			// Syncing the same pair again overwrites the old offset.
			otherFORTable[theirImage.FrameOfReferenceUID] = ourImage.SliceLocation - theirImage.SliceLocation;
		}

		// <summary>
		// Get the linear-space offset between an image overlay (theirFOR) and
		// the current image depicted on this display (ourFOR).
		// </summary>
		// <param name="ourFOR">Our own FOR</param>
		// <param name="theirFOR">Their FOR</param>
		// <returns>A linear-space offset</returns>
		public float GetSliceLocationOffset( string ourFOR, string theirFOR )
		{
			// An unknown pair returns 0, the same as images that are already aligned.
			Hashtable hash = (Hashtable)map[ourFOR];
			if (hash == null)
				return 0f;
			object temp = hash[theirFOR];
			if (temp == null)
				return 0f;
			// The stored value is unboxed as float. This cast fails if SliceLocation is any other
			// numeric type.
			return (float)temp;
		}

		#endregion
	}
}
