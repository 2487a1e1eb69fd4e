/*
 * Checks that StorageSettingsResolver turns a StorageTypeInfo back into a typed settings object.
 * The settings are written to XML with XmlSerializer and stored as the info's Context, with the
 * storage kind cast to a byte as Type. The resolver is expected to pick the settings class by Type
 * and restore every field. A storage kind with no settings class resolves to null.
 */
using System.IO;
using System.Xml.Serialization;
using Meltavex.PACS.Services;
using Meltavex.Storage;
using Xunit;

namespace Meltavex.Tests.Services
{
    public class StorageSettingsResolverTests
    {
        /// <summary>
        /// Serialises with the declared type T, so the XML root element is named for the class the
        /// resolver should read back.
        /// </summary>
        private static string Write<T>(T settings)
        {
            var text = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(text, settings);
            return text.ToString();
        }

        [Fact]
        public void DicomStorageSettingsStoredAsXmlResolveBack()
        {
            var stored = new DicomStorageSettings
            {
                AETitle = "ARCHIVE", Address = "archive.local", Port = 104,
                RetrieveAETitle = "RETRIEVE", RetrievePort = 11112, HasSeparateQueryRetrieveSettings = true
            };
            // The enum is cast to byte because Type holds the raw kind value.
            var type = new StorageTypeInfo { Type = (byte)StorageTypes.Dicom, Context = Write(stored) };

            var resolved = Assert.IsType<DicomStorageSettings>(StorageSettingsResolver.ResolveStorageSettings(type));

            Assert.Equal("ARCHIVE", resolved.AETitle);
            Assert.Equal("archive.local", resolved.Address);
            Assert.Equal(104, resolved.Port);
            Assert.Equal("RETRIEVE", resolved.RetrieveAETitle);
            Assert.Equal(11112, resolved.RetrievePort);
            Assert.True(resolved.HasSeparateQueryRetrieveSettings);
        }

        [Fact]
        public void EachStorageTypeGetsItsOwnSettingsClass()
        {
            var dell = new StorageTypeInfo { Type = (byte)StorageTypes.Dell, Context = Write(new DellStorageSettings { IPAddress = "dell.local", Port = 3000 }) };
            var passThrough = new StorageTypeInfo
            {
                Type = (byte)StorageTypes.DicomPassThrough,
                Context = Write(new DicomPassthroughStorageSettings
                {
                    NovaPACSAddress = "pacs.local", NovaPACSPort = 5000, NovaPACSRemoteAddress = "pacs.remote", NovaPACSRemotePort = 5001,
                    DicomTransferSyntax = "1.2.840.10008.1.2", DicomAETitle = "PT", DicomAddress = "dicom.local", DicomPort = 104
                })
            };

            Assert.Equal("dell.local", Assert.IsType<DellStorageSettings>(StorageSettingsResolver.ResolveStorageSettings(dell)).IPAddress);
            Assert.Equal("PT", Assert.IsType<DicomPassthroughStorageSettings>(StorageSettingsResolver.ResolveStorageSettings(passThrough)).DicomAETitle);
            // No Context is set here, and the test expects null for this kind rather than an
            // exception.
            Assert.Null(StorageSettingsResolver.ResolveStorageSettings(new StorageTypeInfo { Type = (byte)StorageTypes.MeltavexFile }));
        }
    }
}
