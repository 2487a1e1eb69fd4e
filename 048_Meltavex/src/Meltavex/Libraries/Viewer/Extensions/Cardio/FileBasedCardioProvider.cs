using System.Collections.Generic;
using System.IO;
using System;
using System.Net;
using System.Reflection;

using Meltavex.Common.Configuration;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Libraries.Viewer.Extensions.Resources;

namespace Meltavex.Libraries.Viewer.Extensions.Cardio
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    /// <summary>
    /// The Cardio Provider for file-based exchange.
    /// </summary>
    public class FileBasedCardioProvider : ICardioProvider, IExternalDisplayProvider
    {
        /// <summary>
        /// Study UID from the last Launch. It stays null until a Launch whose parameters carry
        /// STUDYUID, and close and study-change notifications do nothing while it is null.
        /// </summary>
        string _originalCardioStudyUID;
        /// <summary>
        /// Study UID most recently shown. It is set by Launch and then updated by each study-change
        /// notification that carries STUDYUID.
        /// </summary>
        string _currentStudyUID;

        #region ICardioProvider Members

        /// <summary>
        /// Initializes the current instance.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Gets or sets the reports path.
        /// </summary>
        /// <value>The reports path.</value>
        public string ReportsPath { get; set; }

        /// <summary>
        /// Launches the Cardio application without a findings provider
        /// </summary>
        /// <param name="patientStudyParameters">Patient and study parameters for Cardio</param>
        public void Launch( Dictionary<string, string> patientStudyParameters )
        {
            // A null findings provider is passed on. The two-argument overload never reads its
            // provider argument.
            Launch( patientStudyParameters,  null );
        }

        /// <summary>
        /// Launches the specified patient study parameters.
        /// </summary>
        /// <param name="patientStudyParameters">The patient study parameters.</param>
        /// <param name="provider">The provider.</param>
        public void Launch( Dictionary<string, string> patientStudyParameters, IFindingsProvider provider )
        {
            var templateString = CardioSettings.CardioFileTemplate;

            // A configured empty template is refused here, before any file is copied or written.
            if( string.IsNullOrEmpty( templateString ) )
            {
                throw new ApplicationException( Strings.R_CardioProvider0001 );
            }

            // This stays 0 when no FILEPATH is given, so the template then gets SRFILESIZE as "0".
            long fileLength = 0;
            if( patientStudyParameters.ContainsKey( "FILEPATH" ) )
            {
                var filePath = patientStudyParameters[ "FILEPATH" ];

                //Copy the Dicom file into the new location
                var destFilePath = Path.GetDirectoryName( CardioSettings.CardioFileLocation );
                // The copy takes the launch file's directory and base name with a .dcm extension.
                // For example, a location of C:\x\Study.xml gives C:\x\Study.dcm.
                destFilePath = Path.Combine( destFilePath, Path.GetFileNameWithoutExtension( CardioSettings.CardioFileLocation ) ) + ".dcm";

                // Any earlier copy is overwritten. A failure here is not wrapped, unlike the write
                // below.
                File.Copy( filePath, destFilePath, true );

                var f = new FileInfo( destFilePath );
                // The length is read from the copy, not from the source path.
                fileLength = f.Length;
            }

            //add the file size to collection
            patientStudyParameters.Add( "SRFILESIZE", fileLength.ToString() );


            //for close and studychange events
            if( patientStudyParameters.ContainsKey( "STUDYUID" ) )
            {
                // Both UIDs are reset together. After a new launch, close and change notifications
                // match this study.
                _currentStudyUID = _originalCardioStudyUID = patientStudyParameters[ "STUDYUID" ];
            }

            try
            {
                var destPath = CardioSettings.CardioFileLocation;

                ReplaceParamsAndWriteFile( patientStudyParameters, templateString, destPath );
            }
            catch( Exception caught )
            {
                // The original I/O error is kept as the inner exception.
                throw new ApplicationException( Strings.CardioProvider_FileCreateError, caught );
            }

        }

        /// <summary>
        /// Notifies the Cardio application that a study was closed by the user
        /// </summary>
        /// <param name="patientStudyParameters">Study parameters. Must include the StudyUID</param>
        public void NotifyCloseStudy( Dictionary<string, string> patientStudyParameters )
        {
            // Close messages are sent only for the study that was launched. Other studies, or
            // parameters without STUDYUID, are ignored silently.
            if( _originalCardioStudyUID == null || !patientStudyParameters.ContainsKey( "STUDYUID" ) || patientStudyParameters[ "STUDYUID" ] != _originalCardioStudyUID )
            {
                return;
            }

            var templateString = CardioSettings.CardioCloseFileTemplate;

            if( string.IsNullOrEmpty( templateString ) )
            {
                // An empty close template turns the notification off, and StudyClosed is not
                // raised either.
                return;
            }

            var destPath = CardioSettings.CardioFileLocation;
            // This file sits beside the launch file, with a fixed name.
            destPath = Path.Combine( Path.GetDirectoryName( destPath ), "studyclose.xml" );

            ReplaceParamsAndWriteFile( patientStudyParameters, templateString, destPath );

            if( this.StudyClosed != null )
            {
                // The event is raised only after the file has been written. If the write throws,
                // it is not raised.
                StudyClosed( this, EventArgs.Empty );
            }

        }

        /// <summary>
        /// Notifies the Cardio application that the active study changed to another study
        /// </summary>
        /// <param name="patientStudyParameters">Study parameters. Must include the StudyUID</param>
        public void NotifyActiveStudyChanged( Dictionary<string, string> patientStudyParameters )
        {
            // A study change is only reported after some Launch has recorded a study. It is not
            // limited to the launched study.
            if( _originalCardioStudyUID == null )
            {
                return;
            }

            var templateString = CardioSettings.CardioStudyChangeFileTemplate;

            if( string.IsNullOrEmpty( templateString ) )
            {
                return;
            }


            // Without STUDYUID the file is still written, but the current UID keeps its old value.
            if( patientStudyParameters.ContainsKey( "STUDYUID" ) )
            {
                _currentStudyUID = patientStudyParameters[ "STUDYUID" ];
            }
            var destPath = CardioSettings.CardioFileLocation;
            destPath = Path.Combine( Path.GetDirectoryName( destPath ), "activestudychange.xml" );

            ReplaceParamsAndWriteFile( patientStudyParameters, templateString, destPath );
        }

        /// <summary>
        /// Does the last active study match.
        /// </summary>
        /// <param name="studyUID">The study UID.</param>
        /// <returns></returns>
        public bool MatchesLastActiveStudy( string studyUID )
        {
            if( _currentStudyUID == null )
            {
                return false;
            }

            // A null argument never matches, because the guard above returns false first.
            return _currentStudyUID == studyUID;
        }

        /// <summary>
        /// Does the Cardio Study match.
        /// </summary>
        /// <param name="studyUID">The study UID.</param>
        /// <returns></returns>
        public bool MatchesCardioStudy( string studyUID )
        {
            if( _originalCardioStudyUID == null )
            {
                return false;
            }

            return _originalCardioStudyUID == studyUID;
        }

        /// <summary>
        /// The teardown process for this provider
        /// </summary>
        public void TearDown()
        {
        }

        #endregion

        #region IExternalDisplayProvider Members

        /// <summary>
        /// The display name for the Cardio Provider
        /// </summary>
        public string DisplayName
        {
            get
            {
                return Strings.R_CardioProvider0002;
            }
        }

        /// <summary>
        /// To String for this, returns Display name
        /// </summary>
        /// <returns>The display name</returns>
        public override string ToString()
        {
            return DisplayName;
        }
        #endregion

        #region helper methods
        /// <summary>
        /// Replaces the params and write file.
        /// </summary>
        /// <param name="patientStudyParameters">The patient study parameters.</param>
        /// <param name="content">The content.</param>
        /// <param name="path">The path.</param>
        private void ReplaceParamsAndWriteFile( Dictionary<string, string> patientStudyParameters, string content, string path )
        {
            foreach( var key in patientStudyParameters.Keys )
            {
                // Values for these five keys are HTML-encoded before they go into the XML. All
                // other values are inserted raw, so a quote or angle bracket in them can break the
                // XML message.
                if( key == Strings.R_CardioProvider0003 || key == Strings.R_CardioProvider0004 || key == Strings.R_CardioProvider0005 || key == Strings.R_CardioProvider0006 || key == Strings.R_CardioProvider0007 )
                {
                    // Each [[KEY]] placeholder is replaced in every place it occurs. Placeholders
                    // with no matching key are left in the output as literal text.
                    content = content.Replace( string.Format( "[[{0}]]", key ), WebUtility.HtmlEncode( patientStudyParameters[ key ].ToString() ) );
                }
                else
                {
                    content = content.Replace( string.Format( "[[{0}]]", key ), patientStudyParameters[ key ].ToString() );
                }
            }

            // File.Delete does not throw when the file is missing. Deleting first also means any
            // existing file is removed before the new one is written.
            File.Delete( path );

            using( StreamWriter st = new StreamWriter( path, false ) )
            {
                st.Write( content );
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event for Study Closed. Raised when NotifyCloseStudy is called
        /// </summary>
        public event EventHandler StudyClosed;

        #endregion

        #region CardioSettings

        /// <summary>
        /// Internal class that reads the Cardio settings from the machine configuration.
        /// Falls back to built-in defaults when a setting is not defined.
        /// </summary>
        internal class CardioSettings
        {
            /// <summary>
            /// One shared settings object is used for all providers. Each property reads from it on
            /// every access, so a changed machine setting takes effect on the next call.
            /// </summary>
            private static readonly ApplicationSettings _settings = new ApplicationSettings();

            /// <summary>
            /// The contents of the xml to write to disk and send over to launch the cardio
            /// </summary>
            public static string CardioFileTemplate
            {
                get
                {
                    // The built-in launch template. Its placeholders match parameter keys.
                    // SRFILESIZE is always filled in by Launch, and the other placeholders need to
                    // be supplied by the caller.
                    return ( (Settings)_settings ).Machine.GetString( "Cardio File Template", @"<?xml version='1.0'?><Message id=""1""><Header patientID=""[[PATIENTID]]"" lastname=""[[LASTNAME]]"" firstname=""[[FIRSTNAME]]"" Gender=""[[GENDER]]"" patientDOB=""[[DOB]]"" studyID=""[[STUDYUID]]"" studyDateTime=""[[STUDYDATETIME]]"" modality=""[[MODALITY]]""/><OpenStudy size=""[[SRFILESIZE]]""><metaData><RemoteSystem Address=""[[REMOTEADDRESS]]"" Port=""[[REMOTEPORT]]"" Ticket=""[[TICKET]]"" UserID=""[[USERID]]""/><StudyInfo Accession=""[[ACCESSIONNUMBER]]"" PatientGroup=""[[PATIENTGROUP]]"" FacilityName=""[[FACILITY]]""/></metaData></OpenStudy></Message>" );
                }
            }

            /// <summary>
            /// The contents of the xml to write to disk and send over to close the cardio study
            /// </summary>
            public static string CardioCloseFileTemplate
            {
                get
                {
                    return ( (Settings)_settings ).Machine.GetString( "Cardio Close File Template", @"<?xml version='1.0'?><Message id=""2""><Header patientID=""[[PATIENTID]]"" lastname=""[[LASTNAME]]"" firstname=""[[FIRSTNAME]]"" Gender=""[[GENDER]]"" patientDOB=""[[DOB]]"" studyID=""[[STUDYUID]]"" studyDateTime=""[[STUDYDATETIME]]"" modality=""[[MODALITY]]""/><Cmd type=""CLOSING_STUDY"" /></Message>" );
                }
            }

            /// <summary>
            /// The contents of the xml to write to disk and notify of new study selection
            /// </summary>
            public static string CardioStudyChangeFileTemplate
            {
                get
                {
                    return ( (Settings)_settings ).Machine.GetString( "Cardio Study Change File Template", @"<?xml version='1.0'?><Message id=""3""><Header patientID=""[[PATIENTID]]"" lastname=""[[LASTNAME]]"" firstname=""[[FIRSTNAME]]"" Gender=""[[GENDER]]"" patientDOB=""[[DOB]]"" studyID=""[[STUDYUID]]"" studyDateTime=""[[STUDYDATETIME]]"" modality=""[[MODALITY]]""/><Cmd type=""VIEWING_STUDY""></Cmd></Message>" );
                }
            }

            /// <summary>
            /// The path used for Cardio file creation
            /// </summary>
            public static string CardioFileLocation
            {
                get
                {
                    // The default location is Study.xml in the folder of this assembly. The .dcm
                    // copy and the close and change files are all placed in the same directory as
                    // this file.
                    return ( (Settings)_settings ).Machine.GetString( "Cardio File Location", Path.Combine( Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ), "Study.xml" ) );
                }
            }

        }

        #endregion
    }
}
