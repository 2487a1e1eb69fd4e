/*
 * Reads the rescale intercept and slope as decimals and the rescale type as text. Nothing here
 * applies these values to pixel data.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class RescaleMacroIOD : IODLegacy
    {
        public decimal RescaleIntercept { get { return GetDecimal(VrDictionary.Tags.RescaleIntercept); } }
        public decimal RescaleSlope { get { return GetDecimal(VrDictionary.Tags.RescaleSlope); } }
        public string RescaleType { get { return GetString(VrDictionary.Tags.RescaleType); } }
    }
}
