using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using Meltavex.Common.Configuration;
using Meltavex.Libraries.Viewer.Extensions.Resources;

namespace Meltavex.Libraries.Viewer.Extensions.Dictation
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    /// <summary>
    /// An implementation of <see cref="IDictationProvider"/> that launches dictation and physician logon
    /// through the command line and passing dictation information through an xml file at a pre-defined
    /// file path.
    /// </summary>
    public class FileBasedDictationProvider : IDictationProvider
    {
        /// <summary>
        /// Initializes the provider and readies it for use. Starts the launcher process if one exists.
        /// </summary>
        public void Initialize()
        {
            // Registers the settings class before any property below reads it, so the
            // machine-level values resolve on first use.
            Settings.Install(typeof(FileBasedDictationSettings));

            // Test dictation launcher existence.
            if (!String.IsNullOrEmpty(FileBasedDictationSettings.DictateFileExecutablePath))
            {
                // The executable path always resolves to a full path, so it is non-empty whenever
                // this runs; a missing file surfaces only from the launcher, not from this check.
                ProcessLauncher.StartProcess(FileBasedDictationSettings.DictateFileExecutablePath, "");
            }
        }

        /// <summary>
        /// Dictates a study via the file-based method. Create the xml file that the dictation driver 
        /// will look for, then launch the outside program to dictate.
        /// </summary>
        /// <param name="studyParameters"> The information to pass to the dictation driver for dictation. </param>
        /// <exception cref="ApplicationException"> 
        /// Thrown when the dictation file can't be read or written to disk.
        /// </exception>
        public void Dictate(Hashtable studyParameters)
        {
            // Launch dictation executable if one exists
            if (!String.IsNullOrEmpty(FileBasedDictationSettings.DictateFileExecutablePath))
            {
                System.Diagnostics.Trace.WriteLine(String.Format("<Dictation> Launching dictation executable. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                ProcessLauncher.StartProcess(FileBasedDictationSettings.DictateFileExecutablePath, "");
                System.Diagnostics.Trace.WriteLine(String.Format("<Dictation> Completed launching dictation executable. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
            }

            // Fill in template with given data.
            String dictateFile = FileBasedDictationSettings.DictateFileTemplate;
            // Each key replaces every "[[KEY]]" marker in the template. Keys with no marker are
            // ignored, and markers with no key stay as literal "[[...]]" text in the file. A null
            // value throws here, outside the try below, so it is not wrapped in the file-create
            // error.
            foreach (String key in studyParameters.Keys)
            {
                // Values go in without XML escaping, so a value containing "<" or "&" yields a
                // file the driver may not parse.
                dictateFile = dictateFile.Replace(String.Format("[[{0}]]", key), studyParameters[key].ToString());
            }

            // Write the filled-in template in a temp file, then rename it to the file name we need
            // Doing this to avoid the remote dictation service process from picking up the dictation file
            // before we're done writing it.
            try
            {
                // Deleting the old file first lets the Move below succeed, because File.Move
                // throws when the target already exists.
                var dictationFilePath = FileBasedDictationSettings.DictateFileLocation;
                File.Delete(dictationFilePath);
                // The temp folder sits beside the target, on the same volume, so the Move is a
                // rename and the finished file appears in one step.
                String tempFolder = Path.Combine(Path.GetDirectoryName(dictationFilePath), "temp");
                String dictationFileName = Path.GetFileName(dictationFilePath);
                Directory.CreateDirectory(tempFolder);
                String tempFilePath = Path.Combine(tempFolder, dictationFileName);
                // Removes any temp file left by an earlier failed write, so WriteAllText starts
                // from an empty file.
                File.Delete(tempFilePath);
                File.WriteAllText(tempFilePath, dictateFile);
                System.Diagnostics.Trace.WriteLine(String.Format("<Dictation> Writing dictation file. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                File.Move(tempFilePath, dictationFilePath);
            }
            catch (Exception e)
            {
                // Every I/O failure in the block, including delete, create-folder and move,
                // reaches callers as this one exception with the cause kept as the inner
                // exception.
                throw new ApplicationException(Strings.DictationProvider_FileCreateError, e);
            }
        }

        /// <summary>
        /// Perform tear-down logic, if any.
        /// </summary>
        public void TearDown()
        {
            // Test launching the dictation exit command. 
            // This just does exception handling. Do not return any action-specific errors here.
            try
            {
                System.Diagnostics.Trace.WriteLine(String.Format("<Dictation> TearDown called. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));

                // Enumerating processes or reading a name can throw; the catch below keeps such
                // failures from stopping shutdown.
                foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcesses())
                {
                    // Case-insensitive prefix match, so a launcher started under any casing still
                    // counts.
                    if (process.ProcessName.StartsWith("Meltavex.DictationLauncher", true, CultureInfo.InvariantCulture))
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format("<Dictation> Meltavex.DictationLauncher process found. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                        String dictateFileExecutablePath = FileBasedDictationSettings.DictateFileExecutablePath;
                        System.Diagnostics.Trace.WriteLine(String.Format("<Dictation> DictateFileExecutablePath is: {0}", dictateFileExecutablePath));
                        // Here, we only want to shut down Meltavex.DictationLauncher, any other Executable should do nothing.
                        if (dictateFileExecutablePath.ToLowerInvariant().Contains("meltavex.dictationlauncher"))
                        {
                            System.Diagnostics.Trace.WriteLine(String.Format("<Dictation> Launching Meltavex.DictationLauncher with Exit param. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                            // The exit request goes to a new launcher instance rather than ending
                            // the found process, which lets the launcher shut itself down.
                            ProcessLauncher.StartProcess(dictateFileExecutablePath, "/Exit=True");
                        }
                        // Stops after the first matching process whether or not an exit was sent,
                        // so at most one exit request goes out per call.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("<Dictation> Exception in TearDown. {0}", e.Message));
                //Noop. Just swallow exceptions at this breadth; we don't want to keep the user from closing the app.
            }
        }

        /// <summary>
        /// Contains the settings for the file-based dictation provider.
        /// </summary>
        internal class FileBasedDictationSettings
        {
            /// <summary>
            /// Shared by all properties; each read goes back to the machine settings, so changes
            /// are seen on the next access.
            /// </summary>
            private static readonly ApplicationSettings _settings = new ApplicationSettings();

            public static string DictateFileTemplate
            {
                get
                {
                    // Older stored template. If the stored value equals it exactly, it is upgraded
                    // in place to the newer template below.
                    const string V150SettingsTemplate = @"<?xml version=""1.0""?><FileBasedDictationStartupParameters xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema""><RemoteAddress>[[REMOTEADDRESS]]</RemoteAddress><RemotePort>[[REMOTEPORT]]</RemotePort><RemotingObject>RISIntegration</RemotingObject><PatientID>[[PATIENTID]]</PatientID><PatientGroup>[[PATIENTGROUP]]</PatientGroup><AccessionNumber>[[ACCESSIONNUMBER]]</AccessionNumber><StudyUID>[[STUDYUID]]</StudyUID><Ticket>[[TICKET]]</Ticket><ContextDisplay>[[CONTEXTDISPLAY]]</ContextDisplay><AudioFormType>[[AUDIOFORMTYPE]]</AudioFormType><FileName>[[FILENAME]]</FileName></FileBasedDictationStartupParameters>";
                    // Newer template adding Facility, Modality, Message and a configurable
                    // RemotingObject. It is the default when nothing is stored.
                    const string V200SettingsTemplate = @"<?xml version=""1.0""?><FileBasedDictationStartupParameters xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema""><RemoteAddress>[[REMOTEADDRESS]]</RemoteAddress><RemotePort>[[REMOTEPORT]]</RemotePort><RemotingObject>[[REMOTINGOBJECT]]</RemotingObject><PatientID>[[PATIENTID]]</PatientID><PatientGroup>[[PATIENTGROUP]]</PatientGroup><AccessionNumber>[[ACCESSIONNUMBER]]</AccessionNumber><StudyUID>[[STUDYUID]]</StudyUID><Ticket>[[TICKET]]</Ticket><ContextDisplay>[[CONTEXTDISPLAY]]</ContextDisplay><Facility>[[FACILITY]]</Facility><Modality>[[MODALITY]]</Modality><Message>[[MESSAGE]]</Message><AudioFormType>[[AUDIOFORMTYPE]]</AudioFormType><FileName>[[FILENAME]]</FileName></FileBasedDictationStartupParameters>";
                    String tempTemplate;

                    tempTemplate = _settings.Machine.GetString("Dictate File Template", V200SettingsTemplate);

                    // Only an exact match is upgraded; a template with any hand edit is returned
                    // as stored.
                    if (String.Equals(tempTemplate, V150SettingsTemplate.ToString()))
                    {
                        // Writes the upgrade back so later reads return the newer template
                        // directly.
                        _settings.Machine.SetString("Dictate File Template", V200SettingsTemplate);
                        return _settings.Machine.GetString("Dictate File Template", V200SettingsTemplate);
                    }
                    else
                    {
                        return tempTemplate;
                    }
                }
            }

            public static string DictateFileLocation
            {
                get
                {
                    String tempFileLocation;

                    tempFileLocation = _settings.Machine.GetString("Dictate File Location", "Dictate.xml");
                    // A bare file name is put in the user temp folder. For example "Dictate.xml"
                    // becomes "<temp>\Dictate.xml", while "C:\x\Dictate.xml" is used as given.
                    if (String.IsNullOrEmpty(Path.GetDirectoryName(tempFileLocation)))
                        tempFileLocation = Path.Combine(Path.GetTempPath(), tempFileLocation);

                    return tempFileLocation;
                }
            }

            public static string DictateFileExecutablePath
            {
                get
                {
                    String tempFileLocation;

                    tempFileLocation = _settings.Machine.GetString("Dictate File Executable", "Meltavex.DictationLauncher.exe");
                    // A bare executable name resolves beside this assembly. A relative path with a
                    // folder resolves against the current working directory through GetFullPath.
                    if (String.IsNullOrEmpty(Path.GetDirectoryName(tempFileLocation)))
                        tempFileLocation = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), tempFileLocation);
                    else
                        tempFileLocation = Path.GetFullPath(tempFileLocation);

                    return tempFileLocation;
                }
            }
        }
    }
}
