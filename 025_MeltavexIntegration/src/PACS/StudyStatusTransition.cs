/*
 * Status change requested through SetStudyStatus; members are explicitly numbered zero through
 * six.
 */
using System.Runtime.Serialization;

namespace Meltavex.Integration.PACS
{
	[DataContract]
	public enum StudyStatusTransition
	{
		Checkout			= 0,

		Undo_Checkout		= 1,

		Review				= 2,

		Reset_To_New		= 3,

		Verify				= 4,

		LockForEdit			= 5,

		Unlock				= 6
	}
}
