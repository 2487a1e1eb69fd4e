/*
 * Exposes the synchronization module over the base element list: the frame of reference UID,
 * trigger, trigger source, channel, acquisition time flag, time source, distribution protocol and
 * NTP source address. String setters refuse null and write each tag with a fixed VR. The channel
 * property adds an empty US element when absent and returns a SynchronizationChannel around it.
 * That wrapper's Owned flag stays false, so disposing it leaves the listed element alone. The
 * boolean flag is carried as the CS strings Y and N.
 */
namespace Meltavex.Common.DicomData.Iod
{
    using System;
    using System.Text;

    #region DICOM Synchronization Module
    /// <summary>
    ///	Contains the information that is necessary to identify the synchronization context in 
    ///	which a data acquisition or processing occurred.
    ///	This module is primarily used for describing the acquisition context for multi - frame images.  
    ///	This meta model may be extended in the future for other synchronization use-cases.
    /// </summary>
    public sealed class SynchronizationModuleIOD : IODLegacy
    {
        #region Constructors
        public SynchronizationModuleIOD()
        {
        }
        public SynchronizationModuleIOD(ElementList elist)
           : base(elist)
        {
        }
        #endregion

        #region Required Attributes
        public Uid SynchronizationFrameOfReferenceUID
        {
            get { return GetUid(VrDictionary.Tags.SynchronizationFrameOfReferenceUid); }
            set { SetUid(VrDictionary.Tags.SynchronizationFrameOfReferenceUid, value); }
        }
        /// <summary>
        /// Written with VR CS; a null value throws.
        /// </summary>
        public string SynchronizationTrigger
        {
            get { return GetString(VrDictionary.Tags.SynchronizationTrigger); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.SynchronizationTrigger, VR.CS, value);
            }
        }
        #endregion

        #region Optional Attributes
        /// <summary>
        /// Written with VR LO; a null value throws.
        /// </summary>
        public string TriggerSourceOrType
        {
            get { return GetString(VrDictionary.Tags.TriggerSourceOrType); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.TriggerSourceOrType, VR.LO, value);
            }
        }
        /// <summary>
        /// Each read wraps the element from elist.Get. Setting MultiplexGroup or
        /// WaveformChannelNumber on the wrapper fills that listed element's values in place.
        /// </summary>
        public SynchronizationChannel SynchronizationChannelElement
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.SynchronizationChannel))
                {
                    Element e = new Element(VrDictionary.Tags.SynchronizationChannel, VR.US);
                    elist.Add(e);
                }
                return new SynchronizationChannel(elist.Get(VrDictionary.Tags.SynchronizationChannel));
            }
        }
        public bool AcquisitionTimeSynchronized
        {
            get
            {
                // Trims and upper-cases the stored string, so "y" and " Y " read as true, while N
                // or any other text reads as false.
                if (GetString(VrDictionary.Tags.AcquisitionTimeSynchronized).Trim().ToUpper() == "Y")
                    return true;
                return false;
            }
            set
            {
                // Writes Y or N by adding a new CS element through elist.Add, not through
                // SetString as the other properties do.
                string s = (value == true) ? "Y" : "N";
                this.elist.Add(new Element(VrDictionary.Tags.AcquisitionTimeSynchronized, VR.CS, s));
            }
        }
        /// <summary>
        /// Written with VR SH; a null value throws.
        /// </summary>
        public string TimeSource
        {
            get { return GetString(VrDictionary.Tags.TimeSource); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.TimeSource, VR.SH, value);
            }
        }
        /// <summary>
        /// Written with VR CS; a null value throws.
        /// </summary>
        public string TimeDistributionProtocol
        {
            get { return GetString(VrDictionary.Tags.TimeDistributionProtocol); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.TimeDistributionProtocol, VR.CS, value);
            }
        }
        /// <summary>
        /// Held as an LO string; the setter checks only for null, not the address format.
        /// </summary>
        public string NTPSourceAddress
        {
            get { return this.GetString(VrDictionary.Tags.NtpSourceAddress); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.SetString(VrDictionary.Tags.NtpSourceAddress, VR.LO, value);
            }
        }


        #endregion
    }
    #endregion
}
