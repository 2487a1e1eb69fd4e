using System;

using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Encapsulates the functionality of an Element defined by
	/// the DICOM standard
	/// </summary>
	public sealed class DimensionIndexSequenceIOD : SQIOD
	{
		public DimensionIndexSequenceIOD() : base(VrDictionary.Tags.DimensionIndexSequence){ }
		public DimensionIndexSequenceIOD(Element e) :
			base(e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			// Only an element with this exact tag is accepted; any other tag throws
			// ApplicationException.
			if (e.Tag != VrDictionary.Tags.DimensionIndexSequence)
			{
				throw new System.ApplicationException("Invalid Element for Dimension_Index_Sequence");
			}
		}

		#region Sequence properties
		/// <summary>
		/// This property gets or sets the DimensionIndexPointer
		/// </summary>
		public VrDictionary.Tags DimensionIndexPointer
		{
			get
			{
				// The pointer value is read as an attribute tag rather than as text.
				return GetAttributeTag(VrDictionary.Tags.DimensionIndexPointer);
			}
			set
			{
				SetAttributeTag(VrDictionary.Tags.DimensionIndexPointer, value);
			}
		}

		/// <summary>
		/// This property gets or sets the DimensionIndexPrivateCreator
		/// </summary>
		public string DimensionIndexPrivateCreator
		{
			get
			{
				return GetString(VrDictionary.Tags.DimensionIndexPrivateCreator);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Null throws here; an empty string still passes and is stored.
				SetString(VrDictionary.Tags.DimensionIndexPrivateCreator, VR.LO, value);
			}
		}

		/// <summary>
		/// This property gets or sets the FunctionalGroupPointer
		/// </summary>
		public VrDictionary.Tags FunctionalGroupPointer
		{
			get
			{
				return GetAttributeTag(VrDictionary.Tags.FunctionalGroupPointer);
			}
			set
			{
				SetAttributeTag(VrDictionary.Tags.FunctionalGroupPointer, value);
			}
		}

		/// <summary>
		/// This property gets or sets the FunctionalGroupPrivateCreator
		/// </summary>
		public string FunctionalGroupPrivateCreator
		{
			get
			{
				return GetString(VrDictionary.Tags.FunctionalGroupPrivateCreator);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.FunctionalGroupPrivateCreator, VR.LO, value);
			}
		}

		/// <summary>
		/// This property gets or sets the DimensionOrganizationUID
		/// </summary>
		public Uid DimensionOrganizationUID
		{
			get
			{
				// Index 0 passes to GetUid; the same index is used in the setter below.
				return GetUid(VrDictionary.Tags.DimensionOrganizationUid, 0);
			}
			set
			{
				SetUid(VrDictionary.Tags.DimensionOrganizationUid, value, 0);
			}
		}
		#endregion Sequence properties
	}
}
