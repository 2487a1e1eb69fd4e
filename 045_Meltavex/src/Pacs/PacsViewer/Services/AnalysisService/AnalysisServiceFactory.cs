/*
 * Returns a fresh AnalysisService per call, each with its own tracker and counts.
 */
using Meltavex.Instrumentation.AnalysisService;

namespace Meltavex.Pacs.PacsViewer.Services.AnalysisService
{
    public static class AnalysisServiceFactory
    {
        public static IAnalysisService Create()
        {         
            return new AnalysisService();
        }
    }
}
