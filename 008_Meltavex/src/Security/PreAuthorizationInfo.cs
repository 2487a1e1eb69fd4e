using System;

namespace Meltavex.Security
{
    /// <summary>
    /// What the server allows a machine before any user has logged in.
    /// </summary>
    [Serializable]
    public class PreAuthorizationInfo
    {
        /// <summary>
        /// Whether the machine may log in automatically with stored credentials.
        /// </summary>
        public bool AllowAutoLogin { get; set; }
    }
}
