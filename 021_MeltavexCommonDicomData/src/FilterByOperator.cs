namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Filter By Operator (Value 2 Product of Value 1)
    /// </summary>
    public enum FilterByOperator
    {
        /// <summary>
        /// Value2 >= Value1 && Valud2 <= Value1
        /// </summary>
        RangeIncl,

        /// <summary>
        /// #val2 > val1 && val2 < val1 
        /// </summary>
        RangeExcl,

        /// <summary>
        /// Greater or Equal to (GE)
        /// val 2 >= val1 
        /// </summary>
        GreaterOrEqual,

        /// <summary>
        /// Less or Equal to (LE)
        /// val2 <= val1 
        /// </summary>
        LessOrEqual,

        /// <summary>
        /// Greater than (GT)
        /// val2 >val1
        /// </summary>
        GreaterThan,

        /// <summary>
        /// Less than (LT)
        ///  val2 < val1
        /// </summary>
        LessThan,

        /// <summary>
        /// Filter operator for member of Not member of dependent on Filter By attribute presence outside in polarty
        /// </summary>
        MemberOf,

        /// <summary>
        /// Filter operator for member of Not member of dependent on Filter By attribute presence outside in polarty
        /// </summary>
        NotMemberOf,
        Empty
    }
}
