using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
//  C8-21
	public sealed class USRegionCalibrationModuleIOD : IODLegacy {
		/// <summary>Creates a new USRegionCalibrationModuleIOD object</summary>
		public USRegionCalibrationModuleIOD() : base() {}
		/// <summary>Creates a new USRegionCalibrationModuleIOD object using the given ElementList. Note that the elist is NOT copied.</summary>
		public USRegionCalibrationModuleIOD( ElementList el ) : base(el) {}
		// ///////////////////////
		// Methods, Properties, Indexers

		/// <summary>Gets the SequenceOfUSRegionsIOD</summary>
		public SequenceOfUSRegionsIOD SequenceOfUSRegions{get{
			// Reading this adds an empty Sequence of Ultrasound Regions when absent, so even a
			// pure read leaves the attribute present.
			if( !elist.Exists( VrDictionary.Tags.SequenceOfUltrasoundRegions ) ) {
				elist.Add( new Element( VrDictionary.Tags.SequenceOfUltrasoundRegions, VR.SQ ) );
			}
			return new SequenceOfUSRegionsIOD( elist.Get( VrDictionary.Tags.SequenceOfUltrasoundRegions ) );
		}}
		/// <summary>Gets the PixelValueMappingCodeSequence</summary>
		public CodeSequenceMacroIOD PixelValueMappingCodeSequence{get{
			// Created empty on first access for the same reason as the region sequence.
			if( !elist.Exists( VrDictionary.Tags.PixelValueMappingCodeSequence ) ) {
				elist.Add( new Element( VrDictionary.Tags.PixelValueMappingCodeSequence, VR.SQ ) );
			}
			return new CodeSequenceMacroIOD( elist.Get( VrDictionary.Tags.PixelValueMappingCodeSequence ) );
		}}
	}
}
