/*
 * Query filter over a date range, an accession, reviewer and reviewee names, and position,
 * modality and facility lists. Each string getter returns the stored value passed through
 * PrepStringForDBQuery from FilterBase, while setters store input unchanged; the date bounds are
 * public nullable fields with no check that start precedes end.
 */
using System;

namespace Meltavex.PACS.Services
{
	[Serializable] public class PeerReviewFilter : FilterBase
	{
		public DateTime? DateRangeStart;
		public DateTime? DateRangeEnd;
		private string _accession;
		public string Accession { get { return this.PrepStringForDBQuery(_accession); } set { _accession = value; } }
		private string[] _positions;
		/// <summary>
		/// The array getters write each prepared element back into the stored array, so each read
		/// applies PrepStringForDBQuery again to values already prepared, and a caller holding the
		/// array it set sees its elements overwritten.
		/// </summary>
		public string[] Positions { get { if (_positions != null) { for (int i = 0; i < _positions.Length; i++) { _positions[i] = this.PrepStringForDBQuery(_positions[i]); } } return _positions; } set { _positions = value; } }
		private string[] _modalities;
		public string[] Modalities { get { if (_modalities != null) { for (int i = 0; i < _modalities.Length; i++) { _modalities[i] = this.PrepStringForDBQuery(_modalities[i]); } } return _modalities; } set { _modalities = value; } }
		private string[] _facilities;
		public string[] Facilities { get { if (_facilities != null) { for (int i = 0; i < _facilities.Length; i++) { _facilities[i] = this.PrepStringForDBQuery(_facilities[i]); } } return _facilities; } set { _facilities = value; } }
		private string _reviewerFirstName;
		public string ReviewerFirstName {
			get { return this.PrepStringForDBQuery(_reviewerFirstName); }
			set { _reviewerFirstName = value; }
		}
		private string _reviewerLastName;
		public string ReviewerLastName {
			get { return this.PrepStringForDBQuery(_reviewerLastName); }
			set { _reviewerLastName = value; }
		}
		private string _revieweeFirstName;
		public string RevieweeFirstName {
			get { return this.PrepStringForDBQuery(_revieweeFirstName); }
			set { _revieweeFirstName = value; }
		}
		private string _revieweeLastName;
		public string RevieweeLastName {
			get { return this.PrepStringForDBQuery(_revieweeLastName); }
			set { _revieweeLastName = value; }
		}
	}
}
