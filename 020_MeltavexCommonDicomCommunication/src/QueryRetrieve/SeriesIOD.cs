using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
	#region SeriesIOD
	/// <summary>
	/// Summary description for SeriesIOD.
	/// </summary>
	public sealed class SeriesIOD : QueryRetrieveIOD
	{
		/// <summary>
		/// Constructor for Series IOD
		/// </summary>
		public SeriesIOD()
		{
			// The default constructor seeds the query keys a series-level query returns, with the
			// level fixed to "SERIES" and the other keys left empty so the peer fills them in.
			BaseElementList.Add(new Element(
				VrDictionary.Tags.QueryRetrieveLevel, VR.CS,
				"SERIES"));
			BaseElementList.Add(new Element(
				VrDictionary.Tags.Modality, VR.CS));
			BaseElementList.Add(new Element(
				VrDictionary.Tags.SeriesNumber, VR.IS));
			BaseElementList.Add(new Element(
				VrDictionary.Tags.SeriesInstanceUid, VR.UI));
			BaseElementList.Add(new Element(
				VrDictionary.Tags.SeriesDescription, VR.LO));
			// Sort after the adds so the list ends up in tag order whatever order the elements
			// were added in.
			BaseElementList.Sort();
		}

		/// <summary>
		/// Construct Series from element list el
		/// </summary>
		/// <param name="el"></param>
		public SeriesIOD(ElementList el) : base(el) {}

		// accessors that are the same for study and series level:

		/// <summary>
		/// Get/set Modality in this element list.
		/// </summary>
		public string Modality 
		{
			get { return GetString(VrDictionary.Tags.Modality); }
			set 
			{
				// Null is rejected here, so clearing the value means passing an empty string.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Written with VR CS, the same VR the constructor uses for this key.
				SetString(VrDictionary.Tags.Modality, VR.CS, value);
			}
		}
		
		/// <summary>
		/// Get/set SeriesNumber in this element list.
		/// </summary>
		public int SeriesNumber
		{
			get { return this.GetInteger(VrDictionary.Tags.SeriesNumber); }
			set { this.SetInteger(VrDictionary.Tags.SeriesNumber, value); }
		}

		/// <summary>
		/// Get/set SeriesDescription in this element list.
		/// </summary>
		public string SeriesDescription 
		{
			get { return GetString(VrDictionary.Tags.SeriesDescription); }
			set 
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Written with VR LO, matching the element the constructor adds.
				SetString(VrDictionary.Tags.SeriesDescription, VR.LO, value);
			}
		}

		/// <summary>
		/// Get/set Study InstanceUID in this element list.
		/// </summary>
		public Uid StudyInstanceUID
		{
			get { return GetUid(VrDictionary.Tags.StudyInstanceUid);}
			// STUDY_INSTANCE_UID is not among the constructor's keys, so this setter is the only
			// place a series query gets it.
			set { SetUid(VrDictionary.Tags.StudyInstanceUid, value); }
		}

		/// <summary>
		/// Get/set SeriesInstanceUID in this element list.
		/// </summary>
		public Uid SeriesInstanceUID
		{
			get { return GetUid(VrDictionary.Tags.SeriesInstanceUid);}
			set { SetUid(VrDictionary.Tags.SeriesInstanceUid, value); }
		}

		/// <summary>
		/// Get/set NumberOfSeriesRelatedInstances in this element list.
		/// </summary>
		public int NumberOfSeriesRelatedInstances
		{
			get 
			{
				return this.GetInteger(
					VrDictionary.Tags.NumberOfSeriesRelatedInstances);
			}
			set 
			{ this.SetInteger(
				  VrDictionary.Tags.NumberOfSeriesRelatedInstances,
				  value);
			}
		}

	}
	#endregion
}
