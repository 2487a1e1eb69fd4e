/*
 * Builds and wraps hard-copy color image objects: one constructor fills a new object from raw RGB
 * pixel bytes, the other wraps an existing element list. The building constructor checks the
 * stream length before writing anything. It then fixes the pixel layout at 8 bits allocated, 8
 * stored, high bit 7 and RGB, copies the caller's remaining fields, attaches the stream, and sets
 * the SOP class and a generated instance UID. The color module class gives typed access to the
 * same element list, with only BitsAllocated, PhotometricInterpretation and PixelData doing more
 * than a plain get or set.
 */
using System;
using System.IO;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomCommunications;

namespace Meltavex.Common.DicomCommunications.Print{
public sealed class HardcopyColorImageIOD : HardcopyIOD{
	public HardcopyColorImageIOD(int rows,int columns,int pixelRepresentation,int planarConfiguration,int samplesPerPixel,Stream stream)
	{
		if (stream == null){
			throw new ArgumentNullException("stream");
		}
		// The expected size is three bytes per pixel, padded to even: 3 rows by 5 columns gives
		// 45, so the stream must hold 46 bytes.
		long length = rows * columns * 3;
		if ((length % 2) == 1){
		    length++;
		}
		if (stream.Length != length){
			throw new ApplicationException("Invalid Stream length");
		}
		// BitsAllocated is set before PixelData so the pixel data element, created on that later
		// assignment, finds the width already in place.
		HCColorImage.BitsAllocated  =   8;
		HCColorImage.BitsStored     =   8;
		HCColorImage.HighBit	    =   7;
		HCColorImage.PhotometricInterpretation	=	"RGB";
		HCColorImage.PixelRepresentation		=	pixelRepresentation;
		HCColorImage.PlanarConfiguration		=	planarConfiguration;
		HCColorImage.SamplesPerPixel			=	samplesPerPixel;
		HCColorImage.Rows					    =	rows;
		HCColorImage.Columns					=	columns;
		HCColorImage.PixelData                  =   stream;
		
		SOPCommonModule.SOPClassUID             =   WellKnownASNs.HardcopyColorImageStorageRETIRED;
		SOPCommonModule.SOPInstanceUID          =   Uid.Generate(114368UL);
	}

	public HardcopyColorImageIOD(ElementList el) : base(el)
	{
	}
	
	/// <summary>
	/// Each access builds a new module wrapper over this object's element list, so values written
	/// through one wrapper are seen by the next.
	/// </summary>
	public HardcopyColorImageModuleIOD HCColorImage{
	    get { return new HardcopyColorImageModuleIOD(elist); }
	}
}

	public sealed class HardcopyColorImageModuleIOD : IODLegacy
	{
		public HardcopyColorImageModuleIOD(ElementList el) : base(el)
		{
		}
		public int  SamplesPerPixel
		{
			get
			{
				return GetUShort(VrDictionary.Tags.SamplesPerPixel); 
			}
			set		
			{
				SetUShort(VrDictionary.Tags.SamplesPerPixel,value);
			}
		}

		public string PhotometricInterpretation
		{
			get
			{
				// The returned value is trimmed and upper-cased, so a stored " rgb" reads back as
				// "RGB".
				return GetString(VrDictionary.Tags.PhotometricInterpretation).Trim().ToUpper(); 
			}
			set
			{
				if (value==null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.PhotometricInterpretation,VR.CS,value);
			}
		}

		public int  PlanarConfiguration
		{
			get
			{
				return GetUShort(VrDictionary.Tags.PlanarConfiguration); 
			}
			set		
			{
				SetUShort(VrDictionary.Tags.PlanarConfiguration,value);
			}
		}
		public int	Rows
		{
			get
			{
				return GetUShort(VrDictionary.Tags.Rows); 
			}
			set		
			{
				SetUShort(VrDictionary.Tags.Rows,value);
			}
		}
		public int	Columns
		{
			get
			{
				return GetUShort(VrDictionary.Tags.Columns); 
			}
			set		
			{
				SetUShort(VrDictionary.Tags.Columns,value);
			}
		}
		
		public PixelAspectRatioIOD	PixelAspectRatio
		{
			get{
				if (!Exists(VrDictionary.Tags.PixelAspectRatio)){
					elist.Add(new Element(VrDictionary.Tags.PixelAspectRatio,VR.IS));
				}
				return new PixelAspectRatioIOD(elist.Get(VrDictionary.Tags.PixelAspectRatio));
			}
		}
		public int BitsAllocated
		{
			get
			{
				return GetUShort(VrDictionary.Tags.BitsAllocated);
			}
			set
			{
				switch (value)
				{	case 8:
					case 16:
					case 32:
						SetUShort(VrDictionary.Tags.BitsAllocated,value);
						UpdatePixelDataVr();
						break;
					default:
						throw new ArgumentException(" Invalid argument");
				}
			}
		}
		public int BitsStored
		{
			get
			{
				return GetUShort(VrDictionary.Tags.BitsStored);
			}
			set{
				SetUShort(VrDictionary.Tags.BitsStored,value);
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
				SetUShort(VrDictionary.Tags.HighBit,value);
			}
		}
		public int PixelRepresentation
		{
			get
			{
				return GetUShort(VrDictionary.Tags.PixelRepresentation); 
			}
			set		
			{
				SetUShort(VrDictionary.Tags.PixelRepresentation,value);
			}
		}
		public Stream PixelData
		{
			get
			{
				if (elist.Exists(VrDictionary.Tags.PixelData))
				{
					Element e = elist.Get(VrDictionary.Tags.PixelData);
					if (e.VM > 0)
					{
						return e.GetValue(0) as Stream;
					}
				}
				return null;
			}
			set										
			{
				// A missing pixel data element is added as OB and UpdatePixelDataVr is called
				// right after, the same call the BitsAllocated setter makes once a width is
				// stored.
				if (!elist.Exists(VrDictionary.Tags.PixelData))
				{
					elist.Add(new Element(VrDictionary.Tags.PixelData,VR.OB));
					// Only gets created if it doesn't exist because we don't want to clobber
					// the BitsAllocated passed into us originally
					UpdatePixelDataVr();
				}
				Element e1 = elist.Get(VrDictionary.Tags.PixelData);
				if (e1.VM == 0)
				{
					e1.Add(value);
				}else{
					e1.SetValue(0,value);
				}
			}
		}
}

}
