/*
 * Plain property bag for one stored file: its name, storage type, size, local and compressed
 * flags, creation time, and the patient, study, series and instance identifiers it belongs to.
 */
using System;

namespace Meltavex.Pacs.StudyBrowserView.Models.FileExplorer
{
    public class FileObject
    {
        public string Name { get; set; }
        public string StorageType { get; set; }
        public long Size { get; set; }
        public bool Local { get; set; }
        public bool Compressed { get; set; }

        public DateTime CreationDate { get; set; }

        public string PatientGroup { get; set; }
        public string PatientID { get; set; }
        public string StudyUID { get; set; }
        public string SeriesUID { get; set; }
        public string SeriesModality { get; set; }
        public int ImageNum { get; set; }
        public string InstanceUID { get; set; }
    }
}
