namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Server service ("ToolConfigurationStore") that hands out the custom tools of a product.
    /// </summary>
    public interface IToolConfigurationStore
    {
        ToolConfiguration[] GetToolConfigurations(string authorizingProduct);
    }
}
