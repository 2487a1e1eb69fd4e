/*
 * Collects the DICOM files for one store request, together with the distinct SOP class UIDs they
 * carry. The sender proposes those UIDs as abstract syntaxes when it associates. Dispose disposes
 * every collected file and empties the list.
 */
using System;
using System.ComponentModel;
using System.Collections;
using Meltavex.Dicom;

namespace Meltavex.Libraries.Dicom
{
    public class DicomStoreRequest : DicomRequest
    {



        public ArrayList asns = new ArrayList();
        public ArrayList files = new ArrayList();
        /// <summary>
        /// Connect receives this as the desired transfer syntax UID and resolves it through
        /// WellKnownTSNs.Get.
        /// </summary>
        public string DesiredTransferSyntax = "1.2.840.10008.1.2";

        #region IDisposable Members

        public override void Dispose()
        {
            base.Dispose();
            foreach (DicomFile file in files)
            {
                file.Dispose();
            }
            files.Clear();
        }

        #endregion

        public void AddFile(String filename)
        {
            AddFile(new DicomFile(filename, RequiredTags.Dataset, true, true));
        }

        public void AddFile(DicomFile file)
        {
            // Each SOP class UID is kept once, so ten files of one class add a single entry.
            if (!asns.Contains(file.MyDicomFile.MetaData.MediaStorageSopClassUid))
            {
                asns.Add(file.MyDicomFile.MetaData.MediaStorageSopClassUid);
            }
            files.Add(file);
        }

        internal ArrayList GetAbstractSyntaxes()
        {
            return asns;
        }

        internal ArrayList GetReadOnlyFiles()
        {
            // Callers get a read-only wrapper over the same list, so files added later still show
            // through it.
            return ArrayList.ReadOnly(files);
        }
    }

}
