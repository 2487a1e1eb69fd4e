using System.IO;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for PaletteColorLookupTableModuleIOD.
	/// </summary>
	/// <remarks>
	/// Warning: This class is owned by a wrapper dataset (or element list if not in a
	/// dataset). If you attempt to set non-standard (for instance non-dicom strings) you'll get
	/// an exception from the element list. If you wish higher level dicom awareness you'll need
	/// to create your own custom element list that only accepts valid 'accurate' dicom elements.
	/// This, for instance is exactly what the dataset is, so if you're working with datasets,
	/// don't sweat it. If you're working with element lists, you will need to subclass ElementList
	/// or create your own special wrapper classe(s).</remarks>
	public sealed class PaletteColorLookupTableModuleIOD : IODLegacy
	{
		#region CONSTRUCTORS
		///<summary>Create a new or empty IOD, requires further initialization.</summary>
		/// <remarks>
		/// If you use this IOD a a wrapper by reference to an ElementList, you <b>must</b>
		/// initialize all there properties before you can use it in an ElementList.
		/// </remarks>
		public PaletteColorLookupTableModuleIOD() {}
		public PaletteColorLookupTableModuleIOD(ElementList el)
			: base(el)
		{
		}
		
		#endregion

		#region PROPERTIES
		public LUTDescriptorIOD RedPaletteColorLookupTableDrescriptor
		{
			get
			{
				// Each descriptor getter adds an empty US element when it is missing, so reading
				// it changes the data set.
				if (!Exists(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor))
				{
					elist.Add(new Element(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor, VR.US));
				}
				// The descriptor wraps the element held in the list, so its edits are written back
				// directly.
				return new LUTDescriptorIOD(elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor));
			}
		}
		public LUTDescriptorIOD GreenPaletteColorLookupTableDrescriptor
		{
			get
			{
				if (!Exists(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor))
				{
					elist.Add(new Element(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor, VR.US));
				}
				return new LUTDescriptorIOD(elist.Get(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor));
			}
		}
		public LUTDescriptorIOD BluePaletteColorLookupTableDrescriptor
		{
			get
			{
				if (!Exists(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor))
				{
					elist.Add(new Element(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor, VR.US));
				}
				return new LUTDescriptorIOD(elist.Get(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor));
			}
		}
		/// <summary>
		/// Set through the base-class UID helper.
		/// </summary>
		public Uid PaletteColorLookupTableUID
		{
			get
			{
				return GetUid(VrDictionary.Tags.PaletteColorLookupTableUid);
			}
			set
			{
				SetUid(VrDictionary.Tags.PaletteColorLookupTableUid, value);
			}
		}
		public Stream RedPaletteColorLookupTableData
		{
			get
			{
				// The getter returns null both when the element is missing and when it has no
				// value, so callers cannot tell these two cases apart.
				if (elist.Exists(VrDictionary.Tags.RedPaletteColorLookupTableData))
				{
					Element e = elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableData);
					if (e.VM > 0)
					{
						// The "as" cast gives null when the first value is not a Stream, rather
						// than throwing.
						return e.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set
			{
				// The setter creates an OB element on first use, then either adds the stream as
				// value 0 or replaces value 0, so the element always ends with the stream in
				// position 0.
				if (!elist.Exists(VrDictionary.Tags.RedPaletteColorLookupTableData))
				{
					elist.Add(new Element(VrDictionary.Tags.RedPaletteColorLookupTableData, VR.OB));
				}
				Element e = elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableData);
				if (e.VM == 0)
				{
					// An element with no values cannot be set at index 0, so the first stream is
					// added instead.
					e.Add(value);
				}
				else
				{
					e.SetValue(0, value);
				}
			}
		}
		public Stream GreenPaletteColorLookupTableData
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableData))
				{
					Element e = elist.Get(VrDictionary.Tags.GreenPaletteColorLookupTableData);
					if (e.VM > 0)
					{
						return e.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set
			{
				if (!elist.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableData))
				{
					elist.Add(new Element(VrDictionary.Tags.GreenPaletteColorLookupTableData, VR.OB));
				}
				Element e = elist.Get(VrDictionary.Tags.GreenPaletteColorLookupTableData);
				if (e.VM == 0)
				{
					e.Add(value);
				}
				else
				{
					e.SetValue(0, value);
				}
			}
		}
		public Stream BluePaletteColorLookupTableData
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.BluePaletteColorLookupTableData))
				{
					Element e = elist.Get(VrDictionary.Tags.BluePaletteColorLookupTableData);
					if (e.VM > 0)
					{
						return e.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set
			{
				if (!elist.Exists(VrDictionary.Tags.BluePaletteColorLookupTableData))
				{
					elist.Add(new Element(VrDictionary.Tags.BluePaletteColorLookupTableData, VR.OB));
				}
				Element e = elist.Get(VrDictionary.Tags.BluePaletteColorLookupTableData);
				if (e.VM == 0)
				{
					e.Add(value);
				}
				else
				{
					e.SetValue(0, value);
				}
			}
		}
		/// <summary>
		/// The segmented tables follow the same create-then-add-or-replace rule as the plain red,
		/// green and blue tables.
		/// </summary>
		public Stream SegmentedRedPaletteColorLookupTableData
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.SegmentedRedPaletteColorLookupTableData))
				{
					Element e = elist.Get(VrDictionary.Tags.SegmentedRedPaletteColorLookupTableData);
					if (e.VM > 0)
					{
						return e.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set
			{
				if (!elist.Exists(VrDictionary.Tags.SegmentedRedPaletteColorLookupTableData))
				{
					elist.Add(new Element(VrDictionary.Tags.SegmentedRedPaletteColorLookupTableData, VR.OB));
				}
				Element e = elist.Get(VrDictionary.Tags.SegmentedRedPaletteColorLookupTableData);
				if (e.VM == 0)
				{
					e.Add(value);
				}
				else
				{
					e.SetValue(0, value);
				}
			}
		}
		public Stream SegmentedGreenPaletteColorLookupTableData
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.SegmentedGreenPaletteColorLookupTableData))
				{
					Element e = elist.Get(VrDictionary.Tags.SegmentedGreenPaletteColorLookupTableData);
					if (e.VM > 0)
					{
						return e.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set
			{
				if (!elist.Exists(VrDictionary.Tags.SegmentedGreenPaletteColorLookupTableData))
				{
					elist.Add(new Element(VrDictionary.Tags.SegmentedGreenPaletteColorLookupTableData, VR.OB));
				}
				Element e = elist.Get(VrDictionary.Tags.SegmentedGreenPaletteColorLookupTableData);
				if (e.VM == 0)
				{
					e.Add(value);
				}
				else
				{
					e.SetValue(0, value);
				}
			}
		}
		public Stream SegmentedBluePaletteColorLookupTableData
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.SegmentedBluePaletteColorLookupTableData))
				{
					Element e = elist.Get(VrDictionary.Tags.SegmentedBluePaletteColorLookupTableData);
					if (e.VM > 0)
					{
						return e.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set
			{
				if (!elist.Exists(VrDictionary.Tags.SegmentedBluePaletteColorLookupTableData))
				{
					elist.Add(new Element(VrDictionary.Tags.SegmentedBluePaletteColorLookupTableData, VR.OB));
				}
				Element e = elist.Get(VrDictionary.Tags.SegmentedBluePaletteColorLookupTableData);
				if (e.VM == 0)
				{
					e.Add(value);
				}
				else
				{
					e.SetValue(0, value);
				}
			}
		}
		#endregion
	}
}
