/*
 * Exposes an ultrasound multi-frame image IOD as typed properties over one ElementList, elist,
 * inherited from ImageIOD. Each module property builds a new module wrapper around that same list
 * on every call, so writes through any wrapper land in the same list. Frames pass through the
 * pixel data element: the indexer reads a frame either as a separate item or as an offset into one
 * stream, and AddFrame appends items. Many getters add an empty element for their tag when it is
 * absent, so reading a property can grow the list. The palette and LUT data getters instead return
 * null, and only their setters create elements.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	//  A11-10
	public sealed class USMFImageIOD : ImageIOD{
		/// <summary>Creates a new USMultiFrameImageIOD object</summary>
		public USMFImageIOD() : base() {}
		/// <summary>Creates a new USMultiFrameImageIOD object with the given element list.
		///          Note that the list is NOT copied</summary>
		/// <paramref name="el">ElementList for the IOD, NOT copied</paramref>
		public USMFImageIOD( ElementList el ) : base(el) {}

#region IOD Modules
		/// <summary> Gets the IOD's FrameOfReferenceModuleIOD module</summary>
		public FrameOfReferenceModuleIOD FrameOfReferenceModule{ get{ return new FrameOfReferenceModuleIOD(this.elist); } }
		/// <summary> Gets the IOD's USFrameOfReferenceModuleIOD module</summary>
		public USFrameOfReferenceModuleIOD USFrameOfReferenceModule{ get{ return new USFrameOfReferenceModuleIOD(this.elist); } }
		/// <summary> Gets the IOD's SynchronizationModuleIOD module</summary>
		public SynchronizationModuleIOD SynchronizationModule{ get{ return new SynchronizationModuleIOD(this.elist); } }
		/// <summary> Gets the IOD's ContrastBolusModuleIOD module</summary>
		public ContrastBolusModuleIOD ContrastBolusModule{ get{ return new ContrastBolusModuleIOD(this.elist); } }
		/// <summary> Gets the IOD's CineModuleIOD module</summary>
		public CineModuleIOD CineModule{ get{ return new CineModuleIOD(this.elist); } }
		/// <summary> Gets the IOD's MultiFrameModuleIOD module</summary>
		public MultiFrameModuleIOD MultiFrameModule{ get{ return new MultiFrameModuleIOD(this.elist); } }

		/// <summary> Gets/Sets the specified frame.
		///           frameIndex starts at 0 for the 1st frame</summary>
		/// <value> Value or null if not found</value>
		public System.IO.Stream this[ int frameIndex ] {
			// Reading a frame first makes sure a pixel data element exists. When it is missing, an
			// empty OB element is added and UpdatePixelDataVr is called, so this getter can change
			// the list, and on a fresh IOD it returns null rather than throwing.
			get {
				if( !elist.Exists( VrDictionary.Tags.PixelData ) ) {
					elist.Add( new Element( VrDictionary.Tags.PixelData, VR.OB ) );
					UpdatePixelDataVr();
				}
				Element pd = elist.Get( VrDictionary.Tags.PixelData );
				if( pd.VM == 0 ) { return null; }               // return null if there are no items
				// With more than one item, each item is taken as a whole frame, so frameIndex
				// selects the item directly; the as cast yields null when that item is not a
				// Stream.
				if( pd.VM > 1 ) { return pd.GetValue( frameIndex ) as System.IO.Stream; }  // if there are multiple items return item i
				// if there is only one item, then assume it has multiple frames
				// and calculate the offset to frame i in the stream
				System.IO.Stream strm = pd.GetValue( 0 ) as System.IO.Stream;
				// The frame geometry is read through an ImagePixelModuleIOD built over the same
				// list, so Rows, Columns, BitsAllocated and SamplesPerPixel must be set before
				// single-stream frames can be located.
				ImagePixelModuleIOD ipm = new ImagePixelModuleIOD( this.elist );
				// With a single item the frames lie back to back in one stream, and a frame starts
				// at Rows * Columns * (BitsAllocated/8) * SamplesPerPixel * frameIndex bytes. For
				// example, 512 rows, 512 columns, 16 bits allocated and one sample give 524288
				// bytes per frame, so frame 2 starts at 1048576. The cast on the first operand
				// makes the whole product use long arithmetic, and BitsAllocated/8 is integer
				// division.
				strm.Position = (long)ipm.Rows * ipm.Columns * (ipm.BitsAllocated/8) * ipm.SamplesPerPixel * frameIndex;
				// The stream returned is the same object just positioned. Nothing limits reading
				// to one frame, so the caller must stop after the frame size computed above, and a
				// later call moves the same Position.
				return strm;
			}
			// Writing ensures the pixel data element exists in the same way as the getter before
			// storing the stream.
			set {
				if( !elist.Exists( VrDictionary.Tags.PixelData ) ) {
					elist.Add( new Element( VrDictionary.Tags.PixelData, VR.OB ) );
					UpdatePixelDataVr();
				}
				Element pd = elist.Get( VrDictionary.Tags.PixelData );
				// An index beyond the current item count appends the stream at the end instead of
				// at frameIndex. With two items, setting frame 5 stores the stream as the third
				// item. Otherwise the item at frameIndex is replaced.
				if( pd.VM < frameIndex ) { pd.Add( value ); }
				else { pd.SetValue( frameIndex, value ); }
			}
		}
		/// <summary>
		/// Appends one frame as a new item of the pixel data element, creating the element first
		/// when needed. Frames added this way are read back one per item by the indexer once the
		/// element holds more than one item.
		/// </summary>
		public void AddFrame( System.IO.Stream s ){
			if( !elist.Exists( VrDictionary.Tags.PixelData ) ) {
				elist.Add( new Element( VrDictionary.Tags.PixelData, VR.OB ) );
				UpdatePixelDataVr();
			}
			elist.Get( VrDictionary.Tags.PixelData ).Add( s );
		}
		/// <summary>Gets the Red Palette Color LookupTable Drescriptor mcro</summary>
		public LUTDescriptorIOD RedPaletteColorLookupTableDrescriptor{ get {
			// A missing red descriptor is added as an empty US element, so the returned
			// LUTDescriptorIOD has a list element to wrap; the check uses the inherited Exists
			// rather than elist.Exists.
			if( !Exists( VrDictionary.Tags.RedPaletteColorLookupTableDescriptor ) ) {
				elist.Add( new Element( VrDictionary.Tags.RedPaletteColorLookupTableDescriptor, VR.US ) );
			}
			return new LUTDescriptorIOD( elist.Get( VrDictionary.Tags.RedPaletteColorLookupTableDescriptor ) );
		}}
		/// <summary>Gets the Green Palette Color LookupTable Drescriptor mcro</summary>
		public LUTDescriptorIOD GreenPaletteColorLookupTableDrescriptor{ get {
			// This uses the same create-if-missing step as the red descriptor, for the green
			// table.
			if( !Exists( VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor ) ) {
				elist.Add( new Element( VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor, VR.US ) );
			}
			return new LUTDescriptorIOD( elist.Get( VrDictionary.Tags.GreenPaletteColorLookupTableDescriptor ) );
		}}
		/// <summary>Gets the Blue Palette Color LookupTable Drescriptor mcro</summary>
		public LUTDescriptorIOD BluePaletteColorLookupTableDrescriptor{ get {
			// This uses the same create-if-missing step as the red descriptor, for the blue table.
			if( !Exists( VrDictionary.Tags.BluePaletteColorLookupTableDescriptor ) ) {
				elist.Add( new Element( VrDictionary.Tags.BluePaletteColorLookupTableDescriptor, VR.US ) );
			}
			return new LUTDescriptorIOD( elist.Get( VrDictionary.Tags.BluePaletteColorLookupTableDescriptor ) );
		}}

		/// <summary>Gets or sets the PaletteColorLookupTableUID attribute</summary>
		public Uid PaletteColorLookupTableUID{
			get{ return GetUid( VrDictionary.Tags.PaletteColorLookupTableUid ); }
			set{ SetUid( VrDictionary.Tags.PaletteColorLookupTableUid, value ); }
		}
		/// <summary>Gets or sets the RedPaletteColorLookupTableData attribute</summary>
		public System.IO.Stream RedPaletteColorLookupTableData {
			// Returns the first item of the red palette data element as a Stream. The result is
			// null when the element is absent or has no items. Unlike the descriptor getters, this
			// getter never adds an element.
			get {
				if( elist.Exists( VrDictionary.Tags.RedPaletteColorLookupTableData ) ) {
					Element e = elist.Get( VrDictionary.Tags.RedPaletteColorLookupTableData );
					if( e.VM > 0 ) { return e.GetValue( 0 ) as System.IO.Stream; }
				}
				return null;
			}
			set {
				// A missing element is created as OB. The stream is then added as the first item
				// or replaces item 0, so the data always sits in item 0.
				if( !elist.Exists( VrDictionary.Tags.RedPaletteColorLookupTableData ) ) { elist.Add( new Element( VrDictionary.Tags.RedPaletteColorLookupTableData, VR.OB ) ); }
				Element e = elist.Get( VrDictionary.Tags.RedPaletteColorLookupTableData );
				if( e.VM == 0 ) { e.Add( value ); }
				else { e.SetValue( 0, value ); }
			}
		}
		/// <summary>Gets or sets the GreenPaletteColorLookupTableData attribute</summary>
		public System.IO.Stream GreenPaletteColorLookupTableData {
			// The green table data follows the red pattern: it reads item 0 or null, and the
			// setter creates an OB element and writes item 0.
			get {
				if( elist.Exists( VrDictionary.Tags.GreenPaletteColorLookupTableData ) ) {
					Element e = elist.Get( VrDictionary.Tags.GreenPaletteColorLookupTableData );
					if( e.VM > 0 ) { return e.GetValue( 0 ) as System.IO.Stream; }
				}
				return null;
			}
			set {
				if( !elist.Exists( VrDictionary.Tags.GreenPaletteColorLookupTableData ) ) { elist.Add( new Element( VrDictionary.Tags.GreenPaletteColorLookupTableData, VR.OB ) ); }
				Element e = elist.Get( VrDictionary.Tags.GreenPaletteColorLookupTableData );
				if( e.VM == 0 ) { e.Add( value ); }
				else { e.SetValue( 0, value ); }
			}
		}
		/// <summary>Gets or sets the BluePaletteColorLookupTableData attribute</summary>
		public System.IO.Stream BluePaletteColorLookupTableData {
			// The blue table data follows the red pattern: it reads item 0 or null, and the setter
			// creates an OB element and writes item 0.
			get {
				if( elist.Exists( VrDictionary.Tags.BluePaletteColorLookupTableData ) ) {
					Element e = elist.Get( VrDictionary.Tags.BluePaletteColorLookupTableData );
					if( e.VM > 0 ) { return e.GetValue( 0 ) as System.IO.Stream; }
				}
				return null;
			}
			set {
				if( !elist.Exists( VrDictionary.Tags.BluePaletteColorLookupTableData ) ) { elist.Add( new Element( VrDictionary.Tags.BluePaletteColorLookupTableData, VR.OB ) ); }
				Element e = elist.Get( VrDictionary.Tags.BluePaletteColorLookupTableData );
				if( e.VM == 0 ) { e.Add( value ); }
				else { e.SetValue( 0, value ); }
			}
		}
		/// <summary>Gets or sets the SegmentedRedPaletteColorLookupTableData attribute</summary>
		public System.IO.Stream SegmentedRedPaletteColorLookupTableData {
			// The segmented red, green and blue variants follow the same read-item-0-or-null and
			// write-item-0 pattern as the plain palette data properties.
			get {
				if( elist.Exists( VrDictionary.Tags.SegmentedRedPaletteColorLookupTableData ) ) {
					Element e = elist.Get( VrDictionary.Tags.SegmentedRedPaletteColorLookupTableData );
					if( e.VM > 0 ) { return e.GetValue( 0 ) as System.IO.Stream; }
				}
				return null;
			}
			set {
				if( !elist.Exists( VrDictionary.Tags.SegmentedRedPaletteColorLookupTableData ) ) { elist.Add( new Element( VrDictionary.Tags.SegmentedRedPaletteColorLookupTableData, VR.OB ) ); }
				Element e = elist.Get( VrDictionary.Tags.SegmentedRedPaletteColorLookupTableData );
				if( e.VM == 0 ) { e.Add( value ); }
				else { e.SetValue( 0, value ); }
			}
		}
		/// <summary>Gets or sets the SegmentedGreenPaletteColorLookupTableData attribute</summary>
		public System.IO.Stream SegmentedGreenPaletteColorLookupTableData {
			get {
				if( elist.Exists( VrDictionary.Tags.SegmentedGreenPaletteColorLookupTableData ) ) {
					Element e = elist.Get( VrDictionary.Tags.SegmentedGreenPaletteColorLookupTableData );
					if( e.VM > 0 ) { return e.GetValue( 0 ) as System.IO.Stream; }
				}
				return null;
			}
			set {
				if( !elist.Exists( VrDictionary.Tags.SegmentedGreenPaletteColorLookupTableData ) ) { elist.Add( new Element( VrDictionary.Tags.SegmentedGreenPaletteColorLookupTableData, VR.OB ) ); }
				Element e = elist.Get( VrDictionary.Tags.SegmentedGreenPaletteColorLookupTableData );
				if( e.VM == 0 ) { e.Add( value ); }
				else { e.SetValue( 0, value ); }
			}
		}
		/// <summary>Gets or sets the SegmentedBluePaletteColorLookupTableData attribute</summary>
		public System.IO.Stream SegmentedBluePaletteColorLookupTableData {
			get {
				if( elist.Exists( VrDictionary.Tags.SegmentedBluePaletteColorLookupTableData ) ) {
					Element e = elist.Get( VrDictionary.Tags.SegmentedBluePaletteColorLookupTableData );
					if( e.VM > 0 ) { return e.GetValue( 0 ) as System.IO.Stream; }
				}
				return null;
			}
			set {
				if( !elist.Exists( VrDictionary.Tags.SegmentedBluePaletteColorLookupTableData ) ) { elist.Add( new Element( VrDictionary.Tags.SegmentedBluePaletteColorLookupTableData, VR.OB ) ); }
				Element e = elist.Get( VrDictionary.Tags.SegmentedBluePaletteColorLookupTableData );
				if( e.VM == 0 ) { e.Add( value ); }
				else { e.SetValue( 0, value ); }
			}
		}
		/// <summary>Gets the SequenceOfUSRegionsIOD</summary>
		public SequenceOfUSRegionsIOD SequenceOfUSRegions{get{
			// An empty SQ element is added when the ultrasound regions sequence is missing, so the
			// returned wrapper has an element to hold its items.
			if( !elist.Exists( VrDictionary.Tags.SequenceOfUltrasoundRegions ) ) {
				elist.Add( new Element( VrDictionary.Tags.SequenceOfUltrasoundRegions, VR.SQ ) );
			}
			return new SequenceOfUSRegionsIOD( elist.Get( VrDictionary.Tags.SequenceOfUltrasoundRegions ) );
		}}
		/// <summary>Gets the PixelValueMappingCodeSequence</summary>
		public CodeSequenceMacroIOD PixelValueMappingCodeSequence{get{
			// The pixel value mapping code sequence is likewise created empty as SQ before it is
			// wrapped.
			if( !elist.Exists( VrDictionary.Tags.PixelValueMappingCodeSequence ) ) {
				elist.Add( new Element( VrDictionary.Tags.PixelValueMappingCodeSequence, VR.SQ ) );
			}
			return new CodeSequenceMacroIOD( elist.Get( VrDictionary.Tags.PixelValueMappingCodeSequence ) );
		}}
		/// <summary> Gets the IOD's USImageModuleIOD</summary>
		public USImageModuleIOD USImage{ get{ return new USImageModuleIOD( this.elist); } }
		/// <summary>Gets the VOILUTSequenceIOD</summary>
		public VOILUTSequenceIOD VOILUTSequence{get{
			// The VOI LUT sequence is created empty as SQ when absent and wrapped in a
			// VOILUTSequenceIOD.
			if( !elist.Exists( VrDictionary.Tags.VoiLutSequence ) ) {
				elist.Add( new Element( VrDictionary.Tags.VoiLutSequence, VR.SQ ) );
			}
			return new VOILUTSequenceIOD( elist.Get( VrDictionary.Tags.VoiLutSequence ) );
		}}
		/// <summary>Gets the LutDrescriptor attribute</summary>
		public LUTDescriptorIOD LutDrescriptor{get{
			// The LUT descriptor uses the same create-if-missing US pattern as the palette
			// descriptors.
			if( !Exists( VrDictionary.Tags.LutDescriptor )) {
				elist.Add( new Element( VrDictionary.Tags.LutDescriptor, VR.US ) );
			}
			return new LUTDescriptorIOD( elist.Get( VrDictionary.Tags.LutDescriptor ) );
		}}
		/// <summary>Gets or sets the LutExplanation attribute</summary>
		public string LutExplanation{
			get{ return GetString( VrDictionary.Tags.LutExplanation ); }
			set{
				// A null explanation is rejected before anything is written to the list.
				if (value == null) { throw new ArgumentNullException("value"); }
				SetString(VrDictionary.Tags.LutExplanation , VR.LO, value);	
			}
		}
		/// <summary>Gets or sets the LutData attribute</summary>
		public System.IO.Stream LUTData {
			get {
				if( elist.Exists( VrDictionary.Tags.LutData ) ) {
					Element e = elist.Get( VrDictionary.Tags.LutData );
					if( e.VM > 0 ) { return e.GetValue( 0 ) as System.IO.Stream; }
				}
				return null;
			}
			// When LUT data is missing, the element is created as OW with the stream passed to its
			// constructor, whereas the palette data setters create OB and then add. An existing
			// element gets item 0 replaced, or a first item added when it is empty.
			set {
				if( elist.Exists( VrDictionary.Tags.LutData ) ) {
					Element e = (Element) elist.Get( VrDictionary.Tags.LutData );
					if( e.VM > 0 ) { e.SetValue( 0, value ); }
					else { e.Add( value ); }
				} else { elist.Add( new Element( VrDictionary.Tags.LutData, VR.OW, value ) ); }
			}
		}
		/// <summary>Gets the WindowCenter attribute</summary>
		public DecimalList WindowCenter{get{
			// A missing window center is added as an empty DS element before a DecimalList wraps
			// it.
			if( !elist.Exists( VrDictionary.Tags.WindowCenter ) ) {
				elist.Add( new Element( VrDictionary.Tags.WindowCenter, VR.DS ) );
			}
			return new DecimalList( elist.Get( VrDictionary.Tags.WindowCenter ) );
		}}
		/// <summary>Gets the WindowWidth attribute</summary>
		public DecimalList WindowWidth{get{
			// A missing window width is added as an empty DS element in the same way.
			if( !elist.Exists( VrDictionary.Tags.WindowWidth ) ) {
				elist.Add( new Element( VrDictionary.Tags.WindowWidth, VR.DS ) );
			}
			return new DecimalList( elist.Get( VrDictionary.Tags.WindowWidth ) );
		}}
		/// <summary>Gets the WindowCenterWidthExplanation attribute</summary>
		public StringList WindowCenterWidthExplanation{get{
			// A missing explanation list is added as an empty LO element and wrapped in a
			// StringList.
			if( !elist.Exists( VrDictionary.Tags.WindowCenterWidthExplanation ) ) {
				elist.Add( new Element( VrDictionary.Tags.WindowCenterWidthExplanation, VR.LO ) );
			}
			return new StringList( elist.Get( VrDictionary.Tags.WindowCenterWidthExplanation ) );
		}}
		/// <summary>Gets or sets the VOILUTFunction attribute</summary>
		public string VOILUTFunction{
			get{ return GetString( VrDictionary.Tags.VOILUTFunction ); }
			// Unlike LutExplanation, this setter passes value to SetString without a null check.
			set{ SetString( VrDictionary.Tags.VOILUTFunction, VR.CS, value ); }
		}
		/// <summary>Gets the Curvemodule attribute</summary>
		public CurvemoduleIOD Curvemodule{ get{ return new CurvemoduleIOD( this.elist ); } }
#endregion
	}
}
