/*
 * Exposes the attributes of an icon image sequence item as typed properties, reading and writing
 * them on the element e that the SQIOD base is built around. Size and bit fields go through the
 * base's GetUShort and SetUShort helpers, and the photometric interpretation goes through
 * GetString and SetString. Pixel data, the three palette tables and the ICC profile are Stream
 * values kept as the first value of their elements. Reading PixelAspectRatio or a palette
 * descriptor adds an empty element when its tag is missing, so a read alone can change the
 * dataset. Setting BitsAllocated, or creating PixelData for the first time, also calls the base's
 * UpdatePixelDataVr.
 */
namespace Meltavex.Common.DicomData.Iod
{
    using System;
    using System.IO;

    /// <summary>
    /// Summary description for IconImageSequenceIOD.
    /// From the PS 3.3-2003 C.7.4 Icon Image Module Standard Iod 
    /// </summary>
    public sealed class IconImageSequenceIOD : SQIOD
    {
        /// <summary>
        /// Starts from the icon image sequence tag alone rather than from a parsed element, so no
        /// tag check is needed.
        /// </summary>
        public IconImageSequenceIOD() : base(VrDictionary.Tags.IconImageSequence) { }

        /// <summary>
        /// Wraps an element read elsewhere; e is handed to the base constructor first, then a null
        /// element raises ArgumentNullException and an element under any other tag raises
        /// ApplicationException, so this constructor never leaves the wrapper on a different
        /// attribute.
        /// </summary>
        public IconImageSequenceIOD(Element e) : base(e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            
            if (e.Tag != VrDictionary.Tags.IconImageSequence)
            {
                throw new ApplicationException("Invalid Sequence Element for Icon Image Sequence");
            }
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
                // A null interpretation is rejected before anything is written, so the element is
                // never given a null string.
                if (value == null) { 
					throw new ArgumentNullException("value");
				}
                
				
				// Stored with VR CS, the DICOM code string representation.
				SetString(VrDictionary.Tags.PhotometricInterpretation, VR.CS, value);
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
                // Only 8, 16 or 32 are accepted; any other value, for example 12, throws
                // ArgumentException and leaves the stored bit depth unchanged.
                switch (value)
                {
                    case 8:
                    case 16:
                    case 32:
                         SetUShort(VrDictionary.Tags.BitsAllocated, value);
                         // Reached only for an accepted value, and only after the new bit depth is
                         // already in the element.
                         UpdatePixelDataVr();
                        break;
                    default:
                        throw new ArgumentException(" Invalid argument");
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
                // Neither this value nor BitsStored is checked against the others here; under the
                // DICOM rule, HighBit is BitsStored minus one, so 12 stored bits in 16 allocated
                // give 11.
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
                // Gives null when the tag is absent, when the element holds no values, or when its
                // first value is not a Stream, because the as cast yields null instead of
                // throwing.
                if (e.Exists(VrDictionary.Tags.PixelData))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.PixelData);
                    if (el.VM > 0)
                    {
                        return el.GetValue(0) as Stream;
                    }
                }

                return null;
            }

            set
            {
                // The first write creates an OB element holding the stream and calls
                // UpdatePixelDataVr; later writes skip that call and only replace or append value
                // 0 of the existing element.
                if (!e.Exists(VrDictionary.Tags.PixelData))
                { 
                    e.Add(new Element(VrDictionary.Tags.PixelData,VR.OB,value));
                    UpdatePixelDataVr();
                    return;
                }
                Element el=e.GetSequenceElement(VrDictionary.Tags.PixelData);
                // An element that exists but is empty (VM 0) gets the stream appended, which puts
                // it at index 0; otherwise index 0 is overwritten and any further values stay as
                // they are.
                if (el.VM > 0)
                {
                    el.SetValue(0, value);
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
                // Written without a check; in DICOM, 0 means colour-by-pixel and 1 means
                // colour-by-plane.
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
                // Adds an empty IS element when the tag is missing, so calling this getter grows
                // the dataset; each read returns a new PixelAspectRatioIOD built on the same
                // element.
                if (!Exists(VrDictionary.Tags.PixelAspectRatio))
                {
                    e.Add(new Element(VrDictionary.Tags.PixelAspectRatio, VR.IS));
                    
                }

                return new PixelAspectRatioIOD(e.GetSequenceElement(VrDictionary.Tags.PixelAspectRatio));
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
                // Each of the three descriptors works the same way: an empty US element is added
                // on the first read, and every read returns a new IntegerList over that element.
                if (!e.Exists(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor))
                { 
                    e.Add(new Element(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor, VR.US));
                }

                return new IntegerList(e.GetSequenceElement(VrDictionary.Tags.RedPaletteColorLookupTableDescriptor));
            }
        }

