using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.Anonymizer;

// Stand-in for the PACS server's teaching file data manager (a class of the server program, which is
// not in this source), with only the members the server-side anonymizer (007) and the PacsServer
// stand-in's teaching file service call. The server keeps the teaching file maps in its database;
// here they are kept for the life of the process, a map of ID 0 being a new one (given the next ID)
// and any other replacing the map of its ID.
namespace Meltavex.PACS.Services.Implementation
{
    public class TeachingFileDataManager
    {
        private static readonly List<TeachingFileMapInfo> _maps = new List<TeachingFileMapInfo>();

        public void InsertUpdateTeachingFile(TeachingFileMapInfo teachingFile)
        {
            lock (_maps)
            {
                if (teachingFile.ID == 0)
                    teachingFile.ID = _maps.Count == 0 ? 1 : _maps.Max(map => map.ID) + 1;
                _maps.RemoveAll(map => map.ID == teachingFile.ID);
                _maps.Add(teachingFile);
            }
        }

        /// <summary>
        /// The maps that match, in the order they were first kept.
        /// </summary>
        public List<TeachingFileMapInfo> Find(Func<TeachingFileMapInfo, bool> match)
        {
            lock (_maps)
                return _maps.Where(match).OrderBy(map => map.ID).ToList();
        }

        public void Delete(Func<TeachingFileMapInfo, bool> match)
        {
            lock (_maps)
                _maps.RemoveAll(map => match(map));
        }
    }
}
