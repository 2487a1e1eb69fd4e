// Stand-in for the PACS server's diagnostics services (Meltavex, RemoteDiagnostics, Diagnostics):
// the connection tests, which only need the call to arrive.
using System;
using Meltavex.PACS.Services;

namespace Meltavex.Stubs.PacsServer
{
    public class DiagnosticsService : MarshalByRefObject, IRemoteDiagnostics, Meltavex.Instrumentation.IDiagnostics
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Test(byte[] buffer)
        {
        }

        public void Test()
        {
        }
    }
}
