/*
 * Keeps an annotation of an unrecognised type so that it can be written back unchanged.
 * Deserialize reads the XML root name, deserializes under that root, then keeps the consumed bytes
 * and the type. Serialize writes the type as Int32, the byte length as Int64, and then those
 * bytes. It is always valid, saves only a point at (0,0) to the store, and cannot be cloned.
 */
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Xml.Serialization;
using System.IO;
using System;
using System.Diagnostics;
using System.Xml;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  public class AnnotationUnknown : AnnotationNonGraphic
  {
    private byte[] _origXml;
    private AnnotationType _origType;

    public override bool IsValid()
    {
      return true;
    }

    protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
    {
      var point = new PointF(0, 0);
      annotationStore.StorePointGraphic(point);
    }

    internal static AnnotationUnknown Deserialize(Stream stream, AnnotationType type)
    {
      AnnotationUnknown  retValue = null;
      try
      {
        // The root name is read in a first pass and the stream is then rewound, so the serializer
        // can be built for whatever element name the data uses.
        long initialPos = stream.Position;

        XmlReader reader = XmlReader.Create(stream);
        reader.MoveToContent();
        String rootName = reader.Name;
        reader.Close();

        stream.Position = initialPos;
        XmlRootAttribute attributes = new XmlRootAttribute();
        attributes.ElementName = rootName;
        XmlSerializer serializer = new XmlSerializer(typeof(AnnotationUnknown), attributes);

        XmlReaderSettings settings = new XmlReaderSettings();
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        retValue = (AnnotationUnknown)serializer.Deserialize(XmlReader.Create(stream, settings));

        // The bytes between the start position and the position where the reader stopped are
        // copied back as the raw XML.
        long currentPos = stream.Position;
        stream.Position = initialPos;
        retValue._origXml = new byte[currentPos - initialPos];
        stream.Read(retValue._origXml, 0, (int)(currentPos - initialPos));

        retValue._origType = type;
        retValue.Complete = true;
      }
      catch (System.Exception ex)
      {
        // Any failure is logged as a warning and returns null instead of throwing.
        Trace.TraceWarning("Error deserializing unknown annotation. {0}", ex.Message);
        retValue = null;
      }
      return retValue;
    }

    public override System.IO.MemoryStream Serialize()
    {
      var stream = new MemoryStream(512);
      BinaryWriter writer = new BinaryWriter(stream);
      writer.Write((Int32)_origType);
      writer.Write((Int64)_origXml.Length);
      stream.Write(_origXml, 0, _origXml.Length);
      return stream;
    }

    protected override Annotation CreateClone()
    {
      throw new NotSupportedException("Unknown annotations cannot be cloned.");
    }
  }
}
