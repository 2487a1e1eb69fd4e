namespace Meltavex.Libraries.Dicom.Properties
{
    /// <summary>
    /// Accessors for the library's binary resources (Meltavex.Libraries.Dicom.Properties.Resources).
    /// Resources.resx beside this file holds MeltavexDicomSSL, a self-signed certificate for
    /// localhost that the limited-security SCP port presents.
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
