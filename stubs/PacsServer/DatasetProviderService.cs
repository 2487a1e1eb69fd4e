// Stand-in for the PACS server's dataset provider (DatasetProviderService): hands out the bytes of a
// dataset's file from the archive folder, one requested range at a time.
using System;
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
            return _archive.ReadDataset(dicomDataset, offset, size);
        }

        byte[] IDatasetProvider.GetImageChunk(DicomDatasetIdentifier dicomDataset, int frame, int chunk) { throw new NotSupportedException(); }
        byte[] IDatasetProvider.GetCompressedDataset(DicomDatasetIdentifier dicomDataset, int offset, int size, byte compression) { throw new NotSupportedException(); }
        ReportData IDatasetProvider.GetReport(ReportIdentifier reportIdentifier) { throw new NotSupportedException(); }
    }
}
