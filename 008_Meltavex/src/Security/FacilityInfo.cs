using System;

namespace Meltavex.Security
{
    /// <summary>
    /// A facility the PACS server holds studies for.
    /// </summary>
    [Serializable]
    public class FacilityInfo
    {
        public int FacilityID { get; set; }

        public string Name { get; set; }
    }
}
