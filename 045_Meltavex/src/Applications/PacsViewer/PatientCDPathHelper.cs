using System;
using System.IO;
using System.Reflection;
using Meltavex.Common.Configuration;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
    class PatientCDPathHelper
    {
        /// <summary>
        /// Resolution order: a Directory argument is returned as is; otherwise the search walks
        /// upward looking for ViewImages.cmd, with the drive root as the fallback.
        /// </summary>
        public static string BaseDirectory
        {
            get
            {
                // If running automated, set base directory via command line
                if (App.CommandLine.ContainsKey(IntegrationParameters.Directory.ToString()))
                    return App.CommandLine[IntegrationParameters.Directory.ToString()];

                string startingDir;

                // If a working directory is specified, start from its directory
                if (App.CommandLine.ContainsKey(IntegrationParameters.WorkingDir.ToString()))
                    startingDir = Path.GetDirectoryName(App.CommandLine[IntegrationParameters.WorkingDir.ToString()]);                    
                else            // use the directory the exe is in instead
                    startingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                    
                String root = Path.GetPathRoot(startingDir);

                // The root itself is never searched. For C:\a\b the loop checks C:\a\b and C:\a
                // and stops at C:\.
                while (startingDir != root)
                {
                    string parent = Directory.GetParent(startingDir).ToString();

                    String[] dirContents = Directory.GetFiles(startingDir);

                    if (Array.Exists<string>(dirContents, delegate(String file)
                    {
                        return Path.GetFileName(file) == "ViewImages.cmd";
                    }))
                    {
                        return startingDir;
                    }

                    startingDir = parent;
                }

                // not found; fall back to the drive root
                return root;
            }
        }
    }
}
