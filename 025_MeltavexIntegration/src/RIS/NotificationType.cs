using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
	/// <summary>
	/// <param name = "Fax">A fax.</param>
	/// <param name = "MobilePhone">A mobile phone call.</param>
	/// <param name = "OfficePhone">A office phone call.</param>
	/// <param name = "HomePhone">A home phone call.</param>
	/// <param name = "Email">An email message.</param>
	/// <param name = "VoiceMessage">A voice message left for someone</param>
	/// <param name = "PersonalContact">A person was contacted and informed of the results.</param>
	/// <param name = "TextMessage">A text message was sent to the receipient.</param>
	/// <param name = "Other">Some other method of communication not listed above.</param>
	/// </summary>
	[Serializable, DataContract]
	public enum NotificationType
	{
		/// <summary>
		/// A fax.
		/// </summary>
		[EnumMember]												Fax,

		/// <summary>
		/// A mobile phone call.
		/// </summary>
		[EnumMember]										MobilePhone,

		/// <summary>
		/// A office phone call.
		/// </summary>
		[EnumMember]										OfficePhone,

		/// <summary>
		/// A home phone call.
		/// </summary>
		[EnumMember]										 HomePhone,

		/// <summary>
		/// An email message.
		/// </summary>
		[EnumMember]											 Email,

		/// <summary>
		/// A voice message left for someone.
		/// </summary>
		[EnumMember]									  VoiceMessage,

		/// <summary>
		/// A person was contacted and informed of the results.
		/// </summary>
		[EnumMember]									PersonalContact,

		/// <summary>
		/// A text message was sent to the receipient.
		/// </summary>
		[EnumMember]									   TextMessage,

		/// <summary>
		/// Some other method of communication not listed above.
		/// </summary>
		[EnumMember]											 Other
	}
}
