// Stand-in for the PACS server's security settings provider (a class of the server program, which is
// not in this source), with only the member the server-side anonymizer (007) calls: the code of this
// site, written into anonymized files that carry none.
namespace Meltavex.Security
{
    public class SecuritySettingsProvider
    {
        private static readonly SecuritySettingsProvider _current = new SecuritySettingsProvider();

        public static SecuritySettingsProvider Current
        {
            get { return _current; }
        }

        /// <summary>
        /// A setting of the server; empty until one is given.
        /// </summary>
        public string SiteCode { get; set; } = string.Empty;

        public string GetSiteCode()
        {
            return SiteCode;
        }
    }
}
