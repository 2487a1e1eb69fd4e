using System;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
    using DicomData;
    using DicomData.Enums;

    /// <summary>
    /// Image-level query identifier; the default constructor prefills the level and empty return
    /// keys.
    /// </summary>
    public sealed class ContentIod : QueryRetrieveIOD
    {
        #region Constructors

        /// <summary>
        /// Empty-valued elements ask the remote side to return those attributes for each matching
        /// image.
        /// </summary>
        public ContentIod()
        {
            //  Add tags based on the Series Module Content IOD (PS 3.3 ch8.3) which is tailored
            //  to the Patient <- Image Richacy that is implied for a SiemensIdea raw data AE.
            //  The only tags not identified in the spec are SOPInstanceUID, SOPClassUID, and InstanceNumber.

            BaseElementList.Add(new Element(VrDictionary.Tags.QueryRetrieveLevel, VR.CS,
                        "IMAGE"));

            //  Ensure the Instance Number is always present, good like for group cardiac
            //  MR data sets that just define the instance incrementally, so that the client
            //  side has a hit a chance at getting a unique instance in the series.
            BaseElementList.Add(new Element(VrDictionary.Tags.InstanceNumber, VR.IS));

            //  Image Instance UIDs 
            BaseElementList.Add(new Element(VrDictionary.Tags.SopInstanceUid, VR.UI));
            // Together with SOPInstanceUID this is needed to identify and retrieve each returned
            // image.
            BaseElementList.Add(new Element(VrDictionary.Tags.SopClassUid, VR.UI));

            //  Series Specific
            BaseElementList.Add(new Element(VrDictionary.Tags.StudyInstanceUid, VR.UI));
            // Study and series UIDs are included so each result can be placed in its series and
            // study.
            BaseElementList.Add(new Element(VrDictionary.Tags.SeriesInstanceUid, VR.UI));

            // Sorted once so the identifier is encoded in tag order.
            BaseElementList.Sort();
        }


        /// <summary>
        /// Wraps an existing element list, such as a received match, without adding the default
        /// keys.
        /// </summary>
        public ContentIod(ElementList el)
            : base(el)
        {
        }

        #endregion

        #region IOD-related properties

        // ---------------------------------------------
        // STUDY IE (PS 3.3 Sec A.1.2)
        // ---------------------------------------------

        public Uid StudyInstanceUID
        {
            // Reads from the wrapped element list; the value depends on what the remote side
            // returned.
            get { return base.GetUid(VrDictionary.Tags.StudyInstanceUid); }
            set { base.SetUid(VrDictionary.Tags.StudyInstanceUid, value); }
        }

        // ---------------------------------------------
        // SERIES IE (PS 3.3 Sec A.1.3)
        // ---------------------------------------------

        public Uid SeriesInstanceUID
        {
            get { return base.GetUid(VrDictionary.Tags.SeriesInstanceUid); }
            set { base.SetUid(VrDictionary.Tags.SeriesInstanceUid, value); }
        }
        #endregion

        // ---------------------------------------------
        // IMAGE IE (PS 3.3 Sec A.3.1)
        // ---------------------------------------------

        public Uid SOPInstanceUID
        {
            get { return base.GetUid(VrDictionary.Tags.SopInstanceUid); }
            set { base.SetUid(VrDictionary.Tags.SopInstanceUid, value); }
        }

        public Uid SOPClassUID
        {
            get { return base.GetUid(VrDictionary.Tags.SopClassUid); }
            set { base.SetUid(VrDictionary.Tags.SopClassUid, value); }
        }

        /// <summary>
        /// Read as an integer from an IS element; the default constructor adds it with no value.
        /// </summary>
        public int InstanceNumber
        {
            get { return base.GetInteger(VrDictionary.Tags.InstanceNumber); }
            set { base.SetInteger(VrDictionary.Tags.InstanceNumber, value); }
        }

        // ---------------------------------------------
        // OVERLAY IE (PS 3.3 Sec A.4.1)
        // ---------------------------------------------

        public int OverlayNumber
        {
            // The default constructor never adds this tag; it has a value only if the wrapped list
            // already carries it.
            get { return base.GetInteger(VrDictionary.Tags.OverlayNumberRetired); }
            set { base.SetInteger(VrDictionary.Tags.OverlayNumberRetired, value); }
        }

        // ---------------------------------------------
        // CURVE IE (PS 3.3 Sec A.5.1)
        // ---------------------------------------------

        public int CurveNumber
        {
            // Not prefilled by the default constructor; valid only on lists that carry the tag.
            get { return base.GetInteger(VrDictionary.Tags.CurveNumberRetired); }
            set { base.SetInteger(VrDictionary.Tags.CurveNumberRetired, value); }
        }

        // ---------------------------------------------
        // LUT IE (PS 3.3 Sec A.6.1)
        // ---------------------------------------------

        public int LutNumber
        {
            // Not prefilled by the default constructor; valid only on lists that carry the tag.
            get { return base.GetInteger(VrDictionary.Tags.LookupTableNumberRetired); }
            set { base.SetInteger(VrDictionary.Tags.LookupTableNumberRetired, value); }
        }
    }
}
