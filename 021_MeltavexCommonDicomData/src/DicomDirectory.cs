using System;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// A DICOMDIR file opened for reading: its file-set identification and its directory
    /// information (the flat directory record sequence).
    /// </summary>
    public sealed class DicomDirectory : IDisposable {
        private DicomFile file;

        public DicomDirectory(string filename) {
            file = new DicomFile(filename);
            FileSetIdentification = new FileSetIdentificationModule(file.DataSet);
            DirectoryInformation = new DirectoryInformationModule(file.DataSet);
        }

        public FileSetIdentificationModule FileSetIdentification { get; private set; }

        public DirectoryInformationModule DirectoryInformation { get; private set; }

        public void Close() {
            file.Close();
        }

        public void Dispose() {
            file.Dispose();
        }
    }
}
