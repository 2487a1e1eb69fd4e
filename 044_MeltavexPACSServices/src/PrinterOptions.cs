/*
 * Groups the enumerations used to describe film printing options; the class itself holds no state.
 * Each enumeration is a Flags type whose members are distinct powers of two, so several choices
 * combine into one value with bitwise OR and are tested with bitwise AND. Every member carries
 * EnumMember under a DataContract, so the values can cross service boundaries, where a combined
 * value is written as the names of its set flags.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    public class PrinterOptions
    {
        #region FilmOrientations enum

        [DataContract]
        [Flags]
        public enum FilmOrientations : byte
        {
            /// <summary>
            /// Example: Portrait | Landscape is 2 + 4 = 6, and (6 &amp; Portrait) != 0 tests for
            /// Portrait.
            /// </summary>
            [EnumMember] Default = 1,
            [EnumMember] Portrait = 2,
            [EnumMember] Landscape = 4,
        }

        #endregion

        #region BorderDensities enum

        [DataContract]
        [Flags]
        public enum BorderDensities : byte
        {
            [EnumMember] Default = 1,
            [EnumMember] Black = 2,
            [EnumMember] White = 4,
            /// <summary>
            /// Enum member names cannot begin with a digit, hence the leading underscore on this
            /// name and on the size and format names below.
            /// </summary>
            [EnumMember] _150 = 8,
        }

        #endregion

        #region MediumTypes enum

        [DataContract]
        [Flags]
        public enum MediumTypes : byte
        {
            [EnumMember] Current = 1,
            [EnumMember] Blue_Film = 2,
            [EnumMember] Clear_Film = 4,
            [EnumMember] StoredPrint = 8,
            [EnumMember] Paper = 16,
        }

        #endregion

        #region FilmSizes enum

        /// <summary>
        /// These eight flags fill all eight bits of the byte base type, 1 through 128; another size
        /// would need a wider base type such as short.
        /// </summary>
        [DataContract]
        [Flags]
        public enum FilmSizes : byte
        {
            [EnumMember] _8inX10in = 1,
            [EnumMember] _10inX12in = 2,
            [EnumMember] _10inX14in = 4,
            [EnumMember] _11inX14in = 8,
            [EnumMember] _14inX14in = 16,
            [EnumMember] _14inX17in = 32,
            [EnumMember] _24cmX24cm = 64,
            [EnumMember] _24cmX30cm = 128,
        }

        #endregion

        #region MagnificationTypes enum

        [DataContract]
        [Flags]
        public enum MagnificationTypes : byte
        {
            [EnumMember] Default = 1,
            [EnumMember] Replicate = 2,
            [EnumMember] Bilinear = 4,
            [EnumMember] Cubic = 8,
            [EnumMember] None = 16,
        }

        #endregion

        #region SmoothingTypes enum

        [DataContract]
        [Flags]
        public enum SmoothingTypes : byte
        {
            [EnumMember] Default = 1,
            [EnumMember] None = 2,
            [EnumMember] Sharp = 4,
            [EnumMember] Smooth = 8,
            [EnumMember] Cubic = 16,
        }

        #endregion

        #region FilmDestinations enum

        /// <summary>
        /// A short base type is needed because the values run to 1024, past the byte range of 0 to
        /// 255; all eleven flags combined give 2047.
        /// </summary>
        [DataContract]
        [Flags]
        public enum FilmDestinations : short
        {
            [EnumMember] MAGAZINE = 1,
            [EnumMember] PROCESSOR = 2,
            [EnumMember] BIN_1 = 4,
            [EnumMember] BIN_2 = 8,
            [EnumMember] BIN_3 = 16,
            [EnumMember] BIN_4 = 32,
            [EnumMember] BIN_5 = 64,
            [EnumMember] BIN_6 = 128,
            [EnumMember] BIN_7 = 256,
            [EnumMember] BIN_8 = 512,
            [EnumMember] BIN_9 = 1024,
        }

        #endregion

        #region ImageFormats enum

        /// <summary>
        /// These eleven flags also sum to 2047, well within the short range.
        /// </summary>
        [DataContract]
        [Flags]
        public enum ImageFormats : short
        {
            [EnumMember] _1_x_1 = 1,
            [EnumMember] _1_x_2 = 2,
            [EnumMember] _2_x_2 = 4,
            [EnumMember] _2_x_3 = 8,
            [EnumMember] _2_x_4 = 16,
            [EnumMember] _3_x_3 = 32,
            [EnumMember] _3_x_4 = 64,
            [EnumMember] _3_x_5 = 128,
            [EnumMember] _3_x_6 = 256,
            [EnumMember] _4_x_4 = 512,
            [EnumMember] _4_x_5 = 1024,
        }

        #endregion

        #region PrintPriorities enum

        [DataContract]
        [Flags]
        public enum PrintPriorities : byte
        {
            [EnumMember] High = 1,
            [EnumMember] Med = 2,
            [EnumMember] Low = 4,
        }

        #endregion
    }
}
