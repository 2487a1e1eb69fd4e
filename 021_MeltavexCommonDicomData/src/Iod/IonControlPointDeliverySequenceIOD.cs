/*
 * Wraps one item of the ion control point delivery sequence, exposing its attributes as properties
 * over the element e from the SQIOD base. Text attributes go through GetString and SetString
 * behind a null guard. The treatment date and time go through date and time helpers. The two
 * meterset rate lists and the wedge position sequence are created empty in e on first read.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod {

	public sealed class IonControlPointDeliverySequenceIOD : SQIOD {
		public IonControlPointDeliverySequenceIOD() :
			base(VrDictionary.Tags.IonControlPointDeliverySequence) { }
		/// <summary>
		/// Refuses a null element, and any element tagged other than the ion control point delivery
		/// sequence, with an ApplicationException.
		/// </summary>
		public IonControlPointDeliverySequenceIOD(Element e) :
			base(e) {
			if (e == null) {
				throw new ArgumentNullException("e");
			}
			if (e.Tag != VrDictionary.Tags.IonControlPointDeliverySequence) {
				throw new ApplicationException("Invalid Element for Ion_Control_Point_Delivery_Sequence");
			}
		}
		/// <summary>
		/// The index is IS text. It is not checked against the control points it refers to.
		/// </summary>
		public string ReferencedControlPointIndex {
			get {
				return GetString(VrDictionary.Tags.ReferencedControlPointIndex);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ReferencedControlPointIndex, VR.IS, value);
			}
		}
		/// <summary>
		/// DateTime is a value type, so no null guard is needed. This setter writes only the date
		/// tag.
		/// </summary>
		public DateTime TreatmentControlPointDate {
			get {
				return GetDate(VrDictionary.Tags.TreatmentControlPointDate);
			} set {
				SetDate(VrDictionary.Tags.TreatmentControlPointDate, value);
			}
		}
		/// <summary>
		/// Writes only the time tag, so a caller that sets it alone leaves the date tag as it was.
		/// </summary>
		public DateTime TreatmentControlPointTime {
			get {
				return GetTime(VrDictionary.Tags.TreatmentControlPointTime);
			} set {
				SetTime(VrDictionary.Tags.TreatmentControlPointTime, value);
			}
		}
		/// <summary>
		/// The getter joins the separate date and time tags into one value. The setter fills both
		/// tags from the same DateTime, date first and then time.
		/// </summary>
		public DateTime TreatmentControlPointDateTime {
			get {
				return GetCombinedDateTime(VrDictionary.Tags.TreatmentControlPointDate, VrDictionary.Tags.TreatmentControlPointTime);
			} set {
				SetDate(VrDictionary.Tags.TreatmentControlPointDate, value);
				SetTime(VrDictionary.Tags.TreatmentControlPointTime, value);
			}
		}
		/// <summary>
		/// Specified and delivered meterset are independent DS strings, and no comparison between
		/// them is made here.
		/// </summary>
		public string SpecifiedMeterset {
			get {
				return GetString(VrDictionary.Tags.SpecifiedMeterset);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.SpecifiedMeterset, VR.DS, value);
			}
		}
		public string DeliveredMeterset {
			get {
				return GetString(VrDictionary.Tags.DeliveredMeterset);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.DeliveredMeterset, VR.DS, value);
			}
		}
		/// <summary>
		/// The set and delivered rates are separate FL elements, each created empty on its first
		/// read.
		/// </summary>
		public FloatList MetersetRateSet {
			get {
				if (!e.Exists(VrDictionary.Tags.MetersetRateSet)) {
					e.Add(new Element(VrDictionary.Tags.MetersetRateSet, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.MetersetRateSet));
			}
		}
		public FloatList MetersetRateDelivered {
			get {
				if (!e.Exists(VrDictionary.Tags.MetersetRateDelivered)) {
					e.Add(new Element(VrDictionary.Tags.MetersetRateDelivered, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.MetersetRateDelivered));
			}
		}
		public string NominalBeamEnergy {
			get {
				return GetString(VrDictionary.Tags.NominalBeamEnergy);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NominalBeamEnergy, VR.DS, value);
			}
		}
		public string Kvp {
			get {
				return GetString(VrDictionary.Tags.Kvp);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.Kvp, VR.DS, value);
			}
		}
		/// <summary>
		/// Creates the wedge position sequence on first read and wraps it in its typed IOD, whose
		/// constructor accepts this tag.
		/// </summary>
		public IonWedgePositionSequenceIOD IonWedgePositionSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.IonWedgePositionSequence)) {
					e.Add(new Element(VrDictionary.Tags.IonWedgePositionSequence, VR.SQ));
				}
				return new IonWedgePositionSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.IonWedgePositionSequence));
			}
		}
	}
}
