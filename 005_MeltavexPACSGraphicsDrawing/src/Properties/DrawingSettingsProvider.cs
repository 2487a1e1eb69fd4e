using System.Diagnostics;

namespace Meltavex.PACS.Graphics.Drawing.Properties {
    /// <summary>
    /// Traces the drawing settings' life cycle (upgrade, load, change, save).
    /// </summary>
    public class DrawingSettingsProvider {
        public static void TraceLine(string format, params object[] args) {
            Trace.WriteLine(args.Length == 0 ? format : string.Format(format, args), "DrawingSettings");
        }
    }
}
