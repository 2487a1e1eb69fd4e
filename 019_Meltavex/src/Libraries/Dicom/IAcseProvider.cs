namespace Meltavex.Libraries.Dicom {
    /// <summary>
    /// A service that can hand out the association it runs on, so that callbacks can read the
    /// peer's AE title from the sender.
    /// </summary>
    public interface IAcseProvider {
        Meltavex.Common.DicomCommunications.Acse Acse { get; }
    }
}
