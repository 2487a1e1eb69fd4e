using System;
using System.Diagnostics;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.Resources;
using static Meltavex.Instrumentation.Logging;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer.ToolConfigurations
{
	public static class ProcessUtility
	{
		/// <summary>
		/// Runs the given command in a new process.
		/// </summary>
		public static void RunProcess(string command)
		{
			// ParseCommand splits at the first space, so an executable path that contains spaces
			// cannot be started this way.
			ProcessStartInfo info = ParseCommand(command);

			Process process = new Process { StartInfo = info };

			try
			{
				// Start failures are shown to the user and not rethrown; callers cannot detect
				// them.
				process.Start();
			}
			catch (Exception ex)
			{
				string errorMessage = string.Format(Strings.ErrorExecutingCommand, command);
				ErrorBox.Show(App.Instance.BrowserParentWindow, errorMessage, ex, Strings.CommandExecutionError);
			}
		}

		/// <summary>
		/// Parses the given command into an executable and any arguments
		/// that were specified.
		/// </summary>
		/// <param name="command">Some sort of command to execute.</param>
		/// <returns>
		/// A new ProcessStartInfo configured with the executable found in <paramref name="command"/>
		/// and any arguments (separated by a space) passed in the <paramref name="command"/>.
		/// </returns>
		public static ProcessStartInfo ParseCommand(string command)
		{
			string executableArgs = string.Empty;
			string workingDir = string.Empty;

			string executable = command;
			// Example: "C:\\Tools\\x.exe -a b" gives FileName "C:\\Tools\\x.exe", Arguments "-a b"
			// and WorkingDirectory "C:\\Tools".
			int spaceIndex = command.IndexOf(' ');
			if (spaceIndex != -1)
			{
				executable = command.Substring(0, spaceIndex);
				executableArgs = command.Substring(spaceIndex + 1);
			}

			// Set the working dir of the process to the current dir of the executable, if the executable has more parts
			int barIndex = executable.LastIndexOf('\\');
			// With no backslash the working directory stays empty and the process uses the current
			// directory.
			if (barIndex != -1)
			{
				workingDir = executable.Substring(0, barIndex);
			}

			return new ProcessStartInfo
			{
				Arguments = executableArgs,
				WorkingDirectory = workingDir,
				FileName = executable
			};
		}
	}
}
