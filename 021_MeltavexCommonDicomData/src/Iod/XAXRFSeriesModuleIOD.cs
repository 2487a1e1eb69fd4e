using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Wrapper class around the XAXRF Series Module.
	/// </summary>
	public sealed class XAXRFSeriesModuleIOD : IODLegacy
	{
		/// <summary>
		/// Creates the XAXRF Series Module.
		/// </summary>
		public XAXRFSeriesModuleIOD()
		{
		}

		/// <summary>
		/// Creates the XAXRF Series Module with the given ElementList instance.
		/// </summary>
		/// <param name="el"> The specified ElementList instance.</param>
		public XAXRFSeriesModuleIOD(ElementList el) : base(el)
		{
		}	

		/// <summary>
		/// Accesses the Modality.
		/// </summary>
		public string Modality
		{
			get
			{
				return this.GetString( VrDictionary.Tags.Modality );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.Modality, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the Series Number.
		/// </summary>
		public int SeriesNumber
		{
			get
			{
				return this.GetInteger(VrDictionary.Tags.SeriesNumber);
			}
			set
			{
				this.SetInteger(VrDictionary.Tags.SeriesNumber, value);
			}
		}

		/// <summary>
		/// Accesses the Referenced Performed Procedure Step Sequence.
		/// </summary>
		public ReferencedInstanceIOD ReferencedPerformedProcedureStepSequence
		{
			get
			{
				// Unlike the sequence accessors elsewhere, this uses the shared helper, so whether
				// a missing sequence is created depends on that helper.
				return this.GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedPerformedProcedureStepSequence);
			}
		}

		/// <summary>
		/// Accesses the SOP Class UID.
		/// </summary>
		public AbstractSyntax ReferencedSOPClassUID
		{
			get
			{
				return this.GetASN(VrDictionary.Tags.ReferencedSopClassUid);
			}
			set
			{
				// Written as a UID and read back through the abstract syntax lookup.
				this.SetUid(VrDictionary.Tags.ReferencedSopClassUid, value);
			}
		}

		/// <summary>
		/// Accesses the SOP Instance UID.
		/// </summary>
		public Uid ReferencedSOPInstanceUID
		{
			get
			{
				return this.GetUid(VrDictionary.Tags.ReferencedSopInstanceUid);
			}
			set
			{
				this.SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value);
			}
		}
	}
}
