/*
 * Keeps a lock count for a DicomFile in a nested LockState; DicomFile.Lock and Unlock delegate to
 * it, and a LockState property change makes the file raise its own "IsLocked" notification.
 */
using System;
using System.Threading;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomData {
    public sealed partial class DicomFile : ILockable {
        #region Properties
        public bool IsLocked {
            get { return m_lockState.IsLocked; }
        }
        #endregion

        private class LockState : Model, ILockable {
            private long m_lockCount;

            public bool IsLocked {
                get { return m_lockCount > 0; }
                private set {
                    if (value) {
                        // Only the first Lock (count 0 to 1) and the last matching Unlock (count 1
                        // to 0) raise a notification, so nested pairs notify once each way.
                        if (Interlocked.Increment(ref m_lockCount) == 1) {
                            OnPropertyChanged("IsLocked");
                        }
                    } else {
                        if (Interlocked.Decrement(ref m_lockCount) == 0) {
                            OnPropertyChanged("IsLocked");
                        }
                        // An Unlock with no matching Lock takes the count below zero and throws.
                        if (m_lockCount < 0) {
                            throw new InvalidOperationException("Lock/unlock mismatch.");
                        }
                    }
                }
            }

            public void Lock() {
                IsLocked = true;
            }

            public void Unlock() {
                IsLocked = false;
            }
        }
    }
}
