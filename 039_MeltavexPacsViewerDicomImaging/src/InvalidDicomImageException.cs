/*
 * Reports a DICOM image problem as an element number plus a description of the offense, and keeps
 * both values across serialization and when the exception is wrapped.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    [Serializable]
    public class InvalidDicomImageException : ApplicationException, ISerializable
    {
        public InvalidDicomImageException(string msg, Exception inner)
            : base(msg, inner)
        {
            // When the inner exception is also of this type, its element and offense are carried
            // up so the wrapper reports the same details; otherwise they stay at 0 and null.
            var inv = inner as InvalidDicomImageException;
            if (inv != null)
            {
                m_offendingElement = inv.OffendingElement;
                m_offense = inv.Offense;
            }
        }

        public InvalidDicomImageException(uint offendingElement, string offense)
            : this(offendingElement, offense, null)
        {
        }

        public InvalidDicomImageException(uint offendingElement, string offense, Exception inner)
            : base(string.Format("Offending element: {0}; Offense: {1}", offendingElement, offense), inner)
        {
            m_offendingElement = offendingElement;
            m_offense = offense;
        }

        /// <summary>
        /// Reads the same keys that GetObjectData writes, so the names must match in both places
        /// for a round trip to restore the values.
        /// </summary>
        protected InvalidDicomImageException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            m_offendingElement = info.GetUInt32("OffendingElement");
            m_offense = info.GetString("Offense");
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("OffendingElement", m_offendingElement);
            info.AddValue("Offense", m_offense);
        }

        public string Offense
        {
            get { return m_offense; }
        }

        public uint OffendingElement
        {
            get { return m_offendingElement; }
        }

        private uint m_offendingElement;
        private string m_offense;
    }
}
