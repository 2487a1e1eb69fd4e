namespace Meltavex.Libraries.Dicom.Properties
{
    /// <summary>
    /// Accessors for the library's binary resources (Meltavex.Libraries.Dicom.Properties.Resources).
    /// The TLS certificate of the secure SCP port is not part of the sources, so reading it throws
    /// MissingManifestResourceException until a Resources.resx with MeltavexDicomSSL is supplied.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Meltavex.Libraries.Dicom.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The PKCS#12 certificate the secure SCP port presents.
        /// </summary>
        internal static byte[] MeltavexDicomSSL
        {
            get
            {
                return (byte[])ResourceManager.GetObject("MeltavexDicomSSL");
            }
        }
    }
}
