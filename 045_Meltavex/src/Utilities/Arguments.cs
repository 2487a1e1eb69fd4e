using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;

namespace Meltavex.Utilities
{
    /// <summary>
    /// Named program arguments, keys compared without case. From a command line each argument is
    /// "/name=value", "-name=value", "/name:value" or a bare "/name" (empty value); from a URL query
    /// "?name=value&amp;..." (URL-decoded). A later value for the same name wins.
    /// </summary>
    public class Arguments : Dictionary<string, string>
    {
        public Arguments()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public Arguments(string[] args)
            : this()
        {
            foreach (string arg in args)
            {
                string item = arg.TrimStart('/', '-');
                if (item.Length == 0)
                    continue;

                int separator = item.IndexOfAny(new[] { '=', ':' });
                if (separator < 0)
                    this[item] = string.Empty;
                else if (separator > 0)
                    this[item.Substring(0, separator)] = item.Substring(separator + 1).Trim('"');
            }
        }

        public Arguments(string query)
            : this(HttpUtility.ParseQueryString(query ?? string.Empty))
        {
        }

        public Arguments(NameValueCollection values)
            : this()
        {
            foreach (string key in values.AllKeys)
            {
                if (key != null)
                    this[key] = values[key];
            }
        }
    }
}
