using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for OverlayPlaneModuleIOD.
	/// </summary>
	/// <remarks>
	/// Warning: This class is owned by a wrapper dataset (or element list if not in a
	/// dataset). If you attempt to set non-standard (for instance non-dicom strings) you'll get
	/// an exception from the element list. If you wish higher level dicom awareness you'll need
	/// to create your own custom element list that only accepts valid 'accurate' dicom elements.
	/// This, for instance is exactly what the dataset is, so if you're working with datasets,
	/// don't sweat it. If you're working with element lists, you will need to subclass ElementList
	/// or create your own special wrapper classe(s).</remarks>
	public sealed class OverlayPlaneModuleIOD : IODLegacy
	{
		#region CONSTRUCTORS
		///<summary>Create a new or empty IOD, requires further initialization.</summary>
		/// <remarks>
		/// If you use this IOD a a wrapper by reference to an ElementList, you <b>must</b>
		/// initialize all there properties before you can use it in an ElementList.
		/// </remarks>
		public OverlayPlaneModuleIOD() {}
		public OverlayPlaneModuleIOD(ElementList el)
			: base(el)
		{
		}
		
		#endregion

		#region PROPERTIES

		/// <summary>
		/// Stored as an unsigned short, so a value passed to the setter should lie in the range 0
		/// to 65535.
		/// </summary>
		public int OverlayRows
		{
			get
			{
				return GetUShort(VrDictionary.Tags.OverlayRows);
			}
			set
			{
				SetUShort(VrDictionary.Tags.OverlayRows, value);
			}
		}

		public int OverlayColumns
		{
			get
			{
				return GetUShort(VrDictionary.Tags.OverlayColumns);
			}
			set
			{
				SetUShort(VrDictionary.Tags.OverlayColumns, value);
			}
		}

		/// <summary>
		/// The setter rejects null with ArgumentNullException; to clear a value, pass an empty
		/// string instead.
		/// </summary>
		public String OverlayType
		{
			get
			{
				return GetString(VrDictionary.Tags.OverlayType);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.OverlayType, VR.CS, value);
			}
		}

		public IntegerList OverlayOrigin
		{
			get
			{
				// Reading this property adds an empty SS element when none exists, so a get alone
				// changes the element list.
				if (!elist.Exists(VrDictionary.Tags.OverlayOrigin))
				{
					elist.Add(new Element(VrDictionary.Tags.OverlayOrigin, VR.SS));
				}
				// The list wraps the element held in the element list, so edits made through it go
				// straight into the data set.
				return new IntegerList(elist.Get(VrDictionary.Tags.OverlayOrigin));
			}
		}

		public int OverlayBitsAllocated
		{
			get
			{
				return GetUShort(VrDictionary.Tags.OverlayBitsAllocated);
			}
			set
			{
				SetUShort(VrDictionary.Tags.OverlayBitsAllocated, value);
			}
		}

		public int OverlayBitPosition
		{
			get
			{
				return GetUShort(VrDictionary.Tags.OverlayBitPosition);
			}
			set
			{
				SetUShort(VrDictionary.Tags.OverlayBitPosition, value);
			}
		}

		public Element OverlayData
		{
			get
			{
				// Unlike the other list properties, a missing overlay data element is not created
				// here, and callers get null.
				if (!elist.Exists(VrDictionary.Tags.OverlayData)) return null;
				return elist.Get(VrDictionary.Tags.OverlayData);
			}
		}

		public String OverlayDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.OverlayDescription);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.OverlayDescription, VR.LO, value);
			}
		}

		public String OverlaySubtype
		{
			get
			{
				return GetString(VrDictionary.Tags.OverlaySubtype);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.OverlaySubtype, VR.LO, value);
			}
		}

		public String OverlayLabel
		{
			get
			{
				return GetString(VrDictionary.Tags.OverlayLabel);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.OverlayLabel, VR.LO, value);
			}
		}
		/// <summary>
		/// Area, mean and standard deviation go through the base-class integer and decimal helpers
		/// rather than the unsigned short ones used for the overlay size and bit fields.
		/// </summary>
		public int ROIArea
		{
			get
			{
				return GetInteger(VrDictionary.Tags.RoiArea);
			}
			set
			{
				SetInteger(VrDictionary.Tags.RoiArea, value);
			}
		}
		public decimal ROIMean
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.RoiMean);
			}
			set
			{
				 SetDecimal(VrDictionary.Tags.RoiMean, value);
			}
		}
		public decimal ROIStandardDeviation
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.RoiStandardDeviation);
			}
			set
			{
				SetDecimal(VrDictionary.Tags.RoiStandardDeviation, value);
			}
		}

		#endregion
	}
}
