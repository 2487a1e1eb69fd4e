using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print {
/// <summary>
/// Wraps an element list so that the two printer sequences can be reached through typed accessors.
/// </summary>
public sealed class PrinterCharacteristicsModuleIOD : IODLegacy {

	public PrinterCharacteristicsModuleIOD(ElementList elist) : base(elist) {}


	public PrintManagementCapabilitiesSequenceIOD PrintManagementCapabilitiesSequence {
		get {
			// Reading the property adds an empty SQ element when the tag is missing, so even a
			// read changes the underlying list.
			if (!elist.Exists(VrDictionary.Tags.PrintManagementCapabilities))
				elist.Add(new Element(VrDictionary.Tags.PrintManagementCapabilities, VR.SQ));
			return new PrintManagementCapabilitiesSequenceIOD(elist.Get(VrDictionary.Tags.PrintManagementCapabilities));
		}
	}

	public PrinterCharacteristicsSequenceIOD PrinterCharacteristicsSequence {
		get {
			if (!elist.Exists(VrDictionary.Tags.PrinterCharacteristics))
				elist.Add(new Element(VrDictionary.Tags.PrinterCharacteristics, VR.SQ));
			return new PrinterCharacteristicsSequenceIOD(elist.Get(VrDictionary.Tags.PrinterCharacteristics));
		}
	}

}

}
