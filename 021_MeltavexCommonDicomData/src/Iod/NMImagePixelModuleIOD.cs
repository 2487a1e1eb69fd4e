namespace Meltavex.Common.DicomData.Iod
{
	using System;
    using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// <para>(from Part 3: Annex C.7.6.3 Image Pixel Module)</para>
	/// <para>
	/// <para>
	/// Contains the information describing the properties of the pixel 
	/// data in this instance.</para>
	/// </para>
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	public sealed class NMImagePixelModuleIOD : IODLegacy
	{

		/// <summary>
		/// Initializes a new instance of the NMImagePixelModuleIOD
		/// class.  You never need to explicitly use this constructor. 
		/// It is only provided for error checking.
		/// </summary>
		public NMImagePixelModuleIOD() :base()
		{
		}

		/// <summary>
		/// Constructor for DICOM.
		/// Once we Read an IOD, it is converted into an element list 
		/// tree structure.  The user usually does not need to use this 
		/// constructor.
		/// </summary>
		/// <param name="el">element list</param>
		public NMImagePixelModuleIOD(ElementList el) : base(el)
		{
		}


		/// <summary>
		/// The value is stored as an unsigned short. Values outside 0 to 65535 depend on how
		/// SetUShort handles them.
		/// </summary>
		public int SamplesPerPixel
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.SamplesPerPixel);
			}
			set 
			{
				SetUShort(VrDictionary.Tags.SamplesPerPixel, value);
			}
		}
		
		
		public string PhotometricInterpretation
		{
			get 
			{
								return GetString(VrDictionary.Tags.PhotometricInterpretation);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.PhotometricInterpretation, VR.CS, (string)value);
			}
		}
		
		
		/// <summary>
		/// Only 8, 16 or 32 are accepted. Any other value throws ArgumentException and leaves the
		/// stored value unchanged.
		/// </summary>
		public int BitsAllocated
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.BitsAllocated);
			}
			set 
			{
				if ((value == 8) || (value == 16) || (value == 32))
				{
					// The value is stored before the pixel data VR is refreshed, so
					// UpdatePixelDataVr sees the new bit depth.
					SetUShort(VrDictionary.Tags.BitsAllocated, value);
          UpdatePixelDataVr();
					return;
				}
        throw new ArgumentException(" Invalid argument");       
			}
		}
		
		
		/// <summary>
		/// Nothing here checks this value against BitsAllocated or HighBit.
		/// </summary>
		public int BitsStored
		{
			get 
			{
								return GetUShort(VrDictionary.Tags.BitsStored);
			}
			set 
			{
				SetUShort(VrDictionary.Tags.BitsStored, value);
			}
		}
		
		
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
		/// On first read, this adds an empty DS element so the returned PixelSpacingIOD wraps a
		/// live element.
		/// </summary>
		public PixelSpacingIOD PixelSpacing
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.PixelSpacing) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.PixelSpacing, VR.DS));
            }
            return new PixelSpacingIOD(elist.Get(VrDictionary.Tags.PixelSpacing));	
			}
		}
		
	}
}
