/*
 * Exposes one read-write switch, AllowManualCalibration, which ISiteData inherits.
 */
namespace Meltavex.PACS.Services
{
    public interface IToolData
    {
        bool AllowManualCalibration { get; set; }
    }
}
