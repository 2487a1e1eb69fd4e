using System.Xml.Serialization;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.MammographyStudyPresenter.Models
{
	/// <summary>
	/// Represents a mammography study presenter hanging protocol description.
	/// </summary>
	[XmlType(Namespace = "urn:mammographystudypresenter")]
	[XmlRootAttribute(Namespace = "urn:mammographystudypresenter")]
	public sealed class HangingProtocol : HangingProtocolDefinition
	{
		#region HangingProtocol Class Constructor

		public HangingProtocol()
		{
			// New instances and XML-deserialised ones without an Enabled element start enabled.
			this.Enabled = true;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets a positive integer number that determines the
		/// order of the hanging protocol in the sequence.
		/// </summary>
		public uint Number
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a flag that indicates whether this instance is
		/// enabled or not.
		/// </summary>
		public bool Enabled
		{
			get;
			set;
		}
		#endregion

		#region Public Methods

		public override HangingProtocolDefinition Clone()
		{
			// The base Clone is expected to build its copy through CreateInstance, so the cast
			// yields this type; only the fields added here are copied afterwards.
			HangingProtocol hp = (base.Clone() as HangingProtocol);
			hp.Enabled = this.Enabled;
			hp.Number = this.Number;
			return hp;
		}

		#endregion

		#region HangingProtocolDefinition Members

		protected override HangingProtocolDefinition CreateInstance()
		{
			return new HangingProtocol();
		}

		protected override bool AreEqual(HangingProtocolDefinition rhs)
		{
			var tmp = rhs as HangingProtocol;
			// Only the fields declared here are compared; any base-class comparison is left to the
			// caller of this override.
			return (tmp != null && this.Enabled == tmp.Enabled && this.Number == tmp.Number);
		}

		#endregion
	}
}
