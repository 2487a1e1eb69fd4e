using System;
using System.IO;

namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// An object that can move its values out to a stream to save memory, and read them back.
    /// </summary>
    public interface IUnloadable
    {
        bool IsUnloaded { get; }

        /// <summary>
        /// Writes the values to the end of the buffer and drops them from memory; returns the
        /// number of bytes written.
        /// </summary>
        UInt32 Unload( Stream buffer );

        /// <summary>
        /// Reads the values back from the buffer they were unloaded into.
        /// </summary>
        void Reload();
    }
}
