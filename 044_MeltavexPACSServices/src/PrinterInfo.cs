/*
 * Carries a print destination's connection settings and capability values as a serializable data
 * contract with no logic of its own. Every property is a DataMember, so all of them travel when
 * the object is serialized.
 */
using System;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class PrinterInfo
    {
        [System.Runtime.Serialization.DataMember]
        public int ID { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string AETitle { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string IPAddress { get; set; }
        /// <summary>
        /// Port is a plain int with no range check, so values outside 0 to 65535 are accepted and
        /// left for the consumer to reject.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int Port { get; set; }
        /// <summary>
        /// These capability values are held as raw byte or short numbers, and nothing in this class
        /// decodes, validates or limits them.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public byte FilmOrientations { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short ImageFormats { get; set; }
        [System.Runtime.Serialization.DataMember]
        public byte PrintPriorities { get; set; }
        [System.Runtime.Serialization.DataMember]
        public byte BorderDensities { get; set; }
        [System.Runtime.Serialization.DataMember]
        public byte SmoothingTypes { get; set; }
        [System.Runtime.Serialization.DataMember]
        public byte MagnificationTypes { get; set; }
        [System.Runtime.Serialization.DataMember]
        public byte MediumTypes { get; set; }
        [System.Runtime.Serialization.DataMember]
        public byte FilmSizes { get; set; }
        /// <summary>
        /// The Supports flags default to false, so a printer built without setting them reports no
        /// support.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool Supports12Bit { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool SupportsImageSize { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool SupportsDecimateCrop { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool SupportsTrim { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool SupportsTrueSize { get; set; }
        /// <summary>
        /// Border widths are nullable, so an unset width stays null, which is distinct from an
        /// explicit 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public double? TopBorderWidth { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double? BottomBorderWidth { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double? LeftBorderWidth { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double? RightBorderWidth { get; set; }
        [System.Runtime.Serialization.DataMember]
        public short FilmDestinations { get; set; }
    }
}
