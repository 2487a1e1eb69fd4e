// Stand-in for the PACS server's pathology service (PathologyDataService): the lists a teaching file
// is described with, which the server holds in its tables. Here they are the lines KIND=NAME of the
// file beside the archive folder named as the folder plus ".pathology", read at each call, KIND being
// OrganSystem, AnatomicLocation (NAME is ORGANSYSTEM/LOCATION), PathologicCategory, Difficulty or
// Quality; each kind's entries are numbered from 1 in the order of the file. Other members are refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Meltavex.PACS.Services;

namespace Meltavex.Stubs.PacsServer
{
    public class PathologyDataService : MarshalByRefObject, IPathologyData
    {
        private readonly string _file;

        public PathologyDataService(FolderArchive archive)
        {
            _file = archive.Beside(".pathology");
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// The names of the kind, with their numbers.
        /// </summary>
        private List<KeyValuePair<int, string>> Entries(string kind)
        {
            string[] names = (File.Exists(_file) ? File.ReadAllLines(_file) : new string[0])
                .Where(line => line.StartsWith(kind + "=")).Select(line => line.Substring(kind.Length + 1).Trim()).ToArray();
            return names.Select((name, index) => new KeyValuePair<int, string>(index + 1, name)).ToList();
        }

        public List<OrganSystemInfo> ReadOrganSystemInfos()
        {
            return Entries("OrganSystem").Select(o => new OrganSystemInfo { ID = o.Key, Name = o.Value }).ToList();
        }

        public List<AnatomicLocationInfo> GetAnatomicLocationByOrganSystemID(int organSystemId)
        {
            string organSystem = Entries("OrganSystem").Where(o => o.Key == organSystemId).Select(o => o.Value + "/").FirstOrDefault();
            return Entries("AnatomicLocation").Where(o => organSystem != null && o.Value.StartsWith(organSystem))
                .Select(o => new AnatomicLocationInfo { ID = o.Key, OrganSystem = organSystemId, Name = o.Value.Substring(organSystem.Length) }).ToList();
        }

        public List<PathologicCategoryInfo> ReadPathologicCategoryInfos()
        {
            return Entries("PathologicCategory").Select(o => new PathologicCategoryInfo { ID = o.Key, Name = o.Value }).ToList();
        }

        public List<DifficultyInfo> ReadDifficultyInfos()
        {
            return Entries("Difficulty").Select(o => new DifficultyInfo { ID = o.Key, Description = o.Value }).ToList();
        }

        public List<QualityInfo> ReadQualityInfos()
        {
            return Entries("Quality").Select(o => new QualityInfo { ID = o.Key, Description = o.Value }).ToList();
        }

        List<AnatomicLocationInfo> IPathologyData.GetAnatomicLocationByOrganSystem(string organSystemName) { throw new NotSupportedException(); }
        AnatomicLocationInfo IPathologyData.GetAnatomicLocationById(int id) { throw new NotSupportedException(); }
    }
}
