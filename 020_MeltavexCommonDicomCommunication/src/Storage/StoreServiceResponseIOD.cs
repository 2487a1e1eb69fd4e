/*
 * Gives read-only access to a C-STORE response element list passed to the base class, reading the
 * answered message ID, status code, offending element tag and error comment.
 */
using Meltavex.Common.DicomData;
using Tag = Meltavex.Common.DicomData.VrDictionary.Tags;
using VR = Meltavex.Common.DicomData.VR;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Storage
{
	/// <summary>
	/// Contains an implementation of the Store Service response.
	/// </summary>
	public sealed class StoreServiceResponseIOD : IODLegacy
	{
		public StoreServiceResponseIOD(ElementList iod)
			: base(iod)
		{ }

		public ushort MsgId
		{
			get { return GetUShort(VrDictionary.Tags.MessageIdBeingRespondedTo); }
		}

		public ushort Status
		{
			get { return GetUShort(Tag.Status); }
		}

		public uint OffendingElement
		{
			get
			{
				// Returns 0 both when the tag is absent and when it is present with no values, so
				// callers see one value for either case.
				if (!BaseElementList.Exists(Tag.OffendingElement)) return 0;
				Element e = BaseElementList.Get(Tag.OffendingElement);

				if (e.VM > 0)
					return (uint)e.GetValue(0);

				return 0;
			}
		}

		public string ErrorComment
		{
			get { return GetString(Tag.ErrorComment); }
		}
	}
}
