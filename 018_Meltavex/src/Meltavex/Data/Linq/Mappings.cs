using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text;
using Devart.Data.Linq.Mapping;

namespace Meltavex.Data.Linq
{
    /// <summary>
    /// The purpose of this class is to provide a consistent way of loading the linq 
    /// mappings for use under different execution contexts.
    /// </summary>
    public class Mappings
    {
        /// <summary>
        ///  Name of the Mapping File. 
        /// </summary>
        public readonly string ResourceName;

        // Cached Mappings that have been loaded.
        private static Dictionary<string, XmlMappingSource> _Mappings = new Dictionary<string, XmlMappingSource>();


        /// <summary>
        /// This method initializes the Mapping object.
        /// </summary>
        /// <param name="resourceName">The name of the Mapping file.</param>
        public Mappings(string resourceName)
        {
            this.ResourceName = resourceName;
        }

        /// <summary>
        /// This method retrieves the appropriate mapping. A FileNotFoundException is thrown if the mapping cannot be located.
        /// </summary>
        public XmlMappingSource GetMapping(Assembly assembly)
        {
            // The lookup outside the lock only skips locking once a mapping is cached; the second
            // check inside the lock keeps two threads from both loading it.
            if (!_Mappings.ContainsKey(ResourceName))
            {
                lock (_Mappings)
                {
                    if (!_Mappings.ContainsKey(ResourceName))
                    {
                        // Tracks a missing resource so the file fallback runs after the resource
                        // stream has been disposed.
                        bool isNull = false;
                        using (Stream resourceStream = assembly.GetManifestResourceStream(ResourceName))
                        {
                            if (resourceStream == null)
                            {
                                // Unable to find the mapping as a resource.
                                isNull = true;
                            }
                            else
                            {
                                // Reads as UTF-8 but lets a byte order mark override the encoding;
                                // 256 is only the buffer size.
                                using (var reader = new StreamReader(resourceStream, Encoding.UTF8, true, 256))
                                {
                                    _Mappings[ResourceName] = XmlMappingSource.FromXml(ConvertMapping(reader.ReadToEnd()));
                                }
                            }
                        }
                        // When there is no embedded resource, a file of the same name next to the
                        // assembly is tried; if neither exists the method throws and nothing is
                        // cached, so a later call tries again.
                        if (isNull)
                        {
                            // Check to see if the file is in the directory of the assembly.
                            var assemblyPath = new FileInfo(assembly.Location);
                            var mappingFileInfo = new FileInfo(Path.Combine(assemblyPath.DirectoryName, ResourceName));
                            if (mappingFileInfo.Exists)
                            {
                                // Load the mapping source from the file.
                                using (var resourceStream = mappingFileInfo.OpenRead())
                                {
                                    using (var reader = new StreamReader(resourceStream, Encoding.UTF8, true, 256))
                                    {
                                        _Mappings[ResourceName] = XmlMappingSource.FromXml(ConvertMapping(reader.ReadToEnd()));
                                    }
                                }
                            }
                            else
                            {
                                throw new FileNotFoundException("No mapping information could be located.");
                            }
                        }
                    }
                }
            }

            // Mappings are cached by resource name only, so the same name asked for from a
            // different assembly returns the first one loaded.
            return _Mappings[ResourceName];
        }

        /// <summary>
        /// Converts the linq to Postgres mapings.
        /// </summary>
        internal static string ConvertMapping(string original)
        {

            // Splitting on Environment.NewLine keeps a line intact if the XML uses other line
            // endings, and then the edits below see it as one long line.
            var lines = original.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            for (int i = 0; i < lines.Count(); i++)
            {
                // CITEXT columns are mapped as plain VARCHAR for the ORM; this replacement is case
                // sensitive.
                lines[i] = lines[i].Replace("CITEXT", "VARCHAR");

                var upperPlain = lines[i].ToUpperInvariant();

                // On a line whose DbType starts with TIME, the whole Storage="..." attribute is
                // removed; the tests are on the upper-cased copy, but the cut is made on the
                // original line at the same positions.
                if (upperPlain.Contains("DBTYPE=\"TIME") && upperPlain.Contains("STORAGE="))
                {
                    var start = upperPlain.IndexOf("STORAGE=");
                    // start + 10 moves past Storage=" (9 characters) to find the closing quote, so
                    // in ` Storage="_x" ` the cut runs from S up to and including the quote after
                    // _x.
                    var end = upperPlain.IndexOf('"', start + 10);
                    lines[i] = lines[i].Substring(0, start) + lines[i].Substring(end + 1);
                }
            }

            return string.Join(Environment.NewLine, lines);
        }
    }
}
