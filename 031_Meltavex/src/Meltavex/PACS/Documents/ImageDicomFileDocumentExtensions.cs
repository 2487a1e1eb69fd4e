/*
 * Creates a new document from an existing ImageDicomFileDocument. The data set and the meta-data
 * element list are cloned into a fresh DicomFile, and the cloned data set then gets a newly
 * generated SOP Instance UID, so the result is a separate instance.
 */
using Meltavex.Common.DicomData;
using System;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Pacs.Documents
{
    public static class ImageDicomFileDocumentExtensions
    {
        public static ImageDicomFileDocument CreateNewInstance(this ImageDicomFileDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            var cloneFile = new DicomFile()
                {
                    DataSet = doc.DicomFile.DataSet.Clone(),
                    MetaData = new MetaDataIod(doc.DicomFile.MetaData.BaseElementList.Clone())
                };
            var sopCommon = new SOPCommonModuleIOD(cloneFile.DataSet);
            sopCommon.SOPInstanceUID = Uid.Generate(DicomData.ImplementationRoot);
            return new ImageDicomFileDocument(cloneFile);
        }
    }
}
