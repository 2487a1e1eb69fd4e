/*
 * Describes the layout of a block of image pixel data: bit depth, dimensions, samples per pixel,
 * signedness, photometric interpretation, encoding format, optional red, green and blue palette
 * lookup tables and an optional ICC profile stream. The module constructor copies these values
 * from an image pixel module and maps the transfer syntax to a PixelDataFormat.
 * readLutDataFromElement decodes each palette table from the module's element list, either value
 * by value or from a stream read through a reader bound to the same transfer syntax. Derived
 * values such as BytesPerPixel, RowLength and the sample ranges are computed on every read, so
 * they follow later changes to BitsStored, BitsAllocated, Columns or Signed. Clone copies the
 * palette arrays into new arrays but hands over the same ICC profile stream, and equality compares
 * the layout fields only.
 */
using System;
using System.IO;
using System.Linq;

namespace Meltavex.Common.DicomImaging.Imaging {
    using Meltavex.Common.DicomData;
    using Meltavex.Common.DicomData.Iod;
    using static Meltavex.Common.DicomData.VrDictionary;

    public class PixelDataInfo : ICloneable {

        #region Constants

        public const uint MAX_8BIT_INTENSITY = 255;
        public const uint MAX_16BIT_INTENSITY = 8191;

        /// <summary>
        /// Indexes into both the three-element descriptor arrays and the descriptor element's
        /// values, in this order: entry count, first stored pixel value mapped, bits per LUT entry.
        /// </summary>
        public const int NumberOfLutEntries = 0;
        public const int FirstStoredPixelValueMapped = 1;
        public const int LutElementBitsAllocated = 2;

        #endregion Constants

        #region Data

        /// <summary>
        /// Starts as true, so a default-constructed instance reports by-pixel layout until a caller
        /// or the module constructor sets it.
        /// </summary>
        private bool usePlanarConfigurationByPixel = true;
        private string photometricInterpretation = String.Empty;

        private uint bitsAllocated;
        private uint bitsStored;
        private uint highBit;
        private uint samplesPerPixel;
        private bool signed;
        private uint columns;
        private uint rows;
        private int smallestStoredPixelValue;
        private int largestStoredPixelValue;

        private PixelDataFormat pixelDataFormat;

        /// <summary>
        /// These descriptor fields stay null until their getter is first read. The getters then
        /// allocate three-element arrays, and Clone checks the fields rather than the getters to
        /// tell whether a source descriptor was ever created.
        /// </summary>
        private UInt16[] redPaletteLutDescriptor;
        private UInt16[] greenPaletteLutDescriptor;
        private UInt16[] bluePaletteLutDescriptor;
        private UInt16[] redPaletteLutData;
        private UInt16[] greenPaletteLutData;
        private UInt16[] bluePaletteLutData;

        /// <summary>
        /// Holds a reference only, and Clone assigns the same reference to the copy, so both
        /// instances read one Stream and share its Position.
        /// </summary>
        Stream iccProfile;

        /// <summary>
        /// Holds opaque caller data; Clone does not copy it and Equals does not compare it.
        /// </summary>
        object tag;

        #endregion Data

        #region Constructors

        /// <summary>
        /// Every numeric field stays zero, including samplesPerPixel, because the validating setter
        /// is never run; BytesPerPixel and RowLength therefore read 0 until SamplesPerPixel is set.
        /// </summary>
        public PixelDataInfo() {
        }

