using System;

namespace Meltavex.Security
{
    /// <summary>
    /// Windows login: AuthenticationHelper.Authenticate(hostName, port).
    /// </summary>
    public delegate AuthenticationToken AuthenticateDelegate(string hostName, int port);
}
