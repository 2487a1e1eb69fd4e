using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// SR Document Content Module IOD
	/// </summary>
	/// <remarks>
	/// Reference PS 3.3, Table C.17 - 4
	/// </remarks>
	public sealed class SRDocumentContentModuleIOD : IODLegacy
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public SRDocumentContentModuleIOD()
			: base()
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="el">ElementList</param>
		public SRDocumentContentModuleIOD(ElementList el)
			: base(el)
		{ }

		/// <summary>
		/// Document Relationship Macro
		/// </summary>
		/// <remarks>
		/// Reference PS 3.3, Table 10-3
		/// </remarks>
		public DocumentRelationshipMacroIOD DocumentRelationshipMacro
		{
			// A new wrapper is built over the same element list on each access, so changes made
			// through it land in this module's list.
			get { return new DocumentRelationshipMacroIOD(elist); }
		}

		/// <summary>
		/// Root Content Item
		/// </summary>
		/// <remarks>
		/// The Root Content Item in this library is dynamically expanded as needed because
		/// all content item use common data elements in the same necting
		/// </remarks>
		public DocumentContentMacroIOD DocumentContentMacro
		{
			// Each access returns a new wrapper over the shared list, so repeated reads see the
			// same underlying data.
			get { return new DocumentContentMacroIOD(elist); }
		}
	}
}
