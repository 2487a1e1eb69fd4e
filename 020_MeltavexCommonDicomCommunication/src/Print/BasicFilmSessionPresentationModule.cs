/*
 * Exposes film session attributes held in an element list as typed properties: each getter reads
 * one tag and each setter writes that tag back with the value representation chosen here. String
 * setters refuse null before writing, while integer values pass through unchanged.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print {
	/// <summary>
	/// Summary description for BasicFilmSessionPresentationModule.
	/// </summary>
	public sealed class BasicFilmSessionPresentationModule : IODLegacy {
		public BasicFilmSessionPresentationModule(Meltavex.Common.DicomData.ElementList el) : base(el) {}

		public int NumberOfCopies {
			get {
				return GetInteger(VrDictionary.Tags.NumberOfCopies);
			}
			set {
				SetInteger(VrDictionary.Tags.NumberOfCopies, value);
			}
		}

		public string PrintPriority {
			get {
				return GetString(VrDictionary.Tags.PrintPriority);
			}
			set {
				// Null is rejected before anything is written; an empty string is not rejected and
				// goes to SetString as is.
				if (!(value != null)) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.PrintPriority, VR.CS, value);
			}
		}

		public string MediumType {
			get {
				return GetString(VrDictionary.Tags.MediumType);
			}
			set {
				if (!(value != null)) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.MediumType, VR.CS, value);
			}
		}

		public string FilmDestination {
			get {
				return GetString(VrDictionary.Tags.FilmDestination);
			}
			set {
				if (!(value != null)) {
					throw new ArgumentNullException("value");
				}
				// ToString on a string yields the same text, so this writes the value just as the
				// other CS setters do.
				SetString(VrDictionary.Tags.FilmDestination, VR.CS, value.ToString());
			}
		}

		public string FilmSessionLabel {
			get {
				return GetString(VrDictionary.Tags.FilmSessionLabel);
			}
			set {
				if (!(value != null)) {
					throw new ArgumentNullException("value");
				}
				// The label is written as LO, unlike the three coded-string properties above,
				// which use CS.
				SetString(VrDictionary.Tags.FilmSessionLabel, VR.LO, value);
			}
		}

		public int MemoryAllocation {
			get {
				return GetInteger(VrDictionary.Tags.MemoryAllocation);
			}
			set {
				// No range check is made here, so zero or negative values reach SetInteger
				// unchanged.
				SetInteger(VrDictionary.Tags.MemoryAllocation,value);
			}
		}

		/// <summary>Gets or sets the <see cref="OwnerID"/> for the Film Session. <value>System.String</value>
		/// </summary>
		public string OwnerID {
			get {
				return GetString(VrDictionary.Tags.OwnerId);
			}
			set {
				if(null == value) {
					throw new ArgumentNullException("value");
				}
				// The owner ID is written with the SH representation.
				SetString(VrDictionary.Tags.OwnerId, VR.SH, value);
			}
		} // OwnerID
	} // BasicFilmSessionPresentationModule
}
