// Stand-in for the PACS server's dataset provider (DatasetProviderService): hands out the bytes of a
// dataset's file from the archive folder, one requested range at a time.
using System;
using System.IO;
using Meltavex.PACS.Services;

namespace Meltavex.Stubs.PacsServer
{
    public class DatasetProviderService : MarshalByRefObject, IDatasetProvider
    {
        private readonly FolderArchive _archive;

        public DatasetProviderService(FolderArchive archive)
        {
            _archive = archive;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public byte[] GetDataset(DicomDatasetIdentifier dicomDataset, int offset, int size)
        {
            using (var stream = File.OpenRead(_archive.FindFile(dicomDataset.SeriesUID, dicomDataset.ImageNum, dicomDataset.InstanceUID)))
            {
                var chunk = new byte[Math.Max(0, Math.Min(size, stream.Length - offset))];
                stream.Position = offset;
                stream.Read(chunk, 0, chunk.Length);
                return chunk;
            }
        }

        byte[] IDatasetProvider.GetImageChunk(DicomDatasetIdentifier dicomDataset, int frame, int chunk) { throw new NotSupportedException(); }
        byte[] IDatasetProvider.GetCompressedDataset(DicomDatasetIdentifier dicomDataset, int offset, int size, byte compression) { throw new NotSupportedException(); }
        ReportData IDatasetProvider.GetReport(ReportIdentifier reportIdentifier) { throw new NotSupportedException(); }
    }
}
