/*
 * Holds read-write preamble and postamble strings for barcode handling.
 */
namespace Meltavex.PACS.Services
{
    public interface IBarcodeData
    {
        string BarcodePreamble { get; set; }
        string BarcodePostamble { get; set; }
    }
}
