using System.IO;

namespace Meltavex.Utilities
{
    /// <summary>
    /// Directory operations that System.IO.Directory lacks.
    /// </summary>
    public static class xDirectory
    {
        public static void Copy(string source, string destination, bool recursive)
        {
            Copy(source, destination, "*", recursive);
        }

        /// <summary>
        /// Copies the files matching the pattern, overwriting, and with recursive also the
        /// subfolders (and their matching files). Missing target folders are created.
        /// </summary>
        public static void Copy(string source, string destination, string searchPattern, bool recursive)
        {
            Directory.CreateDirectory(destination);
            foreach (string file in Directory.GetFiles(source, searchPattern))
            {
                File.Copy(file, Path.Combine(destination, Path.GetFileName(file)), true);
            }

            if (recursive)
            {
                foreach (string folder in Directory.GetDirectories(source))
                {
                    Copy(folder, Path.Combine(destination, Path.GetFileName(folder)), searchPattern, true);
                }
            }
        }
    }
}
