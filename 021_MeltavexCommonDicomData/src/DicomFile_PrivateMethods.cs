/*
 * Loads and saves a DicomFile's contents. Open calls FreeMembers and then Deserialize, which reads
 * the meta header and then the data set. The meta header is read first because its transfer syntax
 * decides how the data set is decoded. The data set is decoded by DeserializeDataSet, and VRToggle
 * can flip its VR mode. FixupForSecondaryCapture rewrites the data set in place before the
 * SaveAsSecondaryCapture overloads save it.
 */
namespace Meltavex.Common.DicomData {
    using System;
    using System.IO;
    using System.Reflection;
    using Meltavex.Common.DicomData.Iod;

    public sealed partial class DicomFile {
        #region Deserialization

        /// <summary>
        /// Releases the meta header, the data set (only when DatasetOwned) and the file stream, in
        /// that order, before a new read or on Close.
        /// </summary>
        private void FreeMembers() {
            if (MetaData != null) {
                MetaData.Close();
                MetaData = null;
            }

            if (DataSet != null && DatasetOwned) {
                DataSet.Dispose();
            }

            if (FileStream != null) {
                FileStream.Close();
                FileStream = null;
            }
        }

        /// <summary>
        /// Fixes the stream threshold at 65536 for file opens; Open(Stream) instead passes
        /// int.MaxValue to the overload below.
        /// </summary>
        private void Deserialize(Stream s, bool useDeferredStreams, IVrDictionary privateDictionary, bool evenByteSizeEnforcement) {
            Deserialize(
                s,
                useDeferredStreams,
                65536,
                privateDictionary,
                evenByteSizeEnforcement);
        }
        
        private void Deserialize(Stream biStream, bool useDeferredStreams, int streamThreshold, IVrDictionary privateDictionary, bool evenByteSizeEnforcement) {
            DeserializePreamble (biStream, useDeferredStreams, streamThreshold, privateDictionary, evenByteSizeEnforcement);
            DeserializeDataSet (biStream, useDeferredStreams, streamThreshold, privateDictionary, evenByteSizeEnforcement);
        }

        private void DeserializePreamble(Stream biStream, bool useDeferredStreams, int streamThreshold, IVrDictionary privateDictionary, bool evenByteSizeEnforcement) {
            MemoryStream ms = null;
            string dicmString = string.Empty;
            BinaryReader reader = new BinaryReader (biStream, System.Text.Encoding.ASCII);
            // A file with a meta header needs 128 preamble bytes plus the 4-byte "DICM" marker,
            // 132 in all; shorter streams go straight to the no-preamble path.
            if (reader.BaseStream.Length >= 132) {
                // The buffer is made publicly visible so GetBuffer can later hand the 128 bytes to
                // MetaData.Preamble.
                ms = new MemoryStream (reader.ReadBytes (128), 0, 128, true, true);
                dicmString = new string (reader.ReadChars (4));
            }
            if (dicmString == "DICM") {
                long offset = biStream.Position;
                TransferSyntax inputTransferSyntax = WellKnownTSNs.ExplicitVrLittleEndian;

                Exception explicitException = null;
                
                // Tries explicit VR little endian first, then implicit VR little endian; if both
                // fail, the exception from the explicit attempt is thrown.
                for (int i = 0; i < 2; ++i) {
                    // Stays true on success, which ends the loop after the first attempt that
                    // parses.
                    bool m_breakOut = true;

                    try {
                        StreamReader streamReader = new StreamReader (biStream, inputTransferSyntax) {
                            PrivateDictionary = privateDictionary,
                            StreamThreshold = streamThreshold,
                            UseDeferredStream = useDeferredStreams,
                            EnforceEvenByteSizeElement = evenByteSizeEnforcement,
                        };

                        uint groupTag = 0;
                        uint elementTag = 0;
                        string vr = "";

                        streamReader.GetPreface (ref groupTag, ref elementTag, ref vr, null);
                        Element groupLengthElement = streamReader.MakeElement (groupTag, elementTag, StreamReader.MakeVR (vr), 0, s_characterSet);

                        // The first meta element must be the meta header group length, whose value
                        // is the byte count of the rest of the meta group.
                        if (groupLengthElement.Tag != VrDictionary.Tags.MetaHeaderGroupLength) {
                            throw new ApplicationException ("Missing Meta header group length");
                        }

                        uint groupLength = (uint)groupLengthElement.GetValue(0);

                        // Rejects a length the stream cannot hold; for example, 200 with only 150
                        // bytes left throws before any buffer is allocated.
                        if (groupLength > biStream.Length - biStream.Position) {
                            throw new ApplicationException ("Meta header group length exceeds the remaining stream size");
                        }

                        // To avoid StreamReader object trying to allocate objects larger than the
                        // maximum memory stream size build in a stream big enough to hold the entire
                        // meta data.
                        Byte[] metaHeaderData = new Byte[groupLength];
                        biStream.Read(metaHeaderData, 0, (int)groupLength);

                        streamReader = new StreamReader(
                            new MemoryStream(metaHeaderData, 0, (int)groupLength),
                            inputTransferSyntax) {
                                PrivateDictionary = privateDictionary,
                                UseDeferredStream = useDeferredStreams,
                            };

                        // Parsing only the copied buffer keeps the reader inside the meta group,
                        // so the stream is left at the start of the data set.
                        MetaData = new MetaDataIod (streamReader.Deserialize(0, uint.MaxValue));
                        MetaData.Preamble = new MemoryStream (ms.GetBuffer());
                        ms.Dispose();
                        ms = null;
                        MetaData.BaseElementList.Sort();

                    } catch (Exception e) {
                        switch (i) {
                            case 0:
                                explicitException = e;
                                // Rewinds to just after "DICM" so the implicit attempt re-reads
                                // the group length element.
                                biStream.Position = offset;
                                inputTransferSyntax = WellKnownTSNs.ImplicitVrLittleEndian;
                                break;
                            case 1:
                                throw explicitException;
                        }
                        m_breakOut = false;
                    }
                    if (m_breakOut) {
                        break;
                    }
                }
            } else {
                if (ms != null) {
                    ms.Dispose();
                    ms = null;
                }
                // With no preamble, the data set is read from byte 0 with a default meta header
                // set to implicit VR little endian.
                biStream.Seek (0, SeekOrigin.Begin);
                MetaData = new MetaDataIod();
                MetaData.Tsn = WellKnownTSNs.ImplicitVrLittleEndian;
            }
        }

