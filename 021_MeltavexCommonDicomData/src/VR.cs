namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Dicom Value Representations
    /// </summary>
    public enum VR
    {
        /// <summary>
        /// The enum value is the position in this list, so inserting a VR shifts every value that
        /// follows it.
        /// </summary>
        AE, //Application Entity
        AS, //Age String
        AT, //Attribute Tag
        CS, //Code String
        DA, //Date  
        DS, //Decimal String
        DT, //Date Time
        FL, //Floating Point Single
        FD, //Floating Point Double
        IS, //Integer String
        LO, //Long String
        LT, //Long Text
        OB, //Other Byte String
        OF, //Other Float String
        OW, //Other Word String
        PN, //Person Name
        SH, //Short String
        SL, //Signed Long
        SQ, //Sequence of Items
        SS, //Signed Short
        ST, //Short Text
        TM, //Time
        UI, //UID
        UL, //Unsigned Long
        UN, //Unknown
        US, //Unsigned Short
        UT, //Unlimited Text
        NA,
        AllValueRepresentations, //Any VR: a selector that matches its attribute whatever its VR
    }
}
