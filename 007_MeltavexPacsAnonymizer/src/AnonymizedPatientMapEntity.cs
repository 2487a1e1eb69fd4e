/*
 * Holds one patient mapping row: a source patient hash string paired with the replacement
 * identifier, group, first and last name, gender and birth time that stand in for that patient.
 * Every property is an ordered data member over a plain backing field, and the birth-time setter
 * is the only one that changes its input before storing it. As in the other map entities,
 * Initialize runs both from the constructor and before deserialization.
 */
using System;
using System.Runtime.Serialization;


namespace Meltavex.Pacs.Anonymizer
{
    [DataContract(IsReference = true)]
    public class AnonymizedPatientMapEntity
    {

        public AnonymizedPatientMapEntity()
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

        private string _SourcePatientHash;
        [DataMember(Order = 2)]
        public string SourcePatientHash
        {
            get
            {
                return _SourcePatientHash;
            }
			set
			{
				if (_SourcePatientHash != value)
				{
					_SourcePatientHash = value;
				}
			}
        }

        private string _AnonymizedPatientId;
        [DataMember(Order = 3)]
        public string AnonymizedPatientId
        {
            get
            {
                return _AnonymizedPatientId;
            }
			set
			{
				if (_AnonymizedPatientId != value)
				{
					_AnonymizedPatientId = value;
				}
			}
        }

        private string _AnonymizedPatientGroup;
        [DataMember(Order = 4)]
        public string AnonymizedPatientGroup
        {
            get
            {
                return _AnonymizedPatientGroup;
            }
			set
			{
				if (_AnonymizedPatientGroup != value)
				{
					_AnonymizedPatientGroup = value;
				}
			}
        }

        private string _AnonymizedFirstName;
        [DataMember(Order = 5)]
        public string AnonymizedFirstName
        {
            get
            {
                return _AnonymizedFirstName;
            }
			set
			{
				if (_AnonymizedFirstName != value)
				{
					_AnonymizedFirstName = value;
				}
			}
        }

        private string _AnonymizedLastName;
        [DataMember(Order = 6)]
        public string AnonymizedLastName
        {
            get
            {
                return _AnonymizedLastName;
            }
			set
			{
				if (_AnonymizedLastName != value)
				{
					_AnonymizedLastName = value;
				}
			}
        }

        private string _AnonymizedPatientGender;
        [DataMember(Order = 7)]
        public string AnonymizedPatientGender
        {
            get
            {
                return _AnonymizedPatientGender;
            }
			set
			{
				if (_AnonymizedPatientGender != value)
				{
					_AnonymizedPatientGender = value;
				}
			}
        }

        private DateTime  _AnonymizedBirthTime;
        [DataMember(Order = 8)]
        public DateTime AnonymizedBirthTime
        {
            get
            {
                return _AnonymizedBirthTime;
            }
			set
			{
				// An Unspecified value is read as local time, converted to UTC and back, so it is
				// stored with Kind Local at the same clock time; for example 10:00 Unspecified
				// becomes 10:00 Local, though times skipped or repeated by a daylight-saving
				// change may shift. Utc and Local values are stored as given.
				if (value.Kind == DateTimeKind.Unspecified)
				{
					value = value.ToUniversalTime().ToLocalTime();
				}
				// DateTime equality compares ticks and ignores Kind, so a value with the same
				// clock time but a different Kind leaves the stored value, and its Kind,
				// unchanged.
				if (_AnonymizedBirthTime != value)
				{
					_AnonymizedBirthTime = value;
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
