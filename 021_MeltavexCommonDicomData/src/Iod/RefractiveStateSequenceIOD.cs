namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// IOD for Refractive_State_Sequence
    /// </summary>
    public sealed class RefractiveStateSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs a new Refractive State Sequence IOD
        /// </summary>
        public RefractiveStateSequenceIOD()
            : base(VrDictionary.Tags.RefractiveStateSequence)
        {
        }

        /// <summary>
        /// Constructs a new Refractive State Sequence using an existing element.
        /// </summary>
        /// <param name="e">the element</param>
        public RefractiveStateSequenceIOD(Element e)
            : base(e)
        {
        }

        /// <summary>
        /// Gets or sets a spherical lens power
        /// </summary>
        public float SphericalLensPower
        {
            get
            {
                // Stored and read as float; this class does no range checks on lens powers.
                return GetFloat(VrDictionary.Tags.SphericalLensPower);
            }

            set
            {
                SetFloat(VrDictionary.Tags.SphericalLensPower, value);
            }
        }

        /// <summary>
        /// Gets or sets a cylinder lens power
        /// </summary>
        public float CylinderLensPower
        {
            get
            {
                return GetFloat(VrDictionary.Tags.CylinderLensPower);
            }

            set
            {
                SetFloat(VrDictionary.Tags.CylinderLensPower, value);
            }
        }

        /// <summary>
        /// Gets or sets a cylinder axis
        /// </summary>
        public float CylinderAxis
        {
            get
            {
                // The axis is a float with no range check here.
                return GetFloat(VrDictionary.Tags.CylinderAxis);
            }

            set
            {
                SetFloat(VrDictionary.Tags.CylinderAxis, value);
            }
        }
    }
}
