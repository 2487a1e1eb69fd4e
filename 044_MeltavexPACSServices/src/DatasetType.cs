/*
 * Byte-backed dataset kinds: Unknown is 0, Image 1, the rest counting up to OrientationGraphics at
 * 8.
 */
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
  [DataContract]
  public enum DatasetType : byte
  {
    Unknown = 0,
    Image = 1,
    StructuredReport,
    PresentationState,
    WaveForm,
    Doc,
    MeltavexDiagnosticReport,
    ViewerCommands,
    OrientationGraphics
  }
}
