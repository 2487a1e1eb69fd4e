/*
 * Wraps a DICOM element list as a Pull Print Request object. The parameterless constructor stamps
 * in the SOP class and a newly generated instance UID, while the other constructor wraps an
 * existing list. Each module property builds a new view over that list on every access.
 */
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
    public sealed class PullPrintRequestIOD: IODLegacy
    {
        public PullPrintRequestIOD() : base()
        {
            SOPCommonModule.SOPClassUID = WellKnownASNs.PullPrintRequestSOPClass;
            SOPCommonModule.SOPInstanceUID = Uid.Generate(114368ul);
        }
        /// <summary>
        /// Constructor to wrap an Element List.
        /// </summary>
        /// <param name="el"></param>
        public PullPrintRequestIOD(ElementList el) : base(el) { }

        #region Modules

        public PrintRequestModule PrintRequestModule
        {
            get { return new PrintRequestModule(elist); }
        }
        public SOPCommonModuleIOD SOPCommonModule
        {
            get { return new SOPCommonModuleIOD(elist); }
        }

        #endregion
    }
}
