/*
 * Lists three containment results: Contains, Disjoint and Intersects.
 */
namespace Meltavex.PACS.Graphics
{
    public enum ContainmentType
    {
        Contains = 0,
        Disjoint = 1,
        Intersects = 2,
    }
}
