using System;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using System.Linq;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;

namespace Meltavex.Pacs.PacsViewer.Extensions
{
    /// <summary>
    /// Adds extension methods to the StudyDocumentViewModel Class.
    /// </summary>
    public static class StudyDocumentViewModelExtensions
    {
        /// <summary>
        /// Determines whether this StudyDocumentViewModel has any CAD Markers
        /// </summary>
        /// <param name="sdvm"> This object</param>
        /// <returns>True if the Study has CAD Markers, False if not</returns>
        public static Boolean StudyHasCadMarkers(this StudyDocumentViewModel sdvm)
        {
            // True when any file in any series carries the Mammography CAD Structured Report SOP
            // class. Files without a SOP Common module are ignored.
            return sdvm.DatasetSeriesList.Any(item => item.Cast<DicomFileDocument>().Select(subItem => subItem.GetIOD<SOPCommonModuleIOD>()).Any(sopCommon => sopCommon != null && sopCommon.SOPClassUID == WellKnownASNs.MammographyCADStructuredReport));                                
        }

        /// <summary>
        /// Is true if the study has Mammography Tomosynthesis files
        /// </summary>
        /// <param name="study">the StudyDocumentViewModel that we are checking</param>
        /// <returns> True if the Series has mammo tomo images</returns>
        public static Boolean StudyHasMammographyTomosynthesisFiles(this StudyDocumentViewModel study)
        {
            // Series that are not yet loaded are loaded first, so the check can be slow on a study
            // that has not been opened.
            if (study.Series == null || study.Series.Count == 0)
                study.LoadOld();

            foreach (DisplaySetDocumentViewModel vm in study.Series)
            {
                foreach(DicomFileDocument doc in vm)
                {
                    SOPCommonModuleIOD sopCommon = doc.GetIOD<SOPCommonModuleIOD>();
                    // Returns at the first breast tomosynthesis image, so a large study is only
                    // fully scanned when it has none.
                    if (sopCommon != null && sopCommon.SOPClassUID == WellKnownASNs.BreastTomosynthesisImageStorage)
                        return true;
                }
            }
            return false;
        }
    }
}
