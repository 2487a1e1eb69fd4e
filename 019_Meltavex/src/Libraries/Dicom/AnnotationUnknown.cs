/*
 * Keeps an annotation of a type this library cannot interpret, so it survives a load and save
 * round trip. FromStream deserializes the XML under whatever root element name the stream uses and
 * keeps the raw bytes. Serialize writes the type and those bytes back. The object is always valid,
 * saves as a single point at the origin and cannot be cloned.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;
// ReSharper disable InconsistentNaming

namespace Meltavex.Libraries.Dicom
{
    public class AnnotationUnknown : AnnotationNonGraphic
    {
        #region Private Fields
        private byte[] mRawData;
        private AnnotationType mType;
        #endregion
        #region Overrides

        public override bool IsValid()
        {
            return true;
        }

        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            annotationStore.StorePointGraphic(new PointF(0,0));
        }

        #endregion

        #region Protected Functions

        internal static AnnotationUnknown FromStream(Stream s, AnnotationType type, byte[] rawData)
        {
            AnnotationUnknown annotation = null;
            
            // Get the root element name
            long position = s.Position;
            // The reader only looks up the root element name, and the stream position is restored
            // afterwards so the serializer starts at the same place. Closing a reader created with
            // default settings leaves the stream open.
            XmlReader reader = XmlReader.Create(s);
            reader.MoveToContent();
            String rootElementName = reader.Name;
            reader.Close();
            s.Position = position;
            
            // Set the root element name
            XmlRootAttribute root = new XmlRootAttribute();
            root.ElementName = rootElementName;

            // Using the found name as the root lets XML under any element name load as this type.
            XmlSerializer serializer = new XmlSerializer(typeof(AnnotationUnknown), root);

            annotation = (AnnotationUnknown) serializer.Deserialize(s);

            if (rawData != null)
            {
                // Fill in from rawData
                annotation.mRawData = rawData;
            }
            else
            {
                // Copy stream to a byte array
                s.Position = 0;
                // Without supplied raw data, the whole stream from position 0 is copied, not just
                // the part from the saved start position.
                using (MemoryStream stream = new MemoryStream())
                {
                    s.CopyTo(stream);
                    annotation.mRawData = stream.ToArray();
                }
            }
            annotation.mType = type;
            annotation.Complete = true;

            return annotation;
        }
        #endregion

        public override MemoryStream Serialize()
        {
            MemoryStream outputStream = new MemoryStream(512);
            BinaryWriter outputWriter = new BinaryWriter(outputStream);
            outputWriter.Write((int)mType);
            // Example: 40 raw bytes give a length of 28, and those last 28 bytes are written after
            // it. The raw data must hold at least 12 bytes.
            outputWriter.Write(mRawData.Length - 12L);  // don't repeat the stuff from AnnotationNonGraphic.Serialize

            // Write data
            outputStream.Write(mRawData, 12, mRawData.Length - 12);
            
            return outputStream;
        }

        protected override Annotation CreateClone()
        {
            // Cloning is not supported for this type.
            throw new NotSupportedException();
        }
    }
}
