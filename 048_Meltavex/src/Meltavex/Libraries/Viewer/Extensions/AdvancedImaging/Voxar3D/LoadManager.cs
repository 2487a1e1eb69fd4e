/*
 * Supplies DICOM images to the imaging component's importer for MPR loading, taken either from a
 * list of file paths or from in-memory image view models. Each LoadImages call clears the shared
 * lookup tables, records which source is in use, registers each image under a UID string and
 * passes those UIDs to the importer. The importer then calls GetImage for each UID, and the
 * recorded source decides whether the bytes come from disk or from the view model. Construction
 * must come first, because it registers this instance for those callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Libraries.Dicom;
using Meltavex.Libraries.Viewer.Extensions.Resources;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;
using Voxar3D_ActiveX_Client;

namespace Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Voxar3D
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    internal class LoadManager : IPvImageImporterEvents
    {
        #region fields

        /// <summary>
        /// Maps the generated "1.1.1.n" keys to file paths for the file-list path.
        /// </summary>
        private SortedList<string, string> _stringUids = new SortedList<string,string>();
        /// <summary>
        /// Maps SOP instance UIDs to their view models for the view-model path.
        /// </summary>
        private SortedList<string, ImageDicomFileDocumentViewModel> _dicomImageUids = new SortedList<string, ImageDicomFileDocumentViewModel>();

        private IPvImageImporter3 _imageImporter;

        /// <summary>
        /// Set by whichever LoadImages overload ran last; GetImage uses it to pick the lookup
        /// table.
        /// </summary>
        private bool _loadingFromFileList;
        #endregion

        #region events

        public EventHandler OutOfMemory;

        #endregion

        #region constructors / destructors

        internal LoadManager(IPvImageImporter3 imageImporter)
        {
            _imageImporter = imageImporter;
            IPvMethodResult result;
            // UnAdvise runs before Advise, so this instance is registered afresh as the receiver
            // of GetImage and OnWarning.
            _imageImporter.UnAdvise(out result);
            _imageImporter.Advise(this, out result);
        }
        #endregion

        #region methods

        internal void LoadImages(string[] fileNames)
        {
            _stringUids.Clear();
            _dicomImageUids.Clear();
            _loadingFromFileList = true;

            int index = 0;
            foreach (string fullFileName in fileNames)
            {
                // Keys are "1.1.1." plus the file's position in the input, so duplicate paths
                // still get distinct keys.
                string stringUid = "1.1.1." + index.ToString();
                _stringUids.Add(stringUid, fullFileName);
                index++;
            }

            string[] stringUids = new string[_stringUids.Count];
            _stringUids.Keys.CopyTo(stringUids, 0);

            IPvMethodResult result = null;
            // An empty file array still results in a call with an empty UID array.
            _imageImporter.LoadImages(ref stringUids, eImageImportMode.IMPORT_MODE_MPR, null, false, out result);
        }

        internal void LoadImages(ImageDicomFileDocumentViewModel[] images)
        {
            _stringUids.Clear();
            _dicomImageUids.Clear();
            _loadingFromFileList = false;


            // Images whose values for these tags concatenate to the same string are treated as one
            // volume; a tag with no value adds nothing to the string.
            ImageDicomFileDocumentViewModel.Tag[] fieldsThatShouldMatch = new ImageDicomFileDocumentViewModel.Tag[]
                                                           {
                                                               ImageDicomFileDocumentViewModel.Tag.STUDY_INSTANCE_UID, 
                                                               ImageDicomFileDocumentViewModel.Tag.SERIES_INSTANCE_UID,
                                                               ImageDicomFileDocumentViewModel.Tag.SOP_CLASS_UID,
                                                               ImageDicomFileDocumentViewModel.Tag.ROWS,
                                                               ImageDicomFileDocumentViewModel.Tag.COLUMNS,
                                                               ImageDicomFileDocumentViewModel.Tag.SAMPLES_PER_PIXEL,
                                                               ImageDicomFileDocumentViewModel.Tag.PIXEL_REPRESENTATION,
                                                               ImageDicomFileDocumentViewModel.Tag.MODALITY,
                                                               ImageDicomFileDocumentViewModel.Tag.ECHO_NUMBERS,
                                                               ImageDicomFileDocumentViewModel.Tag.ECHO_TIME,
                                                               ImageDicomFileDocumentViewModel.Tag.IMAGE_ORIENTATION_PATIENT
                                                           };

            Dictionary<string, List<string>> uidVsStringMap = new Dictionary<string, List<string>>();

            foreach (ImageDicomFileDocumentViewModel dicomImage in images)
            {
                Uid uid = ((SOPCommonModuleIOD)((ImageDicomFileDocument)dicomImage.Model).GetIOD<NRSOPCommonModuleIOD>()).
                          SOPInstanceUID;
                // A second image with the same SOP instance UID makes Add throw ArgumentException
                // and ends the load.
                _dicomImageUids.Add((string)uid, dicomImage);
                string image3dString = "";

                foreach (ImageDicomFileDocumentViewModel.Tag tag in fieldsThatShouldMatch)
                {
                    string value = "";
                    if (dicomImage.GetString(tag, ref value, false))
                    {
                        image3dString += value;
                    }
                }

                if (!uidVsStringMap.ContainsKey(image3dString))
                {
                    uidVsStringMap.Add(image3dString, new List<string>());
                }
                uidVsStringMap[image3dString].Add((string)uid);
            }

            List<string> uidsThatMatch = null;
            int currentHighest = 0;
            // Keeps the largest group. Because the comparison is strict, on a tie the group
            // enumerated first wins: with groups of 5, 7 and 7, the first group of 7 is loaded.
            foreach(List<string> uids in uidVsStringMap.Values)
            {
                if (uids.Count > currentHighest)
                {
                    uidsThatMatch = uids;
                    currentHighest = uids.Count;
                }
            }

            // Only an empty input leaves no group. The importer is then not called, but both
            // tables have already been cleared.
            if (uidsThatMatch == null)
            {
                return;
            }

            string[] array = new string[uidsThatMatch.Count];
            uidsThatMatch.CopyTo(array, 0);

            IPvMethodResult result = null;
            _imageImporter.LoadImages(ref array, eImageImportMode.IMPORT_MODE_MPR, null, false, out result);
        }

        /// <summary>
        /// Raised before the single retry in GetDicomImage, passing this instance and
        /// EventArgs.Empty.
        /// </summary>
        protected void OnOutOfMemory()
        {
            if (OutOfMemory != null)
                OutOfMemory(this, EventArgs.Empty);
        }

        #endregion

        #region IPvImageImporterEvents Members

        public void GetImage(string uid, eImageImportGetImageType pixelDataRequired, out Object dicomImage, out bool includesMetaHeader, out eEndian endian, out eDicomEncoding dicomEncoding)
        {
            // Dispatches on the source chosen by the latest LoadImages call.
            if (_loadingFromFileList)
            {
                this.GetDicomFile(uid, pixelDataRequired, out dicomImage, out includesMetaHeader, out endian, out dicomEncoding);
                return;
            }
            this.GetDicomImage(uid, pixelDataRequired, out dicomImage, out includesMetaHeader, out endian, out dicomEncoding);
        }

        private void GetDicomFile(string uid, eImageImportGetImageType pixelDataRequired, out Object dicomImage, out bool includesMetaHeader, out eEndian endian, out eDicomEncoding dicomEncoding)
        {
            // File bytes are always reported as including a meta header, little-endian and
            // implicitly encoded, whatever the file actually holds.
            includesMetaHeader = true;
            endian = eEndian.ENDIAN_LITTLE;
            dicomEncoding = eDicomEncoding.DICOM_ENCODING_IMPLICIT;

            // An unknown UID shows an error box and returns a null image.
            if (!_stringUids.ContainsKey(uid))
            {
                MessageBox.Show(Strings.LoadManager_ImageNotFound, Strings.Error);
                dicomImage = null;
                return;
            }

            string fileName = _stringUids[uid];

            try
            {
                FileInfo file = new FileInfo(fileName);
                long length = file.Length;
                BinaryReader reader = new BinaryReader(new FileStream(fileName, FileMode.Open, FileAccess.Read));
                // Reads the whole file in one call, with the length cast to int; any failure shows
                // the exception text and yields null.
                dicomImage = reader.ReadBytes((int)length);
                reader.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), Strings.LoadManager_ReadError);
                dicomImage = null;
            }
        }

        private void GetDicomImage(string uid, eImageImportGetImageType pixelDataRequired, out Object dicomImage, out bool includesMetaHeader, out eEndian endian, out eDicomEncoding dicomEncoding)
        {
            includesMetaHeader = true;
            // Unlike the file path, this path reports big-endian data.
            endian = eEndian.ENDIAN_BIG;
            dicomEncoding = eDicomEncoding.DICOM_ENCODING_IMPLICIT;
            dicomImage = null;

            // An unknown UID returns a null image without any message.
            if (!_dicomImageUids.ContainsKey(uid))
                return;

            ImageDicomFileDocumentViewModel image = _dicomImageUids[uid];

            image.Decompress();

            try
            {
                Stream stream = null;

                // A cached file on disk is read directly; otherwise the view model is serialized
                // into memory.
                if (((DicomFileDocument)image.Model).CachedFilePath  != null && File.Exists(((DicomFileDocument)image.Model).CachedFilePath))
                {
                    stream = new FileStream(((DicomFileDocument)image.Model).CachedFilePath, FileMode.Open, FileAccess.Read);
                }
                else
                {
                    // It is much faster to convert the dicom file to an image buffer first, but it requires "the most" amount of ram.
                    // So, lets hit the largest amounts that we would need for the .5 GB of 16 bit data.  
                    // If that fails, then save as a temporary file and read from there.
                    bool worked = false;
                    bool outOfMemoryOccurrred = false;
                    while (!worked)
                    {
                        try
                        {
                            // 532480 bytes is only the starting capacity; the MemoryStream grows
                            // as SaveTo writes.
                            MemoryStream memoryStream = new MemoryStream(532480);
                            image.SaveTo(memoryStream);
                            memoryStream.Position = 0;
                            stream = memoryStream;
                            worked = true;
                        }
                        catch(OutOfMemoryException)
                        {
                            // The first OutOfMemoryException raises OutOfMemory and retries once.
                            // A second one rethrows, and the outer catch turns it into a null
                            // image.
                            if (!outOfMemoryOccurrred)
                            {
                                this.OnOutOfMemory();
                                outOfMemoryOccurrred = true;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }

                // Disposing the reader also closes the file or memory stream underneath it.
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    bool worked = false;
                    bool outOfMemoryOccurrred = false;
                    while (!worked)
                    {
                        try
                        {
                            // The same single-retry rule applies when copying the stream into the
                            // byte array.
                            dicomImage = reader.ReadBytes((int) stream.Length);
                            worked = true;
                        }
                        catch (OutOfMemoryException)
                        {
                            if (!outOfMemoryOccurrred)
                            {
                                this.OnOutOfMemory();
                                outOfMemoryOccurrred = true;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
                // Any failure, including a second out-of-memory error, yields a null image without
                // a message.
                dicomImage = null;
            }
        }

        public void OnWarning(uint description, object detail, out bool proceed)
        {
            // Every warning is accepted and the import continues.
            proceed = true;
        }
        #endregion
    }
}
