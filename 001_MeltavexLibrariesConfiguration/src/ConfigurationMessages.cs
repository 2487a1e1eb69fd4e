/*
 * Names the change notices sent through ConfigurationMediator, one per configuration processor.
 */
namespace Meltavex.Libraries.Configuration
{
    public enum ConfigurationMessages
    {
        PerformanceConfigurationChanged,
        ViewerStatisticsConfigurationChanged
    }
}
