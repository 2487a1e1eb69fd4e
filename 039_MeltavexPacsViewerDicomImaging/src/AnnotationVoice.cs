/*
 * A voice annotation holding audio bytes together with arrays of mouse positions, which are kept
 * in Points, and audio positions. It is valid only when all three are non-null. Only a valid one
 * is saved, and then it stores just a point at (0,0).
 */
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  [XmlType("SerializedAnnotationVoice")]
  public class AnnotationVoice : AnnotationNonGraphic
  {
    private int[] _synchronizedAudioPositions;
    private byte[] _audioData;

    protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
    {
      if (IsValid())
      {
        var point = new PointF(0, 0);
        annotationStore.StorePointGraphic(point);
      }
    }

    [XmlArray("synchronizedMousePositions")]
    public PointF[] SynchronizedMousePositions
    {
      get
      {
        return Points.ToArray();
      }
      set
      {
        Points = value;
      }
    }

    [XmlElement("synchronizedMousePositionsValid")]
    public bool SynchronizedMousePositionsValid
    {
      get { return Points != null; }
      set { }
    }

    [XmlArray("_synchronizedAudioPositions")]
    public int[] SynchronizedAudioPositions
    {
      get
      {
        return _synchronizedAudioPositions;
      }
      set
      {
        _synchronizedAudioPositions = value;
      }
    }

    [XmlElement("synchronizedAudioPositionsValid")]
    public bool SynchronizedAudioPositionsValid
    {
      get { return _synchronizedAudioPositions != null; }
      set { }
    }

    [XmlElement("_audioData")]
    public byte[] AudioData
    {
      get
      {
        return _audioData;
      }
      set
      {
        _audioData = value;
      }
    }

    [XmlElement("audioDataValid")]
    public bool AudioDataValid
    {
      get { return _audioData != null; }
      // Setting this flag, as deserialization does, marks the annotation Complete; the setters of
      // the other two flags do nothing.
      set { Complete = value; }
    }

    public override bool IsValid()
    {
      // All three must be non-null; empty arrays still count as valid.
      return SynchronizedAudioPositionsValid
          && SynchronizedMousePositionsValid
          && AudioDataValid;
    }

    protected override Annotation CreateClone()
    {
      // The audio arrays are shared by reference between the original and the clone.
      return new AnnotationVoice() { _synchronizedAudioPositions = this._synchronizedAudioPositions, _audioData = this._audioData };
    }
  }
}
