/*
 * Wraps the sequence element tagged PrintManagementCapabilitiesSequenceRetired as an SQIOD, either
 * as a new empty sequence or over an existing element. For an existing element the constructor
 * checks the tag and throws ApplicationException for any other tag. ReferencedSOPClassUIDs builds
 * a new UidArray over the ReferencedSopClassUid values on each access.
 */
using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
  public sealed class PrintManagementCapabilitiesSequenceIOD : SQIOD
  {
    public PrintManagementCapabilitiesSequenceIOD() : base(VrDictionary.Tags.PrintManagementCapabilitiesSequenceRetired) { }

    public PrintManagementCapabilitiesSequenceIOD(Element e) : base(e) 
    {
      if (e == null) { throw new ArgumentNullException("e"); }
      if (e.Tag != VrDictionary.Tags.PrintManagementCapabilitiesSequenceRetired)
        throw new ApplicationException("Invalid Element for PRINT_MANAGEMENT_CAPABILITIES_SEQUENCE");
    }

    public Meltavex.Common.DicomData.Iod.UidArray ReferencedSOPClassUIDs
    {
      get { return new Meltavex.Common.DicomData.Iod.UidArray(e, VrDictionary.Tags.ReferencedSopClassUid); }
    }
  }
}
