using System;
using Meltavex.Common.DicomData;
namespace Meltavex.Common.DicomData.Iod
{
	//  C8-19
	public sealed class VisibleLightImageModuleIOD : IODLegacy {
		/// <summary>Creates a new VisibleLightImageModuleIOD object</summary>
		public VisibleLightImageModuleIOD() : base() {} 
		/// <summary>Creates a new VisibleLightImageModuleIOD object using the given ElementList. Note that the elist is NOT copied.</summary>
		public VisibleLightImageModuleIOD( ElementList el) : base(el) {} 
		// ///////////////////////
		// Methods, Properties, Indexers

		/// <summary>Gets the ImageType attribute</summary>
		public ImageTypeIOD ImageType{get{
			if( !elist.Exists( VrDictionary.Tags.ImageType ) ) {
				elist.Add( new Element( VrDictionary.Tags.ImageType, VR.CS ) );
			}
			return new ImageTypeIOD( elist.Get( VrDictionary.Tags.ImageType ) );
		}}
		/// <summary>Gets or sets the PhotometricInterpretation attribute</summary>
		public string PhotometricInterpretation{
			get{ return GetString( VrDictionary.Tags.PhotometricInterpretation ); }
			set{ 
				if (value == null) { throw new ArgumentNullException("value"); }
				SetString( VrDictionary.Tags.PhotometricInterpretation, VR.CS, value ); 
			}
		}
		/// <summary>Gets or sets the BitsAllocated attribute</summary>
		public int BitsAllocated{
			get{ return GetUShort( VrDictionary.Tags.BitsAllocated ); }
			set{
				// Only 8, 16 or 32 are accepted; any other value throws and leaves the attribute
				// unchanged.
				switch (value) {
					case 8:
					case 16:
					case 32:
						SetUShort( VrDictionary.Tags.BitsAllocated, value ); 
						// Pixel Data's VR depends on BitsAllocated, so it is re-derived right
						// after the store; doing it before would use the old width.
						this.UpdatePixelDataVr();
					break;
					default:
						throw new ArgumentException(" Invalid argument" );
				}
			}
		}
		/// <summary>Gets or sets the BitsStored attribute</summary>
		public int BitsStored{
			get{ return GetUShort( VrDictionary.Tags.BitsStored ); }
			// BitsStored, HighBit and the other ushort setters take no range check; consistency
			// with BitsAllocated is left to the caller.
			set{ SetUShort( VrDictionary.Tags.BitsStored, value ); }
		}
		/// <summary>Gets or sets the HighBit attribute</summary>
		public int HighBit{
			get{ return GetUShort( VrDictionary.Tags.HighBit ); }
			set{ SetUShort( VrDictionary.Tags.HighBit, value ); }
		}
		/// <summary>Gets or sets the PixelRepresentation attribute</summary>
		public int PixelRepresentation{
			get{ return GetUShort( VrDictionary.Tags.PixelRepresentation ); }
			set{ SetUShort( VrDictionary.Tags.PixelRepresentation, value ); }
		}
		/// <summary>Gets or sets the SamplesPerPixel attribute</summary>
		public int SamplesPerPixel{
			get{ return GetUShort( VrDictionary.Tags.SamplesPerPixel ); }
			set{ SetUShort( VrDictionary.Tags.SamplesPerPixel, value ); }
		}
		/// <summary>Gets or sets the PlanarConfiguration attribute</summary>
		public int PlanarConfiguration{
			get{ return GetUShort( VrDictionary.Tags.PlanarConfiguration ); }
			set{ SetUShort( VrDictionary.Tags.PlanarConfiguration, value ); }
		}
		/// <summary>Gets or sets the ContentTime attribute</summary>
		public System.DateTime ContentTime{
			get{ return GetTime( VrDictionary.Tags.ContentTime ); }
			set{ SetTime( VrDictionary.Tags.ContentTime, value ); }
		}
		/// <summary>Gets or sets the LossyImageCompression attribute</summary>
		public bool LossyImageCompression {
			// Any value ending in 1 reads as lossy, so 01 and 1 give true; a value ending in
			// anything else, including an empty one, gives false.
			get{ return ( GetString( VrDictionary.Tags.LossyImageCompression ).Trim().ToUpper().EndsWith("1") == true ) ? true : false; }
			set{
				// Written as the two-character codes 01 and 00, which the getter reads back as
				// true and false.
				if( value == true ) { SetString( VrDictionary.Tags.LossyImageCompression, VR.CS, "01" ); }
				else { SetString( VrDictionary.Tags.LossyImageCompression, VR.CS, "00" ); }
			}
		}
		/// <summary>Gets the ReferencedImageSequence attribute</summary>
		public ReferencedImageSequenceIOD ReferencedImageSequence{get{
			// Reading the referenced image sequence adds it as an empty SQ when missing.
			if( !elist.Exists( VrDictionary.Tags.ReferencedImageSequence ) ) {
				elist.Add( new Element( VrDictionary.Tags.ReferencedImageSequence, VR.SQ ) );
			}
			return new ReferencedImageSequenceIOD( (Element) elist.Get( VrDictionary.Tags.ReferencedImageSequence ) );
		}}
		/// <summary>Gets the WindowCenter attribute</summary>
		public DecimalList WindowCenter{get{
			if( !elist.Exists( VrDictionary.Tags.WindowCenter ) ) {
				elist.Add( new Element( VrDictionary.Tags.WindowCenter, VR.DS ) );
			}
			return new DecimalList( elist.Get( VrDictionary.Tags.WindowCenter ) );
		}}
		/// <summary>Gets the WindowWidth attribute</summary>
		public DecimalList WindowWidth{get{
			if( !elist.Exists( VrDictionary.Tags.WindowWidth ) ) {
				elist.Add( new Element( VrDictionary.Tags.WindowWidth, VR.DS ) );
			}
			return new DecimalList( elist.Get( VrDictionary.Tags.WindowWidth ) );
		}}
		//  C8-25
		/// <summary>Gets the AnatomicRegionSequence attribute</summary>
		public AnatomicRegionSequenceIOD AnatomicRegionSequence{get{
			if( !elist.Exists( VrDictionary.Tags.AnatomicRegionSequence ) ) {
				elist.Add( new Element( VrDictionary.Tags.AnatomicRegionSequence, VR.SQ ) );
			}
			return new AnatomicRegionSequenceIOD( (Element) elist.Get( VrDictionary.Tags.AnatomicRegionSequence ) );
		}}
		/// <summary>Gets or sets the CodeValue attribute</summary>
		public string CodeValue {
			get{ return GetString( VrDictionary.Tags.CodeValue ); }
			set{
				if (value == null) { throw new ArgumentNullException("value"); }
				SetString( VrDictionary.Tags.CodeValue, VR.SH, value );
			}
		}
		/// <summary>Gets or sets the CodingSchemeDesignator attribute</summary>
		public string CodingSchemeDesignator {
			get{ return GetString( VrDictionary.Tags.CodingSchemeDesignator ); }
			set{
				if (value == null) { throw new ArgumentNullException("value"); }
				SetString( VrDictionary.Tags.CodingSchemeDesignator, VR.SH, value );
			}
		}
		/// <summary>Gets or sets the CodingSchemeVersion attribute</summary>
		public string CodingSchemeVersion {
			get{ return GetString( VrDictionary.Tags.CodingSchemeVersion ); }
			set{
				if (value == null) { throw new ArgumentNullException("value"); }
				SetString( VrDictionary.Tags.CodingSchemeVersion, VR.SH, value );
			}
		}
		/// <summary>Gets or sets the CodeMeaning attribute</summary>
		public string CodeMeaning {
			get{ return GetString( VrDictionary.Tags.CodeMeaning ); }
			set{
				if (value == null) { throw new ArgumentNullException("value"); }
				SetString( VrDictionary.Tags.CodeMeaning, VR.LO, value );
			}
		}
		/// <summary>Gets or sets the ContextIdentifier attribute</summary>
		public string ContextIdentifier {
			get{ return GetString( VrDictionary.Tags.ContextIdentifier ); }
			set{
				if (value == null) { throw new ArgumentNullException("value"); }
				SetString( VrDictionary.Tags.ContextIdentifier, VR.CS, value );
			}
		}
		/// <summary>Gets or sets the MappingResource attribute</summary>
		public string MappingResource {
			get{ return GetString( VrDictionary.Tags.MappingResource ); }
			set{
				if (value == null) { throw new ArgumentNullException("value"); }
				SetString( VrDictionary.Tags.MappingResource, VR.CS, value );
			}
		}
		/// <summary>Gets or sets the ContextGroupVersion attribute</summary>
		public System.DateTime ContextGroupVersion{
			get{ return GetDateTime( VrDictionary.Tags.ContextGroupVersion ); }
			set{ SetDateTime( VrDictionary.Tags.ContextGroupVersion, value ); }
		}
		/// <summary>Gets or sets the ContextGroupExtensionFlag attribute</summary>
		public bool ContextGroupExtensionFlag {
			// Same rule as the view code item: only YES, ignoring case and surrounding spaces, is
			// true.
			get{ return ( GetString( VrDictionary.Tags.ContextGroupExtensionFlag ).Trim().ToUpper() == "YES" ) ? true : false; }
			set{
				string s = ( value == true ) ? "YES" : "NO";
				// Added directly to the list rather than set in place, so repeated sets depend on
				// Add's duplicate handling.
				elist.Add( new Element( VrDictionary.Tags.ContextGroupExtensionFlag, VR.CS, s ) );
			}
		}
		/// <summary>Gets or sets the ContextGroupLocalVersion attribute</summary>
		public System.DateTime ContextGroupLocalVersion{
			get{ return GetDateTime( VrDictionary.Tags.ContextGroupLocalVersion ); }
			set{ SetDateTime( VrDictionary.Tags.ContextGroupLocalVersion, value ); }
		}
		/// <summary>Gets or sets the ContextGroupExtensionCreatorUID attribute</summary>
		public Uid ContextGroupExtensionCreatorUID{
			// No item index is given here, unlike the view code item which passes 0.
			get{ return GetUid( VrDictionary.Tags.ContextGroupExtensionCreatorUid ); }
			set{ SetUid( VrDictionary.Tags.ContextGroupExtensionCreatorUid, value ); }
		}
		/// <summary>Gets the PrimaryAnatomicStructureModifierSequence attribute</summary>
		public PrimaryAnatomicStructureSequenceIOD PrimaryAnatomicStructureModifierSequence{get{
			if( !elist.Exists( VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence ) ) {
				elist.Add( new Element( VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence, VR.SQ ) );
			}
			return new PrimaryAnatomicStructureSequenceIOD( elist.Get( VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence ) );
		}}
		/// <summary>Gets the ChannelDescriptionCodeSequence attribute</summary>
		public CodeSequenceMacroIOD ChannelDescriptionCodeSequence{get{
			if( !elist.Exists( VrDictionary.Tags.ChannelDescriptionCodeSequence ) ) {
				elist.Add( new Element( VrDictionary.Tags.ChannelDescriptionCodeSequence, VR.SQ ) );
			}
			return new CodeSequenceMacroIOD( elist.Get( VrDictionary.Tags.ChannelDescriptionCodeSequence ) );
		}}
	}
}
