/*
 * Wraps a shared element list as the grayscale hard-copy image module, reading and writing its
 * pixel-description attributes through the inherited typed getters and setters while holding
 * several of them to fixed values. Samples per pixel must be 1 and pixel representation 0, high
 * bit is limited to 7 or 11, and both getters and setters throw on anything else. The pixel data
 * element is created on first assignment, and its VR is chosen from BitsAllocated at that moment,
 * so BitsAllocated has to be stored before the first PixelData assignment.
 */
using System;
using System.IO;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomCommunications;

namespace Meltavex.Common.DicomCommunications.Print
{
	public sealed class HardCopyGrayscaleImageModule : IODLegacy
	{
		public HardCopyGrayscaleImageModule(ElementList el) : base(el){}
		public int SamplesPerPixel
		{
			get
			{
				ushort val = GetUShort(VrDictionary.Tags.SamplesPerPixel);
				if (val != 1){
					throw new ApplicationException("Invalid Samples Per Pixel for Hardcopy Grayscale Image");
				}
				return val;
			}
			set		
			{
				if (value != 1){
					throw new ApplicationException("Invalid Samples Per Pixel for Hardcopy Grayscale Image");
				}
				SetUShort(VrDictionary.Tags.SamplesPerPixel,value);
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
				if (value==null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.PhotometricInterpretation,VR.CS,value);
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
				// Reading this property adds an empty IS pixel aspect ratio element when none
				// exists, so even a read changes the element list.
				if (!Exists(VrDictionary.Tags.PixelAspectRatio)){
					elist.Add(new Element(VrDictionary.Tags.PixelAspectRatio,VR.IS));
				}
				return new PixelAspectRatioIOD(elist.Get(VrDictionary.Tags.PixelAspectRatio));
			}
		}
		public int BitsAllocated
		{
			get{
				int val = GetUShort(VrDictionary.Tags.BitsAllocated);
				// The getter throws unless the stored width is 8 or 16.
				switch (val)
				{
					case 8:
					case 16:
						break;
					default:
						throw new ApplicationException("Invalid value for BITS Allocated");
				}
				return val;
			}
			set
			{
				// Accepted widths are stored and then UpdatePixelDataVr is called, so an existing
				// pixel data element can follow the new width; any other value throws before
				// anything is written.
				switch (value)
				{
					case 8:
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
				// Only 8 or 12 stored bits pass; the check runs before the write, so a rejected
				// value leaves the list unchanged.
				switch (value)
				{
					case 8:
					case 12:
						break;
					default:
						throw new ApplicationException("Invalid value for BITS Allocated");
				}
				SetUShort(VrDictionary.Tags.BitsStored,value);
			}
		}
		public int HighBit
		{
			get{
				int val = GetUShort(VrDictionary.Tags.HighBit);
				switch (val)
				{
					case 7:
					case 11:
						break;
					default:
						throw new ApplicationException("Invalid value for HIGH Bit");
				}
				return val;
			}
			set{
				switch (value)
				{
					case 7:
					case 11:
						break;
					default:
						throw new ApplicationException("Invalid value for HIGH Bit");
				}
				SetUShort(VrDictionary.Tags.HighBit,value);
			}
		}
		public int PixelRepresentation
		{
			get
			{
				ushort val = GetUShort(VrDictionary.Tags.PixelRepresentation);
				if (val != 0){
					throw new ApplicationException("Invalid Pixel Representation Value");
				}
				return val;
			}
			set		
			{
				if (value != 0){
					throw new ApplicationException("Invalid Pixel Representation Value");
				}
				SetUShort(VrDictionary.Tags.PixelRepresentation,value);
			}
		}
		public Stream PixelData
		{
			get
			{
				// Returns null when the element is absent, has no values, or its first value is
				// not a Stream.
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
			set{
				// The first assignment reads BitsAllocated, which throws unless 8 or 16 is already
				// stored; 16 selects OW and 8 keeps OB.
				if (!elist.Exists(VrDictionary.Tags.PixelData))
				{
					VR vr = VR.OB	;
					if (BitsAllocated == 16){
						vr = VR.OW;
					}
					elist.Add(new Element(VrDictionary.Tags.PixelData,vr));
					// Only gets created if it doesn't exist because we don't want to clobber
					// the BitsAllocated passed into us originally
				}
				Element e1 = elist.Get(VrDictionary.Tags.PixelData);
				// An element with no values gets the stream appended; otherwise value 0 is
				// replaced, so repeated assignments keep a single stream.
				if (e1.VM == 0){
					e1.Add(value);
				}else{
					e1.SetValue(0,value);
				}
			}
		}
	}
}
