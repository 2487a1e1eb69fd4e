/*
 * Exposes a presentation-state content label and accepts new presentation-state DicomFile objects.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Libraries.Dicom
{
    public interface IPresentationStateManager
    {
        string MeltavexPRContentLabel { get; }

        void AddPresentationState(DicomFile presentationState);
    }
}
