using System;
using System.IO;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// 
	/// </summary>
	///<remarks>
	///CP 844 says that:
	///
	/// For backwards compatibility with Version 3 of the standard the deprecated
	/// 'Large' Audio Information Object and 'Grayscale' Softcopy Presentation State
	/// SOP Classes shall support both 8 and 16 Bits Allocated.
	/// However, implementations generating Objects based on these SOP Classes
	/// shall not create new Objects with 8 Bits Allocated. Implementations
	/// processing Objects based on these SOP Classes shall accept and process 
	/// Objects with 8 or 16 Bits Allocated
	///
	/// It doesn't specify
	///
	/// - Bits Allocated (0028,0100)
	///	- 1 or 8 or 16 or 32 or 64
	///
	/// - Planar Configuration (0028,0006)
	///	- 0 or 1
	///
	/// - Pixel Data (7FE0,0010)
	///		when (0028,0100) = 1 then OB
	///		when Bits Allocated (0028,0100) > 8
	///		then the Value Representation may be either OW pr OB 
	///			depending on the Transfer Syntax.  
	///		OF when (0028,0100) = 32
	///		OD when (0028,0100) = 64
	///
	/// - Bits Stored (0028,0101) ..can be only 1
	///
	/// - when (0028,0100) = 1
	///	then (0028,6100) .. Dose Bit Depth  = 0
	///
	/// </remarks>
	public class ImagePixelModuleIOD : IODLegacy
	{
		public ImagePixelModuleIOD():base()
		{
		}

		public ImagePixelModuleIOD(ElementList el):base(el)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		public bool HasSamplesPerPixel
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.SamplesPerPixel); }
		}
		/// <summary>
		/// 
		/// </summary>
		public int SamplesPerPixel
		{
			get { return GetUShort(VrDictionary.Tags.SamplesPerPixel); }
			set { SetUShort(VrDictionary.Tags.SamplesPerPixel, value); }
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasPixelPaddingRangeLimit
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.PixelPaddingRangeLimit); }
		}
		/// <summary>
		/// 
		/// </summary>
		public int PixelPaddingRangeLimit
		{
			get { return GetUShort(VrDictionary.Tags.PixelPaddingRangeLimit); }
			set { SetUShort(VrDictionary.Tags.PixelPaddingRangeLimit, value); }
		}
		/// <summary>
		/// For ImagePixelModule presence is Type 1 Required if Samples per Pixel(0028,0002) 
		/// have a value greater than 1. Type 3 Optional otherwise 
		/// </summary>
		public bool HasPhotometricInterpretation
		{
			get {
				return BaseElementList.Exists(VrDictionary.Tags.PhotometricInterpretation); }
		}
		/// <summary>
		/// 
		/// </summary>
		public string PhotometricInterpretation
		{
			get { return GetString(VrDictionary.Tags.PhotometricInterpretation); }
			set 
			{
				// Null is refused so that an absent value is expressed by not setting the tag
				// rather than by an empty string.
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.PhotometricInterpretation, VR.CS, value); 
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasRows
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.Rows); }
		}
		/// <summary>
		/// 
		/// </summary>
		public int Rows
		{
			get { return GetUShort(VrDictionary.Tags.Rows); }
			set { SetUShort(VrDictionary.Tags.Rows, value); }
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasColumns
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.Columns);}
		}
		/// <summary>
		/// 
		/// </summary>
		public int Columns
		{
			get { return GetUShort(VrDictionary.Tags.Columns); }
			set { SetUShort(VrDictionary.Tags.Columns, value); }
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasBitsAllocated
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.BitsAllocated); }
		}
		/// <summary>
		/// Number of bits allocated for each pixel sample. Each sample shall 
		/// have the same number of bits allocated 
		/// </summary>
		public int BitsAllocated
		{
			get { return GetUShort(VrDictionary.Tags.BitsAllocated); }
			set 
			{
				// Only 8, 16 and 32 are accepted; 1 and 64 are refused even though the remarks
				// list them.
				if( value !=8 && value !=16 && value != 32 )
					throw new ArgumentException(" Invalid argument");
				SetUShort(VrDictionary.Tags.BitsAllocated, value); 
				// Runs after the new value is stored so the Pixel Data VR follows the new Bits
				// Allocated.
				UpdatePixelDataVr();
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasBitStored
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.BitsStored); }
		}
		/// <summary>
		/// 
		/// </summary>
		public int BitsStored
		{
			get { return GetUShort(VrDictionary.Tags.BitsStored); }
			set { SetUShort(VrDictionary.Tags.BitsStored, value); }
		}

		/// <summary>
		/// 
		/// </summary>
		public bool HasHighBit
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.HighBit); }
		}
		/// <summary>
		/// 
		/// </summary>
		public int HighBit
		{
			get { return GetUShort(VrDictionary.Tags.HighBit); }
			set { SetUShort(VrDictionary.Tags.HighBit, value); }
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasPixelRepresentation
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.PixelRepresentation); }
		}
		/// <summary>
		/// 
		/// </summary>
		public int PixelRepresentation
		{
			get { return GetUShort(VrDictionary.Tags.PixelRepresentation); }
			set { SetUShort(VrDictionary.Tags.PixelRepresentation, value); }
		}
		/// <summary>
		/// For ImagePixelModule presence is Type 1 Required (if WindowCenter (0028,1050) 
		/// is absent)
		/// </summary>
		public bool HasPixelData
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.PixelData); }
		}
		/// <summary>
		/// 
		/// </summary>
		public System.IO.Stream PixelData(int frame)
		{
			// Returns null rather than throwing when Pixel Data is absent, has no values, or the
			// frame index is past the last stored frame; frames are zero-based, one value per
			// frame.
			if (!elist.Exists(VrDictionary.Tags.PixelData))
				return null;
			Element pd = elist.Get(VrDictionary.Tags.PixelData);
			// A negative frame is not rejected here and goes straight to GetValue.
			if (pd.VM == 0 || frame >= pd.VM)
				return null;
			// The "as" cast yields null when the stored value is not a Stream, so callers must
			// handle null even for an existing frame.
			return pd.GetValue(frame) as Stream;
		}
		/// <summary>
		/// 
		/// </summary>
		public void PixelData(System.IO.Stream stream)
		{
			// Appends the stream as a new frame; unlike the overload with a frame number it never
			// replaces a frame and never updates Number of Frames.
			if (stream == null) throw new ArgumentNullException("stream");
			// The VR is taken from Bits Allocated only when the element is first created: 16 gives
			// OW, 32 gives OF, anything else OB. An existing Pixel Data element keeps its VR.
			VR ptype = VR.OB;
			if ( BitsAllocated == 16)
			{
				ptype = VR.OW;
			}
			else if ( BitsAllocated == 32)
			{
				ptype = VR.OF;
			}

			// The first call creates the element, so a later change of Bits Allocated does not
			// affect this choice.
			if (!elist.Exists(VrDictionary.Tags.PixelData))
			{
				elist.Add(new Element(VrDictionary.Tags.PixelData, ptype));
			}
			Element pd = elist.Get(VrDictionary.Tags.PixelData);
			pd.Add(stream);
		}

		/// <summary>
		/// Set the Pixel Data
		/// If there are multi frames, it should specify the frame number
		/// starting from zero
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="frame"></param>
		public void PixelData(System.IO.Stream stream, uint frame)
		{
			// Replaces frame "frame" when it already exists, otherwise appends; frame numbers past
			// the end are not padded, so frame 5 on a two-frame element is stored as frame 2.
			if (stream == null) throw new ArgumentNullException("stream");

			VR ptype = VR.OB;
			if ( BitsAllocated == 16)
			{
				ptype = VR.OW;
			}
			else if ( BitsAllocated == 32)
			{
				ptype = VR.OF;
			}

			//existing
			if (elist.Exists(VrDictionary.Tags.PixelData))
			{
				Element img = elist.Get(VrDictionary.Tags.PixelData);
				//existing pixel data frame, frame0 - n
				if (img.VM > frame)
				{
					// The replaced stream is disposed here, so a caller that still holds the old
					// frame stream must not use it afterwards.
					System.IO.Stream st = img.GetValue((int)frame) as System.IO.Stream;
					st.Dispose();
					// The element keeps the new stream without copying it; the caller hands it
					// over and should not dispose it.
					img.SetValue((int)frame, stream);
				}
				else
				{
					//new concat frame
					img.Add(stream);
					//multiframe.
					if (img.VM > 1)
						this.SetInteger(VrDictionary.Tags.NumberOfFrames, img.VM);
				}
			}
			else
			{
				//first new pixel data
				elist.Add(new Element(VrDictionary.Tags.PixelData, ptype));
				// Number of Frames is only written once a second frame is appended, so a
				// single-frame object never gets the tag from this method.
				Element img = elist.Get(VrDictionary.Tags.PixelData);
				img.Add(stream);
			}
		}

		/// <summary>
		/// Specifies whether the pixel data have been sent
		/// in the color-by-plane way.
		/// </summary>
		public bool HasPlanarConfiguration
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.PlanarConfiguration); }
		}
		/// <summary>
		/// Specifies whether the pixel data have been sent
		/// in the color-by-plane way.
		/// </summary>
		public int PlanarConfiguration
		{
			get { return GetUShort(VrDictionary.Tags.PlanarConfiguration); }
			set { SetUShort(VrDictionary.Tags.PlanarConfiguration, value); }
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasPixelAspectRatio
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.PixelAspectRatio); }
		}
		/// <summary>
		/// 
		/// </summary>
		public PixelAspectRatioIOD PixelAspectRatio
		{
			get
			{
				// Reading this property adds an empty IS element when none exists, so it changes
				// the data set; test HasPixelAspectRatio first to avoid that.
				if (!this.Exists(VrDictionary.Tags.PixelAspectRatio))
				{
					elist.Add(new Element(VrDictionary.Tags.PixelAspectRatio, VR.IS));
				}

				return new PixelAspectRatioIOD(elist.Get(VrDictionary.Tags.PixelAspectRatio));
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasSmallestImagePixelValue
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.SmallestImagePixelValue); }
		}
		/// <summary>
		/// 
		/// </summary>
		public int SmallestImagePixelValue
		{
			get { return GetUShort(VrDictionary.Tags.SmallestImagePixelValue); }
			set { SetUShort(VrDictionary.Tags.SmallestImagePixelValue, value); }
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasLargestImagePixelValue
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.LargestImagePixelValue); }
		}
		/// <summary>
		/// 
		/// </summary>
		public int LargestImagePixelValue
		{
			get { return GetUShort(VrDictionary.Tags.LargestImagePixelValue); }
			set { SetUShort(VrDictionary.Tags.LargestImagePixelValue, value); }
		}
		#region Color Palette Modules

		/// <summary>
		/// 
		/// </summary>
		public bool HasRedPaletteColorLookupTableDescriptor
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor); }
		}
		/// <summary>
		/// 
		/// </summary>
		public IntegerList RedPaletteColorLookupTableDescriptor
		{
			get
			{
				// Like the other descriptors, the getter creates an empty US element on first
				// access, so HasRedPaletteColorLookupTableDescriptor turns true after any read.
				if (!elist.Exists(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor))
					elist.Add(new Element(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor, VR.US));
				return new IntegerList( elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor) );
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasGreenPaletteColorLookupTableDescriptor
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor); }
		}
		/// <summary>
		/// 
		/// </summary>
		public IntegerList GreenPaletteColorLookupTableDescriptor
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor))
					elist.Add(new Element(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor, VR.US));
				return new IntegerList( elist.Get(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor) );
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasBluePaletteColorLookupTableDescriptor
		{
			get { return BaseElementList.Exists(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor); }
		}
		/// <summary>
		/// 
		/// </summary>
		public IntegerList BluePaletteColorLookupTableDescriptor
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor))
					elist.Add(new Element(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor, VR.US));
				return new IntegerList( elist.Get(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor) );
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasRedPaletteColorLookupTableData
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.RedPaletteColorLookupTableData);
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public Stream RedPaletteColorLookupTableData
		{
			get
			{ 
				// Returns only the first value; null when the tag is absent, empty or not a
				// Stream.
				if (elist.Exists(VrDictionary.Tags.RedPaletteColorLookupTableData))
				{
					Element e = elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableData);
					if (e.VM > 0)
					{
						return e.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set
			{
				// Overwrites value 0 when present, otherwise appends, so the table always stays at
				// a single value; a new element is created as OW.
				if (elist.Exists(VrDictionary.Tags.RedPaletteColorLookupTableData))
				{
					Element e = elist.Get(VrDictionary.Tags.RedPaletteColorLookupTableData);
					if (e.VM > 0)
						e.SetValue(0, value);
					else
						e.Add(value);
				}
				else
				{
					elist.Add(new Element(VrDictionary.Tags.RedPaletteColorLookupTableData, VR.OW, value));
				}
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasGreenPaletteColorLookupTableData
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableData);
			}
		}
		/// <summary>
		/// 
		/// </summary>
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
				if (elist.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableData))
				{
					Element e = elist.Get(VrDictionary.Tags.GreenPaletteColorLookupTableData);
					if (e.VM > 0)
						e.SetValue(0, value);
					else
						e.Add(value);
				}
				else
				{
					elist.Add(new Element(VrDictionary.Tags.GreenPaletteColorLookupTableData, VR.OW, value));
				}
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasBluePaletteColorLookupTableData
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.BluePaletteColorLookupTableData);
			}
		}
		/// <summary>
		/// 
		/// </summary>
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
				if (elist.Exists(VrDictionary.Tags.BluePaletteColorLookupTableData))
				{
					Element e = elist.Get(VrDictionary.Tags.BluePaletteColorLookupTableData);
					if (e.VM > 0)
						e.SetValue(0, value);
					else
						e.Add(value);
				}
				else
				{
					elist.Add(new Element(VrDictionary.Tags.BluePaletteColorLookupTableData, VR.OW, value));
				}
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public bool HasICCProfile
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.ICCProfile);
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public Stream ICCProfile
		{
			get
			{ 
				if (elist.Exists(VrDictionary.Tags.ICCProfile))
				{
					Element e = elist.Get(VrDictionary.Tags.ICCProfile);
					if (e.VM > 0)
					{
						return e.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set
			{
				// The element is created empty as OB and then filled, so the same add-or-replace
				// rule applies whether or not the tag existed.
				if (!elist.Exists(VrDictionary.Tags.ICCProfile))
				{
					elist.Add(new Element(VrDictionary.Tags.ICCProfile, VR.OB));
				}
				Element e = elist.Get(VrDictionary.Tags.ICCProfile);
				if (e.VM == 0)
									e.Add(value);
								else
									e.SetValue(0, value);

			}
		}
		#endregion 
		#region Pixel Data Provider Module
		/// <summary>
		/// 
		/// </summary>
		public bool HasPixelDataProviderURL
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.PixelDataProviderURL);
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public string PixelDataProviderURL
		{
			get
			{ 
				return GetString(VrDictionary.Tags.PixelDataProviderURL);
			}
			set
			{
				// Stored as UT, which holds long text, so URLs are not cut to a short string
				// length.
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.PixelDataProviderURL, VR.UT, value); 
			}
		}
		#endregion
	}
}
