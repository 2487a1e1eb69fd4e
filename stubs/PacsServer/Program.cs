// Stand-in for the PACS server program, which is not in this source: it publishes on a TCP port of
// this machine, over .NET Remoting, the server objects that the data sources of part 008 reach
// through RemotingHelper.GetRemoteObject (authentication, site data and version, patient data,
// dataset provider, diagnostics, the user's permissions and agreement). Their answers come from the
// DICOM files of one folder.
using System;
using System.Threading;
using Meltavex.Common.Remoting;

namespace Meltavex.Stubs.PacsServer
{
    public static class Program
    {
        /// <summary>
        /// PacsServer.exe PORT FOLDER USER PASSWORD [PERMISSIONS]: serves until the process is ended.
        /// PERMISSIONS, the user's, is a comma-separated list of NovaPacsPermission names or "all";
        /// without it the user holds none.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 4 && args.Length != 5)
            {
                Console.Error.WriteLine("usage: PacsServer PORT FOLDER USER PASSWORD [PERMISSION,...|all]");
                return 2;
            }
            Start(int.Parse(args[0]), args[1], args[2], args[3], Permissions(args.Length == 5 ? args[4] : ""));
            Console.WriteLine("listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Publishes the server objects on the port, under the names the client asks for.
        /// </summary>
        public static void Start(int port, string folder, string userName, string password, string[] permissions)
        {
            var archive = new FolderArchive(folder);
            RemotingHelper.PrepareHost(port, false);
            RemotingHelper.HostObjectForRemoteAccess(new AuthenticationService(userName, password), Meltavex.Security.ServiceNames.SecurityAuthentication.ToString());
            RemotingHelper.HostObjectForRemoteAccess(new AuthorizationService(permissions), Meltavex.Security.ServiceNames.Authorization.ToString());
            RemotingHelper.HostObjectForRemoteAccess(new UserDataService(userName), Meltavex.Security.ServiceNames.UserData.ToString());
            RemotingHelper.HostObjectForRemoteAccess(new SiteDataService(archive), Meltavex.PACS.Services.PacsServiceNames.SiteDataService.ToString());
            RemotingHelper.HostObjectForRemoteAccess(new PatientDataService(archive), Meltavex.PACS.Services.PacsServiceNames.PatientDataService.ToString());
            // The pass-through service answers from the same folder: no DICOM node stands behind it.
            RemotingHelper.HostObjectForRemoteAccess(new PassThroughPatientDataService(archive), Meltavex.PACS.Services.PacsServiceNames.DicomPassthroughPatientDataService.ToString());
            RemotingHelper.HostObjectForRemoteAccess(new DatasetProviderService(archive), Meltavex.PACS.Services.PacsServiceNames.DatasetProviderService.ToString());
            RemotingHelper.HostObjectForRemoteAccess(new RoutingDataService(archive), Meltavex.PACS.Services.PacsServiceNames.RoutingDataService.ToString());
            RemotingHelper.HostObjectForRemoteAccess(new RISIntegrationService(archive), Meltavex.PACS.Services.PacsServiceNames.RISIntegrationService.ToString());
            foreach (var name in new[] { Meltavex.Instrumentation.ServiceNames.Meltavex, Meltavex.Instrumentation.ServiceNames.RemoteDiagnostics, Meltavex.Instrumentation.ServiceNames.Diagnostics })
            {
                RemotingHelper.HostObjectForRemoteAccess(new DiagnosticsService(), name.ToString());
            }
            // The teaching files (a teaching-file server): their maps, the lists describing them, the features.
            RemotingHelper.HostObjectForRemoteAccess(new TeachingFileDataService(archive), "TeachingFileDataService");
            RemotingHelper.HostObjectForRemoteAccess(new PathologyDataService(archive), "PathologyDataService");
            RemotingHelper.HostObjectForRemoteAccess(new SupportedFeatureService(), Meltavex.Configuration.ServiceNames.SupportedFeatures.ToString());
            // The server's own anonymizer (007), over the archive folder as its store.
            Meltavex.PACS.Services.Implementation.PatientDataManager.StoreFolder = folder;
            RemotingHelper.HostObjectForRemoteAccess(new Meltavex.Pacs.Anonymizer.AnonymizerService(), Meltavex.Pacs.Anonymizer.ServiceNames.AnonymizationService.ToString());
        }

        /// <summary>
        /// The permission names of the list ("all": every NovaPacsPermission); an unknown name is refused.
        /// </summary>
        private static string[] Permissions(string list)
        {
            if (list == "all")
            {
                return Enum.GetNames(typeof(Meltavex.PACS.Services.NovaPacsPermission));
            }
            return Array.ConvertAll(list.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
                name => Enum.Parse(typeof(Meltavex.PACS.Services.NovaPacsPermission), name.Trim()).ToString());
        }
    }
}
