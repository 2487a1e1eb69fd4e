namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// This is needed to map free form into enumeration for SUV calulcation
    ///  the SUV.BodyParts keyword (outside of an Content Item whose Name has a CODE Value of (112001, DCM, "Body Parts")) is more suitable for direct conveyance of the participating body parts within the context of a particular attenuation geometry.
    /// </summary>
    public enum BodyPart
    {
        /// <summary>
        /// Only Unknown has a fixed value; every later entry is numbered by position, so inserting
        /// an entry shifts all that follow.
        /// </summary>
        Unknown = 0,
        Skull,
        CSpine,
        TSpine,
        LSpine,
        SSpine,
        Coccyx,
        Chest,
        Clavicle,
        Breast,
        Abdomen,
        Pelvis,
        Hip,
        Shoulder,
        Elbow,
        Knee,
        Ankle,
        Hand,
        Foot,
        Extremity,
        Head,
        Heart,
        Neck,
        Leg,
        Arm,
        Jaw,
        NA,
        /// <summary>
        /// Not set: a matching criterion that names no body part, told apart from Unknown.
        /// </summary>
        BodyPartNotSet
    }
}
