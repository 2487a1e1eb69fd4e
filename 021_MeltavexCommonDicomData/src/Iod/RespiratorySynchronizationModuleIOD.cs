namespace Meltavex.Common.DicomData.Iod
{
    using System;

    /// <summary>
    /// IOD for Respiratory_Synchronization_Module
    /// </summary>
    public sealed class RespiratorySynchronizationModuleIOD : IODLegacy
    {
        /// <summary>
        /// Constructs a new Respiratory Synchronization IOD
        /// </summary>
        public RespiratorySynchronizationModuleIOD()
        {
        }

        /// <summary>
        /// Constructs a new Respiratory Synchronization IOD using an existing list
        /// </summary>
        /// <param name="elist">An element list</param>
        public RespiratorySynchronizationModuleIOD(ElementList elist)
            : base(elist)
        {
        }

        /// <summary>
        /// Gets or sets the Motion Compensation Technique used
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If Set is called with null paramter</exception>
        public string RespiratoryMotionCompensationTechnique
        {
            get
            {
                return GetString(VrDictionary.Tags.RespiratoryMotionCompensationTechnique);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // CS code string; the caller must pass a valid code, since none is checked here.
                SetString(VrDictionary.Tags.RespiratoryMotionCompensationTechnique, VR.CS, value);
            }
        }

        /// <summary>
        /// Gets or sets the Respiratory Signal Source
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If Set is called with null parameter</exception>
        public string RespiratorySignalSource
        {
            get
            {
                return GetString(VrDictionary.Tags.RespiratorySignalSource);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // CS again; null is refused, any other text is stored as given.
                SetString(VrDictionary.Tags.RespiratorySignalSource, VR.CS, value);
            }
        }

        /// <summary>
        /// Gets or sets the Respiratory Trigger Delay(s)
        /// </summary>
        public DoubleList RespiratoryTriggerDelayThreshold
        {
            get
            {
                // Reading creates an empty FD element, so the delay list always exists after the
                // first read.
                if (!elist.Exists(VrDictionary.Tags.RespiratoryTriggerDelayThreshold))
                {
                    elist.Add(new Element(VrDictionary.Tags.RespiratoryTriggerDelayThreshold, VR.FD));
                }

                // The list edits this FD element in place; values are doubles.
                return (new DoubleList(elist.Get(VrDictionary.Tags.RespiratoryTriggerDelayThreshold)));
            }
        }
    }
}
