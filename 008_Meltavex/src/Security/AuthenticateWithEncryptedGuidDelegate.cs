using System;

namespace Meltavex.Security
{
    /// <summary>
    /// Limited use login: AuthenticationHelper.AuthenticateWithEncryptedGuid.
    /// </summary>
    public delegate AuthenticationToken AuthenticateWithEncryptedGuidDelegate(string hostName, int port, string userName, string encryptedGuid);
}
