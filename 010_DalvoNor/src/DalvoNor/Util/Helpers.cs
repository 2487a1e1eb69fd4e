/*
 * Holds one shared reference to the invariant culture, for formatting that gives the same result
 * on every machine locale.
 */
namespace DalvoNor.Util
{
    class Helpers
    {
        public static readonly System.Globalization.CultureInfo InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;
    }
}
