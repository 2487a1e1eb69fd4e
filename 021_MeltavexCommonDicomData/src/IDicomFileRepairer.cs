namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Interface IDicomFileRepairer
    /// </summary>
    public interface IDicomFileRepairer
    {
        /// <summary>
        /// Repairs the specified df.
        /// </summary>
        /// <param name="df">The df.</param>
        void Repair(DicomFile df);
    }
}
