/*
 * Byte-backed destination states: Unknown 0, OK 1, Retry 2.
 */
using System.Runtime.Serialization;


namespace Meltavex.PACS.Services
{
  [DataContract]
  public enum DestinationStatus : byte
  {
    Unknown = 0,
    OK,
    Retry
  }
}
