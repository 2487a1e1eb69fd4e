namespace Meltavex.Libraries.Configuration
{
    /// <summary>
    /// For a server license, these are the features that you can have authorized within the license
    /// </summary>
    public enum ServerFeatures
    {
        /// <summary>
        /// Explicit values suggest the numbers matter outside this code, so keep existing
        /// assignments when adding members.
        /// </summary>
        TemporaryImageStore = 0,
        RemoteClients = 1,
        DicomQuery = 2,
        MobileDevices = 3,
        Meltavex3D = 4,
        BetaFeatures = 5,
        SupportsArchiving = 6,
        PatientCentric = 7,  // Gating specific PCM content when the license doesn't have it.
        ViewerTemporaryServer = 8
    }
}
