using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
  /* Do not change order - must match what's in DB */
  [DataContract]
  [Flags]
  public enum DaysOfTheWeek : byte
  {
    /// <summary>
    /// These are bit flags, so days combine with OR. For example, Mon|Wed|Fri = 0x2A. Sat = 0x40
    /// fits in a byte.
    /// </summary>
    None = 0x00,
    Sun = 0x01,
    Mon = 0x02,
    Tue = 0x04,
    Wed = 0x08,
    Thu = 0x10,
    Fri = 0x20,
    Sat = 0x40,
  }
}
