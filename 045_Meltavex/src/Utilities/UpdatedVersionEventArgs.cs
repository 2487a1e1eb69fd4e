using System;

namespace Meltavex.Utilities
{
    /// <summary>
    /// Event data of <see cref="UpdateWatcher.UpdateFound"/>.
    /// </summary>
    public class UpdatedVersionEventArgs : EventArgs
    {
    }
}
