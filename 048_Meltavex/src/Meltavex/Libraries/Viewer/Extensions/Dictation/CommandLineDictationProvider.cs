using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using Meltavex.Common.Configuration;

using Meltavex.Libraries.Viewer.Extensions.Resources;

namespace Meltavex.Libraries.Viewer.Extensions.Dictation
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    public class CommandLineDictationProvider : IDictationProvider
    {
        public void Initialize()
        {
            Settings.Install(typeof(CommandLineDictationSettings));
        }

        public void Dictate(Hashtable studyParameters)
        {
            var template = CommandLineDictationSettings.DictateCommandLineParams;
            var builder = new StringBuilder();
            var inQuotes = false;
            var position = 0;
            foreach (Match match in Regex.Matches(template, @"\[\[(.+?)\]\]"))
            {
                var literal = template.Substring(position, match.Index - position);
                builder.Append(literal);
                inQuotes = literal.Count(c => c == '"') % 2 == 1 ? !inQuotes : inQuotes;
                position = match.Index + match.Length;

                var key = match.Groups[1].Value;
                if (!studyParameters.ContainsKey(key))
                {
                    builder.Append(match.Value);
                    continue;
                }

                var followedByQuote = position < template.Length && template[position] == '"';
                builder.Append(FormatArgumentValue(studyParameters[key].ToString(), inQuotes, followedByQuote));
            }
            builder.Append(template.Substring(position));
            var parameterString = builder.ToString();

            try
            {
                ProcessLauncher.StartProcess(CommandLineDictationSettings.DictateCommandLineExecutable, parameterString);
            }
            catch (Exception e)
            {
                throw new ApplicationException(Strings.DictationProvider_LaunchFailed, e);
            }
        }

        private static string FormatArgumentValue(string value, bool inQuotes, bool followedByQuote)
        {
            value = value.Replace(@"""", string.Empty);
            var needsQuotes = !inQuotes && value.Any(char.IsWhiteSpace);
            var trailingBackslashes = value.Length - value.TrimEnd('\\').Length;
            if (needsQuotes || followedByQuote)
            {
                value = value + new string('\\', trailingBackslashes);
            }
            return needsQuotes ? @"""" + value + @"""" : value;
        }

        public void TearDown()
        {
        }

        internal class CommandLineDictationSettings
        {
            private static readonly ApplicationSettings _settings = new ApplicationSettings();

            public static string DictateCommandLineParams
            {
                get
                {
                    return _settings.Machine.GetString(
#if DEBUG
                        @"(Debug) Dictate Command Line Parameters",
#else
                    @"Dictate Command Line Parameters",
#endif
                        string.Format(@"/RemoteAddress=""[[REMOTEADDRESS]]"" " +
                              @"/RemotePort=[[REMOTEPORT]] " +
                              @"/RemotingObject=[[REMOTINGOBJECT]] " +
                              @"/{0}=""[[PATIENTID]]"" " +
                              @"/{1}=""[[PATIENTGROUP]]"" " +
                              @"/{2}=""[[ACCESSIONNUMBER]]"" " +
                              @"/{3}=[[STUDYUID]] " +
                              @"/{4}=[[TICKET]] " +
                              @"/ContextDisplay=""[[CONTEXTDISPLAY]]"" " +
                              @"/Facility=""[[FACILITY]]"" " + 
                              @"/Modality=[[MODALITY]] " +
                              @"/Message=""[[MESSAGE]]"" " + 
                              @"/AudioFormType=""[[AUDIOFORMTYPE]]"" " +       
                              @"/Filename=[[FILENAME]]",
                              IntegrationParameters.PatientID.ToString(),
                              IntegrationParameters.PatientGroup.ToString(),
                              IntegrationParameters.AccessionNumber.ToString(),
                              IntegrationParameters.StudyInstanceUID.ToString(),
                              IntegrationParameters.MaintenanceTicket.ToString())
                        );
                }
            }

            public static string DictateCommandLineExecutable
            {
                get
                {
                    string path = _settings.Machine.GetString(
#if DEBUG
                        @"(Debug) Dictate Command Line Executable",
#else
                    @"Dictate Command Line Executable",
#endif
                    @"Meltavex.DictationLauncher.exe");
                    
                    if(string.IsNullOrEmpty(Path.GetDirectoryName(path)))
                    {
                        path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), path);
                    }
                    
                    return path;
                }
            }
        }
    }
}
