using System;

namespace Meltavex.Security
{
    /// <summary>
    /// User name and password login: AuthenticationHelper.Authenticate(hostName, port, userName, password).
    /// </summary>
    public delegate AuthenticationToken AuthenticateWithMeltavexDelegate(string hostName, int port, string userName, string password);
}
