using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Referenced Instance Sequence Macro IOD Defition
	/// From PS 3.3 - 2006
	/// Section: 10.1.4 Z Position Reference
	/// </summary>
	public sealed class ReferencedInstanceIOD : SQIOD
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedInstanceIOD(VrDictionary.Tags tag) : base(tag)
		{ }


		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedInstanceIOD(Element e) : base(e) {}

		/// <summary>
		/// Gets/Sets the Referenced SOP Class UID attribute (0008,1150) - Type 1
		/// The UID of the Referenced SOP Class.
		/// </summary>
		public AbstractSyntax ReferencedSOPClassUID
		{
			get { return GetASN(VrDictionary.Tags.ReferencedSopClassUid, 0); }
			set { SetUid(VrDictionary.Tags.ReferencedSopClassUid, value, 0); }
		}

		/// <summary>
		/// Gets/Sets the Referenced SOP Instance UID attribute (0008,1155) - Type 1
		/// The UID of the Referenced SOP Instance.
		/// </summary>
		public Uid ReferencedSOPInstanceUID
		{
			get { return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid, 0); }
			set { SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value, 0); }
		}	
	}
}
