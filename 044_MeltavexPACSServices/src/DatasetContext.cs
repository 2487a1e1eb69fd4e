namespace Meltavex.PACS.Services
{
	/// <summary>
	/// Provides a read-only, type-based collection of identifiers that identify a dataset
	/// in a server. This class specializes the parent <see cref="SeriesContext"/>
	/// to provide for extra identifying information that is common to a dataset in NovaWorks.
	/// </summary>
	/// <remarks>
	/// This class is based on the server interface and may not provide a setter and getter
	/// for every possible context that a specialized class may provide. One example is that
	/// this class does not provide for the dataset ID from a PACS server.
	///	</remarks>
	public class DatasetContext : SeriesContext
	{
		/// <summary>Gets or sets the instance number for an image in a series within a dataset.</summary>
		/// <remarks>
		/// This value is used as an ordinal indicator of an instance in it's series. While no specific
		/// order is guaranteed, this value is consistently applied to a set of images in a dataset
		/// and their relations to each other remains consistent.
		/// </remarks>
		public int? InstanceNumber
		{
			// Uses the key "Instance", matching DicomFileContext; a null value does not remove an
			// existing entry.
			set { if (value != null) this["Instance"] = value.ToString(); }
		}

		/// <summary>Gets or sets the unique identifier for a DICOM instance</summary>
		public string SOPInstanceUID
		{
			// Null or empty SOP instance UIDs are skipped and never overwrite a stored value.
			set { if (!string.IsNullOrEmpty(value)) this["SOPInstanceUID"] = value; }
		}

	}
}
