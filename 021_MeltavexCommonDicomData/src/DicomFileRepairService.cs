/*
 * Keeps an ordered list of repairers and runs each one, in registration order, over the DicomFile
 * passed to Repair. Each repairer changes the file in place, so it sees the changes made by those
 * registered before it.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.Common.DicomData
{
    public sealed class DicomFileRepairService
    {
        private List<IDicomFileRepairer> mRepairers;

        private List<IDicomFileRepairer> repairers {
            get {
                if (mRepairers == null) {
                    mRepairers = new List<IDicomFileRepairer>();
                }

                return mRepairers;
            }
        }

        /// <summary>
        /// Duplicates are found with List.Contains, so through the repairer's Equals; registering
        /// the same repairer twice throws instead of running it twice.
        /// </summary>
        public void RegisterRepairer(IDicomFileRepairer repairer) {
            if (this.repairers.Contains(repairer)) {
                throw new InvalidOperationException("repairer has already been registered.");
            }

            this.repairers.Add(repairer);
        }

        public void UnregisterRepairer(IDicomFileRepairer repairer) {
            this.repairers.Remove(repairer);
        }

        public void Repair(DicomFile df) {
            if (df == null) {
                throw new ArgumentNullException("df");
            }

            foreach (IDicomFileRepairer repairer in this.repairers) {
                repairer.Repair(df);
            }
        }
    }
}
