/*
 * Bundles one query result as up to four data rows: patient, study, series and image. The
 * constructor sets only the patient, and the other three are filled through their setters, so how
 * many are set depends on how deep the query went. Clone gives a new holder that shares the same
 * row objects.
 */
using System;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Object holds patient, study, series and/or image
    /// </summary>
    public class DicomFindMoveResponse : ICloneable
    {
        /// <summary>
        /// Set by the constructor; the study, series and image fields start null and stay so unless
        /// assigned, so callers should check them before use.
        /// </summary>
        private DicomData.PatientsRow m_patient;
        private DicomData.StudiesRow m_study;
        private DicomData.SeriesRow m_series;
        private DicomData.ImagesRow m_image;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="patient"></param>
        public DicomFindMoveResponse(DicomData.PatientsRow patient)
        {
            m_patient = patient;
        }

        /// <summary>
        /// Patient
        /// </summary>
        public DicomData.PatientsRow Patient
        {
            get
            {
                return m_patient;
            }
            set
            {
                m_patient = value;
            }
        }

        /// <summary>
        /// Study 
        /// </summary>
        public DicomData.StudiesRow Study
        {
            get
            {
                return m_study;
            }
            set
            {
                m_study = value;
            }
        }

        /// <summary>
        /// Series
        /// </summary>
        public DicomData.SeriesRow Series
        {
            get
            {
                return m_series;
            }
            set
            {
                m_series = value;
            }
        }

        /// <summary>
        /// Image
        /// </summary>
        public DicomData.ImagesRow Image
        {
            get
            {
                return m_image;
            }
            set
            {
                m_image = value;
            }
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Copies references only, so changing a field of a row through the clone also changes
            // it in the source.
            DicomFindMoveResponse clone = new DicomFindMoveResponse(m_patient);

            // Metadata may not exist depending on the C-FIND/C-MOVE request
            clone.Study = m_study;
            clone.Series = m_series;
            clone.Image = m_image;

            return clone;
        }
    }
}
