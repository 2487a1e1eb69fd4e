/*
 * Wraps the attributes of an SR document series over the base element list: modality as a CS
 * string, the series instance UID, the series number, and the referenced performed procedure step
 * sequence. The modality setter refuses null, and the other scalar properties go straight to the
 * base UID and integer helpers.
 */
namespace Meltavex.Common.DicomData.Iod
{
    using System;
    using System.Text;

    #region DICOM SR DocumentSeries Module

    /// <summary>
    ///	Records the Attributes which identify a DICOM SR Document series.
    /// </summary>
    public sealed class SRDocumentSeriesModule : IODLegacy
    {
        public SRDocumentSeriesModule()
        {
        }

        public SRDocumentSeriesModule(ElementList el)
            : base(el)
        {
        }

        #region Required Attributes

        public string Modality
        {
            get { return this.GetString(VrDictionary.Tags.Modality); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.Modality, VR.CS, value);
            }
        }
        public Uid SeriesInstanceUID
        {
            get { return GetUid(VrDictionary.Tags.SeriesInstanceUid); }
            set { SetUid(VrDictionary.Tags.SeriesInstanceUid, value); }
        }
        public int SeriesNumber
        {
            get { return GetInteger(VrDictionary.Tags.SeriesNumber); }
            set { SetInteger(VrDictionary.Tags.SeriesNumber, value); }
        }
        #endregion

        #region Optional Attributes
        /// <summary>
        /// Read-only. It delegates to the base helper GetReferencedInstanceIOD instead of building
        /// the SQ element inline, unlike the sequence properties of SRDocumentGeneralModule.
        /// </summary>
        public ReferencedInstanceIOD ReferencedPerformedProcedureStepSequence
        {
            get { return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedPerformedProcedureStepSequence); }
        }
        #endregion
    }
    #endregion
}
