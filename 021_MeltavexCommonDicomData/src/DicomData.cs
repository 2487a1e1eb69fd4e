using System;
using System.IO;

namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Library-wide values: the UID root of this implementation and helpers for new UIDs and temp
    /// files.
    /// </summary>
    public static class DicomData
    {
        /// <summary>
        /// The organisation root that generated UIDs start with when Uid.UseDICOMRoot is off.
        /// </summary>
        public static string UidRoot = "1.2.840";

        /// <summary>
        /// The implementation's own root under UidRoot (the implementation UID is
        /// 1.2.840.114051.6.0).
        /// </summary>
        public const ulong ImplementationRoot = 114051UL;

        /// <summary>
        /// Generates a new UID under the implementation root.
        /// </summary>
        public static Uid GenerateUid()
        {
            return Uid.Generate( ImplementationRoot );
        }

        /// <summary>
        /// Creates an empty temporary file and returns its full name.
        /// </summary>
        public static string GetTempFileName()
        {
            return Path.GetTempFileName();
        }
    }
}
