/*
 * Contract for a consumer that receives one ToolConfiguration per call and returns nothing.
 */
using Meltavex.Common.Configuration;

namespace Meltavex.Common.Interfaces
{
    public interface ToolConfigurationDataGenerator
    {
        void ConvertToCustomTool(ToolConfiguration toolConfig);
    }
}
