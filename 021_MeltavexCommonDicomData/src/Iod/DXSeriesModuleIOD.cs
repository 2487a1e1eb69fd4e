using System;

namespace Meltavex.Common.DicomData.Iod
{    
    /// <summary>
    /// Encapsulates an IOD that contains all the attributes related with the 
    /// DX Series Module.
    /// </summary>
    public sealed class DXSeriesModuleIOD : IODLegacy
    {
        /// <summary>
        /// Constructs a DXSeriesModuleIOD with a new, empty, ElementList.
        /// </summary>
        public DXSeriesModuleIOD() : base()
        {
            // Intentionally left blank.
        }

        /// <summary>
        /// Constructs a DXSeriesModuleIOD around the given ElementList.
        /// </summary>
        /// <param name="elist">
        /// An ElementList containing attributes.
        /// </param>
        public DXSeriesModuleIOD(ElementList elist) : base(elist)
        {
            // Intentionally left blank.
        }
        /// <summary>
        /// CS: Modality (0008,0060): Type of equipment that originally 
        /// acquired the data used to create the images in this Series.
        ///      Enumerated Values:
        ///         CR = Computed Radiography
        ///         DX = Digital Radiography
        /// </summary>
        public string Modality
        {
            get
            {
                return this.GetString(VrDictionary.Tags.Modality);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Null is rejected here, but the value is not checked against CR or DX.
                this.SetString(VrDictionary.Tags.Modality, VR.CS, value);
            }
        }
        /// <summary>
        /// SQ: Referenced Performed Procedure Step Sequence (0008,1111):
        /// A sequence of items identifying the
        /// SOP Instances to which the set of instances applies. This sequence is
        /// typically used to point to the modality performed
        /// procedure step object that created this set of instances.
        /// </summary>
        public ReferencedInstanceIOD ReferencedPerformedProcedureStepSequence
        {
            get
            {
                // The base helper supplies the sequence wrapper; this property has no setter, so
                // the sequence is changed only through the returned object.
                return this.GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedPerformedProcedureStepSequence);
            }
        }
        /// <summary>
        /// UI: Referenced SOP Class UID (0008,1150)
        /// - Value = SOP class of the SOP Instance referenced by “Referenced
        /// SOP Instance UID” (0008,1155).
        /// </summary>
        public AbstractSyntax ReferencedSOPClassUID
        {
            get
            {
                // The getter and setter use different types: the getter returns an AbstractSyntax
                // from GetASN, while the setter writes it through SetUid.
                return this.GetASN(VrDictionary.Tags.ReferencedSopClassUid);
            }
            set
            {
                this.SetUid(VrDictionary.Tags.ReferencedSopClassUid, value);
            }
        }
        /// <summary>
        /// UI: Referenced SOP Instance UID (0008,1155).
        /// - Value = SOP Instance UID of an SOP Instance to which this
        /// Series is related.
        /// </summary>
        public Uid ReferencedSOPInstanceUID
        {
            get
            {
                return this.GetUid(VrDictionary.Tags.ReferencedSopInstanceUid);
            }
            set
            {
                // Uid and AbstractSyntax values go through SetUid, and this property adds no null
                // check of its own.
                this.SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value);
            }
        }
        /// <summary>
        /// CS: Presentation Intent Type (0008,0068).
        /// This attribute identifies pixel data where the Samples per Pixel (0028,0002) value
        /// is greater than 1 (e.g., YBR_RCT, YBR_ICT) as being intended for a particular type
        /// of presentation. Enumerated Values:
        ///     FOR PRESENTATION
        ///     FOR PROCESSING 
        /// </summary>
        public string PresentationIntentType
        {
            get
            {
                return this.GetString(VrDictionary.Tags.PresentationIntentType);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Any non-null string is written, not only the two enumerated intent values listed
                // above.
                this.SetString(VrDictionary.Tags.PresentationIntentType, VR.CS, value);
            }
        }
    }
}
