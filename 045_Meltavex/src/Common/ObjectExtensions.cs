namespace Meltavex.Common
{
    /// <summary>
    /// Null tests written as calls on the value, as the hanging protocol controllers use them.
    /// </summary>
    public static class ObjectExtensions
    {
        public static bool IsNull(this object value)
        {
            return value == null;
        }

        public static bool IsNotNull(this object value)
        {
            return value != null;
        }
    }
}
