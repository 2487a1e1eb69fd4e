/*
 * Contract with one method, ToAbbreviatedString, that returns a string for the implementing
 * object.
 */
namespace Meltavex.Libraries.WindowsControls
{
    public interface IAbbreviatedListItemProvider
    {
        string ToAbbreviatedString();
    }
}
