/*
 * Typed view over the Basic Grayscale Image Sequence element, which the SQIOD base holds as e.
 * Each property reads or writes an attribute inside that element. Image geometry and bit layout go
 * through the UShort helpers, and a PixelAspectRatioIOD child is created or replaced on demand.
 * Setting BitsAllocated, or writing PixelData when it does not yet exist, calls UpdatePixelDataVr
 * after storing the value.
 */
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;
using System;
using static Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Common.DicomCommunications.Print {
	public sealed class GrayscaleImageSequenceIOD : SQIOD {
		public GrayscaleImageSequenceIOD() : base( Meltavex.Common.DicomData.VrDictionary.Tags.BasicGrayscaleImageSequence ) {}

		public GrayscaleImageSequenceIOD(Element e) : base(e) 
		{
			if( e == null ) {
				throw new ArgumentNullException("e");
			}
			// Only an element carrying the BasicGrayscaleImageSequence tag is accepted; any other
			// tag raises ApplicationException.
			if( e.Tag != Tags.BasicGrayscaleImageSequence ) {
				throw new ApplicationException("Invalid Sequence Element for " + Tags.BasicGrayscaleImageSequence.ToString() );
			}
		}

		public int SamplesPerPixel {
			get {
				return GetUShort(Tags.SamplesPerPixel);
			}
			set {
				SetUShort(Tags.SamplesPerPixel, value);
			}
		}

		public string PhotometricInterpretation {
			get {
				return GetString(Tags.PhotometricInterpretation);
			}
			set {
				if( value == null ) {
					throw new System.ArgumentNullException( "value" );
				}
				SetString( Tags.PhotometricInterpretation, VR.CS, value );
			}
		}

		public int Rows {
			get {
				return GetUShort(Tags.Rows);
			}
			set {
				SetUShort(Tags.Rows, value);
			}
		}

		public int Columns {
			get {
				return GetUShort(Tags.Columns);
			}
			set {
				SetUShort(Tags.Columns, value);
			}
		}


		/// <summary>
		///     If this element doesn't exist, this function will create one before
		///     returning the module reference.
		///     Use this function for "owned" IOD
		/// </summary>
		public PixelAspectRatioIOD PixelAspectRatio {
			get {
				if( Exists( Meltavex.Common.DicomData.VrDictionary.Tags.PixelAspectRatio ) ) {
					return new PixelAspectRatioIOD( e.GetSequenceElement( Meltavex.Common.DicomData.VrDictionary.Tags.PixelAspectRatio ) );
				}
				else {
					// No aspect ratio exists yet, so a default one is built and its BaseElement
					// added to this sequence. Owned is cleared so it is marked as held by the
					// sequence.
					PixelAspectRatioIOD p = new PixelAspectRatioIOD();
					e.Add( p.BaseElement );
					p.Owned = false;
					return p;
				}
			}
			set {
				if ( value == null ) {
					throw new System.ArgumentNullException("value");
				}
				// Any existing aspect ratio is removed before the new element is added, and the
				// caller's element itself is inserted.
				if ( Exists ( Meltavex.Common.DicomData.VrDictionary.Tags.PixelAspectRatio ) ) {
					e.RemoveSequenceElement( Meltavex.Common.DicomData.VrDictionary.Tags.PixelAspectRatio );
				}
				e.Add( value.BaseElement );
				value.Owned = false;
			}
		}

		public int BitsAllocated {
			get {
				return GetUShort(Tags.BitsAllocated);
			}
			set {
				// Only 8, 16 and 32 are accepted. For example, 12 throws ArgumentException and
				// leaves the stored value unchanged.
				switch( value ) {
					case 8 :
					case 16 :
					case 32 : 
						SetUShort(Tags.BitsAllocated, value);
						// Runs after the new value is stored, so UpdatePixelDataVr is called with
						// BitsAllocated already changed.
						UpdatePixelDataVr();
						break;
					default :
						throw new System.ArgumentException( " Invalid argument" );
				}
			}
		}

		public int BitsStored {
			get {
				return GetUShort(Tags.BitsStored);
			}
			set {
				SetUShort(Tags.BitsStored, value);
			}
		}

		public int HighBit {
			get {
				return GetUShort(Tags.HighBit);
			}
			set {
				SetUShort(Tags.HighBit, value);
			}
		}

		public int PixelRepresentation {
			get {
				return GetUShort(Tags.PixelRepresentation);
			}
			set {
				SetUShort(Tags.PixelRepresentation, value);
			}
		}

		public System.IO.Stream PixelData {
			get {
				if( e.Exists( Tags.PixelData ) ) {
					Element el = e.GetSequenceElement( Tags.PixelData );
					if( el.VM > 0 ) {
						// The "as" cast yields null if value 0 is not a Stream. Otherwise the same
						// stream object is rewound to position 0 on every read, so each caller
						// starts from the beginning.
						System.IO.Stream m = el.GetValue(0) as System.IO.Stream;
						if( m != null ) {
							m.Position = 0;
						}
						return m;
					}
				}
				// Null is returned when PixelData is absent or present with no value.
				return null;
			}
			set {
				// A first write creates the element with VR.OW and then calls UpdatePixelDataVr.
				// The path below only replaces or appends value 0.
				if( ! e.Exists( Tags.PixelData ) ) {
					e.Add( new Element( Tags.PixelData, VR.OW, value ) );
					UpdatePixelDataVr();
					return;
				}
				Element el = e.GetSequenceElement( Tags.PixelData );
				// An element with a value has value 0 overwritten; an empty element gets the
				// stream appended as its first value.
				if( el.VM > 0 ) {
					el.SetValue(0, value );
				}
				else {
					el.Add( value );
				}
			}
		}
	}
}
