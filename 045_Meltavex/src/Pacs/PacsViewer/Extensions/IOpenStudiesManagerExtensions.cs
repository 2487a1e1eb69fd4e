/*
 * Filters the studies held by an IOpenStudiesManager down to the ones belonging to a single
 * patient. A study matches only when both its patient group and its patient ID equal those of the
 * given patient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.DicomViewer.Interfaces;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.Documents;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.PacsViewer.Extensions
{
    internal static class IOpenStudiesManagerExtensions
    {
        public static IEnumerable<StudyDocumentViewModel> GetStudiesForPatient(this IOpenStudiesManager obj,
                                                                 Patient patient)
        {
            if (patient == null)
                throw new ArgumentNullException("patient");

            // The Where is deferred, so Studies is enumerated and each match is tested only when
            // the caller iterates the result.
            return from o in obj.Studies
                   where o.Model.DocumentData.Patient.PatientGroup == patient.PatientGroup &&
                         o.Model.DocumentData.Patient.ID == patient.ID
                   select o;
        }    
    }
}