        /// <summary>
        /// Throws ArgumentNullException for a null module or for a transfer syntax whose Uid
        /// conversion is null. Values go through the property setters, so SamplesPerPixel still
        /// rejects anything other than 1, 3 or 4 after the clamp; for example, a module reporting 2
        /// samples makes this constructor throw ArgumentException.
        /// </summary>
        public PixelDataInfo(ImagePixelModuleIOD pixelModule, TransferSyntax tsn) {
            if (pixelModule == null) {
                throw new ArgumentNullException("pixelModule");
            }
            if ((Uid)tsn == null) {
                throw new ArgumentNullException("tsn");
            }

            // Create a PixelDataInfo from the ImagePixelModuleIOD
            // The Pixel Stream, is not set.
            PixelDataFormat = GetPixelDataFormatFromTsn(tsn);

            BitsAllocated = (uint)pixelModule.BitsAllocated;
            BitsStored = (uint)pixelModule.BitsStored;
            Columns = (uint)pixelModule.Columns;
            HighBit = (uint)pixelModule.HighBit;
            PhotometricInterpretation = pixelModule.PhotometricInterpretation;
            // Only PlanarConfiguration 0 maps to by-pixel (true); any other value, including 1,
            // maps to false, meaning by-plane.
            PlanarConfigurationByPixel = (pixelModule.PlanarConfiguration == 0); // we have to do the conversion
            Rows = (uint)pixelModule.Rows;
            // Math.Max also turns negative values into 1, so only positive values other than 1, 3
            // and 4 reach the setter's exception.
            SamplesPerPixel = (uint)Math.Max(1, pixelModule.SamplesPerPixel); // to safeguard against zero samples
            // Only a PixelRepresentation of exactly 1 means signed; 0 and every other value
            // produce unsigned.
            Signed = pixelModule.PixelRepresentation == 1;

            // get the palette color LUT if they exist
            if (((IODLegacy)pixelModule).BaseElementList.Exists(Tags.BluePaletteColorLookupTableData)) {
                // The helper also fetches the descriptor element to size the table, so the
                // descriptor is read before the data here even though only the data element was
                // checked.
                BluePaletteLutData = readLutDataFromElement(pixelModule, tsn, Tags.BluePaletteColorLookupTableDescriptor, Tags.BluePaletteColorLookupTableData);
            }
            if (((IODLegacy)pixelModule).BaseElementList.Exists(Tags.BluePaletteColorLookupTableDescriptor)) {
                // Reading BluePaletteLutDescriptor goes through its getter, which allocates the
                // array on first use, so these indexed writes always have a target; each module
                // value is cast to UInt16.
                BluePaletteLutDescriptor[NumberOfLutEntries] = (UInt16)pixelModule.BluePaletteColorLookupTableDescriptor[0];
                BluePaletteLutDescriptor[FirstStoredPixelValueMapped] = (UInt16)pixelModule.BluePaletteColorLookupTableDescriptor[1];
                BluePaletteLutDescriptor[LutElementBitsAllocated] = (UInt16)pixelModule.BluePaletteColorLookupTableDescriptor[2];
            }

            // Load Green Palette Color LUT
            if (((IODLegacy)pixelModule).BaseElementList.Exists(Tags.GreenPaletteColorLookupTableData)) {
                // Green follows the same order as blue: data first through the helper, then the
                // three descriptor values copied into the lazily created array.
                GreenPaletteLutData = readLutDataFromElement(pixelModule, tsn, Tags.GreenPaletteColorLookupTableDescriptor, Tags.GreenPaletteColorLookupTableData);
            }
            if (((IODLegacy)pixelModule).BaseElementList.Exists(Tags.GreenPaletteColorLookupTableDescriptor)) {
                GreenPaletteLutDescriptor[NumberOfLutEntries] = (UInt16)pixelModule.GreenPaletteColorLookupTableDescriptor[0];
                GreenPaletteLutDescriptor[FirstStoredPixelValueMapped] = (UInt16)pixelModule.GreenPaletteColorLookupTableDescriptor[1];
                GreenPaletteLutDescriptor[LutElementBitsAllocated] = (UInt16)pixelModule.GreenPaletteColorLookupTableDescriptor[2];
            }

            // Load Red Palette Color LUT
            if (((IODLegacy)pixelModule).BaseElementList.Exists(Tags.RedPaletteColorLookupTableData)) {
                // Red is loaded the same way. The three colours are independent, so a module can
                // supply any subset and the missing tables stay null.
                RedPaletteLutData = readLutDataFromElement(pixelModule, tsn, Tags.RedPaletteColorLookupTableDescriptor, Tags.RedPaletteColorLookupTableData);
            }
            if (((IODLegacy)pixelModule).BaseElementList.Exists(Tags.RedPaletteColorLookupTableDescriptor)) {
                RedPaletteLutDescriptor[NumberOfLutEntries] = (UInt16)pixelModule.RedPaletteColorLookupTableDescriptor[0];
                RedPaletteLutDescriptor[FirstStoredPixelValueMapped] = (UInt16)pixelModule.RedPaletteColorLookupTableDescriptor[1];
                RedPaletteLutDescriptor[LutElementBitsAllocated] = (UInt16)pixelModule.RedPaletteColorLookupTableDescriptor[2];
            }

            if (((IODLegacy)pixelModule).BaseElementList.Exists(Tags.ICCProfile)) {
                // Assigned only when the ICC Profile element exists; otherwise IccProfile keeps
                // its null default.
                IccProfile = pixelModule.ICCProfile;
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        ///  0028,0100 - Number of bits allocated
        /// </summary>
        public UInt32 BitsAllocated {
            get { return bitsAllocated; }
            set { bitsAllocated = value; }
        }

        /// <summary>
        ///  0028,0101 - Number of bits stored
        /// </summary>
        public UInt32 BitsStored {
            get { return bitsStored; }
            set { bitsStored = value; }
        }

        /// <summary>
        ///     Blue Palette Color Lookup Table entries
        /// </summary>
        public UInt16[] BluePaletteLutData {
            get { return bluePaletteLutData; }
            set { bluePaletteLutData = value; }
        }

        /// <summary>
        ///     Blue Palette Color Lookup Table Descriptor used to define its data structure
        /// </summary>
        public UInt16[] BluePaletteLutDescriptor {
            get {
                // Allocating on read means even a read-only check through this property makes the
                // field non-null, which changes whether Clone treats the descriptor as present.
                if (bluePaletteLutDescriptor == null) {
                    bluePaletteLutDescriptor = new UInt16[3];
                }
                return bluePaletteLutDescriptor;
            }
            private set { bluePaletteLutDescriptor = value; }
        }

        /// <summary>
        ///  How many bytes should be used to display (SamplesPerPixel * (BitsStored + 7) / 8)
        /// </summary>
        public uint BytesPerPixel {
            // (BitsStored + 7) >> 3 rounds bits up to whole bytes per sample, then multiplies by
            // the sample count. For example, BitsStored 12 with 3 samples gives (19 >> 3) * 3 = 2
            // * 3 = 6. BitsAllocated plays no part.
            get { return ((BitsStored + 7) >> 3) * samplesPerPixel; }
        }

        /// <summary>
        ///  0028,0011 - Columns Number of columns in the image.
        /// </summary>
        public UInt32 Columns {
            get { return columns; }
            set { columns = value; }
        }

        /// <summary>
        /// Green Palette Color Lookup Table entries
        /// </summary>
        public UInt16[] GreenPaletteLutData {
            get { return greenPaletteLutData; }
            set { greenPaletteLutData = value; }
        }

        /// <summary>
        ///  Green Palette Color Lookup Table Descriptor used to define its data structure
        /// </summary>
        public UInt16[] GreenPaletteLutDescriptor {
            get {
                if (greenPaletteLutDescriptor == null) {
                    greenPaletteLutDescriptor = new UInt16[3];
                }
                return greenPaletteLutDescriptor;
            }
            private set { greenPaletteLutDescriptor = value; }
        }

        /// <summary>
        ///  0028,0102 - High Bit
        /// </summary>
        public UInt32 HighBit {
            get { return highBit; }
            set { highBit = value; }
        }

        /// <summary>
        /// For a color-managed image
        /// </summary>
        public Stream IccProfile {
            get { return iccProfile; }
            set { iccProfile = value; }
        }

        /// <summary>
        ///  The value of the highest stored pixel in the image.
        /// </summary>
        public Int32 LargestStoredPixelValue {
            get { return largestStoredPixelValue; }
            set { largestStoredPixelValue = value; }
        }

        /// <summary>
        ///     Max allocated value
        /// </summary>
        public Int32 MaximumAllocatedValue {
            get {
                // Signed gives 2^(BitsAllocated-1) - 1, so 16 bits gives 32767; unsigned gives
                // 2^BitsAllocated - 1, so 8 bits gives 255. The shift is done in int.
                int val = 0;
                if (Signed) {
                    val = (1 << ((int)bitsAllocated - 1)) - 1;
                }
                else {
                    val = (1 << ((int)BitsAllocated)) - 1; ;
                }
                return val;
            }
        }

        /// <summary>
        ///  The maximum value of a sample
        /// </summary>
        public Int32 MaximumSampleValue {
            get {
                // Uses the same formulas as MaximumAllocatedValue but with BitsStored: unsigned 12
                // bits gives 4095, signed 12 bits gives 2047.
                int val = 0;
                if (Signed) {
                    val = (1 << ((int)bitsStored - 1)) - 1;
                }
                else {
                    val = (1 << ((int)BitsStored)) - 1; ;
                }
                return val;
            }
        }

        /// <summary>
        /// The minimum value of an allocated sample
        /// </summary>
        public Int32 MinimumAllocatedValue {
            get {
                // Unsigned data always yields 0. Signed data yields -2^(BitsAllocated-1), so 16
                // bits gives -32768.
                int val = 0;
                if (Signed) {
                    val = -1 * (1 << ((int)BitsAllocated - 1));
                }
                return val;
            }
        }

        /// <summary>
        /// The minimum value of a sample
        /// </summary>
        public Int32 MinimumSampleValue {
            get {
                // Signed 12 bits stored gives -(1 << 11) = -2048; unsigned gives 0.
                int val = 0;
                if (Signed) {
                    val = -1 * (1 << ((int)bitsStored - 1));
                }
                return val;
            }
        }

        /// <summary>
        ///  0028,0004 - Photometric interpretation of the Pixel Data.
        /// </summary>
        public string PhotometricInterpretation {
            get { return photometricInterpretation; }
            set { photometricInterpretation = value; }
        }

        /// <summary>
        /// The module constructor sets this from the transfer syntax. PixelDataStream's
        /// IsCompressed and IsNativeDicomStream checks read it, and its format-based constructor
        /// writes it.
        /// </summary>
        public PixelDataFormat PixelDataFormat {
            get { return pixelDataFormat; }
            set { pixelDataFormat = value; }
        }

        /// <summary>
        /// 	0028,0006 - Whether the color components are encoded by planes (false) or by pixel (true).
        /// </summary>
        public Boolean PlanarConfigurationByPixel {
            get { return usePlanarConfigurationByPixel; }
            set { usePlanarConfigurationByPixel = value; }
        }

        /// <summary>
        ///     Red Palette Color Lookup Table entries
        /// </summary>
        public UInt16[] RedPaletteLutData {
            get { return redPaletteLutData; }
            set { redPaletteLutData = value; }
        }

        /// <summary>
        ///     Red Palette Color Lookup Table Descriptor used to define its data structure
        /// </summary>
        public UInt16[] RedPaletteLutDescriptor {
            get {
                if (redPaletteLutDescriptor == null) {
                    redPaletteLutDescriptor = new UInt16[3];
                }
                return redPaletteLutDescriptor;
            }
            private set { redPaletteLutDescriptor = value; }
        }

        /// <summary>
        ///  The number of bytes used to display a row (ColumnCount * BytePerPixel)
        /// </summary>
        public uint RowLength {
            // Rows are taken as tightly packed with no padding: 512 columns at 2 bytes per pixel
            // give 1024. ExtractPixelStream uses this value as the byte stride from one row to the
            // next.
            get { return Columns * BytesPerPixel; }
        }

        /// <summary>
        ///  0028,0010 - Rows Number of rows in the image.
        /// </summary>
        public UInt32 Rows {
            get { return rows; }
            set { rows = value; }
        }

        /// <summary>
        ///  0028,0002 - Number of Samples (Planes) in this image, e.g. 1 for monochrome, 3 for RGB. [1, 3, 4]
        /// </summary>
        public UInt32 SamplesPerPixel {
            get { return samplesPerPixel; }
            // Throws ArgumentException for any value other than 1, 3 or 4 before the field is
            // touched, so a rejected value leaves the previous count in place.
            set {
                switch (value) {
                    case 0x01:
                    case 0x03:
                    case 0x04:
                        break;
                    default:
                        throw new ArgumentException("Invalid number of samples-per-pixel.");
                }
                samplesPerPixel = value;
            }
        }

        /// <summary>
        /// 0028,0103 - Whether (true) or not (false) the pixel values are thought of as signed numbers.
        /// </summary>
        public Boolean Signed {
            get { return signed; }
            set { signed = value; }
        }

        /// <summary>
        ///  The value of the lowest stored pixel in the image.
        /// </summary>
        public Int32 SmallestStoredPixelValue {
            get { return smallestStoredPixelValue; }
            set { smallestStoredPixelValue = value; }
        }

        /// <summary>
        /// Custom data tag
        /// </summary>
        public object Tag {
            get { return tag; }
            set { tag = value; }
        }

        #endregion Properties

        #region Methods

        public PixelDataInfo Clone() {
            // Copies scalar settings through the public setters, so the new instance goes through
            // the same validation as any caller. Tag is not carried over.
            PixelDataInfo rval = new PixelDataInfo();

            rval.PixelDataFormat = this.PixelDataFormat;
            rval.BitsAllocated = this.BitsAllocated;
            rval.BitsStored = this.BitsStored;
            rval.HighBit = this.HighBit;
            rval.SamplesPerPixel = this.SamplesPerPixel;
            rval.Columns = this.Columns;
            rval.Rows = this.Rows;
            rval.PhotometricInterpretation = this.PhotometricInterpretation;
            rval.PlanarConfigurationByPixel = this.PlanarConfigurationByPixel;
            rval.Signed = this.Signed;
            // Only the reference is copied, so the clone and this instance share the same ICC
            // profile stream.
            rval.IccProfile = this.IccProfile;
            rval.LargestStoredPixelValue = this.LargestStoredPixelValue;
            rval.SmallestStoredPixelValue = this.SmallestStoredPixelValue;

            // copy the Blue palette color LUT
            if (bluePaletteLutDescriptor != null) {
                for (int i = 0; i < 3; i++) {
                    rval.BluePaletteLutDescriptor[i] = BluePaletteLutDescriptor[i];
                }
            }
            // Copies each palette data array into a new array of the same length, so later edits
            // to the clone's table leave the source untouched.
            if (BluePaletteLutData != null) {
                rval.BluePaletteLutData = new UInt16[BluePaletteLutData.Length];
                for (int i = 0; i < BluePaletteLutData.Length; i++) {
                    rval.BluePaletteLutData[i] = BluePaletteLutData[i];
                }
            }

            // copy the Green palette color LUT
            if (greenPaletteLutDescriptor != null) {
                for (int i = 0; i < 3; i++) {
                    rval.GreenPaletteLutDescriptor[i] = GreenPaletteLutDescriptor[i];
                }
            }
            if (GreenPaletteLutData != null) {
                rval.GreenPaletteLutData = new UInt16[GreenPaletteLutData.Length];
                for (int i = 0; i < GreenPaletteLutData.Length; i++) {
                    rval.GreenPaletteLutData[i] = GreenPaletteLutData[i];
                }
            }

            // copy the Red palette color LUT
            if (redPaletteLutDescriptor != null) {
                for (int i = 0; i < 3; i++) {
                    rval.RedPaletteLutDescriptor[i] = RedPaletteLutDescriptor[i];
                }
            }
            if (RedPaletteLutData != null) {
                rval.RedPaletteLutData = new UInt16[RedPaletteLutData.Length];
                for (int i = 0; i < RedPaletteLutData.Length; i++) {
                    rval.RedPaletteLutData[i] = RedPaletteLutData[i];
                }
            }

            return rval;
        }

        /// <summary>
        /// Any format without a case, for example the DICOM-encoded ones or Unknown, returns 0.
        /// PixelDataStream multiplies this result into its initial capacity.
        /// </summary>
        public static uint GetBytesPerPixelFromPixelDataFormat(PixelDataFormat pixelFormat) {
            uint rval = 0;

            switch (pixelFormat) {
                case PixelDataFormat.Format8bppGrayScale:
                    rval = 1;
                    break;
                case PixelDataFormat.Format16bppGrayScale:
                    rval = 2;
                    break;
                case PixelDataFormat.Format24bppBgr:
                case PixelDataFormat.Format24bppRgb:
                    rval = 3;
                    break;
                case PixelDataFormat.Format32bppAbgr:
                case PixelDataFormat.Format32bppArgb:
                    rval = 4;
                    break;
                case PixelDataFormat.Format48bppBgr:
                case PixelDataFormat.Format48bppRgb:
                    rval = 6;
                    break;
                case PixelDataFormat.Format64bppAbgr:
                case PixelDataFormat.Format64bppArgb:
                    rval = 8;
                    break;
            }

            return rval;
        }

        /// <summary>
        /// Compares the transfer syntax's Uid against well-known UIDs in turn. Explicit and
        /// implicit little endian both map to FormatDicomLittleEndian, and any UID that matches
        /// none gives Unknown.
        /// </summary>
        public static PixelDataFormat GetPixelDataFormatFromTsn(TransferSyntax tsn) {
            PixelDataFormat rval = PixelDataFormat.Unknown;

            if ((Uid)tsn == WellKnownTSNs.ExplicitVrBigEndian) {
                rval = PixelDataFormat.FormatDicomBigEndian;
            }
            else if (((Uid)tsn == WellKnownTSNs.ExplicitVrLittleEndian) || ((Uid)tsn == WellKnownTSNs.ImplicitVrLittleEndian)) {
                rval = PixelDataFormat.FormatDicomLittleEndian;
            }
            else if ((Uid)tsn == WellKnownTSNs.Jpeg_1) {
                rval = PixelDataFormat.FormatDicomJpeg;
            }
            else if ((Uid)tsn == WellKnownTSNs.JPEG2000) {
                rval = PixelDataFormat.FormatDicomJpeg2000;
            }
            else if ((Uid)tsn == WellKnownTSNs.JPEG2000Lossless) {
                rval = PixelDataFormat.FormatDicomJpeg2000Lossless;
            }
            else if ((Uid)tsn == WellKnownTSNs.RleLossless) {
                rval = PixelDataFormat.FormatDicomRleLossless;
            }

            return rval;
        }

        /// <summary>
        /// Grayscale formats give 1, RGB and BGR give 3, and the alpha formats give 4; a format
        /// without a case returns 0, which the SamplesPerPixel setter would reject.
        /// </summary>
        public static uint GetSamplesPerPixelFromPixelDataFormat(PixelDataFormat pixelFormat) {
            uint rval = 0;

            switch (pixelFormat) {
                case PixelDataFormat.Format8bppGrayScale:
                case PixelDataFormat.Format16bppGrayScale:
                    rval = 1;
                    break;
                case PixelDataFormat.Format24bppBgr:
                case PixelDataFormat.Format24bppRgb:
                case PixelDataFormat.Format48bppBgr:
                case PixelDataFormat.Format48bppRgb:
                    rval = 3;
                    break;
                case PixelDataFormat.Format32bppAbgr:
                case PixelDataFormat.Format32bppArgb:
                case PixelDataFormat.Format64bppAbgr:
                case PixelDataFormat.Format64bppArgb:
                    rval = 4;
                    break;
            }

            return rval;
        }

        #endregion Methods

        #region Private methods

        /// <summary>
        /// Sizes the table from the descriptor's first value, then fills it from the data element.
        /// When the descriptor's VR is US, values are unboxed as ushort. Otherwise each value is
        /// unboxed as short and reinterpreted as ushort, so a stored -1 becomes 65535.
        /// </summary>
        private ushort[] readLutDataFromElement(ImagePixelModuleIOD pixelModule, TransferSyntax tsn, Tags descriptor, Tags data) {

            Element lutDescriptorElement = ((IODLegacy)pixelModule).BaseElementList.Get(descriptor);
            int numberOfLutEntries = 0;
            if (lutDescriptorElement.VR == VR.US) {
                numberOfLutEntries = (ushort)lutDescriptorElement.GetValue(NumberOfLutEntries);
            } else {
                numberOfLutEntries = (ushort)(short)lutDescriptorElement.GetValue(NumberOfLutEntries);
            }

            // If the 'Number of LUT Entries' has a value of zero, it shall be interpreted as having a value of 65536
            if (numberOfLutEntries == 0) {
                numberOfLutEntries = 65536;
            }

            // The remaining descriptor values are read but not used here
            ushort firstStoredPixelValueMapped;
            if (lutDescriptorElement.VR == VR.US) {
                firstStoredPixelValueMapped = (ushort)lutDescriptorElement.GetValue(FirstStoredPixelValueMapped);
            } else {
                firstStoredPixelValueMapped = (ushort)(short)lutDescriptorElement.GetValue(FirstStoredPixelValueMapped);
            }
            ushort lutElementBitsAllocated;
            if (lutDescriptorElement.VR == VR.US) {
                lutElementBitsAllocated = (ushort)lutDescriptorElement.GetValue(LutElementBitsAllocated);
            } else {
                lutElementBitsAllocated = (ushort)(short)lutDescriptorElement.GetValue(LutElementBitsAllocated);
            }

            // The table always has the descriptor's length. In the US branch, entries beyond the
            // data element's value count keep their default of 0.
            ushort[] lutData = new ushort[numberOfLutEntries];
            Element ledef = ((IODLegacy)pixelModule).BaseElementList.Get(data);

            // Reading the whole value at once is faster than reading the LUT one element at a time from a blob.
            if (ledef.VR == VR.US) {
                // offset starts at -1 and is pre-incremented, so it equals i on every pass. The
                // copy stops at the smaller of VM and the table length: 4096 values into a
                // 256-entry table copy only 256.
                int offset = -1;
                int valueCount = Math.Min((int)ledef.VM, lutData.Length);
                for (int i = 0; i < valueCount; i++) {
                    ushort val = (ushort)ledef.GetValue(i);
                    lutData[++offset] = val;
                }
            } else {
                // For any other VR, the first value is cast to a Stream of raw bytes. The stream
                // is rewound to 0 so an earlier read cannot shift the start, then exactly
                // numberOfLutEntries 16-bit words are read through a reader built with this
                // transfer syntax.
                System.IO.Stream s = (System.IO.Stream)ledef.GetValue(0);
                s.Position = 0;
                Meltavex.Common.DicomData.StreamReader r = new Meltavex.Common.DicomData.StreamReader(s, tsn);
                for (int i = 0; i < numberOfLutEntries; i++) {
                    lutData[i] = r.ReadUInt16();
                }
            }
            return lutData;
        }

        #endregion Private methods

        #region Private class methods

        #region Equality Members

        /// <summary>
        /// A non-PixelDataInfo argument becomes null through the as cast, and the typed overload
        /// then returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (Equals(obj as PixelDataInfo));
        }

        /// <summary>
        /// Tries object's reference equality first and compares fields only if that fails. Palette
        /// tables, descriptors, ICC profile, Tag and the smallest and largest stored values are not
        /// compared, so two instances that differ only in their LUTs are equal.
        /// </summary>
        public bool Equals(PixelDataInfo obj) {
            bool rval = base.Equals(obj);

            if (rval == false && obj != null) {
                rval = (BitsAllocated == obj.BitsAllocated)
                        && (BitsStored == obj.BitsStored)
                        && (BytesPerPixel == obj.BytesPerPixel)
                        && (Columns == obj.Columns)
                        && (HighBit == obj.HighBit)
                        && (PhotometricInterpretation == obj.PhotometricInterpretation)
                        && (PixelDataFormat == obj.PixelDataFormat)
                        && (PlanarConfigurationByPixel == obj.PlanarConfigurationByPixel)
                        && (Rows == obj.Rows)
                        && (SamplesPerPixel == obj.SamplesPerPixel)
                        && (Signed == obj.Signed);
            }

            return rval;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Handles a null left side here, so Equals is never called on null; two nulls are equal,
        /// and null against an instance is not.
        /// </summary>
        public static bool operator ==(PixelDataInfo lhs, PixelDataInfo rhs) {
            bool rval = false;

            if (Object.ReferenceEquals(lhs, null)) {
                rval = Object.ReferenceEquals(rhs, null);
            }
            else {
                rval = lhs.Equals(rhs);
            }

            return rval;
        }

        /// <summary>
        /// Mirrors operator == with each outcome negated, including the null-on-the-left case.
        /// </summary>
        public static bool operator !=(PixelDataInfo lhs, PixelDataInfo rhs) {
            bool rval = false;

            if (Object.ReferenceEquals(lhs, null)) {
                rval = !Object.ReferenceEquals(rhs, null);
            }
            else {
                rval = !lhs.Equals(rhs);
            }

            return rval;
        }

        #endregion Equality Members

        #region ICloneable Members

        /// <summary>
        /// The explicit interface member lets the public Clone return a typed PixelDataInfo while
        /// still satisfying ICloneable.
        /// </summary>
        object ICloneable.Clone() {
            return this.Clone();
        }

        #endregion ICloneable Members

        #endregion Private class methods

    }
}
