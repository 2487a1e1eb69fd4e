using System;
using Meltavex.Instrumentation;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Logs the errors the drawing controls catch (mouse handling, rendering) to the default log,
    /// naming the method that threw.
    /// </summary>
    public static class GraphicsLogging
    {
        public static void LogError(Exception exception)
        {
            string location = exception.TargetSite != null
                ? exception.TargetSite.DeclaringType + "." + exception.TargetSite.Name
                : "Graphics";
            Logging.LogExceptionReport(location, exception);
        }
    }
}
