/*
 * Typed access to a printer characteristics module stored in an element list. Each property
 * returns a wrapper over one sequence element, and adds an empty SQ element first if the list
 * lacks it, so reading a property can change elist.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print {
public sealed class PrinterCharacteristicsModuleIOD : IODLegacy {

	public PrinterCharacteristicsModuleIOD(ElementList elist) : base(elist) {}


	public PrintManagementCapabilitiesSequenceIOD PrintManagementCapabilitiesSequence {
		get {
			// Even a read adds the element here; later reads find it through Exists and wrap that
			// same element instead of adding another.
			if (!elist.Exists(VrDictionary.Tags.PrintManagementCapabilitiesSequenceRetired))
				elist.Add(new Element(VrDictionary.Tags.PrintManagementCapabilitiesSequenceRetired, VR.SQ));
			return new PrintManagementCapabilitiesSequenceIOD(elist.Get(VrDictionary.Tags.PrintManagementCapabilitiesSequenceRetired));
		}
	}

	public PrinterCharacteristicsSequenceIOD PrinterCharacteristicsSequence {
		get {
			if (!elist.Exists(VrDictionary.Tags.PrinterCharacteristicsSequenceRetired))
				elist.Add(new Element(VrDictionary.Tags.PrinterCharacteristicsSequenceRetired, VR.SQ));
			return new PrinterCharacteristicsSequenceIOD(elist.Get(VrDictionary.Tags.PrinterCharacteristicsSequenceRetired));
		}
	}

}

}
