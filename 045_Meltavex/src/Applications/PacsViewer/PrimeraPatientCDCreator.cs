/*
 * Hands disc burning to an external burner that watches a hot folder, rather than copying files
 * itself. Initialize installs the settings class once; CreateTempDirectory makes sure the burn
 * server is running; CheckDependencies requires the primary archive and caches the site's company
 * info. BurnCD reads that cached info, so CheckDependencies must run before it. BurnCD fills a
 * merge file and a label template, builds a job file from JobTemplate.txt in the patient CD
 * directory, moves it into the hot folder, and polls for a reply named after the job ID. It
 * returns when the reply signals success and throws the reported error text when it signals
 * failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;

using Microsoft.Win32;

using Meltavex.Common.Configuration;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using static Meltavex.Instrumentation.Logging;

namespace Meltavex.Applications.PacsViewer
{
	internal class PrimeraPatientCDCreator : PatientCDCreator
	{
		#region Settings

		internal class PrimeraSettings
		{
			private static readonly ApplicationSettings _settings = new ApplicationSettings();

			public static string PrimeraHotFolder
			{
				get
				{
					// The default folder under common application data is created on every read,
					// even when the machine setting names another folder, so the default path
					// always exists.
					string defaultHotFolder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), @"MeltaVex\NovaPACS\CD" );

					if ( !Directory.Exists( defaultHotFolder ) )
					{
						Directory.CreateDirectory( defaultHotFolder );
					}

                    // A machine-level setting overrides the default folder when present.
                    return ( (Settings)_settings ).Machine.GetString( "Primera Hot Folder", defaultHotFolder );
				}
			}

			private static string _patientCDPath = Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ), "CD" );
		}

        #endregion

		/// <summary>
		/// Loaded once by CheckDependencies and reused across burns; BurnCD reads it, so
		/// CheckDependencies must have run first.
		/// </summary>
		private SiteCompanyInfo					_companyInfo;
		/// <summary>
		/// Guards Initialize so the settings class is installed at most once per instance.
		/// </summary>
		private bool							_settingsInstalled = false;
		private string							primeraMergeFileName = "Patient CD Merge.csv";

		public PrimeraPatientCDCreator()
		{
		}

		public override void Initialize()
		{
			if ( !_settingsInstalled )
			{
				Settings.Install( typeof( PrimeraSettings ) );
				_settingsInstalled = true;
			}
		}

		/// <summary>
		/// In this class the step only ensures the burn server is up; no directory is created here.
		/// </summary>
		protected override void CreateTempDirectory()
		{
			try
			{
				ServiceController hotFolderMonitor = new ServiceController();
				hotFolderMonitor.MachineName = Environment.MachineName;
				hotFolderMonitor.ServiceName = "PTBurnService";

				// StartPending counts as running, so a service that is already starting is not
				// started a second time.
				if ( hotFolderMonitor.Status != ServiceControllerStatus.Running && hotFolderMonitor.Status != ServiceControllerStatus.StartPending )
				{
					hotFolderMonitor.Start();
				}
			}
			catch
			{
				// PT Burn isn't running, let's run it
				//
				Process[] processes = Process.GetProcessesByName("PTBurn");
				// Launching the server executable is the fallback when querying or starting the
				// service throws, and it happens only if no process with that name is already
				// running.
				if ( processes == null || processes.Length < 1 )
				{
					string burnPath;

					using ( RegistryKey ptKey = Registry.LocalMachine.OpenSubKey( @"Software\Primera\PTBurn" ) )
					{
						if ( ptKey != null )
						{
							// The executable path is the install folder from the registry AppPath
							// value joined with the server's relative path; when the key is
							// missing, the localized error is thrown instead.
							burnPath = Path.Combine( (string)ptKey.GetValue( "AppPath" ), @"Server\PTBurn.exe" );
						}
						else
						{
							throw new Exception( Strings.PrimeraPatientCDCreator0005 );
						}
					}

					Process.Start( burnPath );
				}
			}
		}

		protected override void CheckForDisc()
		{
			// Disable this check
		}

		protected override void AddFile( string fileOnHD, string fileOnCD, bool isImageFile )
		{
			// We don't need files in the Staging directory
		}

		protected override void CheckDependencies()
		{
			// Both checks run before any burning starts; the company info is fetched from the
			// archive only on the first call.
			if ( !Meltavex.Pacs.PacsViewer.App.Instance.DataSources.IsPrimaryArchiveAvailable )
			{
				throw new Exception( Strings.R_PrimeraPatientCDCreator0006 );
			}

			if ( _companyInfo == null )
			{
				ISiteData siteData = Meltavex.Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<ISiteData>();
				_companyInfo = siteData.GetCompanyInfo();
			}
		}

		/// <summary>
		/// Writes the merge file, the label template bytes and the company logo next to the CD
		/// files, then writes the job file and blocks until the hot folder returns a reply.
		/// </summary>
		protected override void BurnCD()
		{
			// Create the merge file
			//
			string mergeFile = Path.Combine( _patientCDDir, primeraMergeFileName );

			// Despite its name, this path receives the label template bytes, not the logo image.
			string logoFile = Path.Combine( _patientCDDir, _companyInfo.LabelTemplateFileName );
			
			if ( mergeFile.Length > 0 )
			{
				// Each token in the site's merge template is replaced literally. For example,
				// "<PatientID>,<PatientName>" with ID 123 and name DOE^JOHN becomes
				// "123,DOE^JOHN". Tokens not listed are left as they are, and a null value removes
				// its token.
				string mergeString = _companyInfo.MergeString;

				// Replace the variable area
				mergeString = mergeString.Replace( "<PatientID>", _patientID );
			    mergeString = mergeString.Replace( "<PatientName>", _patientName );
				mergeString = mergeString.Replace( "<PatientDOB>", _patientDOB );
				mergeString = mergeString.Replace( "<Exams>", _examInfo );
				mergeString = mergeString.Replace( "<Date>", _examDate );
				mergeString = mergeString.Replace( "<Address1>", _companyInfo.AddressLine1 );
				mergeString = mergeString.Replace( "<Address2>", _companyInfo.AddressLine2 );
				mergeString = mergeString.Replace( "<City>", _companyInfo.AddressCity );
				mergeString = mergeString.Replace( "<State>", _companyInfo.AddressStateProvince );
				mergeString = mergeString.Replace( "<PostalCode>", _companyInfo.AddressPostalCode );
				mergeString = mergeString.Replace( "<PhoneNumber>", _companyInfo.PhoneNumber );

				string logoImageFile = Path.Combine( _patientCDDir, _companyInfo.LogoFileName );

			    // A missing label template aborts the burn before the merge file or any image is
			    // written.
			    if ( _companyInfo.LabelTemplate == null )
			    {
			        throw new Exception( Strings.R_PrimeraPatientCDCreator0007 );
			    }

                File.WriteAllBytes( logoFile, _companyInfo.LabelTemplate );

				// Write the logo
				//
                if ( _companyInfo.CompanyLogo != null )
				{
					using ( System.Drawing.Image companyLogo = new System.Drawing.Bitmap( new MemoryStream( _companyInfo.CompanyLogo ) ) )
					{
						companyLogo.Save( logoImageFile );
					}
				}

				// The logo path is substituted even when no logo was saved.
				mergeString = mergeString.Replace( "<ImagePath>", logoImageFile );
				using ( StreamWriter mergeFileStream = new StreamWriter( mergeFile, false ) )
				{
					mergeFileStream.Write( mergeString );
				}
			}

			// Read the job template
			//
			string jobFileTemplate = Path.Combine( _patientCDDir, "JobTemplate.txt" );

            using ( StreamReader templateStream = new StreamReader( jobFileTemplate ) )
			{
				jobFileTemplate = templateStream.ReadToEnd();
			}

			// Open a job file
			//
			DateTime now = DateTime.Now;
			// Spaces left by the format are turned into zeros, so the ID has no blanks; the same
			// ID names the job file and the reply files.
			string jobID = String.Format( Strings.PrimeraPatientCDCreator0001, now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond ).Replace(' ', '0');

			// Rewrite the template with our information
			jobFileTemplate = jobFileTemplate.Replace( "<JobID>", jobID );
			jobFileTemplate = jobFileTemplate.Replace( "<UserID>", Meltavex.Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive.UserName );
			jobFileTemplate = jobFileTemplate.Replace( "<StagingDir>", _stagingDir );

			// The print-label step is included only when the label template file is on disk;
			// otherwise its placeholder is removed.
			if ( logoFile.Length > 0 && File.Exists( logoFile ) )
			{
				jobFileTemplate = jobFileTemplate.Replace( "<PrintLabel>", String.Format(Strings.PrimeraPatientCDCreator0002, logoFile) );
			}
			else
			{
				jobFileTemplate = jobFileTemplate.Replace( "<PrintLabel>", "" );
			}

			string fileName = String.Format( Strings.PrimeraPatientCDCreator0003, jobID );
			string jobFile = Path.Combine( _patientCDDir, fileName );

			using ( StreamWriter wtrFile = new StreamWriter( jobFile, false ) )
			{
				wtrFile.Write( jobFileTemplate );
			}

			// The job file is written completely in the CD directory and only then moved into the
			// watched folder.
			File.Move( jobFile, Path.Combine( PrimeraSettings.PrimeraHotFolder, fileName ) );

			// Now wait for a response
			//
			string responseFileGlob = jobID + ".*";

			bool done = false;
			// Polls once a second for jobID.* in the hot folder. Only the first match is examined,
			// and any extension other than .don or .err keeps the loop waiting.
			while ( !done )
			{
				Thread.Sleep( 1000 );

				String[] files = Directory.GetFiles( PrimeraSettings.PrimeraHotFolder, responseFileGlob );

				if ( files.Length == 0 )
				{
					continue;
				}

				// A .don reply means success; the reply file is deleted and the loop ends.
				if ( String.Compare(Path.GetExtension(files[0]), ".don", true) == 0 )
				{
					// Success
					done = true;
					File.Delete( files[0] );
				}
				else if ( String.Compare(Path.GetExtension(files[0]), ".err", true) == 0 )
				{
					// What went wrong
					//
					string statusFile = Path.Combine( PrimeraSettings.PrimeraHotFolder, @"Status\SystemStatus.txt" );

					// The system status file is preferred, and the other status file is read when
					// it is absent. Opening with FileShare.ReadWrite lets the file be read while
					// another process holds it open for writing.
					if ( !File.Exists( statusFile ) )
					{
						statusFile = Path.Combine( PrimeraSettings.PrimeraHotFolder, @"Status\PTStatus.txt" );
					}

					// Open the file read only ...
					//
					using ( FileStream inputFile = new FileStream( statusFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
					{
						using ( StreamReader reader = new StreamReader( inputFile ) )
						{
							statusFile = reader.ReadToEnd();
						}
					}

					// Scroll to the failed job ID
					//
					int location = statusFile.IndexOf( String.Format( Strings.PrimeraPatientCDCreator0004, jobID ) );

					// Find the error string
					//
					location = statusFile.IndexOf( "JobErrorString", location );
					// The search moves from the job's marker to the JobErrorString key, then takes
					// the text after '=' up to the line end. For example, "JobErrorString=Drive
					// not ready\r\n" yields "Drive not ready", which becomes the exception
					// message.
					int locStart = statusFile.IndexOf( "=", location ) + 1;
					int locEnd = statusFile.IndexOfAny( new char[] { '\r', '\n' }, locStart );
					
					// Chuck it!
					//
					throw new Exception( statusFile.Substring( locStart, locEnd - locStart ) );
				}
			}
		}

		protected override void EndCDCreation()
		{
			// We populate all our files when we burn, so cleanup is automatic
		}
	}
}
