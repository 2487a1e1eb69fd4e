using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Wrapper class around the Waveform Identification Module.
	/// </summary>
	public sealed class WaveformIdentificationModuleIOD : IODLegacy
	{
		/// <summary>
		/// Creates the Waveform Identification Module.
		/// </summary>
		public WaveformIdentificationModuleIOD()
		{
		}

		/// <summary>
		/// Creates the Waveform Identification Module with the given ElementList instance.
		/// </summary>
		/// <param name="el"> The specified ElementList instance.</param>
		public WaveformIdentificationModuleIOD(ElementList el) : base(el)
		{
		}	

		/// <summary>
		/// Accesses the Instance Number.
		/// </summary>
		public int InstanceNumber
		{
			get
			{
				// The attribute is read as an unsigned short although the property is an int.
				return this.GetUShort( VrDictionary.Tags.InstanceNumber );
			}
			set
			{
				// The cast to short keeps only the low 16 bits, so values above 32767 wrap to
				// negative, for example 40000 becomes -25536.
				this.SetUShort( VrDictionary.Tags.InstanceNumber, (short)value );
			}
		}

		/// <summary>
		/// Accesses the Content Date.
		/// </summary>
		public DateTime ContentDate
		{
			get
			{
				return this.GetDate( VrDictionary.Tags.ContentDate );
			}
			set
			{
				this.SetDate( VrDictionary.Tags.ContentDate, value );
			}
		}

		/// <summary>
		/// Accesses the Content Time.
		/// </summary>
		public DateTime ContentTime
		{
			get
			{
				return this.GetTime( VrDictionary.Tags.ContentTime );
			}
			set
			{
				this.SetTime( VrDictionary.Tags.ContentTime, value );
			}
		}

		/// <summary>
		/// Accesses the Content Date and Content Time.
		/// </summary>
		public DateTime ContentDateTime
		{
			get
			{
				// Date and time live in two attributes and are combined on read.
				return this.GetCombinedDateTime( VrDictionary.Tags.ContentDate, VrDictionary.Tags.ContentTime );
			}
			set
			{
				// Both attributes are written from the same value, so the date part goes to one
				// and the time part to the other.
				this.SetDate( VrDictionary.Tags.ContentDate, value );
				this.SetTime( VrDictionary.Tags.ContentTime, value );
			}
		}

		/// <summary>
		/// Accesses the Acquisition Datetime.
		/// </summary>
		/// <remarks>The Acquisition Datetime Attribute is required in IODs, but may be missing.
		/// </remarks>
		public DateTime AcquisitionDatetime
		{
			get
			{
				return this.GetDateTime( VrDictionary.Tags.AcquisitionDateTime );
			}
			set
			{
				this.SetDateTime(VrDictionary.Tags.AcquisitionDateTime, value);
			}
		}

		/// <summary>
		/// Accesses the Referenced Instance Sequence.
		/// </summary>
		public ReferencedInstanceIOD ReferencedInstanceSequence
		{
			get
			{
				// A missing sequence is added empty on read, so merely viewing it changes the data
				// set.
				if( !this.elist.Exists( VrDictionary.Tags.ReferencedInstanceSequence ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.ReferencedInstanceSequence, VR.SQ ) );
				}

				return new ReferencedInstanceIOD( this.elist.Get(VrDictionary.Tags.ReferencedInstanceSequence) );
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
				// Written as a UID, while read back through the abstract syntax lookup.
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

		/// <summary>
		/// Accesses the Purpose Of Reference Code Sequence.
		/// </summary>
		public CodeSequenceMacroIOD PurposeOfReferenceCodeSequence
		{
			get
			{
				// Same add-on-read rule as the referenced instance sequence.
				if( !this.elist.Exists( VrDictionary.Tags.PurposeOfReferenceCodeSequence ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.PurposeOfReferenceCodeSequence, VR.SQ ) );
				}

				return new CodeSequenceMacroIOD( this.elist.Get(VrDictionary.Tags.PurposeOfReferenceCodeSequence) );
			}
		}
	}
}
