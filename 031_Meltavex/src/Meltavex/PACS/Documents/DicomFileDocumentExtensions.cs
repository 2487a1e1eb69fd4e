/*
 * Makes a new document from an existing one by cloning its data set and meta-data element list. It
 * then stamps a freshly generated SOP instance UID on the result, so the copy is a distinct DICOM
 * instance.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.Documents
{
    public static class DicomFileDocumentExtensions
    {
        public static DicomFileDocument CreateNewInstance(this DicomFileDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            DicomFile dicomFile = new DicomFile() { DataSet = doc.DicomFile.DataSet.Clone(), MetaData = new MetaDataIod(doc.DicomFile.MetaData.BaseElementList.Clone()) };
            new Meltavex.Common.DicomData.Iod.SOPCommonModuleIOD(dicomFile.DataSet).SOPInstanceUID = Uid.Generate(DicomData.ImplementationRoot);

            return new DicomFileDocument(dicomFile);
        }
    }
}
