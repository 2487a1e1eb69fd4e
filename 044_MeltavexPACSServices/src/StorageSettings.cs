/*
 * Defines settings objects for several storage types, each writing and reading its fields as flat
 * child elements through IXmlSerializable, plus a record locating one stored image.
 * StorageSettingsResolver ties them together: it turns a storage type and its Context XML string
 * into the matching settings object by running XmlSerializer, which in turn calls that class's
 * ReadXml. For each class, WriteXml and ReadXml must agree on element names, and the classes that
 * read positionally need the same order too. Where read errors are caught, they are logged at
 * verbose level rather than rethrown.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Meltavex.Instrumentation;


namespace Meltavex.PACS.Services
{
    /// <summary>
    /// Holds two address/port pairs plus a DICOM endpoint (AE title, address, port) and its
    /// transfer syntax, stored as eight child elements.
    /// </summary>
    public class DicomPassthroughStorageSettings : IStorageSettings, IXmlSerializable
    {
        public string NovaPACSAddress { get; set; }
        public ushort NovaPACSPort { get; set; }
        public string NovaPACSRemoteAddress { get; set; }
        public ushort NovaPACSRemotePort { get; set; }

        public string DicomTransferSyntax { get; set; }

        public string DicomAETitle { get; set; }
        public string DicomAddress { get; set; }
        public ushort DicomPort { get; set; }

        /// <summary>
        /// Returning null is what IXmlSerializable expects; the element layout is defined only by
        /// ReadXml and WriteXml.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// Reads the eight elements strictly in the order WriteXml writes them; a reordered or
        /// renamed element makes ReadStartElement throw XmlException, which ends reading, so that
        /// field and every later one keep the values they already had.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // XmlSerializer hands over the reader on the wrapper element; this Read moves onto its
            // first child so ReadStartElement can match it.
            reader.Read();

            try
            {
                reader.ReadStartElement("NovaPACSAddress");
                NovaPACSAddress = reader.ReadString();
                reader.ReadEndElement();
                reader.ReadStartElement("NovaPACSPort");
                // Unlike the two ports below, this uses Parse, so non-numeric or out-of-range text
                // throws FormatException or OverflowException, which the XmlException handler does
                // not catch.
                NovaPACSPort = ushort.Parse(reader.ReadString());
                reader.ReadEndElement();

                reader.ReadStartElement("NovaPACSRemoteAddress");
                NovaPACSRemoteAddress = reader.ReadString();
                reader.ReadEndElement();
                reader.ReadStartElement("NovaPACSRemotePort");
                ushort val = 0;
                // TryParse leaves val at 0 when the text is not a number from 0 to 65535, so
                // "70000" or empty text gives port 0 without an error.
                ushort.TryParse(reader.ReadString(), out val);
                NovaPACSRemotePort = val;
                reader.ReadEndElement();

                reader.ReadStartElement("DicomTransferSyntax");
                DicomTransferSyntax = reader.ReadString();
                reader.ReadEndElement();

                reader.ReadStartElement("DicomAETitle");
                DicomAETitle = reader.ReadString();
                reader.ReadEndElement();
                reader.ReadStartElement("DicomAddress");
                DicomAddress = reader.ReadString();
                reader.ReadEndElement();
                reader.ReadStartElement("DicomPort");
                val = 0;
                ushort.TryParse(reader.ReadString(), out val);
                DicomPort = val;
                reader.ReadEndElement();
            }
            catch (System.Xml.XmlException e)
            {
                // Only logged; the object is returned partly filled instead of failing the whole
                // deserialization.
                Logging.Default.Verbose("Some fields may not have de-serialied.  Probably due to changes to xml.", e);
            }
        }
        /// <summary>
        /// Writes the fields as children of the wrapper element XmlSerializer has already opened.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("NovaPACSAddress");
            writer.WriteString(NovaPACSAddress);
            writer.WriteEndElement();
            writer.WriteStartElement("NovaPACSPort");
            writer.WriteString(NovaPACSPort.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("NovaPACSRemoteAddress");
            writer.WriteString(NovaPACSRemoteAddress);
            writer.WriteEndElement();
            writer.WriteStartElement("NovaPACSRemotePort");
            writer.WriteString(NovaPACSRemotePort.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("DicomTransferSyntax");
            writer.WriteString(DicomTransferSyntax);
            writer.WriteEndElement();

            writer.WriteStartElement("DicomAETitle");
            writer.WriteString(DicomAETitle);
            writer.WriteEndElement();
            writer.WriteStartElement("DicomAddress");
            writer.WriteString(DicomAddress);
            writer.WriteEndElement();
            writer.WriteStartElement("DicomPort");
            writer.WriteString(DicomPort.ToString());
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Settings for a storage reached by IP address and port, stored as two child elements.
    /// </summary>
    [Serializable]
    public class DellStorageSettings : IStorageSettings, IXmlSerializable
    {
        public string IPAddress { get; set; }
        public ushort Port { get; set; }

        #region IXmlSerializable Members
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// Reads IPAddress then Port in fixed order with no exception handling, so a missing
        /// element or non-numeric port makes XmlSerializer.Deserialize fail.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.Read();

            reader.ReadStartElement("IPAddress");
            IPAddress = reader.ReadString();
            reader.ReadEndElement();
            reader.ReadStartElement("Port");
            Port = ushort.Parse(reader.ReadString());
            reader.ReadEndElement();
        }
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("IPAddress");
            writer.WriteString(IPAddress);
            writer.WriteEndElement();
            writer.WriteStartElement("Port");
            writer.WriteString(Port.ToString());
            writer.WriteEndElement();
        }
        #endregion
    }

    /// <summary>
    /// Settings for a DICOM storage: the storage endpoint, a separate retrieve endpoint with a flag
    /// saying whether to use it, the transfer syntax and whether commit is supported.
    /// </summary>
    [Serializable]
    public class DicomStorageSettings : IStorageSettings, IXmlSerializable
    {
        public string AETitle { get; set; }
        public string Address { get; set; }
        public ushort Port { get; set; }

        public string DicomTransferSyntax { get; set; }

        public string RetrieveAETitle { get; set; }
        public string RetrieveAddress { get; set; }
        public ushort RetrievePort { get; set; }

        public bool HasSeparateQueryRetrieveSettings { get; set; }

        
        public bool SupportsCommit { get; set; }


        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// Unlike the positional readers, this walks every node to the end of the input and
        /// dispatches on element name, so elements may come in any order, unknown ones are skipped
        /// and missing ones leave their property at its default.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
             reader.Read();

            try
            {

                // Each branch below advances the reader at least one node, which is what lets the
                // loop reach EOF.
                while (!reader.EOF)
                {
                    string name = reader.Name;
                    // An element with no content, such as <AETitle />, is stepped over, leaving
                    // its property untouched.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                        continue;
                    }

                    switch (name)
                    {
                           
                        case "AETitle":
                            reader.ReadStartElement("AETitle");
                            AETitle = reader.ReadString();
                            reader.ReadEndElement();
                            break;
                        case "Address":
                            reader.ReadStartElement("Address");
                            Address = reader.ReadString();
                            reader.ReadEndElement();
                            break;
                        case "Port":
                            reader.ReadStartElement("Port");
                            Port = ushort.Parse(reader.ReadString());
                            reader.ReadEndElement();
                            break;
                        case "DicomTransferSyntax":
                            reader.ReadStartElement("DicomTransferSyntax");
                            DicomTransferSyntax = reader.ReadString();
                            reader.ReadEndElement();
                            break;
                        case "RetrieveAETitle":
                            reader.ReadStartElement("RetrieveAETitle");
                            RetrieveAETitle = reader.ReadString();
                            reader.ReadEndElement();
                            break;
                        case "RetrieveAddress":
                            reader.ReadStartElement("RetrieveAddress");
                            RetrieveAddress = reader.ReadString();
                            reader.ReadEndElement();
                            break;
                        case "RetrievePort":
                            reader.ReadStartElement("RetrievePort");
                            RetrievePort = ushort.Parse(reader.ReadString());
                            reader.ReadEndElement();
                            break;
                        // The XML element is UseRetrieveSettings but fills
                        // HasSeparateQueryRetrieveSettings; WriteXml uses the same element name,
                        // so both sides must change together.
                        case "UseRetrieveSettings":
                            reader.ReadStartElement("UseRetrieveSettings");
                            // bool.Parse accepts "True" and "False" as written by bool.ToString,
                            // ignoring case; other text throws FormatException, which the
                            // XmlException handler does not catch.
                            HasSeparateQueryRetrieveSettings = bool.Parse(reader.ReadString());
                            reader.ReadEndElement();
                            break;
                        case "SupportsCommit":
                            reader.ReadStartElement("SupportsCommit");
                            SupportsCommit = bool.Parse(reader.ReadString());
                            reader.ReadEndElement();
                            break;
                        // Text, whitespace, the wrapper's end tag and unrecognised elements land
                        // here; Read steps to the next node, so the children of an unknown element
                        // are then visited one by one.
                        default:
                            reader.Read();
                            break;
                    } 
                }
            }
            catch (System.Xml.XmlException e)
            {
                // Ends the loop early; properties read before the error keep their values.
                Logging.Default.Verbose("Some fields may not have de-serialied.  Probably due to changes to xml.", e);
            }
        }


        /// <summary>
        /// Writes all nine elements every time; the order here is not required by ReadXml, which
        /// matches by name.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("AETitle");
            writer.WriteString(AETitle);
            writer.WriteEndElement();
            writer.WriteStartElement("Address");
            writer.WriteString(Address);
            writer.WriteEndElement();
            writer.WriteStartElement("Port");
            writer.WriteString(Port.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("DicomTransferSyntax");
            writer.WriteString(DicomTransferSyntax);
            writer.WriteEndElement();

            writer.WriteStartElement("RetrieveAETitle");
            writer.WriteString(RetrieveAETitle);
            writer.WriteEndElement();
            writer.WriteStartElement("RetrieveAddress");
            writer.WriteString(RetrieveAddress);
            writer.WriteEndElement();
            writer.WriteStartElement("RetrievePort");
            writer.WriteString(RetrievePort.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("UseRetrieveSettings");
            writer.WriteString(HasSeparateQueryRetrieveSettings.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("SupportsCommit");
            writer.WriteString(SupportsCommit.ToString());
            writer.WriteEndElement();
        }
        #endregion
    }

    /// <summary>
    /// Describes one stored image: its patient, study, series and instance identifiers, where its
    /// data is held (DataReference and StorageID) and two compression values.
    /// </summary>
    [Serializable]
    public class StorageDataInfo
    {
        public string SiteCode { get; set; }
        public string PatientID { get; set; }
        public long DataSetId { get; set; }
        public string StudyUID { get; set; }
        public string PatientGroup { get; set; }
        public string SeriesModality { get; set; }
        public string SeriesUID { get; set; }
        public int ImageInstanceNumber { get; set; }
        public string InstanceUID { get; set; }
        public string DataReference { get; set; }
        public byte? StorageID { get; set; }
        public TimeSpan CompressionDelay { get; set; }
        public int CompressionRatio { get; set; }

        public StorageDataInfo Clone()
        {
            return new StorageDataInfo
            {
                PatientID = this.PatientID,
                StudyUID = this.StudyUID,
                PatientGroup = this.PatientGroup,
                SeriesModality = this.SeriesModality,
                SeriesUID = this.SeriesUID,
                ImageInstanceNumber = this.ImageInstanceNumber,
                InstanceUID = this.InstanceUID,
                DataReference = this.DataReference,
                StorageID = this.StorageID
            };
        }

        /// <summary>
        /// Location, record ID and storage ID come from storageInfo; the image number and every
        /// patient, study, series and instance identifier come from datasetIdentifier. SiteCode and
        /// the compression values, supplied by neither, stay at their defaults.
        /// </summary>
        public static StorageDataInfo ConvertFrom(DatasetsSeriesStorageInfo storageInfo, DicomDatasetIdentifier datasetIdentifier)
        {
            return new StorageDataInfo
            {
                DataReference = storageInfo.Location,
                DataSetId = storageInfo.ID,
                ImageInstanceNumber = datasetIdentifier.ImageNum,
                InstanceUID = datasetIdentifier.InstanceUID,
                PatientGroup = datasetIdentifier.PatientGroup,
                PatientID = datasetIdentifier.PatientID,
                SeriesModality = datasetIdentifier.SeriesModality,
                SeriesUID = datasetIdentifier.SeriesUID,
                StudyUID = datasetIdentifier.StudyUID,
                StorageID = storageInfo.StorageID
            };
        }
    }

    /// <summary>
    /// Settings for the high-speed storage type: local and remote address/port pairs and a flag
    /// saying whether data can be retrieved from it.
    /// </summary>
    [Serializable]
    public class MeltavexHighSpeedStorageSettings : IStorageSettings, IXmlSerializable
    {
        public string Address { get; set; }
        public ushort Port { get; set; }

        public string RemoteAddress { get; set; }
        public ushort RemotePort { get; set; }

        //is it possible to retrieve from this storage address
        public bool CanRetrieve { get; set; }


        #region IXmlSerializable Members

        public MeltavexHighSpeedStorageSettings()
        {
        }
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// Reads the five fields in the fixed order WriteXml writes them, each through ReadElement,
        /// so a missing or bad field becomes its type's default instead of ending deserialization.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.Read();
            // The identity lambda keeps strings as read; numeric and bool fields pass a parser so
            // ReadElement can catch and log failures per field.
            Address = ReadElement<String>("Address", reader, (x) => x);
            Port = ReadElement<ushort>("Port", reader, (x) => ushort.Parse(x));
            RemoteAddress = ReadElement<String>("RemoteAddress", reader, (x) => x);
            RemotePort = ReadElement<ushort>("RemotePort", reader, (x) => ushort.Parse(x));
            CanRetrieve = ReadElement<bool>("CanRetrieve", reader, (x) => bool.Parse(x));
        }

        /// <summary>
        /// Reads &lt;name&gt;text&lt;/name&gt; at the reader's current position and converts the
        /// text with parse. Any exception, from a wrong element name to a parse failure, is logged
        /// with the field name and default(T) is returned: null for strings, 0 for ports, false for
        /// CanRetrieve.
        /// </summary>
        private T ReadElement<T>(String name, XmlReader reader, System.Func<string, T> parse)
        {
            T parsedValue = default(T);
            try{
                reader.ReadStartElement(name);
                parsedValue = parse(reader.ReadString());
                reader.ReadEndElement();
            }
            catch(Exception e){
                Logging.Default.Verbose(
                    String.Format("Field missing or error parsing value. Field name: {0}", name), e);
            }
            // Reached on success and failure alike; after a failure parsedValue is still
            // default(T).
            return parsedValue;
        }

        /// <summary>
        /// Element names and order must match ReadXml, which reads them positionally.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Address");
            writer.WriteString(Address);
            writer.WriteEndElement();
            writer.WriteStartElement("Port");
            writer.WriteString(Port.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("RemoteAddress");
            writer.WriteString(RemoteAddress);
            writer.WriteEndElement();
            writer.WriteStartElement("RemotePort");
            writer.WriteString(RemotePort.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("CanRetrieve");
            writer.WriteString(CanRetrieve.ToString());
            writer.WriteEndElement();
        }
        #endregion
    }

    /// <summary>
    /// Settings class for the object-store type; it has no fields, so its XML form carries nothing.
    /// </summary>
    public class NovaObjectStorageSettings : Meltavex.PACS.Services.IStorageSettings, System.Xml.Serialization.IXmlSerializable
    {
        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Consumes nothing from the reader, as there is no state to fill.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
        }

        #endregion
    }

    /// <summary>
    /// Maps a stored storage type descriptor to the settings object its Context string describes.
    /// </summary>
    public static class StorageSettingsResolver
    {
        /// <summary>
        /// Casts type.Type to StorageTypes and deserializes type.Context as XML into that type's
        /// settings class, which runs its ReadXml. For example, a Dicom type whose Context holds
        /// AETitle, Address and Port elements under a wrapper yields a DicomStorageSettings with
        /// those values. The file type and any unlisted value return null, so callers must handle
        /// null. A null Context makes the StringReader constructor throw ArgumentNullException.
        /// </summary>
        public static IStorageSettings ResolveStorageSettings(Meltavex.Storage.StorageTypeInfo type)
        {
            switch ((Meltavex.Storage.StorageTypes)type.Type)
            {
                // This storage type has no settings, so its Context is not parsed.
                case Meltavex.Storage.StorageTypes.MeltavexFile: //none
                    return null;
                case Meltavex.Storage.StorageTypes.Dell:
                    {
                        // A new XmlSerializer is built on each call; the result is cast to the
                        // concrete type and returned as IStorageSettings.
                        XmlSerializer serializer = new XmlSerializer(typeof(Meltavex.PACS.Services.DellStorageSettings));
                        return ((Meltavex.PACS.Services.DellStorageSettings)serializer.Deserialize(
                            new StringReader(type.Context)));
                    }
                case Meltavex.Storage.StorageTypes.Dicom:
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Meltavex.PACS.Services.DicomStorageSettings));
                        return ((Meltavex.PACS.Services.DicomStorageSettings)serializer.Deserialize(
                            new StringReader(type.Context)));
                    }
                case Meltavex.Storage.StorageTypes.MeltavexHighSpeed:
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Meltavex.PACS.Services.MeltavexHighSpeedStorageSettings));
                        return ((Meltavex.PACS.Services.MeltavexHighSpeedStorageSettings)serializer.Deserialize(
                            new StringReader(type.Context)));
                    }
                case Meltavex.Storage.StorageTypes.DicomPassThrough:
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Meltavex.PACS.Services.DicomPassthroughStorageSettings));
                        return ((Meltavex.PACS.Services.DicomPassthroughStorageSettings)serializer.Deserialize(
                            new StringReader(type.Context)));
                    }
                // ObjectStore maps to NovaObjectStorageSettings. That class holds no fields, so
                // whatever is in Context is dropped.
                case Meltavex.Storage.StorageTypes.ObjectStore:
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Meltavex.PACS.Services.NovaObjectStorageSettings));
                        return ((Meltavex.PACS.Services.NovaObjectStorageSettings)serializer.Deserialize(
                            new StringReader(type.Context)));
                    }
                // Any other numeric value, including ones with no StorageTypes member, ends here.
                default:
                    return null;
            }
        }
    }
}
