namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Represents a Module with reference to one or more images or 
	/// spatial coordinates existing outside the current SOP Instance.
	/// </summary>
	public sealed class ImageReferenceMacroIOD : IODLegacy
	{
		/// <summary>
		/// 
		/// </summary>
		public ImageReferenceMacroIOD():base()
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="elist"></param>
		public ImageReferenceMacroIOD(ElementList elist):base(elist)
		{
		}
		/// <summary>
		/// 
		/// </summary>
		public CompositeObjectReferenceMacroIOD CompositeObjectReferenceMacro
		{
			get
			{
				// Shares this module's element list, so changes made through the macro land in the
				// same data set.
				return new CompositeObjectReferenceMacroIOD(elist);
			}
		}
	}
}
