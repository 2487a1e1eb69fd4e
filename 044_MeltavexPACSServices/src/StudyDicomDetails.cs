/*
 * Pairs a study UID with its DICOM details held as one string, and nothing here parses that
 * string.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    [DataContract]
    public class StudyDicomDetails
    {
        [DataMember()]
        public String StudyUID
        {
            get;
            set;
        }

        [DataMember()]
        public String DicomDetails
        {
            get;
            set;
        }
    }
}
