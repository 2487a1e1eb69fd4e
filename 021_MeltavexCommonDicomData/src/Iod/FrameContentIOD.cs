/*
 * Read-only view of per-frame content values: the acquisition number, timing, cycle positions,
 * dimension indices and stack placement. Each value is read through a typed getter of the base
 * class. No property here adds or sets an element.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public class FrameContentIOD : IODLegacy
    {
        public ushort FrameAquistionNumber { get { return GetUShort(VrDictionary.Tags.FrameAcquisitionNumber); } }
        public DateTime FrameReferenceDateTime { get { return GetDateTime(VrDictionary.Tags.FrameReferenceDateTime); } }
        public DateTime FrameAcquisitionDateTime { get { return GetDateTime(VrDictionary.Tags.FrameAcquisitionDateTime); } }
        public double FrameAcquisitionDuration { get { return GetDouble(VrDictionary.Tags.FrameAcquisitionDuration); } }
        public string CardiacCyclePosition { get { return GetString(VrDictionary.Tags.CardiacCyclePosition); } }
        public string RespiratoryCyclePosition { get { return GetString(VrDictionary.Tags.RespiratoryCyclePosition); } }

        public bool HasDimensionIndexValues { get { return Exists(VrDictionary.Tags.DimensionIndexValues); } }
        /// <summary>
        /// This getter adds no element before calling Get, unlike the create-if-absent getters
        /// elsewhere. What it returns for a missing tag therefore depends on ElementList.Get, so
        /// check HasDimensionIndexValues first.
        /// </summary>
        public LongList DimensionIndexValues { get { return new LongList(BaseElementList.Get(VrDictionary.Tags.DimensionIndexValues)); } }
        /// <summary>
        /// The value read by GetULong is returned as a long.
        /// </summary>
        public long TemporalPositionIndex { get { return GetULong(VrDictionary.Tags.TemporalPositionIndex); } }
        public string StackID { get { return GetString(VrDictionary.Tags.StackId); } }
        public long InStackPositionNumber { get { return GetULong(VrDictionary.Tags.InStackPositionNumber); } }
        public string FrameComments { get { return GetString(VrDictionary.Tags.FrameComments); } }
        public string FrameLabel { get { return GetString(VrDictionary.Tags.FrameLabel); } }
    }
}
