/*
 * Holds a study UID whose setter refuses null or empty values.
 */
using System;

namespace Meltavex.PACS.Services
{
    [Serializable]
    public class ReportIdentifier
    {
        private string _studyUID;

        /// <summary>
        /// Study intance UID for the desired study.
        /// </summary>
        public string StudyUID
        {
            get { return _studyUID; }
            set
            {
                // Null or empty throws and leaves the old value in place, while a whitespace-only
                // UID passes. An instance whose UID was never set still reads null.
                if (!String.IsNullOrEmpty(value))
                {
                    _studyUID = value;
                }
                else
                {
                    throw new Exception("Study UID is required.");
                }
            }
        }
    }
}
