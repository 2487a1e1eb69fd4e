// Stand-in for the PACS server's site data service (SiteDataService): the server's version and its
// NovaExchange settings, of which none is configured (its site part, ISiteData, is in SiteDataService.Site.cs).
using System;
using Meltavex.Common.Remoting;
using Meltavex.PACS.Services;

namespace Meltavex.Stubs.PacsServer
{
    public partial class SiteDataService : MarshalByRefObject, IVersionData, INovaExchangeSettings
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public string GetVersion()
        {
            return typeof(SiteDataService).Assembly.GetName().Version.ToString();
        }

        public string NovaExchangeAddress { get; set; } = "";

        public int NovaExchangePort { get; set; }
    }
}
