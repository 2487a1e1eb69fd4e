/*
 * Lists the full paths of the files directly inside one folder that match a search pattern, for
 * callers that work with any IFileEnumerator. The constructor checks that the folder exists, and
 * GetPaths reads the folder listing only when enumeration starts.
 */
using System.Collections.Generic;
using System.IO;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public class DirectoryLister : IFileEnumerator
    {
        #region members
        private string _path;
        private string _searchPattern;
        #endregion

        #region construction/destruction
        public DirectoryLister(string path, string searchPattern)
        {
            // A missing folder fails here with a bare IOException, before any enumeration.
            if (!Directory.Exists(path))
            {
                throw new IOException();
            }

            _path = path;
            _searchPattern = searchPattern;
        }
        #endregion

        #region IFileEnumerator Members
        public IEnumerable<string> GetPaths()
        {
            DirectoryInfo di = new DirectoryInfo(_path);
            var files = di.GetFiles(_searchPattern);
            for (int i = 0; i < files.Length; i++)
            {
                var finfo = files[i];
                yield return finfo.FullName;
            }
            yield break;
        }
        #endregion
    }
}
