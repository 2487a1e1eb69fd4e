using System.IO;

// Stand-in for the PACS server's dataset provider (a class of the server program, which is not in
// this source), with only the member the server-side anonymizer (007) calls: the bytes of a stored
// dataset, read from the folder PatientDataManager stores into.
namespace Meltavex.PACS.Services.Implementation
{
    public class DatasetProvider
    {
        private static readonly DatasetProvider _current = new DatasetProvider();

        public static DatasetProvider Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Throws FileNotFoundException when the instance is not stored.
        /// </summary>
        public byte[] GetDataset(DicomDatasetIdentifier identifier)
        {
            return File.ReadAllBytes(PatientDataManager.PathOf(identifier.InstanceUID));
        }
    }
}
