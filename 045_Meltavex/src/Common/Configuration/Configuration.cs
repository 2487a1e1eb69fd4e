using System;
using System.Text;

namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// One configuration pushed by the server: its type name (matched with
    /// <see cref="IConfigurationProcessor.ConfigurationType"/>) and its value, UTF-8 text.
    /// </summary>
    [Serializable]
    public class Configuration
    {
        public string ConfigurationType { get; set; }

        public byte[] Value { get; set; }

        public string GetValueAsString()
        {
            return (Value != null) ? Encoding.UTF8.GetString(Value) : string.Empty;
        }
    }
}
