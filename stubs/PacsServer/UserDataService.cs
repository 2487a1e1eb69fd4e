// Stand-in for the PACS server's user data service (UserData), as far as the viewer's sign-in asks
// it: whether the signed-in user has accepted the licence agreement, which starts unaccepted and
// keeps what the viewer sets. The server has no agreement text to show (it serves no site files).
using System;
using Meltavex.Security;

namespace Meltavex.Stubs.PacsServer
{
    public partial class UserDataService : MarshalByRefObject, IUserProducts
    {
        private bool _accepted;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public bool GetLicenseAgreementAcceptance()
        {
            return _accepted;
        }

        public void SetLicenseAgreementAcceptance(bool accepted)
        {
            _accepted = accepted;
        }
    }
}
