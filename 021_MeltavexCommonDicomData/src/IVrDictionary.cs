/*
 * Answers, per numeric tag, its value representation and whether it exists.
 */
#pragma warning disable 1591
namespace Meltavex.Common.DicomData
{
    public interface IVrDictionary
    {
        VR Vr(uint tag);

        bool Exists(uint tag);
    }
}
