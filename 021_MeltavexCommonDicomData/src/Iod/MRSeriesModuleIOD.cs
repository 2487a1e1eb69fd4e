/*
 * Wraps an element list to expose the MR series attributes: the Modality code string, written as
 * CS with null rejected, and a read-only referenced performed procedure step sequence obtained
 * through GetReferencedInstanceIOD.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class MRSeriesModuleIOD : IODLegacy
    {
        public MRSeriesModuleIOD()
            : base()
        {
        }
        public MRSeriesModuleIOD(ElementList el)
            : base(el)
        {
        }

        public string Modality
        {
            get
            {
                return (GetString(VrDictionary.Tags.Modality));
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.Modality, VR.CS, value);
            }
        }

        /// <summary>
        /// There is no setter; the sequence is reached only through the wrapper that
        /// GetReferencedInstanceIOD returns.
        /// </summary>
        public ReferencedInstanceIOD ReferencedPerformedProcedureStepSequence
        {
            get
            {
                return (GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedPerformedProcedureStepSequence));
            }
        }
    }
}
