/*
 * Holds a read-write address string and integer port.
 */
namespace Meltavex.PACS.Services
{
    public interface INovaExchangeSettings
    {
        string NovaExchangeAddress { get; set; }
        int NovaExchangePort { get; set; }
    }
}
