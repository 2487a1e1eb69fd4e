namespace Meltavex.PACS.Services
{
	/// <summary>
	/// Provides a read-only, type-based collection of identifiers that identify a series
	/// in a server. This class specializes the parent <see cref="StudyContext"/>
	/// to provide for extra identifying information that is common to a series in NovaWorks.
	/// </summary>
	/// <remarks>
	/// This class is based on the server interface and may not provide a setter and getter
	/// for every possible context that a specialized class may provide. One example is that
	/// this class does not provide for the series ID from a PACS server.
	///	</remarks>
	public partial class SeriesContext : StudyContext
	{
		/// <summary>Gets or sets the series number for this image in the acquired procedure.</summary>
		public string SeriesID
		{
			// The series number is stored as text; a null or empty value leaves the previous entry
			// untouched.
			set { if (!string.IsNullOrEmpty(value)) this["SeriesID"] = value; }
		}

		/// <summary>Gets or sets unique ID of a series in a computer.</summary>
		/// <remarks>This is considered a series identifier in DICOM</remarks>
		public string SeriesUID
		{
			// Null or empty values are ignored, so a series UID once set cannot be cleared through
			// this setter.
			set { if (!string.IsNullOrEmpty(value)) this["SeriesUID"] = value; }
		}

	}
}
