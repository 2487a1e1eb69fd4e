/*
 * Stores one user's saved hanging protocol as a data contract, including which presenter it
 * targets and a string payload in Data.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [DataContract]
    [Serializable]
	public class HangingProtocolInfo
	{
		[DataMember]
		public int ID { get; set; }

		[DataMember]
		public string UID { get; set; }

		[DataMember]
		public int UserID { get; set; }

		[DataMember]
		public PresenterType Presenter { get; set; }

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Data { get; set; }

		[DataMember]
		public decimal Version { get; set; }

		[DataMember]
		public DateTime LastUpdatedDate { get; set; }

		public enum PresenterType : int
		{
			Classic = 0,
            /// <summary>
            /// Implicitly 1, one past Classic.
            /// </summary>
            Mammo
		}
	}
}
