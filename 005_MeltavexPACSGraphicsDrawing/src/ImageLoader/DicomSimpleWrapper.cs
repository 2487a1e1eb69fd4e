/*
 * Reads pixel metadata and the offset of the pixel data from a DICOM file laid out as explicit-VR
 * little-endian elements, through a read-only memory map of the whole file. Load maps the file and
 * checks four bytes after a 128-byte preamble. ScanElementList then walks the elements in file
 * order, filling the inherited _pixelRegion, _pixelOrientation and _pixelInfo until it reaches the
 * pixel data. All the Read helpers advance one shared BinaryReader, so each must consume exactly
 * the element's value for the next header to line up. GetPixelStream hands that same stream and
 * the saved offset to a PixelStream, so Load must succeed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Windows.Media.Media3D;
using System.Globalization;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public class DicomSimpleWrapper : DicomBaseWrapper
    {
        #region member variables
        /// <summary>
        /// Owned by this wrapper: Load creates it only while it is null, and ReleaseMemory disposes
        /// it.
        /// </summary>
        private MemoryMappedFile _mmfile;
        /// <summary>
        /// Reader over a view of the full map; its stream position is the scan cursor, and
        /// GetPixelStream passes its BaseStream on.
        /// </summary>
        private BinaryReader _reader;

        /// <summary>
        /// Byte position just past the pixel data header; it stays 0 until that element is reached,
        /// and a nonzero value ends the scan loop.
        /// </summary>
        private long _dicompixeloffset;
        private string _path;
        /// <summary>
        /// Set only after a successful scan, so any later Load call returns true at once.
        /// </summary>
        private bool _loaded;
        #endregion

        #region construction
        public DicomSimpleWrapper(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Throws before a value of len bytes is read when fewer bytes remain between the stream
        /// position and its end; ReadString and the undefined-length pixel data path call it,
        /// ReadInt does not.
        /// </summary>
        private void EnsureAvailable(uint len)
        {
            if (len > _reader.BaseStream.Length - _reader.BaseStream.Position)
            {
                throw new EndOfStreamException("Element length exceeds end of file");
            }
        }

        /// <summary>
        /// Same parse as the one-argument overload, but throws when there are fewer than minCount
        /// values, for example a pixel spacing holding one number with minCount 2, so callers can
        /// index up to minCount-1 without checks.
        /// </summary>
        private List<float> ReadFloatList(uint len, int minCount)
        {
            List<float> fList = ReadFloatList(len);
            if (fList.Count < minCount)
            {
                throw new Exception("ReadFloatList too few values");
            }
            return fList;
        }

        /// <summary>
        /// Decodes len bytes as ASCII, turning bytes above 127 into '?', and keeps any padding
        /// bytes in the returned string.
        /// </summary>
        private string ReadString(uint len)
        {
            EnsureAvailable(len);
            byte[] arr = _reader.ReadBytes((int)len);
            return (new System.Text.ASCIIEncoding()).GetString(arr);
        }

        /// <summary>
        /// Splits a multi-valued decimal string on backslashes and parses each piece with the
        /// invariant culture, so '.' is always the decimal point: 0.5\0.25 gives [0.5, 0.25]. A
        /// zero-length value gives one empty piece, which float.Parse rejects with an exception.
        /// </summary>
        private List<float> ReadFloatList(uint len)
        {
            List<float> fList = new List<float>(2);
            string[] ss = ReadString(len).Split('\\');
            foreach (string s in ss)
            {
                fList.Add(float.Parse(s, CultureInfo.InvariantCulture));
            }
            return fList;
        }

        /// <summary>
        /// Keeps only the first value, so a window center stored with several values yields its
        /// first.
        /// </summary>
        private float ReadFloat(uint len)
        {
            List<float> l = ReadFloatList(len);
            return l[0];
        }

        /// <summary>
        /// Reads a binary little-endian integer of 1, 2 or 4 bytes; a single byte is taken as
        /// unsigned, while two and four bytes are read as signed. Any other length throws without
        /// advancing the stream.
        /// </summary>
        private int ReadInt(uint len)
        {
            int i = 0;
            switch (len)
            {
                case 1:
                    i = _reader.ReadByte();
                    break;
                case 2:
                    i = (int)_reader.ReadInt16();
                    break;
                case 4:
                    i = (int)_reader.ReadInt32();
                    break;
                default:
                    throw new Exception("ReadInt unrecognized size");
            }
            return i;
        }

        /// <summary>
        /// Reports the on-disk file size, read fresh on each call and needing no prior Load.
        /// </summary>
        public override long GetMemorySize()
        {
            FileInfo finfo = new FileInfo(_path);
            return finfo.Length;
        }

        /// <summary>
        /// On a file of 132 bytes or fewer, or one without the expected four bytes, it returns
        /// false and leaves the map and reader open.
        /// </summary>
        public override bool Load()
        {
            if (_loaded) return true;

            if (_mmfile == null)
            {
                var fileStream = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.Read);
                // A new GUID names the map, so each wrapper gets its own. Capacity 0 maps the
                // whole file, and leaveOpen false makes the map responsible for closing the
                // FileStream.
                _mmfile = MemoryMappedFile.CreateFromFile(fileStream, Guid.NewGuid().ToString(), 0,
                    MemoryMappedFileAccess.Read, null, HandleInheritability.None, false);
            }

            if (_reader == null)
            {
                // Offset 0 with size 0 gives a view over the entire map.
                _reader = new BinaryReader(_mmfile.CreateViewStream(0, 0, MemoryMappedFileAccess.Read));
            }
            // The 128 preamble bytes plus the 4 marker bytes must fit before any element after
            // them can be read.
            if (_reader.BaseStream.Length > 128 + 4)
            {
                _reader.BaseStream.Seek(128, SeekOrigin.Begin);
                if (_reader.ReadByte() == 68 &&
                    _reader.ReadByte() == 73 &&
                    _reader.ReadByte() == 67 &&
                    _reader.ReadByte() == 77)
                {
                    // Scanning starts at offset 132, right after the marker. The pixel type is
                    // derived only after the scan, because it depends on the samples-per-pixel and
                    // bits-allocated values that the scan sets.
                    ScanElementList();
                    _pixelInfo.SetPixelTypeFromBitsAndSamples();
                    _loaded = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each pass reads a 4-byte tag and a 2-character VR, then the length. For the listed VRs
        /// that is two reserved bytes and a 32-bit length; for any other VR it is a 16-bit length.
        /// Known tags have their value read into the pixel fields, and all others are skipped. The
        /// loop stops at the pixel data, at a zero tag or at the end of the stream, so tags after
        /// the pixel data are never read.
        /// </summary>
        private void ScanElementList()
        {
            ushort grp, elm;
            uint len;
            StringBuilder sb = new StringBuilder();
            _dicompixeloffset = 0;
            bool fbailout = false;
            while (!fbailout && _reader.BaseStream.Position < _reader.BaseStream.Length && _dicompixeloffset == 0)
            {
                grp = _reader.ReadUInt16();
                elm = _reader.ReadUInt16();
                sb.Clear();
                sb.Append((char)_reader.ReadByte());
                sb.Append((char)_reader.ReadByte());
                string vr = sb.ToString();
                if (("OB,OW,OF,SQ,UT,UN").Contains(vr))
                {
                    _reader.ReadUInt16();
                    len = _reader.ReadUInt32();
                }
                else
                {
                    len = _reader.ReadUInt16();
                }
                // Packs group and element into one key: group 0x0028 with element 0x0010 gives
                // 0x00280010.
                uint compoundkey = (((uint)grp) << 16) + elm;
                switch (compoundkey)
                {
                    case 0x7FE00010: //pixel data
                        // An all-ones length means undefined length. The code then reads a 32-bit
                        // word and a 32-bit length, skips that many bytes, and reads two more
                        // 32-bit words, so the saved offset lands after those headers rather than
                        // at the element's start.
                        if (len == 0xffffffff)
                        {
                            var n = _reader.ReadUInt32(); //Datalength should be 0 
                            len = _reader.ReadUInt32();
                            EnsureAvailable(len);
                            _reader.ReadBytes((int)len);
                            n = _reader.ReadUInt32(); //SEQUENCE DELIMITED OR DIMENSION ORGANISATION SEQ
                            len = _reader.ReadUInt32();
                        }
                        // A nonzero offset fails the loop condition, so the scan ends after this
                        // pass.
                        _dicompixeloffset = _reader.BaseStream.Position;
                        break;
                    case 0x00020010: //transfer syntax
                        // The value is read only to move past it; nothing is stored.
                        ReadString(len);
                        break;
                    case 0x00280010: //rows from region
                        // Rows and columns become the region's far corners, so a 512-row image
                        // sets Y2 to 512.
                        _pixelRegion.Y2 = ReadInt(len);
                        break;
                    case 0x00280011: //cols from region
                        _pixelRegion.X2 = ReadInt(len);
                        break;
                    case 0x00280030: //pixel spacing
                        var flist = ReadFloatList(len, 2);
                        _pixelOrientation.RowSpacing = flist[0];
                        _pixelOrientation.ColSpacing = flist[1];
                        break;
                    case 0x00180050: //slice thickness
                        _pixelOrientation.SliceThickness = ReadFloat(len);
                        break;
                    case 0x00180088: //slice spacing
                        _pixelOrientation.SliceSpacing = ReadFloat(len);
                        break;
                    case 0x00185100: //patient position
                        string pp = ReadString(len);
                        // Enum.Parse throws when the text is not a member name of PatientPosition,
                        // and that exception ends the whole scan and Load.
                        _pixelOrientation.PatientPosition = (Meltavex.Dicom.PatientPosition)Enum.Parse(typeof(Meltavex.Dicom.PatientPosition), pp);
                        break;
                    case 0x00280002: //samples per pixel
                        _pixelInfo.SamplesPerPixel = ReadInt(len);
                        break;
                    case 0x00280100: //bits allocated
                        _pixelInfo.BitsAllocated = ReadInt(len);
                        break;
                    case 0x00281050: //window center
                        _pixelInfo.WindowCenter = (float)ReadFloat(len);
                        break;
                    case 0x00281051: //window width
                        _pixelInfo.WindowWidth = (float)ReadFloat(len);
                        break;
                    case 0x00280103: //signed
                        _pixelInfo.Signed = ReadInt(len) == 1;
                        break;
                    case 0x00280004: //photometric interpretation
                        _pixelInfo.PhotometricInterpretation = ReadString(len);
                        break;
                    case 0x00280120: //pixel padding value
                        _pixelInfo.HasPixelPadding = true;
                        _pixelInfo.PixelPaddingMax = PixelValue.FromShort((short)ReadInt(len));
                        break;
                    case 0x00200037: //orientation
                        var dlist = ReadFloatList(len, 6);
                        _pixelOrientation.ImageOrientationX = new Vector3(dlist[0], dlist[1], dlist[2]);
                        _pixelOrientation.ImageOrientationY = new Vector3(dlist[3], dlist[4], dlist[5]);
                        break;
                    case 0x00200032: //position
                        var dposList = ReadFloatList(len, 3);
                        _pixelOrientation.ImagePosition = new Vector3(dposList[0], dposList[1], dposList[2]);
                        break;
                    case 0x00280006://planar conf
                        _pixelInfo.PlanarConfiguration = ReadInt(len);
                        break;
                    case 0x00181060://trigger time
                        _pixelInfo.TriggerTime = (decimal)ReadFloat(len);
                        break;
                    case 0x00080032://acquisition time
                        string timeStr = ReadString(len);
                        // Cleared first, so a parse failure, which the empty catch below swallows,
                        // leaves 0.
                        _pixelInfo.AcquisitionTime = 0;
                        try
                        {
                            DateTime result = ConvertStringToTime(timeStr);
                            // Stores seconds since midnight: 143000 parses as 14:30:00 and gives
                            // 52200.
                            _pixelInfo.AcquisitionTime = (int)result.TimeOfDay.TotalSeconds;
                        }
                        catch { }
                        break;
                    case 0: //This means that the length was beyond the end of the file
                        // A zero tag stops the scan with the pixel offset still 0.
                        fbailout = true;
                        break;
                    default:
                        // An undefined-length value cannot be skipped by size. Instead a two-word
                        // window slides over 16-bit words until it holds FFFE followed by E0DD,
                        // and then the 32-bit length after that pair is read. Any other element
                        // just moves the position len bytes ahead.
                        if (len == 0xffffffff)
                        {
                            ushort g = 0, e = 0;
                            while (g != 0xfffe || e != 0xe0dd)
                            {
                                g = e;
                                e = _reader.ReadUInt16();
                            }
                            len = _reader.ReadUInt32();
                        }
                        else
                        {
                            _reader.BaseStream.Seek((long)len, SeekOrigin.Current);
                        }
                        break;
                }
            }
        }

        public override PixelStream GetPixelStream()
        {
            // Passes the reader's own stream rather than a new one, so reads through the
            // PixelStream move the same cursor; the offset is narrowed to int.
            return new PixelStream(_reader.BaseStream, _pixelRegion, (int)_dicompixeloffset);
        }

        //NOTE:  Nothing to do here as the File is always mapped
        public override void KeepInMemory()
        {
        }
        /// <summary>
        /// Closes the view reader before disposing the map it was created from; nulling both fields
        /// makes a repeated call do nothing.
        /// </summary>
        public override void ReleaseMemory()
        {
            if (_reader != null)
            {
                _reader.Close();
                _reader.Dispose();
                _reader = null;
            }
            if (_mmfile != null)
            {
                _mmfile.Dispose();
                _mmfile = null;
            }
        }

        /// <summary>
        /// Tries every layout in the list with ParseExact, which throws when none fits; the scan's
        /// caller swallows that. NoCurrentDateDefault gives the result the date 0001-01-01, so only
        /// its time of day carries information.
        /// </summary>
        protected DateTime ConvertStringToTime(string timeStr)
        {
            //For some reason the types are used slightly inconsistantly
            //in the Dicom files. A given time could show up looking like any
            //of the below formats, so we need to cover all of them.
            string[] timeFmtArr = new string[] {
 "HH", "HHmm", "HHmmss", "HHmmssf", "HHmmssff", "HHmmssfff", "HHmmssffff", "HHmmssfffff", "HHmmssffffff", "HHmmss.f", 
"HHmmss.ff", "HHmmss.fff", "HHmmss.ffff", "HHmmss.fffff", "HHmmss.ffffff", "HHmmss.fffffffff", "HH.mm", "HH.mm.ss", 
"HH.mm.ss.f", "HH.mm.ss.ff", "HH.mm.ss.fff", "HH.mm.ss.ffff", "HH.mm.ss.fffff", "HH.mm.ss.ffffff", "HH:mm", "HH:mm:ss", 
"HH:mm:ss:f", "HH:mm:ss:ff", "HH:mm:ss:fff", "HH:mm:ss:ffff", "HH:mm:ss:fffff", "HH:mm:ss:ffffff", "HH:mm:ss.f", 
"HH:mm:ss.ff", "HH:mm:ss.fff", "HH:mm:ss.ffff", "HH:mm:ss.fffff", "HH:mm:ss.ffffff"};

            //An all-zero time is the default in some Canon and Toshiba
            //Systems, even though they never call it out.
            bool fAllZero = true;
            // A string made only of '0' characters keeps the flag set, and so does an empty one.
            foreach (char ch in timeStr)
            {
                if (ch != '0')
                {
                    fAllZero = false;
                    break;
                }
            }
            if (fAllZero)
            {
                // Midnight, so the caller stores 0 seconds.
                return new DateTime();
            }

            // 143000.5 matches HHmmss.f, and 14:30 matches HH:mm.
            return DateTime.ParseExact(timeStr, timeFmtArr, new CultureInfo("en-US"), DateTimeStyles.NoCurrentDateDefault);
        }

        #endregion
    }
}
