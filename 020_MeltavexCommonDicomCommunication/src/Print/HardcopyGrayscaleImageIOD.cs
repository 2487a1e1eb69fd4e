/*
 * Builds a new grayscale hard-copy image from a caller-given pixel layout and a pixel stream, or
 * wraps an existing element list.
 */
using System;
using System.IO;


using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
public sealed class HardcopyGrayscaleImageIOD : HardcopyIOD
{
	public HardcopyGrayscaleImageIOD(
		string photometricInterpretation,
		int rows,
		int columns,
		int bitsAllocated,
		int bitsStored,
		int highBit,
		Stream stream
	)
	{
		if (stream == null)
		{
			throw new ArgumentNullException("stream");
		}
		// The setters run in this order, and each module setter validates its value, so a bit
		// count outside the module's allowed set throws before pixel data is added.
		SOPCommonModule.SOPClassUID     =   WellKnownASNs.HardcopyGrayscaleImageStorageRETIRED;
		SOPCommonModule.SOPInstanceUID  =   Uid.Generate(114368UL);
		HCGrayscaleImage.Rows			=	rows;
		HCGrayscaleImage.Columns		=	columns;
		HardcopyEquipmentModule.Modality=   "HC";
		HCGrayscaleImage.SamplesPerPixel=	1;
		HCGrayscaleImage.PixelRepresentation	=	0;
		HCGrayscaleImage.PhotometricInterpretation	=	photometricInterpretation;
		HCGrayscaleImage.BitsAllocated      =   bitsAllocated;
		HCGrayscaleImage.BitsStored     =   bitsStored;
		HCGrayscaleImage.HighBit    =   highBit;
		// Pixel data is added directly rather than through the module setter, so its VR comes from
		// bitsAllocated: 8 or less gives OB, otherwise OW.
		if (bitsAllocated <= 8)
		{
			elist.Add(new Element(VrDictionary.Tags.PixelData,VR.OB,stream));
		}else{
			elist.Add(new Element(VrDictionary.Tags.PixelData,VR.OW,stream));
		}	// In this case, we've got a Stream, so we know whether to use OB or OW
	}


	public HardcopyGrayscaleImageIOD(ElementList elist) : base(elist)
	{
	}
	
	public HardCopyGrayscaleImageModule HCGrayscaleImage{
	    get { return new HardCopyGrayscaleImageModule(elist); }
	}
}
}
