using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print {
	/// <summary>
	/// This class represents the Basic Color Image sequence . This sequence can be
	/// multivalued.
	/// </summary>
	public sealed class ColorImageSequenceIOD : SQIOD {
		/// <summary>
		/// Constructor for creation of a ColorImageSequenceIOD.
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="SQIOD.Init()"/>
		/// </summary>
		public ColorImageSequenceIOD() : base (VrDictionary.Tags.BasicColorImageSequence) {}
		/// <summary>
		/// This constructor takes a pre-existing sequence and initializes the IOD from it.
		/// </summary>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="SQIOD.Init()"/>
		public ColorImageSequenceIOD(Element e) : base (e) {
			// The base constructor has already run with e; these checks apply only after that.
			if (e == null) {
				throw new ArgumentNullException("e");
			}
			// Only a Basic Color Image Sequence element is accepted; any other tag raises
			// ApplicationException.
			if (e.Tag != VrDictionary.Tags.BasicColorImageSequence) {
				throw new ApplicationException("Invalid Sequence Element for BASIC_COLOR_IMAGE_SEQUENCE");
			}
		}

		/// <summary>
		/// This constructor takes a sequence element and initializes the IOD from it.
		/// </summary>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="SQIOD.Init()"/>
		public ColorImageSequenceIOD(Element e, bool owned) : base (e, owned) {
			// Same checks as the single-argument constructor, after the base has taken e and the
			// owned flag.
			if (e == null) {
				throw new ArgumentNullException("e");
			}
			if (e.Tag != VrDictionary.Tags.BasicColorImageSequence) {
				throw new ApplicationException("Invalid Sequence Element for BASIC_COLOR_IMAGE_SEQUENCE");
			}
		}

		/// <summary>
		/// This property gets or sets the Type 1 attribute Samples Per Pixel.
		/// </summary>
		/// <see cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="VrDictionary.Tags.SamplesPerPixel"/>
		public int SamplesPerPixel {
			get {
				return GetUShort(VrDictionary.Tags.SamplesPerPixel);
			}
			set {
				SetUShort(VrDictionary.Tags.SamplesPerPixel, value);
			}
		}

		/// <summary>Gets or sets <see cref="PlanarConfiguration"/>.</summary>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="VrDictionary.Tags.PlanarConfiguration"/>
		public int PlanarConfiguration {
			get {
				return GetUShort(VrDictionary.Tags.PlanarConfiguration);
			}
			set {
				SetUShort(VrDictionary.Tags.PlanarConfiguration, value);
			}
		}

		/// <summary>Gets or sets <see cref="PhotometricInterpretation"/>.</summary>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		public string PhotometricInterpretation {
			get {
				return GetString(VrDictionary.Tags.PhotometricInterpretation);
			}
			set {
				if(null == value) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.PhotometricInterpretation, VR.CS, value);
			}
		}

		/// <summary>Gets or sets <see cref="Rows"/></summary>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="VrDictionary.Tags.Rows"/>
		public int Rows {
			get {
				return GetUShort(VrDictionary.Tags.Rows);
			}
			set {
				SetUShort(VrDictionary.Tags.Rows, value);
			}
		}

		/// <summary>Gets or sets <see cref="Columns"/></summary>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="VrDictionary.Tags.Columns"/>
		public int Columns {
			get {
				return GetUShort(VrDictionary.Tags.Columns);
			}
			set {
				SetUShort(VrDictionary.Tags.Columns, value);
			}
		}

		/// <summary>Gets or sets <see cref="PixelAspectRatio"/> Ratio of the size of the vertical size
		/// of the pixel to the horizontal size.  The value is two integers separated by '\'.
		/// Example: 1\1 would be square, definately should be set to 1\1 in case of modality as a value
		/// of PixelAspectRatio = 0\1 may crash some printers.</summary>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="VrDictionary.Tags.PixelAspectRatio"/>
		public PixelAspectRatioIOD PixelAspectRatio {
			get {
				if (Exists(VrDictionary.Tags.PixelAspectRatio)) {
					// Returns a wrapper over the existing element, so changes through it affect
					// this sequence item.
					return new PixelAspectRatioIOD(e.GetSequenceElement(VrDictionary.Tags.PixelAspectRatio));
				}
				PixelAspectRatioIOD pixelAspectRatio = new PixelAspectRatioIOD();
				// A new element is added to the item on first read, so reading this property
				// changes the item.
				e.Add(pixelAspectRatio.BaseElement);
				// Owned is cleared once the element belongs to the item.
				pixelAspectRatio.Owned = false;
				return pixelAspectRatio;
			}
			set {
				if (null == value) {
					throw new ArgumentNullException("value");
				}
				if (Exists(VrDictionary.Tags.PixelAspectRatio)) {
					// Any previous value is removed first so the item never holds two Pixel Aspect
					// Ratio elements.
					e.RemoveSequenceElement(VrDictionary.Tags.PixelAspectRatio);
				}
				e.Add(value.BaseElement);
				// The given wrapper's element now lives in this item, so it is marked as not
				// owned.
				value.Owned = false;
			}
		}

		/// <summary>
		/// Gets or sets the Type 1 attribute Bits Allocated. The value of this
		/// element must be 8, 16 or 32.<br></br>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="VrDictionary.Tags.BitsAllocated"/>
		/// <seealso cref="SQIOD.UpdatePixelDataVr()"/>
		/// </summary>
		public int BitsAllocated {
			get {
				return GetUShort(VrDictionary.Tags.BitsAllocated);
			}
			set {
				// Only 8, 16 and 32 are accepted; anything else throws before the stored value
				// changes.
				switch (value) {
					case 8 :
					case 16 :
					case 32 :
						SetUShort(VrDictionary.Tags.BitsAllocated, value);
						// The pixel data VR depends on Bits Allocated, so it is recomputed after
						// every accepted change.
						UpdatePixelDataVr();
						break;

					default:
						throw new ArgumentException(" Invalid argument");
				}
			}
		}

		/// <summary>Gets or sets the Type 1 attribute Bits Stored</summary>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="VrDictionary.Tags.BitsStored"/>
		public int BitsStored {
			get {
				return GetUShort(VrDictionary.Tags.BitsStored);
			}
			set {
				SetUShort(VrDictionary.Tags.BitsStored, value);
			}
		}

		/// <summary>Gets or sets the Type 1 attribute High Bit.</summary>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="VrDictionary.Tags.HighBit"/>
		public int HighBit {
			get {
				return GetUShort(VrDictionary.Tags.HighBit);
			}
			set {
				SetUShort(VrDictionary.Tags.HighBit, value);
			}
		}

		/// <summary>Gets or sets the Type 1 attribute <see cref="PixelRepresentation"/>.</summary>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="VrDictionary.Tags.PixelRepresentation"/>
		public int PixelRepresentation {
			get {
				return GetUShort(VrDictionary.Tags.PixelRepresentation);
			}
			set {
				SetUShort(VrDictionary.Tags.PixelRepresentation, value);
			}
		}

		/// <summary>Gets or sets <see cref="PixelData"/>.</summary>
		/// <seealso cref="VrDictionary.Tags.BasicColorImageSequence"/>
		/// <seealso cref="VrDictionary.Tags.PixelData"/>
		public System.IO.Stream PixelData {
			get {
				if (e.Exists(VrDictionary.Tags.PixelData)) {
					Element de = e.GetSequenceElement(VrDictionary.Tags.PixelData);
					// An element with zero values returns null, the same as no element at all.
					if (de.VM > 0) {
						// A value that is not a Stream also gives null because of the as cast.
						return de.GetValue(0) as System.IO.Stream;
					}
				}
				return null;
			}
			set {
				if (!e.Exists(VrDictionary.Tags.PixelData)) {
					// Created as OB, then UpdatePixelDataVr adjusts the VR to match the current
					// Bits Allocated.
					e.Add(new Element(VrDictionary.Tags.PixelData, VR.OB, value));
					UpdatePixelDataVr();
				} else {
					Element de = e.GetSequenceElement(VrDictionary.Tags.PixelData);
					// An existing element is updated in place: the first value is replaced, or
					// added if the element is empty, without recomputing the VR.
					if (de.VM > 0) {
						de.SetValue(0, value);
					} else {
						de.Add(value);
					}
				}
			}
		}
	} // ColorImageSequenceIOD
}
