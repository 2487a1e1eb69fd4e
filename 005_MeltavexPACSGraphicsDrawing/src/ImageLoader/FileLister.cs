/*
 * Produces numbered file paths by formatting an index into a pattern, starting at the start index
 * and moving by a fixed step. Only the first path is checked for existence, in the constructor;
 * later paths are generated without touching the disk.
 */
using System.Collections.Generic;
using System.IO;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public class FileLister : IFileEnumerator
    {
        #region member variables
        private string _pathFormat;
        private int _startIdx;
        private int _endIdx;
        private int _step;
        #endregion

        #region construction
        public FileLister(string pathFormat, int startIdx, int endIdx, int step)
        {
            if (!File.Exists(string.Format(pathFormat, startIdx)))
            {
                throw new IOException();
            }

            _pathFormat = pathFormat;
            _startIdx = startIdx;
            _endIdx = endIdx;
            _step = step;
        }
        #endregion

        #region IFileEnumerator Members
        /// <summary>
        /// Integer division fixes the count: start 1, end 10 and step 2 give 10/2 = 5 paths, for
        /// indices 1, 3, 5, 7 and 9.
        /// </summary>
        protected int NumberImages { get { return ((_endIdx - _startIdx) + 1) / _step; } }
        protected string GetPath(int depth)
        {
            return string.Format(_pathFormat, _startIdx + _step * depth);
        }

        public IEnumerable<string> GetPaths()
        {
            for (int i = 0; i < NumberImages; i++)
            {
                yield return GetPath(i);
            }
            yield break;
        }

        #endregion
    }
}
