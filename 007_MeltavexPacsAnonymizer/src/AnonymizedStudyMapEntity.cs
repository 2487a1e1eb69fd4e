/*
 * Holds one study mapping row: a source study hash string paired with the anonymized study UID,
 * study id and accession, plus the long AnonPatient that refers to a patient row by value only.
 * CreatedOnDate goes through the same Kind normalization as the patient birth time. Initialize
 * runs from the constructor and before deserialization, as in the other map entities.
 */
using System;
using System.Runtime.Serialization;


namespace Meltavex.Pacs.Anonymizer
{
    [DataContract(IsReference = true)]
    public class AnonymizedStudyMapEntity
    {

        public AnonymizedStudyMapEntity()
        {
            Initialize();
        }

        private long _Id;
        [DataMember(Order = 1)]
        public long Id
        {
            get
            {
                return _Id;
            }
			set
			{
				if (_Id != value)
				{
					_Id = value;
				}
			}
        }

        private long _AnonPatient;
        [DataMember(Order = 2)]
        public long AnonPatient
        {
            get
            {
                return _AnonPatient;
            }
			set
			{
				if (_AnonPatient != value)
				{
					_AnonPatient = value;
				}
			}
        }

        private string _SourceStudyHash;
        [DataMember(Order = 3)]
        public string SourceStudyHash
        {
            get
            {
                return _SourceStudyHash;
            }
			set
			{
				if (_SourceStudyHash != value)
				{
					_SourceStudyHash = value;
				}
			}
        }

        private string _AnonymizedStudyUid;
        [DataMember(Order = 4)]
        public string AnonymizedStudyUid
        {
            get
            {
                return _AnonymizedStudyUid;
            }
			set
			{
				if (_AnonymizedStudyUid != value)
				{
					_AnonymizedStudyUid = value;
				}
			}
        }

        private string _AnonymizedStudyId;
        [DataMember(Order = 5)]
        public string AnonymizedStudyId
        {
            get
            {
                return _AnonymizedStudyId;
            }
			set
			{
				if (_AnonymizedStudyId != value)
				{
					_AnonymizedStudyId = value;
				}
			}
        }

        private string _AnonymizedAccession;
        [DataMember(Order = 6)]
        public string AnonymizedAccession
        {
            get
            {
                return _AnonymizedAccession;
            }
			set
			{
				if (_AnonymizedAccession != value)
				{
					_AnonymizedAccession = value;
				}
			}
        }

        private DateTime  _CreatedOnDate;
        [DataMember(Order = 7)]
        public DateTime CreatedOnDate
        {
            get
            {
                return _CreatedOnDate;
            }
			set
			{
				// An Unspecified value is taken as local time and round-tripped through UTC, which
				// keeps its clock time but sets Kind to Local; a value that is already Utc or
				// Local is kept as is.
				if (value.Kind == DateTimeKind.Unspecified)
				{
					value = value.ToUniversalTime().ToLocalTime();
				}
				// The comparison ignores Kind, so setting the same ticks with another Kind, such
				// as 09:00 Utc over a stored 09:00 Local, changes nothing.
				if (_CreatedOnDate != value)
				{
					_CreatedOnDate = value;
				}
			}
        }


        private void Initialize()
        {
        }

        [System.Runtime.Serialization.OnDeserializing]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }
    }
}
