using System;

namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// A class for holding information about Dicom Tranfer Syntax
    /// See section DICOM Part 5, Section 6.1.2.4
    /// and Annex A
    /// </summary>
    public sealed class TransferSyntax:Uid
    {
        #region Enumerations
        /// <summary>
        /// byte order typesafe enumeration
        /// </summary>
        public enum ByteOrder
        {
            LittleEndian,
            BigEndian
        }

        /// <summary>
        /// Value Representation typesafe enumeration
        /// </summary>
        public enum TVR
        {
            Explicit,
            Implicit
        }
        #endregion

        #region Private Data

        /// <summary>
        /// Defaults to uncompressed until the constructor sets it.
        /// </summary>
        private bool isCompressed = false;
        private string displayName;
        private ByteOrder byteOrder;
        private TVR vrType;

        #endregion

        /// <summary>
        ///  Returns the inherent information about a given Transfer syntax UID.
        /// </summary>
        /// <param name="uid">the transfecr syntax UID that we're enquiring about</param>
        /// <param name="name">a user friendly display name</param>
        /// <param name="endian">Indicates the byte ordering of the transfer syntax UID</param>
        /// <param name="compressed">Indicates whether or not the transfer syntax UID belongs to a packaged file</param>
        /// <param name="vr">Indicates whether or not the value representaiton follows suit of packaging header</param>
        public TransferSyntax(string uid, string name,ByteOrder endian, bool compressed, TVR vr)
            :base(uid)
        {
            if (uid == null) throw new ArgumentNullException("uid");
            displayName = name;
            byteOrder= endian;
            isCompressed = compressed;
            vrType = vr;
        }

        /// <summary>
        /// indicates whether or the transfer syntax belongs to a packaged file if true.
        /// </summary>
        /// <value></value>
        public bool Compressed
        {
            get
            {
                return isCompressed;
            }
        }

        /// <summary>
        /// This method hides object.ToString rather than overriding it, so code calling it through
        /// a Uid or object reference gets the UID string, not the display name.
        /// </summary>
        public string ToString()
        {
            return displayName;
           
        }

        /// <summary>
        /// indicates the byte order of the transfer syntax
        /// </summary>
        /// <value></value>
        public ByteOrder Endian
        {
            get
            {
                return byteOrder;
            }
        }

        /// <summary>
        /// indicates whether or not the value representation follows suit of packaging header
        /// </summary>
        /// <value></value>
        public TVR Vr
        {
            get
            {
                return vrType;
            }
        }
    }
}
