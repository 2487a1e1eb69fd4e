using System;
using System.IO;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Wrapper class around a VOI LUT Module.
	/// </summary>
	public class VOILUTModuleIOD : IODLegacy
	{
		/// <summary>
		/// Creates the VOL LUT Module.
		/// </summary>
		public VOILUTModuleIOD()
		{
		}

		/// <summary>
		/// Creates the VOL LUT Module with the given ElementList instance.
		/// </summary>
		/// <param name="el"> The specified ElementList instance.</param>
		public VOILUTModuleIOD(ElementList el) : base(el)
		{
		}

		/// <summary>
		/// Determines if the VOI LUT Sequence Exists, so that the 
		/// element accessor need not be used.
		/// </summary>
		public bool HasVOILUTSequence
		{
			get
			{
				// Only checks for presence, so unlike the accessor below it never adds an empty
				// sequence as a side effect.
				return this.BaseElementList.Exists( VrDictionary.Tags.VoiLutSequence );
			}
		}
		
		/// <summary>
		/// Accesses the VOI LUT Sequence
		/// </summary>
		/// <remarks>The VOI LUT Sequence is required when an LUT Description value is present.</remarks>
		public VOILUTSequenceIOD VOILUTSequence
		{
			get
			{
				// Reading this property mutates the data set: a missing sequence is added empty,
				// so a later HasVOILUTSequence returns true.
				if( !this.elist.Exists( VrDictionary.Tags.VoiLutSequence ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.VoiLutSequence, VR.SQ ) );
				}     

				return new VOILUTSequenceIOD( this.elist.Get( VrDictionary.Tags.VoiLutSequence ) );
			}
		}

		/// <summary>
		/// Determines if the LUT Descriptor exists, so that the 
		/// element accessor need not be used.
		/// </summary>
		public bool HasLutDescriptor
		{
			get
			{
				return this.BaseElementList.Exists( VrDictionary.Tags.LutDescriptor );
			}
		}

		/// <summary>
		/// Accesses the LUT Descriptor.
		/// </summary>
		public LUTDescriptorIOD LutDescriptor
		{
			get
			{
				// Checks presence through the module rather than the list directly, then adds an
				// empty US element so the wrapper always has one to hold.
				if( !this.Exists(VrDictionary.Tags.LutDescriptor) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.LutDescriptor, VR.US ) );
				}
				
				return new LUTDescriptorIOD( this.elist.Get(VrDictionary.Tags.LutDescriptor) );
			}
		}

		/// <summary>
		/// Determines if the LUT Explanation exists, so that the 
		/// element accessor need not be used.
		/// </summary>
		public bool HasLutExplanation
		{
			get
			{
				return this.BaseElementList.Exists( VrDictionary.Tags.LutExplanation );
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
				// A null explanation is refused rather than clearing the attribute.
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString(VrDictionary.Tags.LutExplanation, VR.LO, value);
			}
		}

		/// <summary>
		/// Determines if the LUT Data exists, so that the 
		/// element accessor need not be used.
		/// </summary>
		public bool HasLUTData
		{
			get
			{
				return this.BaseElementList.Exists( VrDictionary.Tags.LutData );
			}
		}
	
		/// <summary>
		/// Accesses the LUT Data.
		/// </summary>
		public Stream LUTData
		{
			get
			{
				// Returns null both when the element is absent and when it holds no values, so
				// callers cannot tell the two apart.
				if( this.elist.Exists(VrDictionary.Tags.LutData) )
				{
					Element e = this.elist.Get(VrDictionary.Tags.LutData);
					if( e.VM > 0 )
						return e.GetValue( 0 ) as Stream;
				}

				return null;
			}
			set
			{
				// Replaces the first value if one exists, appends when the element is empty, and
				// creates an OW element when it is missing, so at most the first value is ever
				// written.
				if( this.elist.Exists(VrDictionary.Tags.LutData) )
				{
					Element e = this.elist.Get(VrDictionary.Tags.LutData);
					if( e.VM > 0 )
						e.SetValue( 0, value );
					else
						e.Add( value );
				}
				else
					this.elist.Add( new Element( VrDictionary.Tags.LutData, VR.OW, value ) );
			}
		}

		/// <summary>
		/// Determines if the Window Center exists, so that the 
		/// element accessor need not be used.
		/// </summary>
		public bool HasWindowCenter
		{
			get
			{
				return this.BaseElementList.Exists( VrDictionary.Tags.WindowCenter );
			}
		}

		/// <summary>
		/// Accesses the Window Center.
		/// </summary>
		public DecimalList WindowCenter
		{
			get
			{
				// Reading adds an empty DS element when missing, so probing with this accessor
				// makes HasWindowCenter true afterwards.
				if( !this.elist.Exists( VrDictionary.Tags.WindowCenter ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.WindowCenter, VR.DS ) );
				}

				return new DecimalList( this.elist.Get(VrDictionary.Tags.WindowCenter) );
			}
		}
		
		/// <summary>
		/// Determines if the Window Width exists, so that the 
		/// element accessor need not be used.
		/// </summary>
		public bool HasWindowWidth
		{
			get
			{
				return this.BaseElementList.Exists( VrDictionary.Tags.WindowWidth );
			}
		}

		/// <summary>
		/// Accesses the Window Width.
		/// </summary>
		public DecimalList WindowWidth
		{
			get
			{
				// Same add-on-read rule as the window center; the two lists are kept separately,
				// so nothing here keeps their counts equal.
				if( !this.elist.Exists( VrDictionary.Tags.WindowWidth ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.WindowWidth, VR.DS ) );
				}

				return new DecimalList( this.elist.Get(VrDictionary.Tags.WindowWidth) );
			}
		}

		/// <summary>
		/// Determines if the Window Center and Width Explanation exists, so that the 
		/// element accessor need not be used.
		/// </summary>
		public bool HasWindowCenterWidthExplanation
		{
			get
			{
				return this.BaseElementList.Exists( VrDictionary.Tags.WindowCenterWidthExplanation );
			}
		}

		/// <summary>
		/// Accesses the Window Center and Width Explanation.
		/// </summary>
		public StringList WindowCenterWidthExplanation
		{
			get
			{
				// Creates an empty LO element when missing so the returned list always has a
				// backing element.
				if( !this.elist.Exists( VrDictionary.Tags.WindowCenterWidthExplanation ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.WindowCenterWidthExplanation, VR.LO ) );
				}

				return new StringList( this.elist.Get(VrDictionary.Tags.WindowCenterWidthExplanation) );
			}
		}

		/// <summary>
		/// Determines if the VOI LUT Function exists, so that the 
		/// element accessor need not be used.
		/// </summary>
		public bool HasVOILUTFunction
		{
			get
			{
				return this.BaseElementList.Exists( VrDictionary.Tags.VOILUTFunction );
			}
		}

		/// <summary>
		/// Accesses the VOL LUT Function.
		/// </summary>
		public string VOILUTFunction
		{
			get
			{
				return this.GetString( VrDictionary.Tags.VOILUTFunction );
			}
			set
			{
				// Unlike the other string setters in this module, null is passed through
				// unchecked.
				this.SetString( VrDictionary.Tags.VOILUTFunction, VR.CS, value );
			}
		}
	}
}
