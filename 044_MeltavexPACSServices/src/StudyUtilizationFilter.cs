/*
 * Query filter over a date range, an accession, first and last names, and assessment, modality and
 * facility lists; setters store input as given and getters return it passed through
 * PrepStringForDBQuery, with the date bounds left as unchecked public nullable fields.
 */
using System;

namespace Meltavex.PACS.Services
{
	[Serializable] public class StudyUtilizationFilter : FilterBase
	{
		public DateTime? DateRangeStart;
		public DateTime? DateRangeEnd;
		private string _accession;
		public string Accession { get { return this.PrepStringForDBQuery(_accession); } set { _accession = value; } }
		private string _reviewedFirstName;
		public string ReviewedFirstName { get { return this.PrepStringForDBQuery(_reviewedFirstName); } set { _reviewedFirstName = value; } }
		private string _reviewedLastName;
		public string ReviewedLastName { get { return this.PrepStringForDBQuery(_reviewedLastName); } set { _reviewedLastName = value; } }
		private string[] _assessments;
		/// <summary>
		/// Like the other list getters here, prepares each element in place in the stored array on
		/// every read and returns that same array; a null array comes back as null.
		/// </summary>
		public string[] Assessments { get { if (_assessments != null) { for (int i = 0; i < _assessments.Length; i++) { _assessments[i] = this.PrepStringForDBQuery(_assessments[i]); } } return _assessments; } set { _assessments = value; } }
		private string[] _modalities;
		public string[] Modalities { get { if (_modalities != null) { for (int i = 0; i < _modalities.Length; i++) { _modalities[i] = this.PrepStringForDBQuery(_modalities[i]); } } return _modalities; } set { _modalities = value; } }
		private string[] _facilities;
		public string[] Facilities { get { if (_facilities != null) { for (int i = 0; i < _facilities.Length; i++) { _facilities[i] = this.PrepStringForDBQuery(_facilities[i]); } } return _facilities; } set { _facilities = value; } }
	}
}
