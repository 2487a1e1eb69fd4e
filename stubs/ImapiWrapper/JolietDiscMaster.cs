// Stand-in for ImapiWrapper's JolietDiscMaster (IMAPI v1's IJolietDiscMaster) and its storage tree
// (JolietDiscMasterStorage): the content staged for a Joliet disc. It keeps the staged file names;
// with no recorder there is no disc to take them.
using System;
using System.Collections.Generic;

namespace ImapiWrapper
{
    public class JolietDiscMaster : IDisposable
    {
        private readonly JolietDiscMasterStorage _rootStorage = new JolietDiscMasterStorage();

        public int TotalDataBlocks
        {
            get { return 0; }
        }

        public int DataBlockSize
        {
            get { return 2048; }
        }

        public JolietDiscMasterStorage RootStorage
        {
            get { return _rootStorage; }
        }

        public void AddData(bool overwrite)
        {
        }

        public void Dispose()
        {
        }
    }

    public class JolietDiscMasterStorage
    {
        private readonly Dictionary<string, string> _files = new Dictionary<string, string>();
        private readonly Dictionary<string, JolietDiscMasterStorage> _folders = new Dictionary<string, JolietDiscMasterStorage>();

        public JolietDiscMasterStorage CreateSubFolder(string name)
        {
            JolietDiscMasterStorage folder = new JolietDiscMasterStorage();
            _folders[name] = folder;
            return folder;
        }

        public void AddFile(string sourceFile, string name)
        {
            _files[name] = sourceFile;
        }
    }
}
