/*
 * Enumerates image zoom modes, from fit and fill to custom and true size.
 */
namespace Meltavex.Pacs.HangingProtocol
{
    public enum ZoomType
    {
        ToFit,
        ToFill,
        Custom,
        NoZoom,
        ViewSettings,    
        NotDefined,
        TrueSize
    }
}
