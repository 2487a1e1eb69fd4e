// Stand-in for the PACS server's authorization service (Authorization): the permissions of its one
// user, the NovaPacsPermission names given when the server starts; nothing else is granted.
using System;
using Meltavex.Security;

namespace Meltavex.Stubs.PacsServer
{
    public class AuthorizationService : MarshalByRefObject, IAuthorization
    {
        private readonly string[] _permissions;

        public AuthorizationService(string[] permissions)
        {
            _permissions = permissions;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public PermissionSet GetPermissions()
        {
            return new PermissionSet { Permissions = (string[])_permissions.Clone() };
        }
    }
}
