using System;

namespace Meltavex.Common.DicomData.Iod
{

	/// <summary>
	/// VOILUTSequenceIOD.
	/// </summary>
	public sealed class VOILUTSequenceIOD : SQIOD
	{
		///<summary>
		/// Creates a VOILUTSequenceIOD.
		///</summary>
		public VOILUTSequenceIOD()
			: base(VrDictionary.Tags.VoiLutSequence)
		{
		}

		///<summary>
		/// Creates a VOILUTSequenceIOD for the given Element.
		///</summary>
		///<param name="e"> The Element for the current VOILUT Sequence.</param>
		/// <exception cref="T:System.ArgumentNullException">Thrown when e is null.</exception>
		public VOILUTSequenceIOD( Meltavex.Common.DicomData.Element e )
			: base(e)
		{
			// This check runs only after the base constructor has already received e.
			if( e == null )
				throw( new System.ArgumentNullException( "e" ) );
			// Any element other than the VOI LUT sequence is refused; the message text names a
			// different sequence but the tag test is what decides.
			if( e.Tag != VrDictionary.Tags.VoiLutSequence )
				throw( new System.ApplicationException( "Invalid Element for Procedure Code Sequence" ) );
		}

		/// <summary>
		/// Accesses the LUT Descriptor.
		/// </summary>
		public LUTDescriptorIOD LutDrescriptor
		{
			get
			{
				// A missing descriptor is added empty to this item so the wrapper always has an
				// element to hold.
				if( !this.Exists(VrDictionary.Tags.LutDescriptor) )
				{
					this.e.Add( new Element( VrDictionary.Tags.LutDescriptor, VR.US ) );
				}
				
				return new LUTDescriptorIOD( this.e.GetSequenceElement(VrDictionary.Tags.LutDescriptor) );
			}
		}
		
		/// <summary>
		/// Accesses the LUT Explanation.
		/// </summary>
		public string LutExplanation
		{
			get
			{
				return this.GetString(VrDictionary.Tags.LutExplanation);
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString(VrDictionary.Tags.LutExplanation, VR.LO, value);
			}
		}

		/// <summary>
		/// Accesses the LUT Data.
		/// </summary>
		public Element LUTData
		{
			get
			{
				// Returns the raw element, or null when absent; nothing is created on read here.
				if( this.e.Exists(VrDictionary.Tags.LutData) )
				{
					return this.e.GetSequenceElement(VrDictionary.Tags.LutData);
				}
				else
					return null;
			}
		}
	}
}
