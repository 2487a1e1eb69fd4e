/*
 * Declares reading, updating and removing DICOM labels, optionally filtered by modality, with no
 * WCF attributes.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface IDicomLabelsData
    {
        List<DicomLabelInfo> ReadDicomLabels();
        List<DicomLabelInfo> ReadDicomLabelsByModality(string modality);
        /// <summary>
        /// Returns a list of DicomLabelInfo after the update.
        /// </summary>
        List<DicomLabelInfo> UpdateDicomLabel(DicomLabel label);
        void RemoveDicomLabel(DicomLabelInfo label);
    }
}
