/*
 * Base identifier for query/retrieve messages: it wraps an element list and maps the level,
 * instance availability, retrieve AE title and storage media file-set attributes to typed
 * properties. The two enum-backed getters trim and upper-case the stored text, compare it with
 * enum names and fall back to UNKNOWN. Their setters write the enum name back as a CS string.
 * PatientIOD builds on this class by adding the patient-level keys.
 */
using System;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    public class QueryRetrieveIOD : IODLegacy
    {

        #region Constructors
        /// <summary>
        /// Create a blank Query Retrieve IOD
        /// </summary>
        public QueryRetrieveIOD()
        {
        }
        
        /// <summary>
        /// Construct a Query Retrieve IOD from the elementlist.  This will do no processing to make sure
        /// that it contains valid data.
        /// </summary>
        /// <param name="el"></param>
        public QueryRetrieveIOD(ElementList el)
            : base(el)
        {
        }
        #endregion

        #region Availability
        /// <summary>
        /// UNKNOWN has no branch of its own in the InstanceAvailability getter; it is returned for
        /// any text that does not match the other three names.
        /// </summary>
        public enum Availability { ONLINE, NEARLINE, OFFLINE, UNKNOWN };
        #endregion


        #region Properties

        public Meltavex.Common.DicomData.Enums.LevelType QueryRetrieveLevel
        {
            get
            {
                string strLevelType = GetString(VrDictionary.Tags.QueryRetrieveLevel);
                // Null, empty or blank text counts as having no level and gives UNKNOWN before any
                // trimming takes place.
                if( string.IsNullOrWhiteSpace(strLevelType)==true)
                {
                    return Meltavex.Common.DicomData.Enums.LevelType.UNKNOWN;
                }
                // Normalising the text first lets stored values differing only in spacing or case
                // match. For example, ' study ' trims to 'study', upper-cases to 'STUDY' and
                // returns LevelType.STUDY.
                strLevelType = strLevelType.Trim();
                strLevelType = strLevelType.ToUpper();
                if (strLevelType == Meltavex.Common.DicomData.Enums.LevelType.IMAGE.ToString())
                {
                    return Meltavex.Common.DicomData.Enums.LevelType.IMAGE;
                }
                else if (strLevelType == Meltavex.Common.DicomData.Enums.LevelType.PATIENT.ToString())
                {
                    return Meltavex.Common.DicomData.Enums.LevelType.PATIENT;
                }
                else if (strLevelType == Meltavex.Common.DicomData.Enums.LevelType.SERIES.ToString())
                {
                    return Meltavex.Common.DicomData.Enums.LevelType.SERIES;
                }
                else if (strLevelType == Meltavex.Common.DicomData.Enums.LevelType.STUDY.ToString())
                {
                    return Meltavex.Common.DicomData.Enums.LevelType.STUDY;
                }
                // Any text that is not one of the four names, such as 'FRAME', ends here and gives
                // UNKNOWN.
                return Meltavex.Common.DicomData.Enums.LevelType.UNKNOWN;
            }
            set
            {
                // The enum name itself is written, so setting UNKNOWN stores the literal text
                // UNKNOWN.
                SetString(VrDictionary.Tags.QueryRetrieveLevel,VR.CS, value.ToString());
            }
        }

        public Availability InstanceAvailability
        {
            get
            {
                // The stored text is trimmed and upper-cased, so 'online ' matches ONLINE, while
                // empty text or any other value gives UNKNOWN.
                string strRecordInUseFlag = GetString(VrDictionary.Tags.InstanceAvailability).Trim().ToUpper();
                if (strRecordInUseFlag == Availability.NEARLINE.ToString())
                {
                    return Availability.NEARLINE;
                }
                else if (strRecordInUseFlag == Availability.OFFLINE.ToString())
                {
                    return Availability.OFFLINE;
                }
                else if (strRecordInUseFlag == Availability.ONLINE.ToString())
                {
                    return Availability.ONLINE;
                }
                return Availability.UNKNOWN;
            }
            set
            {
                SetString(VrDictionary.Tags.InstanceAvailability, VR.CS, value.ToString());
            }
        }

        public string RetrieveAETitle
        {
            get
            {
                return GetString(VrDictionary.Tags.RetrieveAETitle);
            }
            set
            {
                // Null is refused, and any other value, including an empty string, is stored as an
                // AE value.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.RetrieveAETitle,VR.AE, value);
            }
        }

        /// <summary>
        /// Human readble name of the media storage file set
        /// </summary>
        public string StorageMediaFileSetID
        {
            get
            {
                return GetString(VrDictionary.Tags.StorageMediaFileSetId);
            }
            set
            {
                SetString(VrDictionary.Tags.StorageMediaFileSetId, VR.SH, value);
            }
        }

        /// <summary>
        /// UID of the storage media file set
        /// </summary>
        public Uid StorageMediaFileSetUID
        {
            get
            {
                return GetUid(VrDictionary.Tags.StorageMediaFileSetUid);
            }
            set
            {
                // The explicit cast turns the Uid into its string form, which is then stored as a
                // UI value.
                SetString(VrDictionary.Tags.StorageMediaFileSetUid, VR.UI, (string)value);
            }
        }
        #endregion
    }

} //Meltavex.Common.DicomCommunications.QueryRetrieve
