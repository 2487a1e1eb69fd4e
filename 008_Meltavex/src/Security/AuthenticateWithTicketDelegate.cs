using System;

namespace Meltavex.Security
{
    /// <summary>
    /// Ticket login: AuthenticationHelper.Authenticate(hostName, port, ticket).
    /// </summary>
    public delegate AuthenticationToken AuthenticateWithTicketDelegate(string hostName, int port, Guid ticket);
}
