using System;
using System.IO;
using System.Reflection;

namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Settings of one application of the PACS product; by default the running program.
    /// </summary>
    public class ApplicationSettings : Settings
    {
        public ApplicationSettings()
            : this(ApplicationName)
        {
        }

        public ApplicationSettings(string applicationName)
            : base(ProductSettings.DefaultProductName, applicationName)
        {
        }

        /// <summary>
        /// Name of the running program, without its extension.
        /// </summary>
        public static string ApplicationName
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                return (entry != null) ? Path.GetFileNameWithoutExtension(entry.Location) : AppDomain.CurrentDomain.FriendlyName;
            }
        }
    }
}
