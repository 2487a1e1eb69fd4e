using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.Commands.SplashScreenCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.SplashScreen;
using Meltavex.Pacs.StudyBrowserView.Models;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.SplashScreen
{
    /// <summary>
    /// The view model for the splash screen.
    /// This is the models for the main launching view of PACS that helps the user login.
    /// When the login is successful, the application loads and the splash screen closes.
    /// </summary>
    public class SplashScreenViewModel : NotifyPropertyObject
    {
        /// <summary>
        /// The visibility of the login controls
        /// </summary>
        private Visibility _loginVisibility;

        /// <summary>
        /// The visibility of the auto login check box
        /// </summary>
        private Visibility _autoLoginVisibility;

        /// <summary>
        /// Returns true when the user checks that they want to auto login next time.
        /// </summary>
        private bool _autoLoginNextTime;

        /// <summary>
        /// Holds the server name from where the study is being downloaded. Display in splash screen foot note
        /// </summary>
        private string _dataSourceInfo;

        /// <summary>
        /// The user name textbox value.
        /// </summary>
        private string _userName;

        /// <summary>
        /// Tells the user about what is happening.
        /// </summary>
        private string _status;

        /// <summary>
        /// The visibility of the label that shows the login error.
        /// </summary>
        private Visibility _loginErrorVisibility;

        /// <summary>
        /// The message that tells the user which part of the login failed
        /// </summary>
        private string _loginErrorMessage;

        /// <summary>
        /// Keeps track of if we have already cleared out the login controls.
        /// </summary>
        private bool _loginAreaCleared;

        /// <summary>
        /// Visibility of the status button
        /// </summary>
        private Visibility _statusButtonVisibility;

        /// <summary>
        /// The text related to the status button on the bottom of splashscreen
        /// </summary>
        private string _buttonText;

        /// <summary>
        /// The password text box value.
        /// </summary>
        private string _password;

        /// <summary>
        /// Displayed Message Option
        /// </summary>
        private MessageBoxResult _option;

        /// <summary>
        /// Allows controlling the visibility of the entire login group.
        /// </summary>
        public Visibility LoginVisibility
        {
            // Any change here also flips ShowStatus, which is why both notifications are raised
            // below.
            get { return _loginVisibility; }
            set
            {
                if (_loginVisibility != value)
                {
                    _loginVisibility = value;
                    RaisePropertyChanged(() => LoginVisibility);
                    // ShowStatus has no setter or field of its own, so bindings only refresh
                    // through this call.
                    RaisePropertyChanged(() => ShowStatus);
                }
            }
        }

        /// <summary>
        /// The visibility of the auto login check box
        /// </summary>
        public Visibility AutoLoginVisibility
        {
            get { return _autoLoginVisibility; }
            set
            {
                if (_autoLoginVisibility != value)
                {
                    _autoLoginVisibility = value;
                    RaisePropertyChanged(() => AutoLoginVisibility);
                }
            }
        }

        /// <summary>
        /// True when the user checks that they want to auto login next time.
        /// </summary>
        public bool AutoLoginNextTime
        {
            get { return _autoLoginNextTime; }
            set
            {
                if (_autoLoginNextTime != value)
                {
                    _autoLoginNextTime = value;
                    RaisePropertyChanged(() => AutoLoginNextTime);
                }
            }
        }

        /// <summary>
        /// Holds the server name from where the study is being downloaded. Displays in splash screen foot note
        /// </summary>
        public string DataSourceInfo
        {
            get { return _dataSourceInfo; }
            set
            {
                if (_dataSourceInfo != value)
                {
                    _dataSourceInfo = value;
                    RaisePropertyChanged(() => DataSourceInfo);
                }
            }
        }

        /// <summary>
        /// The user name text box value.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    RaisePropertyChanged(() => UserName);
                }
            }
        }

        /// <summary>
        /// Tells the user about what is happening.
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    RaisePropertyChanged(() => Status);
                }
            }
        }

        /// <summary>
        /// The visibility of the label that shows the login error.
        /// </summary>
        public Visibility LoginErrorVisibility
        {
            get { return _loginErrorVisibility; }
            set
            {
                if (_loginErrorVisibility != value)
                {
                    _loginErrorVisibility = value;
                    RaisePropertyChanged(() => LoginErrorVisibility);
                }
            }
        }

        /// <summary>
        /// The message that tells the user which part of the login failed.
        /// </summary>
        public string LoginErrorMessage
        {
            get { return _loginErrorMessage; }
            set
            {
                if (_loginErrorMessage != value)
                {
                    _loginErrorMessage = value;
                    RaisePropertyChanged(() => LoginErrorMessage);
                }
            }
        }

        /// <summary>
        /// Keeps track of if we have already cleared out the login controls.
        /// </summary>
        public bool LoginAreaCleared
        {
            get { return _loginAreaCleared; }
            set
            {
                if (_loginAreaCleared != value)
                {
                    _loginAreaCleared = value;
                    RaisePropertyChanged(() => LoginAreaCleared);
                }
            }
        }

        /// <summary>
        /// The visibility of the status label; it is shown while the login controls are not.
        /// </summary>
        public Visibility ShowStatus
        {
            get
            {
                // The status label takes the login group's place. Hidden and Collapsed login
                // groups both count as not visible.
                return _loginVisibility != Visibility.Visible
                    ? Visibility.Visible
                    : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Visibility of the status button
        /// </summary>
        public Visibility StatusButtonVisibility
        {
            get { return _statusButtonVisibility; }
            set
            {
                if (_statusButtonVisibility != value)
                {
                    _statusButtonVisibility = value;
                    RaisePropertyChanged(() => StatusButtonVisibility);
                }
            }
        }

        /// <summary>
        /// The text related to the status button on the bottom of splashscreen
        /// </summary>
        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                if (_buttonText != value)
                {
                    _buttonText = value;
                    RaisePropertyChanged(() => ButtonText);
                }
            }
        }

        /// <summary>
        /// Gets or sets the splash screen ok command
        /// </summary>
        public SplashScreenOkCommand SplashScreenOkCommand { get; set; }

        /// <summary>
        /// Gets or sets the splash screen cancel command
        /// </summary>
        public SplashScreenCancelCommand SplashScreenCancelCommand { get; set; }

        /// <summary>
        /// Gets or sets the Set User Name Focus command
        /// </summary>
        public SetUserNameFocusCommand SetUserNameFocusCommand { get; set; }

        /// <summary>
        /// Gets or sets the Set Password Focus command
        /// </summary>
        public SetPasswordFocusCommand SetPasswordFocusCommand { get; set; }

        /// <summary>
        /// Gets or sets the Splash screen user response command
        /// </summary>
        public SplashScreenUserResponseCommand SplashScreenUserResponseCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplashScreenViewModel" /> class.
        /// </summary>
        public SplashScreenViewModel()
        {
            // Each view model gets its own command instances. The commands report back through
            // InternalMediator, not by calling this class.
            SplashScreenOkCommand = new SplashScreenOkCommand();
            SplashScreenCancelCommand = new SplashScreenCancelCommand();
            SetUserNameFocusCommand = new SetUserNameFocusCommand();
            SetPasswordFocusCommand = new SetPasswordFocusCommand();
            SplashScreenUserResponseCommand = new SplashScreenUserResponseCommand();

            // default(Visibility) is Visible. Without these assignments the login group, check
            // box, error label and status button would all start out shown.
            LoginVisibility = Visibility.Hidden;
            AutoLoginVisibility = Visibility.Hidden;
            // Collapsed removes the element from layout. Hidden, used for the login controls,
            // keeps their space.
            LoginErrorVisibility = Visibility.Collapsed;
            StatusButtonVisibility = Visibility.Collapsed;

            // Handlers are registered by name on the shared mediators. Every instance created adds
            // its own set of handlers.
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.DataSourceLoginRequested, GetCrendtialsForDataSource);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StatusProgressUpdate, OnStatusProgressUpdate);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StatusProgressUpdateRequiresUserResponse, OnStatusProgressUpdateRequiresUserResponse);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ValidationResultsReceived, OnValidationResultsReceived);
            InternalMediator.Instance.Register(InternalMessages.SplashCancelOptionSelected, OnSplashScreenCancelButtonClicked);
            InternalMediator.Instance.Register(InternalMessages.SplashOkOptionSelected,OnSplashScreenOkButtonClicked);
            InternalMediator.Instance.Register(InternalMessages.UserResponseRecieved, OnSplashUserResponseClicked);
        }

        /// <summary>
        /// Updates Status bar on Splash Screen
        /// </summary>
        /// <param name="obj">string representing the message to be display</param>
        private void OnStatusProgressUpdate(object obj)
        {
            // The direct cast throws InvalidCastException on a non-string payload. A null payload
            // sets Status to null.
            var statusMessage = (string)obj;
            Status = statusMessage;
        }

        /// <summary>
        /// Updates Status bar on Splash Screen
        /// </summary>
        /// <param name="obj">UserRequiredResponse Object</param>
        private void OnStatusProgressUpdateRequiresUserResponse(object obj)
        {
            // Payloads of any other type, and null, are ignored and leave the status as it is.
            var userRequiredResponse = obj as UserRequiredResponse;
            if (userRequiredResponse == null)
            {
                return;
            }

            ButtonText = userRequiredResponse.ButtonText;
            Status = userRequiredResponse.Message;
            StatusButtonVisibility = Visibility.Visible;
            // Sent only after the button is visible, so listeners can rely on the prompt being on
            // screen.
            InternalMediator.Instance.NotifyColleagues(InternalMessages.WaitingUserResponse, null);
        }

        /// <summary>
        /// Performs UI operations once user continues to work after provide invite
        /// </summary>
        /// <param name="obj">not needed</param>
        private void OnSplashUserResponseClicked(object obj)
        {
            // Hides the prompt before forwarding, so a second click cannot be made while the
            // response is handled.
            StatusButtonVisibility = Visibility.Collapsed;
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.UserResponseReceived, null);
        }

        /// <summary>
        /// Stores user entered credential before notifying
        /// </summary>
        /// <param name="obj">PasswordBox</param>
        private void OnSplashScreenOkButtonClicked(object obj)
        {
            // The password is read straight from the PasswordBox when the command fires, since the
            // box is not bound to this view model.
            var passwordControl = obj as PasswordBox;
            if (passwordControl != null)
            {
                _password = passwordControl.Password;
                // Empties the box right after copying, so the next attempt starts blank even if
                // validation fails.
                passwordControl.Clear();
                _option = MessageBoxResult.OK;
                // Hides any earlier error while the new credentials are being validated.
                LoginErrorVisibility = Visibility.Collapsed;
            }           
            SendBackResults();
        }

        /// <summary>
        /// Discards user entered credential 
        /// </summary>
        /// <param name="obj">password control</param>
        private void OnSplashScreenCancelButtonClicked(object obj)
        {
            var passwordControl = obj as PasswordBox;
            if (passwordControl != null)
            {
                passwordControl.Clear();                
            }                        
            // Option and password are reset whether or not a PasswordBox was passed.
            _option = MessageBoxResult.Cancel;
            _password = "";
            // This must run before SendBackResults. The cancel result is then sent with an empty
            // user name, an empty password and AutoLogin false.
            ClearLoginArea();
            SendBackResults();         
        }

        /// <summary>
        /// Helper function to send back result at the end of OK and Cancle
        /// </summary>
        private void SendBackResults()
        {           
            // Reset on every submission, including cancel, where ClearLoginArea has just set it to
            // true.
            LoginAreaCleared = false;
            // Carries the current field values, so whatever ClearLoginArea blanked is sent blank.
            var loginCredential = new CredentialData { UserName = UserName, Credential = _password, AutoLogin = AutoLoginNextTime, Result = _option };
            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.CredentialDataReady, loginCredential);
        }

        /// <summary>
        /// Stores validation result and updated UI accordingly
        /// </summary>
        /// <param name="obj">ValidationResult object</param>
        private void OnValidationResultsReceived(object obj)
        {
            var result = obj as ValidationResults;
            if (result != null)
            {
                if (result.Succeeded)
                {
                    // On success the user name and password are dropped from this object.
                    ClearLoginArea();
                    LoginErrorVisibility = Visibility.Collapsed;
                }
                else
                {
                    // On failure the user name stays filled for a retry. The password box was
                    // already emptied when OK was clicked.
                    LoginErrorVisibility = Visibility.Visible;
                    LoginErrorMessage = result.ErrorMessage;
                    return;
                }
            }
            else
            {
                // A null or unrecognised result is shown as an authentication failure, not
                // ignored.
                LoginErrorVisibility = Visibility.Visible;
                LoginErrorMessage = Strings.AuthenticationFailed;
            }            
        }

        /// <summary>
        /// Clears the values of the login controls and hides
        /// their visibility. This is needed when operating in
        /// unattended mode. The idea is that we provide a confirmation
        /// message about authenticating and don't want the user entered
        /// credentials cached in this class. In other words, the only
        /// way to see the login controls in unattended mode is if the
        /// program changes makes visible and clears out the control values themselves.
        /// </summary>
        private void ClearLoginArea()
        {
            // Only the password field is blanked here. The PasswordBox control itself is cleared
            // by the OK and Cancel handlers.
            LoginAreaCleared = true;
            LoginVisibility = Visibility.Hidden;
            AutoLoginVisibility = Visibility.Hidden;
            UserName = "";
            _password = "";
            AutoLoginNextTime = false;
        }

        /// <summary>
        /// Determines if the login credentials are visible and populates the required fields.
        /// It updates server name label on splash screen and notify main view.
        /// </summary>
        /// <param name="args">CredentialDisplayData</param>
        private void GetCrendtialsForDataSource(object args)
        {
            var showLoginCredentialsData = args as CredentialDisplayData;
            if (showLoginCredentialsData != null)
            {
                // Showing the login group also hides the status label through ShowStatus.
                LoginVisibility = Visibility.Visible;
                LoginErrorVisibility = Visibility.Collapsed;
                // Hidden rather than Collapsed, so the rest of the login layout does not shift
                // when the option is off.
                AutoLoginVisibility = showLoginCredentialsData.ShowAutoLoginOption
                    ? Visibility.Visible
                    : Visibility.Hidden;

                // ToUpper throws if DataSourceName is null. For example, a source named "main" is
                // shown as "MAIN" inside the ServerInfo format.
                DataSourceInfo = string.Format(Strings.ServerInfo, showLoginCredentialsData.DataSourceName.ToUpper());
                // Sent after the controls and server label are set, so listeners see the login
                // prompt ready.
                InternalMediator.Instance.NotifyColleagues(InternalMessages.LoginInitiated, null);
            }
        }
    }
}
