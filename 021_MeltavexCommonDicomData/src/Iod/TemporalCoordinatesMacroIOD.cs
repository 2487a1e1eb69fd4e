/*
 * Wraps the temporal coordinates macro over the base element list. It holds a CS range type plus
 * three optional lists of referenced sample positions, time offsets and date-times. Each list
 * getter adds an empty element of the matching VR (UL, DS or DT) when the tag is absent and
 * returns a typed list over it, so reading one is enough to create the attribute. Later reads wrap
 * the same listed element again.
 */
namespace Meltavex.Common.DicomData.Iod
{
    #region DICOM Temporal Coordinates Macro
    /// <summary>
    /// Attributes which identify a temporal range.
    /// </summary>
    public sealed class TemporalCoordinatesMacroIOD : IODLegacy
    {
        public TemporalCoordinatesMacroIOD()
        {
        }
        public TemporalCoordinatesMacroIOD(ElementList elist)
           : base(elist)
        {
        }
        #region Required Attributes
        public string TemporalRangeType
        {
            get { return GetString(VrDictionary.Tags.TemporalRangeType); }
            // Written with VR CS through SetString; no check is made here before the write.
            set { SetString(VrDictionary.Tags.TemporalRangeType, VR.CS, value); }
        }
        #endregion

        #region Optional Attributes
        /// <summary>
        /// The element is created with VR UL and exposed through LongList.
        /// </summary>
        public LongList ReferencedSamplePositions
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedSamplePositions))
                {
                    Element e = new Element(VrDictionary.Tags.ReferencedSamplePositions, VR.UL);
                    elist.Add(e);
                }
                return new LongList(elist.Get(VrDictionary.Tags.ReferencedSamplePositions));
            }
        }
        /// <summary>
        /// The element is created with VR DS, whose values are decimal strings, and exposed through
        /// DecimalList.
        /// </summary>
        public DecimalList ReferencedTimeOffsets
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedTimeOffsets))
                {
                    Element e = new Element(VrDictionary.Tags.ReferencedTimeOffsets, VR.DS);
                    elist.Add(e);
                }
                return new DecimalList(elist.Get(VrDictionary.Tags.ReferencedTimeOffsets));
            }
        }
        /// <summary>
        /// The element is created with VR DT and exposed through DateTimeList.
        /// </summary>
        public DateTimeList ReferencedDatetime
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.ReferencedDateTime))
                {
                    Element e = new Element(VrDictionary.Tags.ReferencedDateTime, VR.DT);
                    elist.Add(e);
                }
                return new DateTimeList(elist.Get(VrDictionary.Tags.ReferencedDateTime));
            }
        }
        #endregion
    }
    #endregion
}
