using System;
using System.Collections.Generic;

namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// A custom tool defined on the server: an external program or URL that the viewer offers in
    /// its menus, with the parameters it is started with.
    /// </summary>
    [Serializable]
    public class ToolConfiguration
    {
        public string ToolIdentifier { get; set; }

        public string SourceIdentifier { get; set; }

        public string SourceName { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public bool DisableTool { get; set; }

        public bool IsStudyRelated { get; set; }

        public bool IsSeriesRelated { get; set; }

        public bool IsImageRelated { get; set; }

        public bool IsListFileRelated { get; set; }

        /// <summary>
        /// A <see cref="Configuration.ToolType"/> value.
        /// </summary>
        public int ToolType { get; set; }

        /// <summary>
        /// A <see cref="Configuration.PermissionType"/> value.
        /// </summary>
        public int PermissionType { get; set; }

        /// <summary>
        /// Program path or URL.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Parameters, with [NAME] placeholders of <see cref="IntegrationParameters"/>.
        /// </summary>
        public string ParameterFormat { get; set; }

        public bool WriteToFile { get; set; }

        public string FilePath { get; set; }

        public string FileContextFormat { get; set; }

        /// <summary>
        /// URL per server address, as "address=url" entries separated by ';' or line breaks.
        /// </summary>
        public string AppMappings { get; set; }

        /// <summary>
        /// Splits <see cref="AppMappings"/> text into address to URL pairs; the first '=' of an entry
        /// ends its address. Entries without '=' are skipped; a later entry for the same address wins.
        /// </summary>
        public static Dictionary<string, string> AddToMappingList(string appMappings)
        {
            var mappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (String.IsNullOrEmpty(appMappings))
                return mappings;

            foreach (string entry in appMappings.Split(new[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = entry.IndexOf('=');
                if (separator > 0)
                {
                    mappings[entry.Substring(0, separator).Trim()] = entry.Substring(separator + 1).Trim();
                }
            }
            return mappings;
        }
    }
}
