/*
 * Wraps one printer configuration sequence item, exposing its supported SOP classes and its memory
 * and bit-depth values through the SQIOD helpers. An item can be created empty under the
 * PrinterConfigurationSequence tag, or built around an existing element.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomCommunications;

namespace Meltavex.Common.DicomCommunications.Print {
public class PrinterConfigurationSequenceIOD : SQIOD {

	/// <summary>
	/// Starts a new item under the PrinterConfigurationSequence tag; the other constructor wraps an
	/// element that already exists.
	/// </summary>
	public PrinterConfigurationSequenceIOD() : base(VrDictionary.Tags.PrinterConfigurationSequence) {}

	public PrinterConfigurationSequenceIOD(Element e) : base(e) {}

	public UidArray SOPClassesSupported {
		// Builds a new UidArray over e on every read.
		get { return new UidArray(this.e, VrDictionary.Tags.SopClassesSupported); }
	}

	public int MaximumMemoryAllocation {
		get { return GetInteger(VrDictionary.Tags.MaximumMemoryAllocation); }
		set { SetInteger(VrDictionary.Tags.MaximumMemoryAllocation, value); }
	}

	public int MemoryBitDepth {
		// Exposed as int, but read and written through the ushort helpers.
		get { return GetUShort(VrDictionary.Tags.MemoryBitDepth); }
		set { SetUShort(VrDictionary.Tags.MemoryBitDepth, value); }
	}

	public int PrintingBitDepth {
		get { return GetUShort(VrDictionary.Tags.PrintingBitDepth); }
		set { SetUShort(VrDictionary.Tags.PrintingBitDepth, value); }
	}

}

}
