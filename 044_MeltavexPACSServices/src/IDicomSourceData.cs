/*
 * Holds the local AE title and DICOM port, and reads, updates, deletes and approves DICOM sources
 * by name, AE title and address.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface IDicomSourceData
    {
        /// <summary>
        /// AETitle and DicomPort are read-only here.
        /// </summary>
        string AETitle { get; }
        Int32 DicomPort { get; }
        List<DicomSourceInfo> ReadDicomSources();
        DicomSourceInfo ReadDicomSource(string name, string aeTitle);
        DicomSourceInfo ReadDicomSourceByAETitle(string aeTitle);
        /// <summary>
        /// Checks the AE title together with the network address and returns a boolean.
        /// </summary>
        bool IsApprovedDicomSource(string aeTitle, string address);
        void DeleteDicomSource(string sourceName, string aeTitle);
        void UpdateDicomSource(DicomSource source);
    }
}
