/*
 * Exposes the image pixel module attributes as typed properties over the element list held by the
 * IODLegacy base. It has the same layout as IconImageSequenceIOD, but looks up elements with
 * elist.Get instead of a sequence element. Size and bit fields go through the unsigned short
 * helpers, while pixel data, palette table data and the ICC profile are Stream values kept as the
 * first value of their elements. Reading PixelAspectRatio or a palette descriptor adds an empty
 * element when the tag is missing, and setting BitsAllocated or creating PixelData calls
 * UpdatePixelDataVr.
 */
namespace Meltavex.Common.DicomData.Iod
{
	using System;
	using System.IO;

	/// <summary>
	/// Summary description for ImagePixelMacroIOD.
	/// From the PS 3.3-2003 - C.7.6.3.1 4.5 Image Pixel Module Standard Iod 
	/// </summary>
	public sealed class ImagePixelMacroIOD:IODLegacy
	{
		 public ImagePixelMacroIOD()
		{
		}

		/// <summary>
		/// Hands the caller's list to the base; every property below works on elist.
		/// </summary>
		public ImagePixelMacroIOD(ElementList el):base(el)
		{
		}

		/// <summary>
		/// type 1
		/// </summary>
		public int SamplesPerPixel
		{
			get
			{
				return GetUShort(VrDictionary.Tags.SamplesPerPixel);
			}

			set
			{
				// Written as given; in DICOM, 1 is used for grayscale and 3 for colour, and
				// PlanarConfiguration applies only when this is above 1.
				SetUShort(VrDictionary.Tags.SamplesPerPixel, value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public string PhotometricInterpretation
		{
			get
			{
				return GetString(VrDictionary.Tags.PhotometricInterpretation);
			}

			set
			{
				// A null value is rejected before any write; a non-null value is stored with VR
				// CS.
				if (value==null){throw new ArgumentNullException("value");}
				SetString(VrDictionary.Tags.PhotometricInterpretation,VR.CS,value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public int Rows
		{
			get
			{
				return GetUShort(VrDictionary.Tags.Rows);
			}

			set
			{
				SetUShort(VrDictionary.Tags.Rows, value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public int Columns
		{
			get
			{
				return GetUShort(VrDictionary.Tags.Columns);
			}

			set
			{
				SetUShort(VrDictionary.Tags.Columns, value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public int BitsAllocated
		{
			get
			{
				return GetUShort(VrDictionary.Tags.BitsAllocated);
			}

			set
			{
				// Values outside 8, 16 and 32 throw ArgumentException before anything is written,
				// so 12, for example, leaves the previous bit depth in place.
				switch (value)
				{
					case 8:
					case 16:
					case 32:
					{
					    SetUShort(VrDictionary.Tags.BitsAllocated, value);
                        // Called only for an accepted value, after it has been stored.
                        UpdatePixelDataVr();
						break;
					}

					default:
					{
						throw new ArgumentException(" Invalid argument");
					}

				}
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public int BitsStored
		{
			get
			{
				return GetUShort(VrDictionary.Tags.BitsStored);
			}

			set
			{
				// No cross-check against BitsAllocated or HighBit is made here; for 16 bits
				// allocated and 12 stored, the DICOM rule gives HighBit 11.
				SetUShort(VrDictionary.Tags.BitsStored, value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public int HighBit
		{
			get
			{
				return GetUShort(VrDictionary.Tags.HighBit);
			}

			set
			{
				SetUShort(VrDictionary.Tags.HighBit, value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public int PixelRepresentation
		{
			get
			{
				return GetUShort(VrDictionary.Tags.PixelRepresentation);
			}

			set
			{
				SetUShort(VrDictionary.Tags.PixelRepresentation, value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public Stream PixelData
		{
			get
			{
				// Gives null for an absent tag, for an element with VM 0, or for a first value
				// that is not a Stream.
				if (elist.Exists(VrDictionary.Tags.PixelData))
				{
					Element el=elist.Get(VrDictionary.Tags.PixelData);
					if (el.VM > 0)
					{
						return el.GetValue(0) as Stream;
					}
				}

				return null;
			}

			set
			{
				// The create path adds an OB element carrying the stream and calls
				// UpdatePixelDataVr before returning; replacing or appending on an existing
				// element does not call it.
				if (!elist.Exists(VrDictionary.Tags.PixelData))
				{
					elist.Add(new Element(VrDictionary.Tags.PixelData, VR.OB,value));
					UpdatePixelDataVr();
					return;
				}
				
				Element el=elist.Get(VrDictionary.Tags.PixelData);
			
				// An existing but empty element takes the stream through Add, which puts it at
				// index 0.
				if (el.VM>0)
				{
					el.SetValue(0,value);
				}
				else
				{
					el.Add(value);
				}
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public int PlanarConfiguration
		{
			get
			{
				return GetUShort(VrDictionary.Tags.PlanarConfiguration);
			}

			set
			{
				SetUShort(VrDictionary.Tags.PlanarConfiguration, value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public PixelAspectRatioIOD PixelAspectRatio
		{
			get
			{
				// Reading this getter adds an empty IS element when the tag is missing, and each
				// read returns a new PixelAspectRatioIOD over it.
				if (!Exists(VrDictionary.Tags.PixelAspectRatio))
				{
					elist.Add(new Element(VrDictionary.Tags.PixelAspectRatio, VR.IS));
				}

				return new PixelAspectRatioIOD(elist.Get(VrDictionary.Tags.PixelAspectRatio));
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public int SmallestImagePixelValue
		{
			get
			{
				return GetUShort(VrDictionary.Tags.SmallestImagePixelValue);
			}

			set
			{
				SetUShort(VrDictionary.Tags.SmallestImagePixelValue, value);
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public int LargestImagePixelValue
		{
			get
			{
				return GetUShort(VrDictionary.Tags.LargestImagePixelValue);
			}

			set
			{
				SetUShort(VrDictionary.Tags.LargestImagePixelValue, value);
			}
		}

		/// <summary>
		/// type 1C
		/// </summary>
		public IntegerList RedPaletteColorLookupTableDescriptor
		{
			get
			{
				// The three descriptors share this pattern: an empty US element is created on the
				// first read, and a new IntegerList is built over it on every read.
				if (!elist.Exists(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor))
				{
					elist.Add(new Element(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor, VR.US));
				}

				return new IntegerList(elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor));
			}
		}

		/// <summary>
		/// type 1C
		/// </summary>
		public IntegerList GreenPaletteColorLookupTableDescriptor
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor))
				{
					elist.Add(new Element(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor, VR.US));
				}

				return new IntegerList(elist.Get(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor));
			}
		}

		/// <summary>
		/// type 1C
		/// </summary>
		public IntegerList BluePaletteColorLookupTableDescriptor
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor))
				{
					elist.Add(new Element(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor, VR.US));
				}

				return new IntegerList(elist.Get(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor));
			}
		}

		/// <summary>
		/// type 1C
		/// </summary>
		public Stream RedPaletteColorLookupTableData
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.RedPaletteColorLookupTableData))
				{
					Element el=elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableData);
					if (el.VM > 0)
					{
						return el.GetValue(0) as Stream;
					}
				}

				return null;
			}

			set
			{
				// A new element gets VR OW, and unlike PixelData no UpdatePixelDataVr call
				// follows; an existing element has value 0 replaced, or the stream appended when
				// it is empty.
				if (elist.Exists(VrDictionary.Tags.RedPaletteColorLookupTableData))
				{
					Element el=elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableData);
					if (el.VM > 0)
					{
						el.SetValue(0,value);
					}
					else
					{
						el.Add(value);
					}
				}
				else
				{
					elist.Add(new Element(VrDictionary.Tags.RedPaletteColorLookupTableData,VR.OW,value));
				}
			}
		}

		/// <summary>
		/// type 1C
		/// </summary>
		public Stream GreenPaletteColorLookupTableData
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableData))
				{
					Element el=elist.Get(VrDictionary.Tags.GreenPaletteColorLookupTableData);
					if (el.VM > 0)
					{
						return el.GetValue(0) as Stream;
					}
				}

				return null;
			}

			set
			{
				// Follows the red table setter exactly, including VR OW for a new element.
				if (elist.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableData))
				{
					Element el=elist.Get(VrDictionary.Tags.GreenPaletteColorLookupTableData);
					if (el.VM > 0)
					{
						el.SetValue(0,value);
					}
					else
					{
						el.Add(value);
					}
				}
				else
				{
					elist.Add(new Element(VrDictionary.Tags.GreenPaletteColorLookupTableData,VR.OW, value));
				}
			}
		}

		/// <summary>
		/// type 1C
		/// </summary>
		public Stream BluePaletteColorLookupTableData
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.BluePaletteColorLookupTableData))
				{
					Element el=elist.Get(VrDictionary.Tags.BluePaletteColorLookupTableData);
					if (el.VM > 0)
					{
							return el.GetValue(0) as Stream;
					}
				}
				return null;
			}

			set
			{
				// Follows the red table setter exactly, including VR OW for a new element.
				if (elist.Exists(VrDictionary.Tags.BluePaletteColorLookupTableData))
				{
					Element el=elist.Get(VrDictionary.Tags.BluePaletteColorLookupTableData);
					if (el.VM > 0)
					{
						el.SetValue(0,value);
					}
					else
					{
						el.Add(value);
					}
				}
				else
				{
					elist.Add(new Element(VrDictionary.Tags.BluePaletteColorLookupTableData,VR.OW,value));
				}
			}

		}

		/// <summary>
		/// type 3
		/// </summary>
		public Stream ICCProfile
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.ICCProfile))
				{
					Element el=elist.Get(VrDictionary.Tags.ICCProfile);
					if (el.VM > 0)
					{
						return el.GetValue(0) as Stream;
					}
				}
				return null;
			}

			set
			{
				// Creates an empty OB element first, so the Get below always finds one; a new
				// element has VM 0 and takes the stream through Add.
				if (!elist.Exists(VrDictionary.Tags.ICCProfile))
				{
					elist.Add(new Element(VrDictionary.Tags.ICCProfile,VR.OB));
				}
				
				Element el=elist.Get(VrDictionary.Tags.ICCProfile);
				
				if (el.VM == 0)
				{
					el.Add(value);
				}
				else
				{
					el.SetValue(0, value);
				}

			}
		}
	}
}
