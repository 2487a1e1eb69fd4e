// Stand-in for the PACS server's DICOM pass-through patient data service
// (DicomPassthroughPatientDataService). The real one forwards each read to the DICOM node that the
// call context names (DicomAETitle, DicomAddress, DicomPort); this one answers the same reads, and
// the dataset bytes, from the archive folder.
using System;
using Meltavex.PACS.Services;

namespace Meltavex.Stubs.PacsServer
{
    public class PassThroughPatientDataService : PatientDataService, IDatasetProvider
    {
        private readonly FolderArchive _archive;

        public PassThroughPatientDataService(FolderArchive archive) : base(archive)
        {
            _archive = archive;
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
