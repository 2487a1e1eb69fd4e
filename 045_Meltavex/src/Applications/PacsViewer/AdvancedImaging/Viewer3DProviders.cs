/*
 * Starts an external 3D viewer for a display set. The vendor name in the application settings
 * selects Voxar or AquariusNET. The per-vendor settings class is handed to Settings.Install, and
 * the viewer process is then started with arguments built from machine settings and the series'
 * identifiers. Show initializes on demand, so callers can invoke it without calling Initialize
 * first. Any failure while starting a viewer is rethrown as an ApplicationException that carries a
 * resource message and keeps the original exception as its inner exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.Configuration;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.AdvancedImaging
{
	public static class Viewer3DProviders
	{
		/// <summary>
		/// Reads the Voxar executable path from machine-level settings and falls back to a default
		/// install location when no value is stored.
		/// </summary>
		private class VoxarSettings
		{
			private static readonly ApplicationSettings _settings = new ApplicationSettings();

			public static string VoxarPath
			{
				get { return _settings.Machine.GetString("Voxar Path", @"C:\Program Files\Barco\Voxar3D\Voxar3D.exe"); }
			}
		}

		/// <summary>
		/// Reads the AquariusNET executable path, server and credentials from machine-level
		/// settings. Each value is an empty string when it is not set.
		/// </summary>
		private class AquariusSettings
		{
			private static readonly ApplicationSettings _settings = new ApplicationSettings();

			public static string AquariusPath
			{
				get { return _settings.Machine.GetString("AquariusNET Path", ""); }
			}

			public static string AquariusServerIP
			{
				get { return _settings.Machine.GetString("AquariusNET Server IP", ""); }
			}

			public static string AquariusServerPort
			{
				get { return _settings.Machine.GetString("AquariusNET Server Port", ""); }
			}

			public static string AquariusUsername
			{
				get { return _settings.Machine.GetString("AquariusNET Username", ""); }
			}

			public static string AquariusPassword
			{
				get { return _settings.Machine.GetString("AquariusNET Password", ""); }
			}
		}

		private enum Provider
		{
			None,
			Voxar,
			Aquariusnet
		}

		private static Provider _provider;

		public static bool IsAvailable
		{
			get
			{
				// Both conditions are required: the configured vendor must be non-empty after
				// trimming, and the user must hold the 3D viewer permission.
				return !string.IsNullOrEmpty(App.Instance.AppSettings.VendorFor3D.ToUpper().Trim()) &&
				       App.Instance.IsAuthorized(NovaPacsPermission.Use3DViewer);
			}
		}

		public static void Initialize()
		{
			// The vendor name is matched without regard to case or surrounding spaces, so " voxar
			// " selects Voxar. A blank name selects no provider, and any other name throws.
			switch (App.Instance.AppSettings.VendorFor3D.ToUpper().Trim())
			{
				case "VOXAR":
					_provider = Provider.Voxar;
					break;
				case "AQUARIUSNET":
					_provider = Provider.Aquariusnet;
					break;
				case "":
					_provider = Provider.None;
					break;
				default:
					throw new ApplicationException(string.Format(Strings.R_3DProviders0001, App.Instance.AppSettings.VendorFor3D));
			}
			if (_provider != Provider.None)
			{
				InitializeProvider(_provider);
			}
		}

		public static void Show(DisplaySetDocumentViewModel series)
		{
			// When the vendor is blank, the provider stays None. In that case every call runs
			// Initialize again and then starts nothing.
			if (_provider == Provider.None)
			{
				Initialize(); 
			}

			switch (_provider)
			{
				case Provider.Voxar:
					ShowVoxar3D(series);
					break;
				case Provider.Aquariusnet:
					ShowAquariusNet(series);
					break;
			}
		}

		private static void InitializeProvider(Provider provider)
		{
			switch (provider)
			{
				case Provider.Voxar:
					Meltavex.Common.Configuration.Settings.Install(typeof(VoxarSettings));
					break;
				case Provider.Aquariusnet:
					Meltavex.Common.Configuration.Settings.Install(typeof(AquariusSettings));
					break;
			}
		}

		private static void ShowAquariusNet(DisplaySetDocumentViewModel series)
		{
			try
			{
				App.Instance.Authorize(NovaPacsPermission.Use3DViewer);
				string exePath = AquariusSettings.AquariusPath;
				
				string ip = AquariusSettings.AquariusServerIP;
				string port = AquariusSettings.AquariusServerPort;
				string user = AquariusSettings.AquariusUsername;
				string password = AquariusSettings.AquariusPassword;
				// The values go in this order: user, password, study instance UID, series instance
				// UID, server IP, port. For example, user "a" and password "b" produce
				// "-OneInstance -l a -p b -s1 ..." followed by the IP and port.
				string args = string.Format("-OneInstance -l {0} -p {1} -s1 {2} -s2 {3} {4} {5}", user, password, series.Parent.Model.InstanceUID, series.DocumentData.SeriesInstanceUID, ip, port);
				Process.Start(exePath, args);
			}
			catch (Exception e)
			{
				throw new ApplicationException(Strings.R_3DProviders0006, e);
			}
		}

		private static void ShowVoxar3D(DisplaySetDocumentViewModel series)
		{
			try
			{
				App.Instance.Authorize(NovaPacsPermission.Use3DViewer);
				// Writes a list file in the local user folder. It overwrites any earlier copy and
				// holds one ASCII line with the cached file path for each image in the display
				// set.
				string tempFileName = Path.Combine(Meltavex.Common.Configuration.Settings.LocalUserFolder, "Voxar.txt");
				Directory.CreateDirectory(Path.GetDirectoryName(tempFileName));
				using (StreamWriter writer = new StreamWriter(tempFileName, false, Encoding.ASCII))
				{
					foreach (ImageDocumentViewModel series1 in series)
					{
						writer.WriteLine(series1.ImageView.DicomImage.Model.CachedFilePath);
					}
				}

				string args = string.Format("/varfile=\"{0}\" /autovolume /startupmode=3dreview", tempFileName);

				// The archive push arguments are added only when the study comes from a NovaPacs
				// data source and that source reports an AE title and a DICOM port other than -1.
				if (series.Parent.Model.DocumentData.Datasource != null && series.Parent.Model.DocumentData.Datasource.Type == DataSource.SourceType.NovaPacs)
				{
					DataSource datasource = series.Parent.Model.DocumentData.Datasource;
					IDicomSourceData sourceData = datasource.GetMeltavexServiceInterface<IDicomSourceData>();
					string archiveAeTitle = sourceData.AETitle;
					int archivePort = sourceData.DicomPort;
					if (archiveAeTitle != null && archivePort != -1)
					{
						args += string.Format(" /remotescp=\"NovaPACS Archive\",{0},{1},{2},store /pushto=\"NovaPACS Archive\"", archiveAeTitle, datasource.IPAddress, archivePort);
					}
				}

				// This executable check runs after the list file has been written, so a missing
				// Voxar install still leaves Voxar.txt behind.
				if (!File.Exists(VoxarSettings.VoxarPath))
				{
					throw new ApplicationException(string.Format(Strings.R_3DProviders0007, VoxarSettings.VoxarPath));
				}
				Process.Start(VoxarSettings.VoxarPath, args);
 			}
			catch (Exception exception)
			{
				throw new ApplicationException(Strings.R_3DProviders0003, exception);
			}
		}
	}
}
