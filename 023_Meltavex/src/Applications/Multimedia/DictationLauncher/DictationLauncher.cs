/*
 * Starts the dictation launcher and keeps it to one running instance that takes dictation requests
 * from later launches and from XML files. It builds its arguments from the network-deployment
 * activation query when present, otherwise from the command line, then registers with
 * SingleInstance, creates a minimized StartupForm and runs it. A FileSystemWatcher watches for the
 * dictation XML file. Each file found is deserialized into FileBasedDictationStartupParameters,
 * deleted, turned into name/value arguments and passed to the form's TryStartDictation. Later
 * launches reach ActivateSingleInstance instead, which asks the form to close or start dictation.
 * Both handlers depend on _startupForm, so it is created before the watcher is enabled.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Common.Configuration;
using Meltavex.Common.Multimedia.Messages;
using Meltavex.Common.Remoting;
using Meltavex.Instrumentation;
using Meltavex.Utilities;
using Deployment = System.Deployment.Application.ApplicationDeployment;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
	public class DictationLauncher
	{
		private StartupForm _startupForm;
		private FileSystemWatcher _watcher;

		//***************************************************************************************

		[STAThread]
		private static void Main(string[] args)
		{
			try
			{
				Trace.WriteLine(string.Format("<Dictation> Dictation launcher called. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
				Application.EnableVisualStyles();
				// Process-wide callback: it accepts a server certificate only when SslPolicyErrors
				// is None.
				System.Net.ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;

				//Any class that requires secure runtime information must have the PrincipalPolicy set, which only has to happen once. 
				AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);

				var launcher = new DictationLauncher();

				Arguments arguments;
				// A network-deployed launch takes its arguments from the activation URI's query
				// string rather than from args.
				if (Deployment.IsNetworkDeployed && Deployment.CurrentDeployment.ActivationUri != null)
				{
					arguments = new Arguments(Deployment.CurrentDeployment.ActivationUri.Query);

					string remoteAddress, remoteAccessPoint;
					ushort remotePort;
					// When host info is detected, the access point, not remoteAddress, is stored
					// under REMOTEADDRESS, together with the port in invariant-culture digits.
					if (Meltavex.Common.Remoting.Deployment.DetectHostInfo(out remoteAddress, out remoteAccessPoint, out remotePort))
					{
						arguments["REMOTEADDRESS"] = remoteAccessPoint;
						arguments["REMOTEPORT"] = remotePort.ToString(CultureInfo.InvariantCulture);
					}
				}
				else
				{
					arguments = new Arguments(args);
				}

				// A false result means another instance already owns this name, so this process
				// quits. Its arguments go out as "/key=value" strings, which the running instance
				// receives in ActivateSingleInstance.
				if (!SingleInstance.IsSingleInstance("MeltaVexDictationInstance", launcher.ActivateSingleInstance, 28424, ConvertArgumentsToArray(arguments)))
				{
					Trace.WriteLine(string.Format("<Dictation> Dictation launcher already running. Exiting. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
					Application.Exit();
					return;
				}

				// A first instance started with Exit=true has no dictation to close, so it simply
				// exits.
				if (TryCloseSelf(arguments))
				{
					Trace.WriteLine(string.Format("<Dictation> Dictation launcher first instance told to exit. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
					Application.Exit();
					return;
				}

				Trace.WriteLine(string.Format("<Dictation> Initializing dictation launcher. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
				SubscribeForMessages();

				AudioPlayer.InitializeAudioPath();

				// The form must exist before the watcher is enabled, because DictationFile_Created
				// calls into _startupForm.
				launcher._startupForm = new StartupForm { CompressionParams = AppSettings.CompressionParams, RestoreDictationState = AppSettings.RestoreDictationState, TextSize = AppSettings.TextSize };

				launcher._watcher = new FileSystemWatcher();
				InitializeWatcher(ref launcher);

				// With no arguments, a recently written dictation file may still supply them.
				// Otherwise the given arguments start dictation once the form loads.
				if(arguments.Count == 0)
				{
					launcher._startupForm.WindowState = FormWindowState.Minimized;
					CheckForDictationFile(ref launcher);
				}
				else
				{
					launcher._startupForm.WindowState = FormWindowState.Minimized;
					launcher._startupForm.StartupArgs = arguments;
					launcher._startupForm.StartDictatingOnLoad = true;
				}

				Trace.WriteLine(string.Format("<Dictation> Running startup form. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
				Application.Run(launcher._startupForm);
			}
			catch(Exception e)
			{
				// Any startup failure is shown in a message box, after which Main returns and the
				// process ends.
				MessageBox.Show(Logging.ExceptionMessages(e));
			}
		}

		private static void SubscribeForMessages()
		{
			MultiMediaMediator.Instance.Register(MultiMediaMessages.FontSizeChanged, UpdateTextSizeFromAnnotateClicked, null);
		}

		private static void UpdateTextSizeFromAnnotateClicked(object textSize)
		{
			// The payload must be a boxed int; any other type throws InvalidCastException.
			AppSettings.TextSize = (int) textSize;
		}

		/// <summary>
		/// Check for a .xml file that was written below 1 minute before program begins (only on start the application).
		/// </summary>
		/// <param name="launcher">The launcher Instance.</param>
		private static void CheckForDictationFile(ref DictationLauncher launcher)
		{
			Trace.WriteLine(string.Format("<Dictation> Check for recent dictation file. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
			string dictationFile = AppSettings.DictationFilePath;
			// A bare file name resolves to the temp folder, the same folder GetWatchPath falls
			// back to. For example "dictation.xml" becomes %TEMP%\dictation.xml.
			if (String.IsNullOrEmpty(Path.GetDirectoryName(dictationFile)))
			{
				dictationFile = Path.Combine(Path.GetTempPath(), dictationFile);
			}
			if (File.Exists(dictationFile))
			{
				var file = new FileInfo(dictationFile);
				// Only files written in the last minute count. A file written at 10:00:30 is used
				// by a launch at 10:01:10 (40 s old), but one written at 09:59:00 is ignored.
				if (file.LastWriteTime > DateTime.Now.AddMinutes(-1))
				{
					// ProcessDictationFile deletes the file, so the same file is not picked up
					// again.
					FileBasedDictationStartupParameters parameters = ProcessDictationFile(dictationFile);
					launcher._startupForm.StartupArgs = new Arguments(launcher.CreateArgsFromParameters(parameters));
					launcher._startupForm.StartDictatingOnLoad = true;
				}
			}
			Trace.WriteLine(string.Format("<Dictation> Done checking for recent dictation file. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
		}

		private static String[] ConvertArgumentsToArray(Arguments args)
		{
			var arrayList = new System.Collections.ArrayList();
			foreach (var item in args)
			{
				// For example, key Facility with value X becomes "/Facility=X".
				arrayList.Add(string.Format(@"/{0}={1}", item.Key, item.Value));
			}

			return (String[])arrayList.ToArray(typeof(String));
		}

		private static void InitializeWatcher(ref DictationLauncher launcher)
		{
			launcher._watcher.BeginInit();
			launcher._watcher.Path = GetWatchPath();
			launcher._watcher.IncludeSubdirectories = false;
			// Only the file name part of the setting is matched; the directory comes from
			// GetWatchPath.
			launcher._watcher.Filter = Path.GetFileName(AppSettings.DictationFilePath);
			launcher._watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.CreationTime;
			launcher._watcher.Error += launcher.Watcher_Error;
			// Only creation is handled, so overwriting an existing file raises nothing here.
			launcher._watcher.Created += launcher.DictationFile_Created;
			launcher._watcher.EnableRaisingEvents = true;
			launcher._watcher.EndInit();
		}

		// Callback used to validate the certificate in an SSL conversation.
		private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors)
		{
			if (policyErrors == SslPolicyErrors.None)
			{
				return true;
			}
			Trace.WriteLine(string.Format("Server certificate error: {0}", policyErrors));
			return false;
		}

		private static FileBasedDictationStartupParameters ProcessDictationFile(string path)
		{
			Trace.WriteLine(string.Format("<Dictation> Process dictation file. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
			Thread.Sleep(10);
			Logging.Default.Verbose("Process Dictation File Called...");
				// Deserialization errors propagate to the caller, which is Main's catch at startup
				// or the catch in DictationFile_Created.
				var formatter = new XmlSerializer(typeof (FileBasedDictationStartupParameters));
				Logging.Default.Verbose("Serializer initialized.");
				Logging.Default.Verbose("parameters instantiated.");
				FileBasedDictationStartupParameters parameters;
				// The text is read only to log its length; deserialization opens the file again.
				string x = File.ReadAllText(path);
				Logging.Default.Verbose("File text length is: " + x.Length);
				using (FileStream stream = File.OpenRead(path))
				{
					Logging.Default.Verbose("filestream constructed.");
					parameters = (FileBasedDictationStartupParameters) formatter.Deserialize(stream);
					Logging.Default.Verbose("deserialization complete.");
				}
				// The file is deleted only after successful deserialization, so a malformed file
				// stays on disk.
				File.Delete(path);

				Trace.WriteLine(string.Format("<Dictation> Done processing dictation file. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
			return parameters;
		}

		private static string GetWatchPath()
		{
			string parentPath = AppSettings.DictationFilePath;
			// Only a path containing a backslash gets its own directory, created if missing so the
			// watcher's Path exists. Anything else watches the temp folder.
			if (parentPath.Contains("\\"))
			{
				string parentDirectory = Path.GetDirectoryName(parentPath);
				if (parentDirectory != null)
				{
					if (!Directory.Exists(parentDirectory))
					{
						Directory.CreateDirectory(parentDirectory);
					}
					return parentDirectory;
				}
			}
			return Path.GetTempPath();
		}

		private static bool TryCloseSelf(Arguments arguments)
		{
			bool close = false;
			// True only when "Exit" is present and parses as a boolean true (for example "true" or
			// "True"). Values such as "1" or "yes" fail TryParse and give false.
			return arguments.ContainsKey("Exit") && bool.TryParse(arguments["Exit"], out close) && close;
		}

		//***************************************************************************************

		private void Watcher_Error(object sender, ErrorEventArgs e)
		{
			// Watcher errors are only logged.
			Logging.Default.Error(string.Format("There was a problem watching for a dictation xml file in {0}.", _watcher.Path), e.GetException());
		}

		private void DictationFile_Created(object sender, FileSystemEventArgs e)
		{
			try
			{
				Trace.WriteLine(string.Format("<Dictation> DictationFile_Created called. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
				// Together with the 10 ms pause in ProcessDictationFile, this waits about 110 ms
				// before the new file is read.
				Thread.Sleep(100);
				FileBasedDictationStartupParameters parameters = ProcessDictationFile(e.FullPath);
				var args = new Arguments(CreateArgsFromParameters(parameters));
				// Delegate BeginInvoke runs TryStartDictation on a thread-pool thread without
				// waiting, so exceptions raised there are not caught by this handler's catch.
				new StartupForm.TryStartDictationDelegate(_startupForm.TryStartDictation).BeginInvoke(args, null, null);
				Trace.WriteLine(string.Format("<Dictation> DictationFile_Created done. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
			}
			catch (Exception ex)
			{
				Logging.Default.Error(string.Format("There was a problem processing a dictation xml file in {0}.", _watcher.Path), ex);
			}
		}

		/// <summary>
		/// Only non-empty string values are added. RemotePort is always added, as "0" when the XML
		/// lacks it. Some keys are IntegrationParameters names and others are literal strings.
		/// Procedure is not carried over.
		/// </summary>
		private NameValueCollection CreateArgsFromParameters(FileBasedDictationStartupParameters parameters)
		{
			var args = new NameValueCollection();
			if (!string.IsNullOrEmpty(parameters.AccessionNumber))
			{
				args.Add(IntegrationParameters.AccessionNumber.ToString(), parameters.AccessionNumber);
			}

			if (!string.IsNullOrEmpty(parameters.AudioFormType))
			{
				args.Add("AudioFormType", parameters.AudioFormType);
			}

			if (!string.IsNullOrEmpty(parameters.ContextDisplay))
			{
				args.Add("ContextDisplay", parameters.ContextDisplay);
			}

			if (!string.IsNullOrEmpty(parameters.Facility))
			{
				args.Add("Facility", parameters.Facility);
			}

			if (!string.IsNullOrEmpty(parameters.Modality))
			{
				args.Add("Modality", parameters.Modality);
			}

			if (!string.IsNullOrEmpty(parameters.Message))
			{
				args.Add("Message", parameters.Message);
			}

			if (!string.IsNullOrEmpty(parameters.FileName))
			{
				args.Add("Filename", parameters.FileName);
			}

			if (!String.IsNullOrEmpty(parameters.PatientGroup))
			{
				args.Add(IntegrationParameters.PatientGroup.ToString(), parameters.PatientGroup);
			}

			if (!string.IsNullOrEmpty(parameters.PatientID))
			{
				args.Add(IntegrationParameters.PatientId.ToString(), parameters.PatientID);
			}

			if (!string.IsNullOrEmpty(parameters.RemoteAddress))
			{
				args.Add("RemoteAddress", parameters.RemoteAddress);
			}

			args.Add("RemotePort", parameters.RemotePort.ToString(CultureInfo.InvariantCulture));

			if (!string.IsNullOrEmpty(parameters.RemotingObject))
			{
				args.Add("RemotingObject", parameters.RemotingObject);
			}

			if (!string.IsNullOrEmpty(parameters.StudyUID))
			{
				args.Add(IntegrationParameters.StudyInstanceUid.ToString(), parameters.StudyUID);
			}

			if (!string.IsNullOrEmpty(parameters.Ticket))
			{
				args.Add(IntegrationParameters.Ticket.ToString(), parameters.Ticket);
			}

			return args;
		}

		private void ActivateSingleInstance(String[] args)
		{
			Trace.WriteLine(string.Format("<Dictation> ActivateSingleInstance called. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
			// An empty argument list, as from a later plain launch, changes nothing in the running
			// instance.
			if (args.Length == 0)
			{
				return;
			}

			//If we are still starting up and the start form is not yet valid, just kill the second instance.
			if (_startupForm == null || !_startupForm.IsInitialized)
			{
				return;
			}

			try
			{
				var arguments = new Arguments(args);

				// Exit=true asks the form to close dictation; any other arguments ask it to start
				// dictation. Both calls run asynchronously.
				if (TryCloseSelf(arguments))
				{
					new StartupForm.TryCloseDictationDelegate(_startupForm.TryCloseDictation).BeginInvoke(arguments, null, null);
				}
				else
				{
					new StartupForm.TryStartDictationDelegate(_startupForm.TryStartDictation).BeginInvoke(arguments, null, null);
				}
				Trace.WriteLine(string.Format("<Dictation> ActivateSingleInstance done. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
			}
			catch (Exception e)
			{
				Logging.Default.Error("There was a problem activating a single instance of Dictation Launcher.", e);
			}
		}
	}
}
