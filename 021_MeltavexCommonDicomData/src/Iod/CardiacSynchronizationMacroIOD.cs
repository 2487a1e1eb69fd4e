/*
 * Read-only view of the cardiac synchronization values in an element list. Each property converts
 * one tag through a typed getter of the base class, returning a float, double or int. No property
 * here adds or sets an element.
 */
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public class CardiacSynchronizationMacroIOD : IODLegacy
    {
        public float NominalPercentageOfCardiacPhase
        {
            get { return GetFloat(VrDictionary.Tags.NominalPercentageOfCardiacPhase); }
        }
        /// <summary>
        /// Backed by the CardiacTriggerDelayTime tag, which is read as a double.
        /// </summary>
        public double NominalCardiacTriggerDelay
        {
            get { return GetDouble(VrDictionary.Tags.CardiacTriggerDelayTime); }
        }
        public double ActualCardiacTriggerDelayTime
        {
            get { return GetDouble(VrDictionary.Tags.ActualCardiacTriggerDelayTime); }
        }
        public float NominalCardiacTriggerTimePriorToRpeak
        {
            get { return GetFloat(VrDictionary.Tags.NominalCardiacTriggerTimePriorToRpeak); }
        }
        public float ActualCardiacTriggerTimePriorToRpeak
        {
            get { return GetFloat(VrDictionary.Tags.ActualCardiacTriggerTimePriorToRpeak); }
        }
        public int IntervalsAcquired
        {
            get { return GetInteger(VrDictionary.Tags.IntervalsAcquired); }
        }
        public int IntervalsRejected
        {
            get { return GetInteger(VrDictionary.Tags.IntervalsRejected); }
        }
        public int HeartRate
        {
            get { return GetInteger(VrDictionary.Tags.HeartRate); }
        }
        /// <summary>
        /// Backed by the R_RIntervalTimeMeasured tag, which is read as a double.
        /// </summary>
        public double RRIntervalTimeNominal
        {
            get { return GetDouble(VrDictionary.Tags.R_RIntervalTimeMeasured); }
        }
        /// <summary>
        /// LowRRValue and HighRRValue are read from two separate integer tags, and nothing here
        /// checks that the low value is not above the high one.
        /// </summary>
        public int LowRRValue
        {
            get { return GetInteger(VrDictionary.Tags.LowRRValue); }
        }
        public int HighRRValue
        {
            get { return GetInteger(VrDictionary.Tags.HighRRValue); }
        }
    }
}
