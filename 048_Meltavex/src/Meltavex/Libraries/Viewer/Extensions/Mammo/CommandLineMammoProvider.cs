/*
 * Starts an external mammography workstation program with arguments built from a configured
 * template, filling each [[NAME]] placeholder from a patient/study dictionary. Initialize checks
 * that the program exists and prepares a one-shot two-second timer. Launch skips a repeated
 * request for the same patient ID until that timer fires and clears the remembered ID. TearDown
 * runs the program again with the configured exit arguments when they are available.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Meltavex.Libraries.Viewer.Extensions.Resources;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Libraries.Viewer.Extensions.Mammo
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    public class CommandLineMammoProvider : IMammoProvider, IExternalDisplayProvider
    {
        #region Fields
        private System.Timers.Timer _timer;
		/// <summary>
		/// Patient ID of the most recent launch; a new launch for the same ID returns early until
		/// TimeElapsed clears it.
		/// </summary>
		private string _lastMammoOpened;
        #endregion

        #region IMammoProvider Members

        public void Initialize()
        {
            // Make sure we can find the Mammo workstation executable
            if (!File.Exists(MammoSettings.MammoExecutablePath))
            {
                throw new FileNotFoundException(
                    string.Format(Strings.MammoProvider_ExecutableNotFound, MammoSettings.MammoExecutablePath), MammoSettings.MammoExecutablePath);
            }

            // Launch starts this timer, so Initialize must run before any Launch call.
            _timer = new System.Timers.Timer();
            // One-shot: fires once, 2000 ms after each Start, rather than repeating.
            _timer.AutoReset = false;
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(TimeElapsed);
            _timer.Interval = 2000;
        }

        public void Launch(Dictionary<string, string> patientStudyParameters)
        {
            Launch(patientStudyParameters, null);
        }

        public void Launch(Dictionary<string, string> patientStudyParameters, IFindingsProvider provider)
        {
            string arguments = MammoSettings.MammoCommandLineArguments;

            // Replace any parameters from our dictionary in the format: [[PARAMETERNAME]]
            foreach (string key in patientStudyParameters.Keys)
            {
                // Quotes are stripped from values, and placeholders with no matching key stay in
                // the text as written. Example: template "-p [[PATIENTID]]" with PATIENTID 12"3
                // becomes "-p 123".
                arguments = arguments.Replace(string.Format("[[{0}]]", key), patientStudyParameters[key].ToString().Replace("\"", string.Empty));
            }

            // Avoid opening a second case because the view case form is still open in Mammo, thus blocking the UI.
            if (_lastMammoOpened == patientStudyParameters["PATIENTID"].ToString())
                return;
            _lastMammoOpened = patientStudyParameters["PATIENTID"].ToString();

            try
            {
                ProcessLauncher.StartProcess(MammoSettings.MammoExecutablePath, arguments);
                _timer.Start();
            }
            catch (Exception ex)
            {
                // Any failure while starting the process is rethrown with the executable path and
                // the inner message.
                throw new ApplicationException(string.Format(Strings.MammoProvider_LaunchFailed, MammoSettings.MammoExecutablePath, ex.Message), ex);
            }
        }

        public void TearDown()
        {
            string arguments = MammoSettings.MammoExitCommandLineArguments;

            // The exit command is sent only when exit arguments are configured and the executable
            // path is set and exists; otherwise TearDown does nothing.
            if(!String.IsNullOrEmpty(arguments) && !String.IsNullOrEmpty(MammoSettings.MammoExecutablePath) && File.Exists(MammoSettings.MammoExecutablePath))
            {
                ProcessLauncher.StartProcess(MammoSettings.MammoExecutablePath, arguments);
            }
        }
        #endregion

        #region IExternalDisplayProvider Members
        public string DisplayName
        {
            get
            { return Strings.R_CommandLineMammoProvider0001; }
        }

        public override string ToString()
        {
            return DisplayName;
        }
        #endregion

        public void TimeElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
			// Clearing the ID lets the same patient be launched again once two seconds have passed
			// since the last launch.
			_lastMammoOpened = null;
            _timer.Stop();
        }
    }
}
