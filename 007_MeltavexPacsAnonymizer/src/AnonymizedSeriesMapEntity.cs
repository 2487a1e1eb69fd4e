/*
 * Holds one series mapping row: a source series hash string paired with its anonymized series UID,
 * plus the long AnonStudyId that ties it to a study row by value only, with no navigation
 * property. Like the other map entities, it is an ordered data contract whose Initialize step runs
 * from the constructor and before deserialization.
 */
using System.Runtime.Serialization;


namespace Meltavex.Pacs.Anonymizer
{
    [DataContract(IsReference = true)]
    public class AnonymizedSeriesMapEntity
    {

        public AnonymizedSeriesMapEntity()
        {
            Initialize();
        }

        private long _Id;
        /// <summary>
        /// Order fixes the member sequence in serialized output; Id is member 1 in every map
        /// entity.
        /// </summary>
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

        private long _AnonStudyId;
        [DataMember(Order = 2)]
        public long AnonStudyId
        {
            get
            {
                return _AnonStudyId;
            }
			set
			{
				if (_AnonStudyId != value)
				{
					_AnonStudyId = value;
				}
			}
        }

        private string _SourceSeriesHash;
        [DataMember(Order = 3)]
        public string SourceSeriesHash
        {
            get
            {
                return _SourceSeriesHash;
            }
			set
			{
				if (_SourceSeriesHash != value)
				{
					_SourceSeriesHash = value;
				}
			}
        }

        private string _AnonymizedSeriesUid;
        [DataMember(Order = 4)]
        public string AnonymizedSeriesUid
        {
            get
            {
                return _AnonymizedSeriesUid;
            }
			set
			{
				if (_AnonymizedSeriesUid != value)
				{
					_AnonymizedSeriesUid = value;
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
