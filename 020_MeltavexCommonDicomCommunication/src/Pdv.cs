/*
 * Holds one DICOM presentation data value item in memory in its wire layout: a 4-byte big-endian
 * item length, a presentation context byte and a message control header byte, followed by the
 * fragment bytes. Size, Pci and ControlHeader read and write those fixed offsets (0, 4 and 5) and
 * restore Position afterwards, so code that appends fragment data can use them at any time.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
  public sealed class Pdv : System.IO.MemoryStream
  {
    /// <summary>
    /// Bit 0 marks a command fragment and bit 1 marks the last fragment. So 0x03 is the final
    /// command fragment, and 0x00 is a data set fragment with more to come.
    /// </summary>
    public enum ControlHeaderId : byte
    {
      DataSetNotLast = 0x00,
      CommandSetNotLast = 0x01,
      DataSetLast = 0x02,
      CommandSetLast = 0x03
    }

    public uint Size
    {
      get
      {
        long position = Position;
        Position = 0;
        StreamReader tempReader = new StreamReader(this, WellKnownTSNs.ExplicitVrBigEndian);
        uint size;
        size = tempReader.ReadUInt32();
        Position = position;
        return size;
      }

      set
      {
        long position = Position;
        Position = 0;

        StreamWriter tempWriter = new StreamWriter(this, WellKnownTSNs.ExplicitVrBigEndian);
        tempWriter.Write(value);

        Position = position;
      }
    }

    public byte Pci
    {
      get
      {
        long position = Position;
        Position = 4;
        byte pci;
        pci = (byte)ReadByte();
        Position = position;
        return pci;
      }

      set
      {
        long position = Position;
        Position = 4;
        WriteByte(value);
        Position = position;
      }
    }

    public Pdv.ControlHeaderId ControlHeader
    {
      get
      {
        long position = Position;
        Position = 5;
        byte controlHeaderId;
        controlHeaderId = (byte)ReadByte();
        Position = position;
        return (ControlHeaderId)controlHeaderId;
      }

      set
      {
        long position = Position;
        Position = 5;
        WriteByte((byte)value);
        Position = position;
      }
    }

    public Pdv()
        : base(6)
    {
      StreamWriter tempWriter = new StreamWriter(this, WellKnownTSNs.ExplicitVrBigEndian);
      // The length 2 counts only the two header bytes after the length field. These writes leave
      // Position at 6, where fragment bytes are appended.
      tempWriter.Write(2u);
      tempWriter.Write((byte)0);
      tempWriter.Write((byte)0);
    }

    public Pdv(byte[] bytes, int index, int count)
        : base(bytes, index, count)
    {
    }
  }
}
