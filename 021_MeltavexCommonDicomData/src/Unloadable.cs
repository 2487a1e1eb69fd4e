using System;
using System.IO;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Base of model objects that can unload their values to a stream; the derived class does the
    /// writing and reading and sets IsUnloaded.
    /// </summary>
    public abstract class Unloadable : Model, IUnloadable
    {
        public bool IsUnloaded { get; protected set; }

        public abstract UInt32 Unload( Stream buffer );

        public abstract void Reload();
    }
}
