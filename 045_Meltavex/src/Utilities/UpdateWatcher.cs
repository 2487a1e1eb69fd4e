using System;

namespace Meltavex.Utilities
{
    /// <summary>
    /// Tells the program that a newer version of it was published, so it can ask the user to
    /// restart into it.
    /// </summary>
    public static class UpdateWatcher
    {
        /// <summary>
        /// Raised when a newer version was found.
        /// </summary>
        public static event EventHandler<UpdatedVersionEventArgs> UpdateFound;
    }
}
