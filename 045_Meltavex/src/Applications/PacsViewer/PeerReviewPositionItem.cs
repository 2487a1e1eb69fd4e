/*
 * Wraps one peer-review position value and exposes its localized display text from EnumRes
 * alongside the raw value.
 */
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer
{
	public class PeerReviewPositionItem
	{
		private PeerReviewPositions _position;

		public PeerReviewPositionItem( PeerReviewPositions position )
		{
			_position	= position;
		}

		public string DisplayText
		{
		
			get{ return EnumRes.GetEnumLocaleName( _position ); }
		}
		
		public PeerReviewPositions Position
		{
			get{ return _position; }
		}
	}
}
