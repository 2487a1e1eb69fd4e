/*
 * Defines an information-object type for the data codec that keeps `IODLegacy` construction,
 * either empty or from an `ElementList`.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging.Imaging;

namespace Meltavex.Common.DicomImaging
{
  public class DicomDataCodecIOD : IODLegacy
  {
    public DicomDataCodecIOD()
    {
    }

    public DicomDataCodecIOD(ElementList el)
      : base(el)
    {
    }
  }
}
