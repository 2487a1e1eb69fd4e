/*
 * Wraps one printer characteristics sequence item held in element e and gives typed access to its
 * attributes. Scalar properties read and write single tags through the SQIOD helpers. String
 * setters reject null and store Originator and DestinationAE with VR AE and the other strings with
 * VR LO. Creation date and time live in two tags that CreationDateTime reads together and writes
 * together. List properties add an empty element of the right VR the first time they are read,
 * then return a list built on that element.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomCommunications;

namespace Meltavex.Common.DicomCommunications.Print {

public sealed class PrinterCharacteristicsSequenceIOD : SQIOD {

	public PrinterCharacteristicsSequenceIOD(Element e) : base(e) {}

	public DateTime CreationDate {
		get { return GetDate(VrDictionary.Tags.CreationDate); }
		set { SetDate(VrDictionary.Tags.CreationDate, value); }
	}

	public DateTime CreationTime {
		get { return GetTime(VrDictionary.Tags.CreationTime); }
		set { SetTime(VrDictionary.Tags.CreationTime, value); }
	}

	/// <summary>
	/// Reads by combining CreationDate and CreationTime, and writes the same DateTime to both tags,
	/// so it overwrites whatever was set earlier through CreationDate or CreationTime.
	/// </summary>
	public DateTime CreationDateTime {
		get { return GetCombinedDateTime(VrDictionary.Tags.CreationDate, VrDictionary.Tags.CreationTime); }
		set {
			SetDate(VrDictionary.Tags.CreationDate, value);
			SetTime(VrDictionary.Tags.CreationTime, value);
		}
	}

	public string Originator {
		get { return GetString(VrDictionary.Tags.Originator); }
		set {
			// Null is refused before anything is written, so a failed set leaves the existing
			// value unchanged; the other string setters below follow the same rule.
			if (value == null)
				throw new ArgumentNullException("value");
			SetString(VrDictionary.Tags.Originator, VR.AE, value);
		}
	}

	public string DestinationAE {
		get { return GetString(VrDictionary.Tags.DestinationAE); }
		set {
			if (value == null)
				throw new ArgumentNullException("value");
			SetString(VrDictionary.Tags.DestinationAE, VR.AE, value);
		}
	}

	public string PrinterName {
		get { return GetString(VrDictionary.Tags.PrinterName); }
		set {
			if (value == null)
				throw new ArgumentNullException("value");
			SetString(VrDictionary.Tags.PrinterName, VR.LO, value);
		}
	}

	public string Manufacturer {
		get { return GetString(VrDictionary.Tags.Manufacturer); }
		set {
			if (value == null)
				throw new ArgumentNullException("value");
			SetString(VrDictionary.Tags.Manufacturer, VR.LO, value);
		}
	}

	public string ManufacturerModelName {
		get { return GetString(VrDictionary.Tags.ManufacturersModelName); }
		set {
			if (value == null)
				throw new ArgumentNullException("value");
			SetString(VrDictionary.Tags.ManufacturersModelName, VR.LO, value);
		}
	}

	public string DeviceSerialNumber {
		get { return GetString(VrDictionary.Tags.DeviceSerialNumber); }
		set {
			if (value == null)
				throw new ArgumentNullException("value");
			SetString(VrDictionary.Tags.DeviceSerialNumber, VR.LO, value);
		}
	}

	public StringList SoftwareVersion {
		get {
			// The first read adds an empty LO element so that GetSequenceElement has an entry to
			// return; merely reading therefore adds the tag to the item.
			if (!this.e.Exists(VrDictionary.Tags.SoftwareVersions))
				this.e.Add(new Element(VrDictionary.Tags.SoftwareVersions, VR.LO));
			return new StringList(this.e.GetSequenceElement(VrDictionary.Tags.SoftwareVersions));
		}
	}

	public DateList DateOfLastCalibration {
		get {
			// Same lazy creation as SoftwareVersion, with VR DA here and VR TM for the calibration
			// time list below.
			if (!this.e.Exists(VrDictionary.Tags.DateOfLastCalibration))
				this.e.Add(new Element(VrDictionary.Tags.DateOfLastCalibration, VR.DA));
			return new DateList(this.e.GetSequenceElement(VrDictionary.Tags.DateOfLastCalibration));
		}
	}

	public TimeList TimeOfLastCalibration {
		get {
			if (!this.e.Exists(VrDictionary.Tags.TimeOfLastCalibration))
				this.e.Add(new Element(VrDictionary.Tags.TimeOfLastCalibration, VR.TM));
			return new TimeList(this.e.GetSequenceElement(VrDictionary.Tags.TimeOfLastCalibration));
		}
	}
}

}
