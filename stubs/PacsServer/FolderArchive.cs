// Stand-in for the PACS server's archive (its database and image storage, not in this source): the
// DICOM files of one folder, indexed afresh on every request by the offline index of part 008.
using System;
using System.Collections.Generic;
using System.IO;
using Meltavex.PACS.Data;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Stubs.PacsServer
{
    public class FolderArchive
    {
        private readonly string _folder;

        public FolderArchive(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// The path beside the folder named as the folder plus the suffix (where the server keeps
        /// what is not a DICOM file of the archive).
        /// </summary>
        public string Beside(string suffix)
        {
            return Path.GetFullPath(_folder).TrimEnd(Path.DirectorySeparatorChar) + suffix;
        }

        /// <summary>
        /// The studies, series and datasets of the folder's files as they are now.
        /// </summary>
        public OfflinePatientData Index()
        {
            var index = new OfflinePatientData();
            foreach (string path in Directory.GetFiles(_folder, "*", SearchOption.AllDirectories))
            {
                index.ProcessFile(path);
            }
            index.UpdateStudyModalities();
            return index;
        }

        /// <summary>
        /// Up to size bytes of the dataset's file from offset on.
        /// </summary>
        public byte[] ReadDataset(Meltavex.PACS.Services.DicomDatasetIdentifier dataset, int offset, int size)
        {
            using (var stream = File.OpenRead(FindFile(dataset.SeriesUID, dataset.ImageNum, dataset.InstanceUID)))
            {
                var chunk = new byte[Math.Max(0, Math.Min(size, stream.Length - offset))];
                stream.Position = offset;
                stream.Read(chunk, 0, chunk.Length);
                return chunk;
            }
        }

        /// <summary>
        /// The file of the dataset with this SOP instance UID, or of this series and instance number.
        /// </summary>
        public string FindFile(string seriesUID, int instanceNumber, string instanceUID)
        {
            foreach (string path in Directory.GetFiles(_folder, "*", SearchOption.AllDirectories))
            {
                string series = null, instance = null;
                int number = -1;
                using (var file = new DicomFile(path, Meltavex.Dicom.RequiredTags.Dataset))
                {
                    file.Close(true);
                    file.GetString(DicomDataset.Tag.SERIES_INSTANCE_UID, ref series);
                    file.GetString(DicomDataset.Tag.SOP_INSTANCE_UID, ref instance);
                    file.GetInteger(DicomDataset.Tag.INSTANCE_NUMBER, ref number);
                }
                if (!string.IsNullOrEmpty(instanceUID) ? instance == instanceUID : series == seriesUID && number == instanceNumber)
                {
                    return path;
                }
            }
            throw new FileNotFoundException("No dataset " + instanceUID + " (series " + seriesUID + ", image " + instanceNumber + ") in " + _folder);
        }
    }
}
