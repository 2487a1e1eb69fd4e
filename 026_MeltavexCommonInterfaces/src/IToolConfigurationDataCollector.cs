/*
 * Contract for any source that supplies an array of tool configurations.
 */
using Meltavex.Common.Configuration;

namespace Meltavex.Common.Interfaces
{
    public interface IToolConfigurationDataCollector
    {
        ToolConfiguration[] GetCustomToolData();
    }
}