        private void DeserializeDataSet(Stream biStream, bool useDeferredStreams, int streamThreshold, IVrDictionary privateDictionary, bool evenByteSizeEnforcement) {
            StreamReader streamReader = null;
            TransferSyntax transferSyntax = MetaData.Tsn;

            // If VRToggle is on, determine the explicit or implicit request
            if (VRToggle) {
                // VRToggle keeps the syntax's UID, endianness and compression but swaps explicit
                // and implicit VR, adding " RVR" to its name; FromFile and FromStream set it to
                // retry a failed read.
                if (MetaData.Tsn.Vr == TransferSyntax.TVR.Explicit) {
                    transferSyntax = new TransferSyntax((string)(Uid)MetaData.Tsn, MetaData.Tsn.ToString() + " RVR", MetaData.Tsn.Endian, MetaData.Tsn.Compressed, TransferSyntax.TVR.Implicit);
                } else {
                    transferSyntax = new TransferSyntax((string)(Uid)MetaData.Tsn, MetaData.Tsn.ToString() + " RVR", MetaData.Tsn.Endian, MetaData.Tsn.Compressed, TransferSyntax.TVR.Explicit);
                }
            }

            // The deflated syntax is read through a DeflateStream opened with leaveOpen true, so
            // disposing the reader's stream does not close the file.
            if (MetaData.Tsn == WellKnownTSNs.DeflatedExplicitVRLittleEndian) {
                streamReader = new StreamReader(new System.IO.Compression.DeflateStream(FileStream, System.IO.Compression.CompressionMode.Decompress, true), transferSyntax);
            } else
                streamReader = new StreamReader(biStream, transferSyntax);
            streamReader.StreamThreshold = streamThreshold;
            streamReader.UseDeferredStream = useDeferredStreams;
            streamReader.EnforceEvenByteSizeElement = EnforceEvenByteSize;
            streamReader.PrivateDictionary = privateDictionary;

            // Reads only the tags from DataSetStartTag to DataSetEndTag, which default to 0 and
            // uint.MaxValue; the DataSet setter then sorts the list.
            DataSet = streamReader.Deserialize(DataSetStartTag, DataSetEndTag);
        }
        #endregion // Deserialization

        #region Serialization
        private void FixupForSecondaryCapture(ElementList el) {
            GeneralSeriesModuleIOD gsmi = new GeneralSeriesModuleIOD(el);
            // Each module wrapper over el is marked not owned before it is disposed at the end of
            // the method.
            gsmi.Owned = false;
            gsmi.Modality = "SC";

            GeneralImageModuleIOD gimi = new GeneralImageModuleIOD(el);
            ImageTypeIOD imageType = gimi.ImageType;
            gimi.Owned = false;
            imageType.Owned = false;

            imageType.PixelDataCharacteristic = PixelDataCharacteristics.DERIVED;
            imageType.PatientExaminationCharacteristic = PatientExaminationCharacteristics.SECONDARY;

            SOPCommonModuleIOD sopcm = new SOPCommonModuleIOD(el);
            SourceImageSequenceIOD sis = gimi.SourceImageSequence;
            sopcm.Owned = false;
            sis.Owned = false;

            if (sopcm.SOPClassUID != null) {
                sis.ReferencedSOPClassUID = sopcm.SOPClassUID;
            }

            if (sopcm.SOPInstanceUID != null) {
                sis.ReferencedSOPInstanceUID = sopcm.SOPInstanceUID;
            }

            sopcm.SOPInstanceUID = DicomData.GenerateUid();
            gsmi.Dispose();
            gimi.Dispose();
            imageType.Dispose();
            sopcm.Dispose();
            sis.Dispose();
        }
        #endregion // Serialization
    }
}
