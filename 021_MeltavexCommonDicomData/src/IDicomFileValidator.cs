namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Interface IDicomFileValidator
    /// </summary>
    public interface IDicomFileValidator
    {
        /// <summary>
        /// Validates the specified df.
        /// </summary>
        /// <param name="df">The df.</param>
        /// <returns><c>true</c> if the file is valid, <c>false</c> otherwise</returns>
        bool Validate(DicomFile df);
    }
}