        /// <summary>
        /// type 1C
        /// </summary>
        public IntegerList GreenPaletteColorLookupTableDescriptor
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor))
                { 
                    e.Add(new Element(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor, VR.US));
                }

                return new IntegerList(e.GetSequenceElement(VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor));
            }
        }

        /// <summary>
        /// type 1C
        /// </summary>
        public IntegerList BluePaletteColorLookupTableDescriptor
        {
            get
            {
                if (!e.Exists(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor))
                { 
                    e.Add(new Element(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor, VR.US));
                }

                return new IntegerList(e.GetSequenceElement(VrDictionary.Tags.BluePaletteColorLookupTableDescriptor));
            }
        }

        /// <summary>
        /// type 1C
        /// </summary>
        public Stream RedPaletteColorLookupTableData
        {
            get
            {
                // Same null rules as PixelData: an absent tag, VM 0 or a first value that is not a
                // Stream all give null.
                if (e.Exists(VrDictionary.Tags.RedPaletteColorLookupTableData))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.RedPaletteColorLookupTableData);
                    if (el.VM > 0)
                    {
                        return el.GetValue(0) as Stream;
                    }
                }

                return null;
            }

            set
            {
                // Unlike PixelData, a new element gets VR OW and UpdatePixelDataVr is never
                // called; an existing element has value 0 replaced, or the stream appended when it
                // is empty.
                if (e.Exists(VrDictionary.Tags.RedPaletteColorLookupTableData))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.RedPaletteColorLookupTableData);
                    if (el.VM > 0)
                    {
                        el.SetValue(0, value);
                    }
                    else
                    {
                        el.Add(value);
                    }
                }
                else
                {
                    e.Add(new Element(VrDictionary.Tags.RedPaletteColorLookupTableData,VR.OW,value));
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
                if (e.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableData))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.GreenPaletteColorLookupTableData);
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
                if (e.Exists(VrDictionary.Tags.GreenPaletteColorLookupTableData))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.GreenPaletteColorLookupTableData);
                    if (el.VM > 0)
                    {
                        el.SetValue(0, value);
                    }
                    else
                    {
                        el.Add(value);
                    }
                }
                else
                {
                    e.Add(new Element(VrDictionary.Tags.GreenPaletteColorLookupTableData, VR.OW, value));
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
                if (e.Exists(VrDictionary.Tags.BluePaletteColorLookupTableData))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.BluePaletteColorLookupTableData);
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
                if (e.Exists(VrDictionary.Tags.BluePaletteColorLookupTableData))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.BluePaletteColorLookupTableData);
                    if (el.VM > 0)
                    {
                        el.SetValue(0, value);
                    }
                    else
                    {
                        el.Add(value);
                    }
                }
                else
                {
                    e.Add(new Element(VrDictionary.Tags.BluePaletteColorLookupTableData, VR.OW, value));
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
                if (e.Exists(VrDictionary.Tags.ICCProfile))
                {
                    Element el = e.GetSequenceElement(VrDictionary.Tags.ICCProfile);
                    if (el.VM > 0)
                    {
                        return el.GetValue(0) as Stream;
                    }
                }

                return null;
            }

            set
            {
                // Makes sure the OB element exists first, so the lookup below always finds it; a
                // newly created element has VM 0 and takes the stream through Add.
                if (!e.Exists(VrDictionary.Tags.ICCProfile))
                {
                    e.Add(new Element(VrDictionary.Tags.ICCProfile, VR.OB));
                }

                Element el = e.GetSequenceElement(VrDictionary.Tags.ICCProfile);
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
