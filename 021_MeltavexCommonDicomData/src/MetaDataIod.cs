/*
 * Holds a DICOM file meta information header: a 128-byte preamble stream kept beside the element
 * list it inherits, plus typed properties that read and write group 0002 elements such as the
 * transfer syntax, the SOP class and instance UIDs and the implementation identifiers. Most
 * setters write their element and then call fix, which makes sure a group-length element exists,
 * sorts the list and recomputes that length in Explicit VR Little Endian, so the stored length
 * keeps matching the other elements. Getters return null, or an empty string for text, when an
 * element is absent. Close releases the preamble and then disposes the base object.
 */
using System;
using System.IO;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData
{
    public sealed class MetaDataIod : IODLegacy
    {
        /// <summary>
        /// The preamble lives outside the element list, so fix never counts it in the group length.
        /// </summary>
        private MemoryStream preamble;

        public MetaDataIod()
        {
            // A zeroed 128-byte buffer; the MemoryStream(buffer, index, count) form wraps it as a
            // fixed-size stream, which keeps it at the 128 bytes that the Preamble setter also
            // demands.
            byte[] preambleBytes = new byte[128];
            preamble = new MemoryStream(preambleBytes,0,128);
            preamble.SetLength(128);

            // Version bytes {0x00, 0x01}. This setter does not call fix, so it runs before the Tsn
            // assignment, whose fix then counts the version element in the group length.
            byte[] version = new byte[2];
            version[1] = 1;
            FileMetaInformationVersion = new MemoryStream(version);
            Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            fix();
        }


        public MetaDataIod(AbstractSyntax asn, TransferSyntax tsn, Uid instance, Uid implmentor)
        {
            Tsn = tsn;
            ImplementationClassUid = implmentor;
            MediaStorageSopClassUid = asn;
            MediaStorageSopInstanceUid = instance;

            byte[] preambleBytes = new byte[128];
            preamble = new MemoryStream(preambleBytes, 0, 128);
            preamble.SetLength(128);

            // The version element is added after the UID setters have each run fix, and its own
            // setter does not recompute the length, so the closing fix call is what brings it into
            // the group length.
            byte[] version = new byte[2];
            version[1] = 1;
            FileMetaInformationVersion = new MemoryStream(version);
            fix();
        }

        /// <summary>
        /// Instanitates a metadaata iod based on a given element list
        /// </summary>
        /// <param name="iod"></param>
        public MetaDataIod(ElementList iod):base(iod)
        {
            if (iod == null) throw new ArgumentNullException("iod");
            byte[] preambleBytes = new byte[128];
            preamble = new MemoryStream(preambleBytes, 0, 128);
            preamble.SetLength(128);

            // A list that already carries a group-length element keeps its stored value as read;
            // only a list without one gets the element added and computed.
            if(!iod.Exists(VrDictionary.Tags.MetaHeaderGroupLength))
                fix();
        }

        public TransferSyntax Tsn
        {
            get { return WellKnownTSNs.Get(GetString(VrDictionary.Tags.TransferSyntaxUid)); }            
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.TransferSyntaxUid, VR.UI, value);
                fix();
            }
        }

        public MemoryStream Preamble
        {
            get
            {
                return preamble;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (value.Length != 128) throw new ApplicationException("Invalid Preamble Stream. Must be 128 bytes");
                preamble = value;
                fix();
            }
        }

        public MemoryStream  FileMetaInformationVersion
        {
            get
            {
                // Returns null both when the element is absent and when its first value is not a
                // MemoryStream, because of the as cast.
                if (!elist.Exists(VrDictionary.Tags.FileMetaInformationVersion)) return null;
                return elist.Get(VrDictionary.Tags.FileMetaInformationVersion).GetValue(0) as MemoryStream;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (value.Length != 2) throw new ApplicationException("Invalid Version Stream. Must be 2 bytes");
                // Reuses an existing element by overwriting value 0 when it holds at least one
                // value, or appending otherwise; with no element it adds a new OB one. The group
                // length is not refreshed here, only by the next setter that calls fix.
                if (elist.Exists(VrDictionary.Tags.FileMetaInformationVersion))
                {
                    Element e = elist.Get(VrDictionary.Tags.FileMetaInformationVersion);
                    if (e.VM > 0) e.SetValue(0, value);
                    else e.Add(value);
                }
                else
                elist.Add(new Element(VrDictionary.Tags.FileMetaInformationVersion,VR.OB,value));
            }
        }

        public AbstractSyntax MediaStorageSopClassUid
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.MediaStorageSopClassUid)) return null;
                return WellKnownASNs.GetOrCreatePrivateASN(GetString(VrDictionary.Tags.MediaStorageSopClassUid));

            }
            set
            {
                if (value == null) throw new ArgumentNullException("MediaStorageSopClassUid");
                SetString(VrDictionary.Tags.MediaStorageSopClassUid, VR.UI, value);
                fix();
            }
        }

        public Uid MediaStorageSopInstanceUid
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.MediaStorageSopInstanceUid)) return null;
                return new Uid(GetString(VrDictionary.Tags.MediaStorageSopInstanceUid));

            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.MediaStorageSopInstanceUid, VR.UI, value.ToString());
                fix();
            }
        }

        public Uid ImplementationClassUid
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ImplementationClassUid)) return null;
                return new Uid(GetString(VrDictionary.Tags.ImplementationClassUid));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ImplementationClassUid, VR.UI, value.ToString());
                fix();
            }
        }

        public string ImplementationVersionName
        {
            get {
                // An absent element reads as an empty string, not null as with the UID properties.
                if (!elist.Exists(VrDictionary.Tags.ImplementationVersionName)) return "";
                return GetString(VrDictionary.Tags.ImplementationVersionName);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ImplementationVersionName, VR.SH, value.ToString());
                fix();
            }
        }
  
        public string SourceApplicationEntityTitle
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.SourceApplicationEntityTitle)) return "";                
                string text =  GetString(VrDictionary.Tags.SourceApplicationEntityTitle);

                // Strips every trailing NUL, e.g. "STORE\0\0" becomes "STORE"; a value made only
                // of NULs becomes empty.
                while (text.Length > 0 && text[text.Length - 1] == '\0')
                {
                    text = text.Remove(text.Length - 1);
                }

                return text;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                   SetString(VrDictionary.Tags.SourceApplicationEntityTitle, VR.AE, value.ToString());                
                fix();
            }
        }

        public Uid PrivateInformationCreatorUid
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PrivateInformationCreatorUid)) return null;
                return new Uid(GetString(VrDictionary.Tags.PrivateInformationCreatorUid));
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.PrivateInformationCreatorUid, VR.UI, value.ToString());
                fix();
            }
        }

        public Stream PrivateInformation
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PrivateInformation)) return null;
                return elist.Get(VrDictionary.Tags.PrivateInformation).GetValue(0) as Stream;
            }
            set
            {
                // Creates an empty OB element first, so SetValue(0, value) always has an element
                // to write into.
                if (!elist.Exists(VrDictionary.Tags.PrivateInformation))
                   elist.Add(new Element(VrDictionary.Tags.PrivateInformation,VR.OB));

                elist.Get(VrDictionary.Tags.PrivateInformation).SetValue(0,value);                
                fix();
            }
        }
      


        public int GroupLength
        {
            get
            {
                // Returns 0 when no group-length element exists; otherwise unboxes the stored uint
                // and casts it to int.
                if (!elist.Exists(VrDictionary.Tags.MetaHeaderGroupLength)) return 0;
                return (int)((uint)elist.Get(VrDictionary.Tags.MetaHeaderGroupLength).GetValue(0));
            }
        }

        private void fix()
        {
            // A zero placeholder makes sure the element exists before sorting and before the final
            // SetValue.
            if (!elist.Exists(VrDictionary.Tags.MetaHeaderGroupLength))
            {
                elist.Add(new Element(VrDictionary.Tags.MetaHeaderGroupLength,VR.UL, 0x00000000));
            }
            // Sorting puts the group-length tag, the lowest in group 0002, at the front, so the
            // range below starts right after it.
            elist.Sort();
            // Sums the encoded sizes of the elements from tag 0x00020001 upward, always as
            // Explicit VR Little Endian whatever Tsn holds, since that is the encoding DICOM
            // prescribes for the file meta group.
            uint u = StreamWriter.CalculateGroupLength(elist.GetRange(0x00020001,uint.MaxValue),WellKnownTSNs.ExplicitVrLittleEndian,false,true,characterSet);                    
            elist.Get(VrDictionary.Tags.MetaHeaderGroupLength).SetValue(0,u);
        }

        /// <summary>
        ///  Closes any open objects;
        /// </summary>
        public void Close()
        {
            // The preamble is closed before the base object is disposed, so Preamble must not be
            // read after Close.
            Preamble.Close();
            base.Dispose();
        }
        /// <summary>
        /// One CharacterSet shared by every instance and used only for the group-length
        /// calculation.
        /// </summary>
        private static CharacterSet characterSet = new CharacterSet();   
    }
}
