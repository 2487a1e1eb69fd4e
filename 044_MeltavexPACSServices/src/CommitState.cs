using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
  // Must remain in synch with datatype DicomCommitState (see Data_Schema.sql)
  [DataContract]
  public enum CommitState : byte
  {
    /// <summary>
    /// The underlying values are byte and start at 0; new members must be appended so the stored
    /// values keep matching.
    /// </summary>
    None = 0, // Not requested for commitment; cannot be overwritten for this SOP instance
    CommitRequested, // Looking for valid commit request
    Committed, // Storage commitment done successfully
    CommitFailed, // Storage commitment not done within designated commitment period
  }
}
