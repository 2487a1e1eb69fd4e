/*
 * Wraps one item of the ion block sequence element, mapping each block attribute to a property
 * that reads and writes through the element e kept by the SQIOD base. Text properties refuse null
 * and pass their value representation to SetString. The single float list property adds an empty
 * FL element on first read and returns a new FloatList over it.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod {

	public sealed class IonBlockSequenceIOD : SQIOD {
		public IonBlockSequenceIOD() :
			base(VrDictionary.Tags.IonBlockSequence) { }
		/// <summary>
		/// Refuses a null element, and any element whose tag is not the ion block sequence tag,
		/// with an ApplicationException.
		/// </summary>
		public IonBlockSequenceIOD(Element e) :
			base(e) {
			if (e == null) {
				throw new ArgumentNullException("e");
			}
			if (e.Tag != VrDictionary.Tags.IonBlockSequence) {
				throw new ApplicationException("Invalid Element for Ion_Block_Sequence");
			}
		}
		#region Block Attributes
		/// <summary>
		/// Stored with SH, a shorter text representation than the LO used for AccessoryCode and
		/// BlockName.
		/// </summary>
		public string BlockTrayId {
			get {
				return GetString(VrDictionary.Tags.BlockTrayId);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BlockTrayId, VR.SH, value);
			}
		}
		public string AccessoryCode {
			get {
				return GetString(VrDictionary.Tags.AccessoryCode);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.AccessoryCode, VR.LO, value);
			}
		}
		/// <summary>
		/// Reading this property adds an empty FL element when the tag is absent, so a read alone
		/// changes e.
		/// </summary>
		public FloatList IsocenterToBlockTrayDistance {
			get {
				if (!e.Exists(VrDictionary.Tags.IsocenterToBlockTrayDistance)) {
					e.Add(new Element(VrDictionary.Tags.IsocenterToBlockTrayDistance, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.IsocenterToBlockTrayDistance));
			}
		}
		public string BlockType {
			get {
				return GetString(VrDictionary.Tags.BlockType);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BlockType, VR.CS, value);
			}
		}
		public string BlockDivergence {
			get {
				return GetString(VrDictionary.Tags.BlockDivergence);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BlockDivergence, VR.CS, value);
			}
		}
		public string BlockMountingPosition {
			get {
				return GetString(VrDictionary.Tags.BlockMountingPosition);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BlockMountingPosition, VR.CS, value);
			}
		}
		/// <summary>
		/// The block number is IS text. Nothing here checks that it is unique among the block
		/// items.
		/// </summary>
		public string BlockNumber {
			get {
				return GetString(VrDictionary.Tags.BlockNumber);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BlockNumber, VR.IS, value);
			}
		}
		public string BlockName {
			get {
				return GetString(VrDictionary.Tags.BlockName);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BlockName, VR.LO, value);
			}
		}
		public string MaterialId {
			get {
				return GetString(VrDictionary.Tags.MaterialId);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.MaterialId, VR.SH, value);
			}
		}
		/// <summary>
		/// Thickness is DS text, passed on without parsing.
		/// </summary>
		public string BlockThickness {
			get {
				return GetString(VrDictionary.Tags.BlockThickness);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BlockThickness, VR.DS, value);
			}
		}
		/// <summary>
		/// BlockNumberOfPoints and BlockData are set independently. Nothing here checks that the
		/// data holds the stated number of points.
		/// </summary>
		public string BlockNumberOfPoints {
			get {
				return GetString(VrDictionary.Tags.BlockNumberOfPoints);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BlockNumberOfPoints, VR.IS, value);
			}
		}
		/// <summary>
		/// The whole block outline is carried in one DS string. This property does not split it
		/// into values or count them.
		/// </summary>
		public string BlockData {
			get {
				return GetString(VrDictionary.Tags.BlockData);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BlockData, VR.DS, value);
			}
		}
		#endregion
	}
}
