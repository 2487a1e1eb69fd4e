using System;
using System.Collections.Generic;

namespace DicomEditor
{
    /// <summary>
    /// Reads the editor's command line into parameter name and value pairs. Each argument is
    /// <c>Name=value</c> (a leading '/' or '-' is allowed), where Name is a
    /// <see cref="CommandLineParameter"/>; a plain argument without '=' is the file path.
    /// </summary>
    internal static class CommandLineArgumentReader
    {
        /// <summary>
        /// Returns the arguments keyed by the <see cref="CommandLineParameter"/> name.
        /// </summary>
        public static Dictionary<string, string> ReadCommandLineArgs(string[] args)
        {
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            foreach (string arg in args) {
                string text = arg.TrimStart('/', '-');
                int separator = text.IndexOf('=');
                CommandLineParameter parameter;
                if (separator > 0 && Enum.TryParse(text.Substring(0, separator), true, out parameter)) {
                    arguments[parameter.ToString()] = text.Substring(separator + 1).Trim('"');
                }
                else {
                    arguments[CommandLineParameter.FilePath.ToString()] = arg;
                }
            }
            return arguments;
        }
    }
}
