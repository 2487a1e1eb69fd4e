namespace Meltavex.PACS.Services
{
	/// <summary>
	/// Provides a read-only, type-based collection of identifiers that identify a DICOM image
	/// in a server. This class specializes the parent <see cref="SeriesContext"/>
	/// to provide for extra identifying information that is common to a DICOM image in NovaWorks.
	/// </summary>
	/// <remarks>
	/// This class is based on the server interface and may not provide a setter and getter
	/// for every possible context that a specialized class may provide. One example is that
	/// this class does not provide for the image ID from a PACS server.
	///	</remarks>
	public class DicomFileContext : SeriesContext
	{
		/// <summary>Gets or sets the instance number for an image in a series within a dataset.</summary>
		/// <remarks>
		/// This value is used as an ordinal indicator of an instance in it's series. While no specific
		/// order is guaranteed, this value is consistently applied to a set of dicom instances in a dataset
		/// and their relations to each other remains consistent.
		/// </remarks>
		public int? InstanceNumber
		{
			// Stored under the key "Instance", the same key DatasetContext uses, so both contexts
			// share one entry name for the instance number.
			set { if (value != null) this["Instance"] = value.ToString(); }
		}

	}
}
