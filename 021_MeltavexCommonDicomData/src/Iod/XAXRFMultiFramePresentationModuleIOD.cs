using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Wrapper class around the XAXRF Multi-Frame Presentation Module.
	/// </summary>
	public sealed class XAXRFMultiFramePresentationModuleIOD : IODLegacy
	{
		/// <summary>
		/// Creates the XAXRF Multi-Frame Presentation Module.
		/// </summary>
		public XAXRFMultiFramePresentationModuleIOD()
		{
		}

		/// <summary>
		/// Creates the XAXRF Multi-Frame Presentation Module with the given ElementList instance.
		/// </summary>
		/// <param name="el"> The specified ElementList instance.</param>
		public XAXRFMultiFramePresentationModuleIOD(ElementList el) : base(el)
		{
		}	

		/// <summary>
		/// Accesses the Preferred Playback Sequencing.
		/// </summary>
		public int PreferredPlaybackSequencing
		{
			get
			{
				// Read as an unsigned short into an int.
				return this.GetUShort( VrDictionary.Tags.PreferredPlaybackSequencing );
			}
			set
			{
				// The short cast wraps values above 32767 to negative.
				this.SetUShort( VrDictionary.Tags.PreferredPlaybackSequencing, (short)value );
			}
		}

		/// <summary>
		/// Accesses the Frame Display Sequence.
		/// </summary>
		public ReferencedInstanceIOD FrameDisplaySequence
		{
			get
			{
				// A missing frame display sequence is added empty on read.
				if( !this.elist.Exists( VrDictionary.Tags.FrameDisplaySequence ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.FrameDisplaySequence, VR.SQ ) );
				}

				return new ReferencedInstanceIOD( this.elist.Get(VrDictionary.Tags.FrameDisplaySequence) );
			}
		}

		/// <summary>
		/// Accesses the Start Trim.
		/// </summary>
		public string StartTrim
		{
			get
			{
				return this.GetString( VrDictionary.Tags.StartTrim );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				// Trim values are IS strings; they are not checked against the frame count here.
				this.SetString( VrDictionary.Tags.StartTrim, VR.IS, value );
			}
		}

		/// <summary>
		/// Accesses the Stop Trim.
		/// </summary>
		public string StopTrim
		{
			get
			{
				return this.GetString( VrDictionary.Tags.StopTrim );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.StopTrim, VR.IS, value );
			}
		}

		/// <summary>
		/// Accesses the Skip Frame Range Flag.
		/// </summary>
		public string SkipFrameRangeFlag
		{
			get
			{
				return this.GetString( VrDictionary.Tags.SkipFrameRangeFlag );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.SkipFrameRangeFlag, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the Recommended Display Frame Rate In Float.
		/// </summary>
		public FloatList RecommendedDisplayFrameRateinFloat
		{
			get
			{

				// An empty FL element is created when missing so the list has a backing element.
				if( !this.elist.Exists( VrDictionary.Tags.RecommendedDisplayFrameRateinFloat ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.RecommendedDisplayFrameRateinFloat, VR.FL ) );
				}

				return new FloatList( this.elist.Get(VrDictionary.Tags.RecommendedDisplayFrameRateinFloat) );
			}
		}

		/// <summary>
		/// Accesses the Recommended View Mode.
		/// </summary>
		public string RecommendedViewingMode
		{
			get
			{
				return this.GetString( VrDictionary.Tags.RecommendedViewingMode );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.RecommendedViewingMode, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the Display Filter Percentage.
		/// </summary>
		public FloatList DisplayFilterPercentage
		{
			get
			{

				// Same add-on-read rule; the percentage is not range-checked here.
				if( !this.elist.Exists( VrDictionary.Tags.DisplayFilterPercentage ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.DisplayFilterPercentage, VR.FL ) );
				}

				return new FloatList( this.elist.Get(VrDictionary.Tags.DisplayFilterPercentage) );
			}
		}
	}
}
