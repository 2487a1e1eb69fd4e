/*
 * Collects presentation state DICOM files and can test whether one is present. It raises
 * PresentationStateChanged and also exposes a content label.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.ViewerDicomImaging {
    public interface IPresentationStateManager {
        string MeltavexPRContentLabel { get; }
        void AddPresentationState(DicomFile presentationState);
        bool ContainsPresentationState(DicomFile presentationState);

        event EventHandler PresentationStateChanged;
    }
}
