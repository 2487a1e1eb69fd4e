namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	///     <b>CT Series IOD Module</b>
	///     <para>
	///     Used in CT Images
	///     </para>
	/// </summary>
	public sealed class CTSeriesModuleIOD : IODLegacy
	{
		/// <summary> Default constructor (required for serialization) </summary>
		public CTSeriesModuleIOD() {}

		/// <summary> C'tor assuming existing formatted data (used when wrapping datasets) </summary>
		public CTSeriesModuleIOD( ElementList el ) : base( el ) {}

		/// <summary> Modality </summary>
		public string Modality
		{
			get { return GetString( VrDictionary.Tags.Modality ); }

			set
			{
				// Modality must not be null. It is stored as a CS code string.
				if(value == null)
					throw new System.ArgumentNullException( "value" );

				SetString( VrDictionary.Tags.Modality, VR.CS, value );
			}
		}

		/// <summary> Referenced Performed Procedure Step Sequence </summary>
		public ReferencedInstanceIOD ReferencedPerformedProcedureStepSequence
		{
			// There is no setter, so callers change the referenced step through the returned
			// object, not by replacing it.
			get { return GetReferencedInstanceIOD( VrDictionary.Tags.ReferencedPerformedProcedureStepSequence ); }
		}
	}
}
