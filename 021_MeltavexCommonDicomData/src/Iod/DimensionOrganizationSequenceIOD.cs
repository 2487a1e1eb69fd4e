using System;

using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Encapsulates the functionality of an Element defined by
	/// the DICOM standard
	/// </summary>
	public sealed class DimensionOrganizationSequenceIOD : SQIOD
	{
		public DimensionOrganizationSequenceIOD() : base(VrDictionary.Tags.DimensionOrganizationSequence){ }
		public DimensionOrganizationSequenceIOD(Element e) :
			base(e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			// Any element whose tag differs is rejected with ApplicationException.
			if (e.Tag != VrDictionary.Tags.DimensionOrganizationSequence)
			{
				throw new System.ApplicationException("Invalid Element for Dimension_Organization_Sequence");
			}
		}

		#region Sequence properties
		/// <summary>
		/// This property gets or sets the DimensionOrganizationUID
		/// </summary>
		public Uid DimensionOrganizationUID
		{
			get
			{
				return GetUid(VrDictionary.Tags.DimensionOrganizationUid, 0);
			}
			set
			{
				SetUid(VrDictionary.Tags.DimensionOrganizationUid, value, 0);
			}
		}

		/// <summary>
		/// This property gets or sets the DimensionDescriptionLabel
		/// </summary>
		public string DimensionDescriptionLabel
		{
			get
			{
				return GetString(VrDictionary.Tags.DimensionDescriptionLabel);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Null is refused before writing the LO value.
				SetString(VrDictionary.Tags.DimensionDescriptionLabel, VR.LO, value);
			}
		}
		#endregion Sequence properties
	}
}
