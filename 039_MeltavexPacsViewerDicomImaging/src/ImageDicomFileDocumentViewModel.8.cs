/*
 * Reads and writes DICOM dataset elements as integers, floats, float lists, strings, person names
 * and booleans for the loaded document, converting between the caller's type and the value
 * representation (VR) each element holds. Nearly every getter first checks Model.LoadException and
 * returns false, an empty result or DatasetType.Unknown when loading failed, so no element is
 * touched. Getters look up an Element with GetElement and switch on its VR, while setters ask
 * LookupVR for the VR, convert the value and hand it to SetTag. Within the getters only a
 * FormatException is turned into a zero or empty result that still reports success; other
 * conversion failures are raised as exceptions. It also holds small helpers for YCbCr-to-RGB pixel
 * conversion, temporary file names, UID generation and 24-hour time display.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Collections.Generic;
	using System.Drawing.Imaging;
    using System.Threading;
    using System.Security.Cryptography;
    using System.Text;

	using Meltavex.Common.DicomData;
	
	using Meltavex.Pacs.Documents;
	using Meltavex.Common.ComponentModel;

    public partial class ImageDicomFileDocumentViewModel : ViewModel<ImageDicomFileDocument>
    {
        #region Public members

        /// <summary>
        /// Converts one YCbCr pixel with full-range 8-bit components to RGB, using 128 as the
        /// chroma midpoint. Each channel is clamped to 0..255 and then truncated toward zero by the
        /// byte cast. For example y=128, cb=128, cr=255 gives tr=306.05, clamped to 255; tg=37.30,
        /// stored as 37; and tb=128.
        /// </summary>
        private static void ConvertYBRPixelToRGBPixel(byte y, byte cb, byte cr, out byte r, out byte g, out byte b)
        {
            // Subtracting 128 centres the chroma, so cb=cr=128 gives a grey pixel with r=g=b=y.
            double tr = y + 1.402 * (cr - 128);
            double tg = y - 0.34414 * (cb - 128) - 0.71414 * (cr - 128);
            double tb = y + 1.772 * (cb - 128);

            // adjust saturation
            if (tr < 0.0)
                tr = 0.0;
            else if (tr > 255.0)
                tr = 255.0;
            // Every channel must be clamped before its cast, because a double outside 0..255 does
            // not map to a meaningful byte.
            if (tg < 0.0)
                tg = 0.0;
            else if (tg > 255.0)
                tg = 255.0;
            if (tb < 0.0)
                tb = 0.0;
            else if (tb > 255.0)
                tb = 255.0;

            // The casts drop the fractional part rather than rounding, so 254.9 becomes 254.
            r = (byte)tr;
            g = (byte)tg;
            b = (byte)tb;
        }
        
        /// <summary>
        /// Builds a file name from the current local time, the current thread's hash code and
        /// Rand.Next(999), then appends the extension after a dot. The thread hash and the random
        /// part keep two calls that land in the same tick from getting the same name. No directory
        /// is part of the result.
        /// </summary>
        private static string CreateTempFileName(string extension)
        {
            DateTime now = DateTime.Now;
            return string.Format("{0} ({1}-{2}).{3}",
                now.ToString("MM-dd-yy, HH-mm-ss-ffff"), Thread.CurrentThread.GetHashCode(), Rand.Next(999), extension);
        }
        /// <summary>
        /// Returns the string form of the UID that Uid.Generate produces for the fixed argument
        /// 114051.
        /// </summary>
        public static string GenerateUID()
        {
            return Meltavex.Common.DicomData.Uid.Generate(114051).ToString(); 
        }

        /// <summary>
        /// questionable header formatting option for getting dates and times in 24-hour format
        /// </summary>
        public static bool Use24HourTime { get; set; }
        /// <summary>
        /// Works out the kind of dataset from the elements it holds, and always returns Unknown
        /// when loading failed. The checks run in order: any pixel data makes it an Image, even if
        /// its modality is SR or PR. After that a modality of SR or PR, compared without regard to
        /// case, gives StructuredReport or PresentationState. Any other dataset is Unknown.
        /// </summary>
        public DatasetType Type
        {
            get
            {
                // Without this guard, Exists and GetString would read a dataset that never loaded.
                if (Model.LoadException == null)
                {
                    if (Exists(Tag.PIXEL_DATA))
                    {
                        return DatasetType.Image;
                    }
                    else if (Exists(Tag.MODALITY) && String.Equals(GetString(Tag.MODALITY), "SR", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return DatasetType.StructuredReport;
                    }
                    else if (Exists(Tag.MODALITY) && String.Equals(GetString(Tag.MODALITY), "PR", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return DatasetType.PresentationState;
                    }
                }

                return DatasetType.Unknown;
            }
        }
        /// <summary>
        /// Sorts the loaded dataset in place, and does nothing when loading failed.
        /// </summary>
        public void Sort()
        {
            if (Model.LoadException == null)
                Model.DicomFile.DataSet.Sort();
        }

        #endregion

        #region dataset member functions

        /// <summary>
        /// Reads the first value of the tag; see the indexed overload for how each VR is converted.
        /// </summary>
        public bool GetInteger(Tag tag, ref int retval)
        {
            return Model.LoadException == null && this.GetInteger(tag, 0, ref retval);
        }
        /// <summary>
        /// Converts the value at idx to an int and returns true, or returns false when loading
        /// failed, the tag is absent or idx is not below the element's VM. A FormatException while
        /// parsing still returns true, with retval set to 0. String and other non-integer VRs,
        /// binary values of the wrong length and an unparsable CS value throw instead. A VR that
        /// none of the cases lists leaves retval unchanged and still returns true.
        /// </summary>
        public bool GetInteger(Tag tag, int idx, ref int retval)
        {
            if (Model.LoadException != null)
            {
                return false;
            }
            Element element = this.GetElement(tag);
            // For example, with VM 2 the valid values of idx are 0 and 1; idx 2 returns false.
            if (element == null || element.VM <= idx)
            {
                return false;
            }

            // pull out the element
            object val = element.GetValue(idx);

            // handle everything as appropriate
            try
            {

                // The direct casts below need the boxed value to be exactly that type, so
                // (uint)val fails with an InvalidCastException, which is not caught here, when the
                // element holds some other type.
                switch (element.VR)
                {
                    case VR.AE:								/* Application Entity */
                    case VR.AS:								/* Age String */
                    case VR.AT:								/* Attribute tag */
                    case VR.DA:								/* Date */
                    case VR.DT:								/* Date Time */
                    case VR.FL:								/* Floating Point Single */
                    case VR.FD:								/* Floating Point Double */
                    case VR.LO:								/* Long String */
                    case VR.LT:								/* Long Text */
                    case VR.OW:								/* Other Word */
                    case VR.PN:								/* Person Name */
                    case VR.SH:								/* Short String */
                    case VR.SQ:								/* Sequence */
                    case VR.ST:								/* Short Text */
                    case VR.TM:								/* Time */
                    case VR.UI:							    /* Unique Identifier */
                    case VR.UT:								/* Unlimited Text */
                    {			/* 	- Not currently supported */
                        // The thrown message shows the tag in hexadecimal.
                        throw new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X"));
                    }
                    // The stream is rewound and read from its start, and the read width is chosen
                    // by the stream's length.
                    case VR.OB: /* Other Byte String */	/* - Check for integer-based formats */
                        {
                            /* used primarily for 
                             - For this fst implementation, we're only considering a one element buffer */
                            try
                            {
                                (val as System.IO.Stream).Position = 0;
                                System.IO.Stream stream = (val as System.IO.Stream);
                                System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
                                long len = stream.Length;
                                
                                // Switching on len - 1 maps a length of 1, 2 or 4 bytes to cases
                                // 0, 1 and 3. BinaryReader reads little-endian and ReadInt16 is
                                // signed, so the bytes FF FF give -1, not 65535.
                                switch (len - 1)
                                {
                                    case 0:
                                        retval = reader.ReadByte();
                                        break;
                                    case 1:
                                        retval = reader.ReadInt16();
                                        break;
                                    case 3:
                                        retval = reader.ReadInt32();
                                        break;
                                    default:
                                        // This throw, a null stream or a short read is all caught
                                        // below and raised again with the same message.
                                        throw new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X"));
                                }
                            }
                            catch (Exception)
                            {
                                throw new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X"));
                            }
                        }
                        break;
                    // The decimal string is parsed with the invariant culture and then truncated
                    // toward zero, so "12.7" gives 12 and "-3.9" gives -3.
                    case VR.DS:								/* Decimal String */	/* - Could be a float rendered as a string */
                        {
                            /* used primarily for 
                             - further, fst implementation only supports uni-valued elements... */
                            float retfloat = float.Parse((string)val, NumberFormatInfo.InvariantInfo);

                            retval = (int)retfloat;
                        }
                        break;
                    // In the default unchecked context a UL value above int.MaxValue wraps to a
                    // negative int, so 4294967295 becomes -1.
                    case VR.UL:								/* Unsigned Long */
                    {	
                        /* used primarily for 
                         - further, fst implementation only supports uni-valued elements... */
                        retval = (int)((uint)val);
                        break;
                    }
                    case VR.US:								/* Unsigned Short */
                    {
                        /* used primarily for 
                         - further, fst implementation only supports uni-valued elements... */
                        retval = (int)((ushort)val);
                        break;
                    }
                    case VR.SL:								/* Signed Long */
                    {
                        /* used primarily for 
                         - further, fst implementation only supports uni-valued elements... */
                        retval = (int)((int)(val));
                        break;
                    }
                    case VR.SS:								/* Signed Short */
                    {
                        /* used primarily for 
                         - further, fst implementation only supports uni-valued elements... */
                        retval = (int)((short)val);
                        break;
                    }
                    // int.Parse uses the current culture and allows leading and trailing white
                    // space. A FormatException here reaches the outer catch, which gives 0 and
                    // returns true.
                    case VR.IS:
                    {
                        retval = int.Parse((string)val);
                        break;
                    }
                    // Unlike IS, a CS value that fails to parse is not turned into 0: the inner
                    // catch raises a plain Exception, which the outer FormatException handler does
                    // not catch.
                    case VR.CS: /* Code String */
                        {
                            try
                            {
                                retval = int.Parse((string)val);
                            }
                            catch (Exception)
                            {
                                throw new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X"));
                            }
                        }
                        break;
                    // Handled like OB: only streams of 1, 2 or 4 bytes give an integer, and
                    // anything else throws.
                    case VR.UN: /* Unknown */	/* - For this fst implementation, we're only considering a one element buffer */
                        {
                            try
                            {
                                (val as System.IO.Stream).Position = 0;
                                System.IO.Stream stream = (val as System.IO.Stream);
                                System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
                                long len = stream.Length;
                                
                                switch (len - 1)
                                {
                                    case 0:
                                        retval = reader.ReadByte();
                                        break;
                                    case 1:
                                        retval = reader.ReadInt16();
                                        break;
                                    case 3:
                                        retval = reader.ReadInt32();
                                        break;
                                    default:
                                        throw new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X"));
                                }
                            }
                            catch (Exception)
                            {
                                throw new Exception("DicomDataset.GetInteger -> non-integer tag requested " + tag.ToString("X"));
                            }
                        }
                        break;
                }
            }
            catch (FormatException)
            {
                retval = 0;
            }

            // true means the tag was found, not that retval was assigned, so the FormatException
            // path and unlisted VRs both reach this point.
            return true;
        }
        /// <summary>
        /// Returns 0 when loading failed, the tag is missing or the value could not be parsed, so a
        /// stored 0 cannot be told apart from these cases. Exceptions from the indexed overload
        /// still propagate.
        /// </summary>
        public int GetInteger(Tag tag)
        {
            int val = 0;
            this.GetInteger(tag, ref val);
            return val;
        }
        
        /// <summary>
        /// Stores val as the only value of the tag, in the form its looked-up VR needs. It throws
        /// when the VR is UN or is one that does not hold integers. The value is passed to SetTag
        /// without an index.
        /// </summary>
        public void SetInteger(Tag tag, int val)
        {
            VR vr = LookupVR(tag);


            if (vr == VR.UN)
            {
                throw new Exception("DicomDataset.SetInteger -> Unknown VR for tag " + tag.ToString("X"));
            }

            // it would be nice to use Explicit VR-capable routines here,
            // but that trimming of leading 0's is a nice convenience for
            // the implicit VR cases anyways, and keeps it more in-line
            object newval = null;
            // The narrowing casts below run unchecked by default, so out-of-range input wraps
            // rather than failing: (short)40000 stores -25536, (ushort)-1 stores 65535 and
            // (uint)-1 stores 4294967295.
            switch (vr)
            {
                case VR.AE:								/* Application Entity */
                case VR.AS:								/* Age String */
                case VR.AT:								/* Attribute tag */
                case VR.DA:								/* Date */
                case VR.DT:								/* Date Time */
                case VR.FD:								/* Floating Point Double */
                case VR.FL:								/* Floating Point Single */
                case VR.LO:								/* Long String */
                case VR.LT:								/* Long Text */
                case VR.OB:								/* Other Byte String */
                case VR.OW:								/* Other Word */
                case VR.PN:								/* Person Name */
                case VR.SQ:								/* Sequence */
                case VR.SH:								/* Short String */
                case VR.ST:								/* Short Text */
                case VR.TM:								/* Time */
                case VR.UI:								/* Unique Identifier */
                case VR.UT:								/* Unlimited Text */
                    {
                        throw new Exception("DicomDataset.SetInteger -> non-integer tag specified " + tag.ToString("X"));
                    }

                case VR.SL:								/* Signed Long */
                    {
                        newval = (int)val;
                        break;
                    }
                case VR.UL:								/* Unsigned Long */
                    {
                        newval = (uint)val;
                        break;
                    }
                case VR.SS:								/* Signed Short */
                    {
                        newval = (short)val;
                        break;
                    }
                case VR.US:								/* Unsigned Short */
                    {
                        newval = (ushort)val;
                        break;
                    }
                case VR.CS:								/* Code String */
                    {
                        // A CS value is stored without its sign, so -5 is written as "5".
                        val = val < 0 ? val * -1 : val;	/* forced positive */
                        newval = val.ToString();
                        break;
                    }
                case VR.DS:								/* Decimal String */
                case VR.IS:								/* Integer String */
                    {
                        // DS and IS both get the plain decimal text of the integer, with no
                        // fractional part.
                        newval = val.ToString();
                        break;
                    }
            }

            this.SetTag(tag, vr, newval);
        }

        /// <summary>
        /// Reads only the first value of the tag as a float. It returns false when loading failed,
        /// the tag is missing or VM is 0, and otherwise returns true, giving 0 when a
        /// FormatException occurs.
        /// </summary>
        public unsafe bool GetFloat(Tag tag, ref float retval)
        {
            if (Model.LoadException != null)
            {
                return false;
            }
            Element element = this.GetElement(tag);
            if (element == null || element.VM == 0)
            {
                return false;
            }

            // pull out the element
            object val = element.GetValue(0);

            // handle everything as appropriate
            try
            {
                // Setting retval to 0 first means any branch that assigns nothing, such as a UN
                // value that fails every attempt, reports 0.
                retval = 0;
                switch (element.VR)
                {
                    case VR.AE:								/* Application Entity */
                    case VR.AS:								/* Age String */
                    case VR.AT:								/* Attribute tag */
                    case VR.CS:								/* Code String */
                    case VR.DA:								/* Date */
                    case VR.DT:								/* Date Time */
                    case VR.LO:								/* Long String */
                    case VR.LT:								/* Long Text */
                    case VR.OW:								/* Other Word */
                    case VR.PN:								/* Person Name */
                    case VR.SH:								/* Short String */
                    case VR.SQ:								/* Sequence */
                    case VR.ST:								/* Short Text */
                    case VR.TM:								/* Time */
                    case VR.UI:								/* Unique Identifier */
                    case VR.UT:								/* Unlimited Text */
                    {
                        throw new Exception("DicomDataset.GetFloat -> non-number tag requested " + tag.ToString("X"));
                    }
                    // The whole stream is copied into a buffer, and its first four bytes are read
                    // as a float in the machine's byte order. Fewer than four bytes, or a value
                    // that is not a stream, throws.
                    case VR.OB:								/* Other Byte String */
                    {
                        try
                        {
                            System.IO.Stream stream = (val as System.IO.Stream);
                            stream.Position = 0;
                            byte[] buf = new byte[stream.Length];
                            stream.Read(buf, 0, (int)stream.Length);
                            if (buf.Length < sizeof(float))
                            {
                                throw new Exception("DicomDataset.GetFloat -> non-float tag requested " + tag.ToString("X"));
                            }
                            // The buffer is pinned so that the pointer stays valid while its bytes
                            // are read as a float.
                            fixed (byte* pBuf = buf)
                            {
                                float* fptr = (float*)pBuf;
                                retval = *fptr;
                            }
                        }
                        catch (Exception)
                        {
                            throw new Exception("DicomDataset.GetFloat -> non-float tag requested " + tag.ToString("X"));
                        }
                        break;
                    }
                    case VR.FL:								/* Floating Point Single */
                    {
                        retval = (float)val;
                        break;
                    }
                    // Narrowing the double to float loses precision, and a magnitude beyond
                    // float's range becomes infinity.
                    case VR.FD:								/* Floating Point Double */
                    {
                        retval = (float)((double)val);
                        break;
                    }
                    case VR.SS:								/* Signed Short */
                    case VR.US:								/* Unsigned Short */
                    case VR.SL:								/* Signed Long */
                    case VR.UL:								/* Unsigned Long */
                    {
                        // Integer VRs go through Convert.ToSingle, so a US value of 65535 gives
                        // 65535f.
                        retval = Convert.ToSingle(val, NumberFormatInfo.InvariantInfo);
                        break;
                    }
                    // IS is listed with DS because an integer string also parses as a float under
                    // the invariant culture.
                    case VR.DS:								/* Decimal String */
                    case VR.IS:
                    {
                        retval = float.Parse((string)val, NumberFormatInfo.InvariantInfo);
                        break;
                    }
                    // Three readings are tried in turn: a boxed float, a string parsed with the
                    // current culture, and then, for a MemoryStream, its full contents read as
                    // text and parsed as a double.
                    case VR.UN:								/* Unknown */
                    {
                        // try a couple things to figure out what we were given
                        try
                        {
                            retval = (float)val;
                        }
                        catch (Exception e)
                        {
                            try
                            {
                                retval = float.Parse((string)val);
                            }
                            catch (Exception e2)
                            {
                                System.IO.MemoryStream mem = val as System.IO.MemoryStream;
                                // When the value is neither a float, nor a parsable string, nor a
                                // MemoryStream, nothing is assigned, and the method still returns
                                // true with retval 0.
                                if (mem != null)
                                {
                                    mem.Position = 0;
                                    string tmp;
                                    try
                                    {
                                        tmp = (new System.IO.StreamReader(mem)).ReadToEnd();
                                    }
                                    catch(Exception strEx)
                                    {
                                        throw new Exception("DicomDataset.GetFloat -> non-float tag requested " + tag.ToString("X"));
                                    }
                                    double result;
                                    // Empty or unparsable text leaves retval at 0 rather than
                                    // throwing.
                                    if (!string.IsNullOrEmpty(tmp) && double.TryParse(tmp, out result))
                                        retval = (float)result; 
                                }
                            }
                        }
                        break;
                    }
                }

            }
            catch (FormatException e)
            {
                retval = 0;
            }

            return true;
        }
        /// <summary>
        /// Stores val as the only value of the tag. Only FL, FD, DS and IS are accepted; UN and the
        /// listed non-float VRs throw.
        /// </summary>
        public void SetFloat(Tag tag, float val)
        {
            Meltavex.Common.DicomData.VR vr = LookupVR(tag);

            if (vr == Meltavex.Common.DicomData.VR.UN)
            {
                throw new Exception("DicomDataset.SetFloat -> Unknown VR for tag " + tag.ToString("X"));
            }

            // it would be nice to use Explicit VR-capable routines here,
            // but that trimming of leading 0's is a nice convenience for
            // the implicit VR cases anyways, and keeps it more in-line
            object newval = null;
            // For a VR that no case lists, newval stays null and that null is passed to SetTag.
            switch (vr)
            {
                case VR.AE:								/* Application Entity */
                case VR.AS:								/* Age String */
                case VR.AT:								/* Attribute tag */
                case VR.CS:								/* Code String */
                case VR.DA:								/* Date */
                case VR.DT:								/* Date Time */
                case VR.LO:								/* Long String */
                case VR.LT:								/* Long Text */
                case VR.OB:								/* Other Byte String */
                case VR.OW:								/* Other Word */
                case VR.PN:								/* Person Name */
                case VR.SQ:								/* Sequence */
                case VR.SH:								/* Short String */
                case VR.ST:								/* Short Text */
                case VR.TM:								/* Time */
                case VR.UI:								/* Unique Identifier */
                case VR.SL:								/* Signed Long */
                case VR.SS:								/* Signed Short */
                case VR.UL:								/* Unsigned Long */
                case VR.US:								/* Unsigned Short */
                case VR.UT:								/* Unlimited Text */
                {
                    throw new Exception("DicomDataset.SetFloat -> non-number tag specified " + tag.ToString("X"));
                }
                case VR.FL:								/* Floating Point Single */
                {
                    newval = (float)val;
                    break;
                }
                case VR.FD:								/* Floating Point Double */
                {
                    // An FD tag is given a float, not a double.
                    newval = (float)((double)val);
                    break;
                }
                case VR.DS:								/* Decimal String */
                {
                    // DS uses the invariant culture, so 1.5f is written as "1.5" whatever the
                    // current culture.
                    newval = ((float)val).ToString(NumberFormatInfo.InvariantInfo);
                    break;
                }
                case VR.IS:								/* Integer String */
                {
                    // The cast to int truncates toward zero, so 2.9f is written as "2".
                    newval = ((int)(val)).ToString();
                    break;
                }
            }

            this.SetTag(tag, vr, newval);
        }

        /// <summary>
        /// Replaces list with a new list holding every value of a DS tag, parsed with
        /// ForceEnUsCultureInfo. It returns false, and leaves the caller's list untouched, when
        /// loading failed, the tag is missing or VM is 0. A tag of any other VR throws.
        /// </summary>
        public bool GetFloatList(Tag tag, ref List<float> list)
        {
            if (Model.LoadException != null)
            {
                return false;
            }
            Element element = this.GetElement(tag);
            if (element == null || element.VM == 0)
            {
                return false;
            }
            // Six is only the starting capacity; an element with more values still grows the list.
            list = new List<float>(6);
            // handle everything as appropriate
            switch (element.VR)
            {
                case VR.DS:		// decimal strings can have any number of them separated by \ chars
                    {
                        try
                        {
                            for (int i = 0; i < element.VM; i++)
                            {
                                string val = (string)element.GetValue(i);
                                list.Add(float.Parse(val, System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo));
                            }
                        }
                        catch
                        {
                            // One unparsable value clears the whole list, yet the method still
                            // returns true, so callers should check for an empty list as well as
                            // the return value.
                            list.Clear();
                        }
                        break;
                    }
                default:
                    {
                        throw new Exception("DicomDataset.GetFloatList -> non-DS tag requested " + tag.ToString("X"));
                    }
            }

            return true;
        }
        /// <summary>
        /// Writes every float in list as one value of a multi-valued DS tag. It throws when the
        /// tag's VR is UN or anything other than DS.
        /// </summary>
        public void SetFloatList(Tag tag, List<float> list)
        {
            Meltavex.Common.DicomData.VR vr = LookupVR(tag);

            if (vr == Meltavex.Common.DicomData.VR.UN)
            {
                throw new Exception("DicomDataset.SetFloatList -> Unknown VR for tag " + tag.ToString("X"));
            }

            // rather than look this up in the dictionary, 
            // we can cheat a little and just use explicit VRs
            if (vr != Meltavex.Common.DicomData.VR.DS)
            {
                throw new Exception("DicomDataset.SetFloatList -> Only DS tags allowed " + tag.ToString("X"));
            }

            // go through any'ol' float and string-ize each one individually
            // thus, we take advantage of the multi-valued feature of decimal strings
            object[] val = new object[list.Count];
            for (int i = 0; i < val.Length; i++)
            {
                // Unlike SetFloat, these strings use the current culture, so the decimal separator
                // follows the machine's settings.
                val[i] = ((float)list[i]).ToString();
            }

            // the set object call will clean up any values it has already set
            this.SetTag(tag, vr, val);
        }

        /// <summary>
        /// Reads the tag's raw, uncleaned string and splits it with SplitName. When loading failed
        /// or the tag is missing, it returns two empty strings instead.
        /// </summary>
        public string[] GetName(Tag tag)
        {
            if (Model.LoadException != null)
            {
                return new string[2] { "", "" };
            }
            string val = null;
            // cleanIt is false here so that the raw value reaches SplitName; the PN branch of the
            // indexed GetString calls this method when cleaning.
            this.GetString(tag, ref val, false);
            return val != null ? SplitName(val) : new string[2] { "", "" };
        }
        /// <summary>
        /// Both SetName overloads join the parts with JoinNames and store the result through
        /// SetString, which replaces any values the tag already held.
        /// </summary>
        public void SetName(Tag tag, string firstName, string lastName)
        {
            this.SetString(tag, JoinNames(firstName, lastName));
        }
        public void SetName(Tag tag, string firstName, string lastName, string middleName)
        {
            this.SetString(tag, JoinNames(firstName, lastName, middleName));
        }

        /// <summary>
        /// Formats the tag's values, because formatIt is passed as true.
        /// </summary>
        public bool GetString(Tag tag, ref string retval, bool cleanIt)
        {
            return GetString(tag, ref retval, cleanIt, true);
        }
        /// <summary>
        /// Builds one string from every value of the tag, joined with backslashes, the DICOM
        /// multi-value separator. It returns false when there is no Model, loading failed or the
        /// tag is missing. An element with VM 0 gives an empty string and true.
        /// </summary>
        public bool GetString(Tag tag, ref string retval, bool cleanIt, bool formatIt)
        {
            if (this.Model == null)
            {
                return false;
            }
            else if (this.Model.LoadException != null)
            {
                return false;
            }

            // These identifying tags skip the joining loop and return only their first value, so a
            // second value in, for example, the patient ID is not shown.
            if (
                tag == Tag.STUDY_ID ||
                tag == Tag.PATIENT_ID ||
                tag == Tag.PATIENT_NAME ||
                tag == Tag.STUDY_INSTANCE_UID ||
                tag == Tag.SERIES_INSTANCE_UID ||
                tag == Tag.SOP_INSTANCE_UID ||
                tag == Tag.SOP_CLASS_UID ||
                tag == Tag.INSTANCE_NUMBER 
                )
                return GetString(tag, ref retval, cleanIt, 0, true);

            Element element = this.GetElement(tag);
            if (element == null)
            {
                return false;
            }
            System.Text.StringBuilder ret = new System.Text.StringBuilder(1024);

            for (int i = 0; i < element.VM; i++)
            {
                string newText = "";
                // With formatIt false, string values are copied exactly as stored, with no
                // cleaning; non-string values are still formatted through the indexed overload.
                if (formatIt == false && element.GetValue(i) is string) {
                    newText = (string)element.GetValue(i);
                }
                else {
                    // The result of this call is ignored, so a value that cannot be formatted adds
                    // an empty string.
                    GetString(tag, ref newText, cleanIt, i, true);
                }
                // The separator is added only after some text has been built, so an empty first
                // value adds no separator: the values "" and "B" join to "B".
                if (ret.Length > 0)
                {
                    ret.Append("\\");
                }

                ret.Append(newText);
            }

            retval = ret.ToString();
            return true;
        }
        /// <summary>
        /// Converts the value at index to display text. Returns false when loading failed, the tag
        /// is missing, index is not below the element's VM, or a DA or TM tag cannot be read as a
        /// date. A FormatException gives an empty string and true, while other failures propagate.
        /// When truncateFloatingPoints is true, float values are shown with one decimal.
        /// </summary>
        public unsafe bool GetString(Tag tag, ref string retval, bool cleanIt, int index, bool truncateFloatingPoints)
        {
            if (Model.LoadException != null)
            {
                return false;
            }
            Element element = this.GetElement(tag);
            if (element == null || index >= element.VM)
            {
                return false;
            }
            object val = element.GetValue(index);

            // handle everything as appropriate
            retval = "";
            // tmp holds the result of GetDate for the DA and TM cases.
            DateTime tmp = DateTime.MinValue;
            try
            {

                switch (element.VR)
                {
                    case VR.OW:								/* Other Word */
                    case VR.SQ:								/* Sequence */
                        {
                            throw new Exception("DicomDataset.GetString -> non-string tag requested " + tag.ToString("X"));
                        }
                    case VR.AE:								/* Application Entity */
                    case VR.AS:								/* Age String */
                    case VR.AT:								/* Attribute tag */
                    case VR.CS:								/* Code String */
                    case VR.DT:								/* Date Time */
                    case VR.IS:								/* Integer String */
                    case VR.LO:								/* Long String */
                    case VR.LT:								/* Long Text */
                    case VR.SH:								/* Short String */
                    case VR.ST:								/* Short Text */
                    case VR.UI:								/* Unique Identifier */
                    case VR.UT:								/* Unlimited Text */
                            retval = (string)val;
                            break;

                    // When cleaning, the name is rebuilt from GetName as "last, first": the parts
                    // A and B give "B, A". GetName reads the whole tag, not the value at index.
                    case VR.PN:                             /* Person Name */
                        {
                            // names might have ^'s in them, clean them up
                            if (cleanIt)
                            {
                                string[] names = GetName(tag);
                                retval = string.Format("{1}, {0}", names[0], names.Length > 1 ? names[1] : "");
                            }
                            else
                            {
                                retval = (string)val;
                            }
                            break;
                        }
                    case VR.DS:		/* Decimal String */
                        {
                            // float.Parse uses the current culture. With truncation, "12.345" is
                            // shown as "12.3".
                            float tmpf = float.Parse((string)val);

                            if (truncateFloatingPoints) {
                                retval = tmpf.ToString("F1");
                            }
                            else {
                                retval = tmpf.ToString();
                            }
                            break;
                        }
                    case VR.SL:								/* Signed Long */
                    {
                        retval = ((int)(val)).ToString();
                        break;
                    }
                    case VR.UL:								/* Unsigned Long */
                    {
                        retval = ((uint)val).ToString();
                        break;
                    }
                    case VR.SS:								/* Signed Short */
                    {
                        retval = ((short)val).ToString();
                        break;
                    }
                    case VR.US:								/* Unsigned Short */
                    {
                        retval = ((ushort)val).ToString();
                        break;
                    }
                    case VR.FL:								/* Floating Point Single */
                    {
                        retval = truncateFloatingPoints ? ((float)(val)).ToString("F1") : ((float)(val)).ToString();
                        break;
                    }
                    case VR.FD:								/* Floating Point Double */
                    {
                        retval = truncateFloatingPoints ? ((float)((double)val)).ToString("F1") : ((float)((double)val)).ToString();
                        break;
                    }
                    /* convert these elements to a readable string */
                    case VR.DA:								/* Date */
                        {
                            // GetDate receives only the tag, so index plays no part in the date or
                            // time that is shown.
                            if (!GetDate(tag, ref tmp))
                                return false;
                            retval = tmp.ToShortDateString();
                            break;
                        }
                    case VR.TM:		/* Time */
                        {
                            if (!GetDate(tag, ref tmp))
                                return false;

                            /* 22:06:05 --> 22:06:05 */
                            if (Use24HourTime)
                            {
                                // Each field is padded to two characters with spaces, and those
                                // spaces then become zeros: 7 hours, 5 minutes and 3 seconds give
                                // "07:05:03".
                                retval = string.Format("{0,2}:{1,2}:{2,2}", tmp.Hour, tmp.Minute, tmp.Second).Replace(' ', '0');
                            }
                            /* 22:06:05 --> 10:06:05 PM */
                            else
                            {
                                // Without Use24HourTime the format follows the current culture's
                                // short time pattern.
                                retval = tmp.ToShortTimeString();
                            }
                            break;
                        }

                    // The stream is rewound and read whole. Buffers longer than JPEGQualityMax are
                    // shown as their length and the hex of their first 50 bytes, as in "#200:
                    // 0A1B...". Shorter buffers are decoded as ASCII and trimmed.
                    case VR.OB: /* Other Byte String  -- ALSO SEE SetString!!! */
                        {
                            Stream ms = (Stream)val;
                            ms.Position = 0;	/* reset read and write */

                            if (ms.Length > 0)
                            {
                                byte[] buf = new byte[ms.Length];
                                ms.Read(buf, 0, (int)ms.Length);

                                // if we've got a user-specified byte array,
                                // e.g. jpeg quality, show byte values instead
                                // of returning as string
                                if (buf.Length > ImageDicomFileDocumentViewModel.JPEGQualityMax)
                                {
                                    // return byte values
                                    retval = string.Format("#{0}: ", buf.Length);
                                    for (int i = 0; i < 50; i++)
                                    {
                                        retval += string.Format("{0:X2}", buf[i]);
                                    }
                                    retval += "...";
                                }
                                else
                                {
                                    fixed (byte* tmpBuf = buf)
                                    {
                                        // The bytes are decoded as ASCII through a pinned pointer,
                                        // and surrounding white space is then trimmed.
                                        retval = (new string((sbyte*)tmpBuf, 0, buf.Length, System.Text.Encoding.ASCII)).Trim();
                                    }
                                }
                            }
                            else
                            {
                                /* length zero! */
                                retval = "";
                            }
                            break;
                        }
                    // Readings are tried in turn: a string, a boxed int, a boxed float, and
                    // finally a stream read as ASCII text. Only when all four fail does it throw.
                    case VR.UN:								/* Unknown */
                        {
                            try
                            {
                                retval = (string)val;
                            }
                            catch (Exception ea)
                            {
                                try
                                {
                                    retval = ((int)val).ToString();
                                }
                                catch (Exception eb)
                                {
                                    try
                                    {
                                        retval = ((float)val).ToString();
                                    }
                                    catch (Exception ec)
                                    {
                                        try
                                        {
                                            using (System.IO.StreamReader sr = new System.IO.StreamReader((Stream)val, Encoding.ASCII, true)){
                                                retval = sr.ReadToEnd();
                                            }
                                        }
                                        catch (Exception ed)
                                        {
                                            throw new Exception("DicomDataset.GetString -> unknown tag requested " + tag.ToString("X"));
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }

                // Person names are left alone, because the PN branch has already formatted them.
                // Every other value has each character in InvalidChars replaced by a space and is
                // then trimmed.
                if (cleanIt && VR.PN != element.VR)
                {
                    foreach (char c in ImageDicomFileDocumentViewModel.InvalidChars)
                    {
                        retval = retval.Replace(c, ' ');
                    }
                    retval = retval.Trim();
                    // Modality values also lose their inner spaces, so "C T" becomes "CT".
                    if (tag == Tag.MODALITY)
                    {
                        retval = retval.Replace(" ", "");
                    }
                }
            }
            catch (FormatException e)
            {
                retval = "";
            }

            return true;

        }
        /// <summary>
        /// Reads the formatted, uncleaned value of every element, joined by backslashes.
        /// </summary>
        public bool GetString(Tag tag, ref string newval)
        {
            return this.GetString(tag, ref newval, false);
        }
        /// <summary>
        /// Unlike the next overload, this one passes formatIt as false, so string values come back
        /// exactly as stored. It returns an empty string when the tag cannot be read.
        /// </summary>
        public string GetString(Tag tag)
        {
            return this.GetString(tag, false, false);
        }
        /// <summary>
        /// Passes formatIt as true, so dates, times and numbers come back formatted for display.
        /// </summary>
        public string GetString(Tag tag, bool cleanIt)
        {
            return GetString(tag, cleanIt, true);
        }
        /// <summary>
        /// Returns an empty string when the tag is missing or loading failed, because the false
        /// result of the call is discarded.
        /// </summary>
        public string GetString(Tag tag, bool cleanIt, bool formatIt)
        {
            string val = "";
            this.GetString(tag, ref val, cleanIt, formatIt);
            return val;
        }
        /// <summary>
        /// Replaces all of the tag's values with those in input, split at each backslash: "A\\B"
        /// stores "A" at index 0 and "B" at index 1, and an empty input stores one empty value. If
        /// any value fails to convert, the removed element is put back and the exception is raised
        /// again. A tag that did not exist is first added as an empty element with its looked-up
        /// VR, so that a failure restores an empty element.
        /// </summary>
        public void SetString(Tag tag, string input)
        {
            // note what element we're thinking of changing - we may need to restore it
            Element oldElement = this.GetElement(tag);
            if (oldElement == null)
            {
                oldElement = new Element((VrDictionary.Tags)tag, LookupVR(tag));
                this.AddElement(oldElement);
            }

            // clone it, because we want a deep copy
            Element item = oldElement.Clone();

            // The tag is removed so that values from the old element do not remain past the new
            // count.
            this.Remove(tag);

            try
            {
                // this is used to handle the multivalued-ness of this tag
                string[] strings = input.Split(new string[] { "\\" }, System.StringSplitOptions.None);
                for (int i = 0; i < strings.Length; i++)
                {
                    // Each value goes through the indexed SetString, which checks and converts it
                    // for the tag's VR.
                    SetString(tag, strings[i], i);
                }
            }
            catch (Exception e)
            {
                // restore the tag we had to remove
                if (item != null)
                    SetElement(tag, item);
                // re-throw the exception
                throw;
            }
        }

        /// <summary>
        /// Converts one string to the type the tag's looked-up VR needs and stores it at index
        /// through SetTag. UN, OW and SQ throw. The integer and float VRs are parsed with the
        /// current culture, so bad text throws a FormatException.
        /// </summary>
        public unsafe void SetString(Tag tag, string val, int index)
        {
            Meltavex.Common.DicomData.VR vr = LookupVR(tag);

            if (vr == Meltavex.Common.DicomData.VR.UN)
            {
                throw new Exception("DicomDataset.SetString -> Unknown VR for tag " + tag.ToString("X"));
            }

            // it would be nice to use Explicit VR-capable routines here,
            // but that trimming of leading 0's is a nice convenience for
            // the implicit VR cases anyways, and keeps it more in-line
            object newval = null;
            switch (vr)
            {
                case VR.OW:								/* Other Word */
                case VR.SQ:								/* Sequence */
                {
                    throw new Exception("DicomDataset.SetString -> non-string tag specified " + tag.ToString("X"));
                }
                case VR.AE:								/* Application Entity */
                case VR.AS:								/* Age String */
                case VR.AT:								/* Attribute tag */
                case VR.CS:								/* Code String */
                case VR.DA:								/* Date */
                case VR.DS:								/* Decimal String */
                case VR.DT:								/* Date Time */
                case VR.IS:								/* Integer String */
                case VR.LO:								/* Long String */
                case VR.LT:								/* Long Text */
                case VR.PN:								/* Person Name */
                case VR.SH:								/* Short String */
                case VR.ST:								/* Short Text */
                case VR.TM:								/* Time */
                case VR.UI:								/* Unique Identifier */
                case VR.UT:								/* Unlimited Text */
                {
                    // String VRs, DS, IS, DA and TM among them, are stored as given with no check
                    // of their format.
                    newval = val;
                    break;
                }
                case VR.SL:								/* Signed Long */
                {
                    newval = int.Parse(val);
                    break;
                }
                case VR.UL:								/* Unsigned Long */
                {
                    newval = uint.Parse(val);
                    break;
                }
                case VR.SS:								/* Signed Short */
                {
                    newval = short.Parse(val);
                    break;
                }
                case VR.US:								/* Unsigned Short */
                {
                    newval = ushort.Parse(val);
                    break;
                }
                // FD values are stored as a float, not a double.
                case VR.FL:								/* Floating Point Single */
                case VR.FD:								/* Floating Point Double */
                {
                    newval = float.Parse(val);
                    break;
                }
                // Copies the string's UTF-16 code units into a byte array two bytes per character,
                // in the machine's byte order. On a little-endian machine "AB" becomes 41 00 42
                // 00, and an empty string gives an empty stream.
                case VR.OB:								/* Other Byte String */
                {
                    char[] chars = val.ToCharArray();
                    byte[] bytes = new byte[chars.Length * 2];
                    if (bytes.Length != 0) {
                        
                        fixed (byte* bout = bytes)
                            System.Runtime.InteropServices.Marshal.Copy(chars, 0, new IntPtr( bout), chars.Length);
                    }
                    // The stream is writable and exposes its buffer.
                    newval = new MemoryStream(bytes, 0, bytes.Length, true, true);
                    break;
                }
            }

            this.SetTag(tag, vr, newval, index);
        }

        /// <summary>
        /// Goes through SetString, which removes the tag first, so this replaces the existing
        /// values rather than adding to them.
        /// </summary>
        public void AddString(Tag tag, string val)
        {
            this.SetString(tag, val);
        }
        #endregion

        #region convenience member functions

        /// <summary>
        /// Reads the first value of the tag as an integer and reports any nonzero value as true, so
        /// an IS value of "2" gives true. Returns false, leaving retval unchanged, when loading
        /// failed or the integer cannot be read. Exceptions from GetInteger propagate.
        /// </summary>
        public bool GetBool(Tag tag, ref bool retval)
        {
            if (Model.LoadException != null)
            {
                return false;
            }
            int newval = 0;
            if (!GetInteger(tag, ref newval))
                return false;

            retval = (newval != 0);
            return true;
        }
        /// <summary>
        /// Writes 1 or 0 through SetInteger, so it throws for any tag whose VR does not hold
        /// integers.
        /// </summary>
        public void SetBool(Tag tag, bool val)
        {
            SetInteger(tag, val ? 1 : 0);
        }
        
        #endregion
    }
}
