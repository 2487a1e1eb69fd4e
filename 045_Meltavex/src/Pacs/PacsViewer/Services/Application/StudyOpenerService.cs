/*
 * Forwards study-open requests to the DICOM viewer. It copies the incoming sequence into a list,
 * so the caller's enumerable is read exactly once, here.
 */
using System;
using System.Collections.Generic;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.PacsViewer.Services.Application
{
    using DicomViewer = Meltavex.Applications.PacsViewer.DicomViewer.DicomViewer;
    internal class StudyOpenerService : IStudyOpener
    {
        private DicomViewer _dicomViewer;

        public StudyOpenerService(DicomViewer dicomViewer)
        {
            // A null viewer is rejected at construction, so Open can call it without a check.
            if(dicomViewer == null)
                throw new ArgumentNullException("dicomViewer");
            
            _dicomViewer = dicomViewer;
        }

        public void Open(IEnumerable<OpenStudyInfo> studies, bool addToCurrentWorkspace)
        {
            _dicomViewer.OpenStudies(new List<OpenStudyInfo>(studies), addToCurrentWorkspace);
        }
    }
}
