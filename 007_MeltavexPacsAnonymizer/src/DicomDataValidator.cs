/*
 * Checks the holders filled by DicomDataExtractor against their flags and throws a plain Exception
 * when a required value is missing. Patient data needs an ID, and the study, series and dataset
 * each need a UID.
 */
using System;

namespace Meltavex.Pacs.Anonymizer
{
    class DicomDataValidator
    {
        public bool TrimPatientIDs = true;

        public void ValidatePatientData(DicomPatientData patient, PatientDataSpecified specified)
        {

            if (specified.ID && TrimPatientIDs)
            {
                // For example " 00123 " becomes "123", while "000" becomes empty and then fails
                // the check below.
                patient.ID = patient.ID.Trim().TrimStart(new char[] { '0' });
            }

            if (!specified.ID || patient.ID.Length == 0) 
            {
                throw new Exception("Anonymizer could not validate patient data.");
            }
        }

        public void ValidateStudyData(DicomStudyData study, StudyDataSpecified specified)
        {

            if (!specified.UID || study.UID.Length == 0)
            {
                throw new Exception("Anonymizer could not validate study data.");
            }
        }

        public void ValidateSeriesData(DicomSeriesData series, SeriesDataSpecified specified)
        {
            if (!specified.UID || series.UID.Length == 0)  
            {
                throw new Exception("Anonymizer could not validate series data.");
            }
        }

        internal void ValidateDatasetData(DicomDatasetData dataset, DatasetDataSpecified specified)
        {
            if (!specified.UID || dataset.UID.Length == 0)  
            {
                throw new Exception("Anonymizer could not validate dataset data.");
            }
        }

    }

}
