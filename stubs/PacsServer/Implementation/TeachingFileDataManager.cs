using System.Collections.Generic;
using Meltavex.Pacs.Anonymizer;

// Stand-in for the PACS server's teaching file data manager (a class of the server program, which is
// not in this source), with only the member the server-side anonymizer (007) calls. The server keeps
// the teaching file maps in its database; here they are kept per target study for the life of the
// process.
namespace Meltavex.PACS.Services.Implementation
{
    public class TeachingFileDataManager
    {
        private static readonly Dictionary<string, TeachingFileMapInfo> _maps = new Dictionary<string, TeachingFileMapInfo>();

        public void InsertUpdateTeachingFile(TeachingFileMapInfo teachingFile)
        {
            lock (_maps)
                _maps[teachingFile.TargetStudyUID] = teachingFile;
        }
    }
}
