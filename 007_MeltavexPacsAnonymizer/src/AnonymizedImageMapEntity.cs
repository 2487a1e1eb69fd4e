/*
 * Holds one row that pairs a source image hash string with its anonymized image UID, along with
 * the plain long values AnonStudyId and AnonSeriesId that place it under a study row and a series
 * row. The class is a data contract, and the same Initialize step runs from the constructor and
 * again before deserialization, so both ways of creating an instance start from the same state.
 */
using System.Runtime.Serialization;


namespace Meltavex.Pacs.Anonymizer
{
    /// <summary>
    /// IsReference makes the DataContractSerializer write each instance once and refer back to it
    /// by id, so a graph that reaches one entity twice still yields a single object.
    /// </summary>
    [DataContract(IsReference = true)]
    public class AnonymizedImageMapEntity
    {

        public AnonymizedImageMapEntity()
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
				// The guard only skips rewriting an equal value; no other work is tied to a
				// change.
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

        private long _AnonSeriesId;
        [DataMember(Order = 3)]
        public long AnonSeriesId
        {
            get
            {
                return _AnonSeriesId;
            }
			set
			{
				if (_AnonSeriesId != value)
				{
					_AnonSeriesId = value;
				}
			}
        }

        private string _SourceImageHash;
        [DataMember(Order = 4)]
        public string SourceImageHash
        {
            get
            {
                return _SourceImageHash;
            }
			set
			{
				if (_SourceImageHash != value)
				{
					_SourceImageHash = value;
				}
			}
        }

        private string _AnonymizedImageUid;
        [DataMember(Order = 5)]
        public string AnonymizedImageUid
        {
            get
            {
                return _AnonymizedImageUid;
            }
			set
			{
				if (_AnonymizedImageUid != value)
				{
					_AnonymizedImageUid = value;
				}
			}
        }


        private void Initialize()
        {
        }

        /// <summary>
        /// DataContractSerializer creates objects without running their constructors, so this
        /// callback gives deserialized instances the same Initialize step.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializing]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }
    }
}
