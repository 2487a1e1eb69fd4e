using System;

namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Settings of a whole product (by default the PACS product, "NovaPacs"), shared by all its
    /// applications: install path, database connection and tenant.
    /// </summary>
    public class ProductSettings : Settings
    {
        public const string DefaultProductName = "NovaPacs";
        private const string InstallPathName = "InstallPath";

        private static ProductSettings _current;
        private static string _overriddenConnectionString;

        public ProductSettings()
            : this(DefaultProductName)
        {
        }

        public ProductSettings(string productName)
            : base(productName, null)
        {
        }

        /// <summary>
        /// The settings of the default product.
        /// </summary>
        public static ProductSettings Current
        {
            get { return _current ?? (_current = new ProductSettings()); }
        }

        /// <summary>
        /// Where the default product is installed: the machine's "InstallPath" setting, else the
        /// folder of the running program.
        /// </summary>
        public static string InstallPath
        {
            get { return Current.ProductInstallPath; }
        }

        public string ProductInstallPath
        {
            get { return Machine.GetString(InstallPathName, AppDomain.CurrentDomain.BaseDirectory); }
            set { Machine.SetString(InstallPathName, value); }
        }

        /// <summary>
        /// The tenant this machine serves; empty when it serves one site only.
        /// </summary>
        public static string Tenant
        {
            get { return Current.Machine.GetString("Tenant", string.Empty); }
        }

        public static bool IsMultiTenant
        {
            get { return !string.IsNullOrEmpty(Tenant); }
        }

        /// <summary>
        /// Replaces the stored connection string for the rest of this process (nothing is saved).
        /// </summary>
        public static void OverrideConnectionString(string connectionString)
        {
            _overriddenConnectionString = connectionString;
        }

        public string ConnectionString
        {
            get { return _overriddenConnectionString ?? Machine.GetString("Connection String", string.Empty); }
        }

        public bool IsIsolated
        {
            get { return Machine.GetBool("Is Isolated", false); }
        }

        public string IsolatedConnectionString
        {
            get { return Machine.GetString("Isolated Connection String", string.Empty); }
        }
    }
}
