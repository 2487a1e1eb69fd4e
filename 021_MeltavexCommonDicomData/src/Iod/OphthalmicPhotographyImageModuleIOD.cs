/*
 * Maps the image-level attributes of an ophthalmic photograph onto a shared element list. Scalars
 * go through the inherited typed accessors for integer, unsigned short, string, date, time and
 * datetime. Multi-valued attributes such as image type, pixel spacing and the lossy compression
 * ratio and method are returned as wrappers over their element, which is created empty on first
 * read. Yes/no and 00/01 flags are translated to bool. ContentDateTime ties the separate date and
 * time elements together, so one DateTime can be written to both.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for OphthalmicPhotographyImageModuleIOD.
	/// </summary>
	public sealed class OphthalmicPhotographyImageModuleIOD : IODLegacy
	{
		public OphthalmicPhotographyImageModuleIOD()
		{
		}

		public OphthalmicPhotographyImageModuleIOD(ElementList el)
			:base(el)
		{

		}

		public ImageTypeIOD ImageType
		{
			get
			{
				// ImageType is created as CS rather than SQ, and ImageTypeIOD wraps that string
				// element as it is.
				if (!elist.Exists(VrDictionary.Tags.ImageType))
					elist.Add(new Element(VrDictionary.Tags.ImageType, VR.CS));
				return new ImageTypeIOD(elist.Get(VrDictionary.Tags.ImageType));
			}
		}

		public int InstanceNumber
		{
			get
			{
				return GetInteger(VrDictionary.Tags.InstanceNumber);
			}
			set
			{
				SetInteger(VrDictionary.Tags.InstanceNumber, value);
			}
		}

		public int SamplesPerPixel
		{
			get
			{
				// The samples-per-pixel values are ints backed by the unsigned-short accessors, so
				// they belong in 0 to 65535.
				return GetUShort(VrDictionary.Tags.SamplesPerPixel);
			}
			set
			{
				SetUShort(VrDictionary.Tags.SamplesPerPixel, value);
			}
		}

		public int SamplesPerPixelUsed
		{
			get
			{
				return GetUShort(VrDictionary.Tags.SamplesPerPixelUsed);
			}
			set
			{
				SetUShort(VrDictionary.Tags.SamplesPerPixelUsed, value);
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
				// Null throws before anything is written under the CS tag.
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.PhotometricInterpretation, VR.CS, value);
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
				SetUShort(VrDictionary.Tags.PixelRepresentation, value);
			}
		}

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

		public PixelSpacingIOD PixelSpacing
		{
			get
			{
				// PixelSpacing is added as DS, the decimal-string VR, before PixelSpacingIOD wraps
				// it.
				if (!elist.Exists(VrDictionary.Tags.PixelSpacing))
					elist.Add(new Element(VrDictionary.Tags.PixelSpacing, VR.DS));
				return new PixelSpacingIOD(elist.Get(VrDictionary.Tags.PixelSpacing));
			}
		}

		public DateTime ContentTime
		{
			get
			{
				return GetTime(VrDictionary.Tags.ContentTime); 
			}
			set
			{
				SetTime(VrDictionary.Tags.ContentTime, value); 
			}
		}

		public DateTime ContentDate
		{
			get
			{
				return GetDate(VrDictionary.Tags.ContentDate); 
			}
			set
			{
				SetDate(VrDictionary.Tags.ContentDate, value); 
			}
		}

        /// <summary>
        /// Helper.  This will take a ToD and date from the ContentDate and ContentTime tags, and combine them
        /// into a single datetime object.
        /// </summary>
        public DateTime ContentDateTime
        {
            get
            {
                return GetCombinedDateTime(VrDictionary.Tags.ContentDate, VrDictionary.Tags.ContentTime);
            }
            set
            {
                // The same DateTime is passed to SetDate for ContentDate and to SetTime for
                // ContentTime. These are the two tags the getter reads back, so this property
                // writes both as a pair.
                SetDate(VrDictionary.Tags.ContentDate, value);
                SetTime(VrDictionary.Tags.ContentTime, value);
            }
        }

        public DateTime AcquisitionDateTime
		{
			get
			{
				return GetDateTime(VrDictionary.Tags.AcquisitionDateTime); 
			}
			set
			{
				SetDateTime(VrDictionary.Tags.AcquisitionDateTime, value); 
			}
		}

		public SourceImageSequenceIOD SourceImageSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.SourceImageSequence))
					elist.Add(new Element(VrDictionary.Tags.SourceImageSequence, VR.SQ));
				return new SourceImageSequenceIOD(elist.Get(VrDictionary.Tags.SourceImageSequence));
			}
		}

		public bool LossyImageCompression
		{
			get
			{
				// Any value that ends in 1 after trimming counts as true: "01" and "1" give true,
				// while "00" and an empty value give false.
				if (GetString(VrDictionary.Tags.LossyImageCompression).Trim().ToUpper().EndsWith("1")) return true;
				return false;
			}

			set
			{
                // Writes the two-character forms 01 and 00 under VR CS, and the getter reads both
                // back as the matching bool.
                if (value) SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "01");
				else SetString(VrDictionary.Tags.LossyImageCompression, VR.CS, "00");
			}
		}

		public DecimalList LossyImageCompressionRatio
		{
			get
			{
				// The ratio is added as DS and wrapped in a DecimalList; the method below is added
				// as CS and wrapped in a StringList.
				if (!elist.Exists(VrDictionary.Tags.LossyImageCompressionRatio))
					elist.Add(new Element(VrDictionary.Tags.LossyImageCompressionRatio, VR.DS));
				return new DecimalList(elist.Get(VrDictionary.Tags.LossyImageCompressionRatio));	
			}
		}

		public StringList LossyImageCompressionMethod
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.LossyImageCompressionMethod))
					elist.Add(new Element(VrDictionary.Tags.LossyImageCompressionMethod, VR.CS));
				return new StringList(elist.Get(VrDictionary.Tags.LossyImageCompressionMethod));	
			}
		}

		public string PresentationLUTShape
		{
			get
			{
				return GetString(VrDictionary.Tags.PresentationLutShape);
			}
			set
			{
				// A null shape is refused; other values are stored as CS text without checks.
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.PresentationLutShape, VR.CS, value);
			}
		}

		public bool CalibrationImage
		{
			get
			{
				// CalibrationImage and BurnedInAnnotation share the YES/NO convention. The getter
				// accepts only YES after trimming and upper-casing, and the setter adds a CS
				// element holding YES or NO.
				string t = GetString(VrDictionary.Tags.CalibrationImage).Trim().ToUpper();
				if (t == "YES") return true;
				return false;
			}
			set
			{
				string val = value ? "YES" : "NO";
				elist.Add(new Element(VrDictionary.Tags.CalibrationImage, VR.CS, (object)val));
			}
		}

		public bool BurnedInAnnotation
		{
			get
			{
				string t = GetString(VrDictionary.Tags.BurnedInAnnotation).Trim().ToUpper();
				if (t == "YES") return true;
				return false;
			}
			set
			{
				string val = value ? "YES" : "NO";
				elist.Add(new Element(VrDictionary.Tags.BurnedInAnnotation, VR.CS, (object)val));
			}
		}
	}
}
