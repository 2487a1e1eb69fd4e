namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// An object that can be locked while it is in use; locks are counted, so each Lock needs its
    /// own Unlock.
    /// </summary>
    public interface ILockable
    {
        bool IsLocked { get; }

        void Lock();

        void Unlock();
    }
}
