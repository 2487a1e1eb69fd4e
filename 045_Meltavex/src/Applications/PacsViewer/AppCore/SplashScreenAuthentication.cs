/*
 * Runs the credential prompt for a data source on the splash screen and blocks the calling thread
 * until it finishes. RequestCredentials stores the source in static state, tries auto-login, and
 * otherwise asks the study browser to show the dialog, then pumps Windows Forms messages until a
 * reset event is set. OnCredentialDataReady validates the entered credentials against that stored
 * source and sets the event, and the separate authentication-complete message sets it too. Because
 * the source and flags are static, only one request can be in progress at a time, and
 * RegisterForMessages must run before any request.
 */
using System;
using System.Threading;
using System.Windows;
using Meltavex.Instrumentation;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.SplashScreen;
using Meltavex.Security;
using Meltavex.Security.Exceptions;

using System.Text.RegularExpressions;

namespace Meltavex.Applications.PacsViewer.AppCore
{
    public static class SplashScreenAuthentication
    {
        public static void RegisterForMessages()
        {
            StudyBrowserOutgoingMediator.Instance.Register(
                StudyBrowserOutgoingMessages.OutgoingShowSplashScreenCredentialDataReady,
                OnCredentialDataReady);
            StudyBrowserIncomingMediator.Instance.Register(//PV-2405
                StudyBrowserIncomingMessages.IncomingMessagePowerPacsAuthenticationCompleted,
                OnAuthenticationComplete);           
        }
        /// <summary>
        /// Marks completion under _authLock so that RequestCredentials either sees the flag and
        /// returns early or has already reset the event before this sets it.
        /// </summary>
        private static void OnAuthenticationComplete(object obj)
        {
            lock (_authLock)
            {
                _authenticationCompleteReceived = true;
                _FinishedWithCurrentDataSource.Set();
            }
        }
        /// <summary>
        /// Reset at the start of each request; set when the dialog's result has been handled or
        /// authentication is reported complete, which releases the wait loop.
        /// </summary>
        private static readonly ManualResetEvent _FinishedWithCurrentDataSource = new ManualResetEvent(false);
        private static DataSource _savedDataSource = null;
        private static bool _authenticationCompleteReceived = false; //PV-2405
        private static object _authLock = new object();
        /// <summary>
        ///  Request credentials from the user at splash screen.  BLOCKING.
        /// </summary>
        public static AuthenticationToken RequestCredentials(DataSource source, CredentialsForm dlg)
        {
            //Save the source then show dialog in blocking mode.
            _savedDataSource = source;
            _authenticationCompleteReceived = false;
            _FinishedWithCurrentDataSource.Reset();

            // A successful auto-login skips the dialog entirely and returns a token built from the
            // saved authentication data.
            if (dlg.TryAutoLogin())
            {
                _savedDataSource.SavedAuthenticationData.NewToken = _savedDataSource.CleanupAuthentication(_savedDataSource.SavedAuthenticationData, true);
                return _savedDataSource.SavedAuthenticationData.NewToken;
            }
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(
                StudyBrowserIncomingMessages.IncomingMessageShowSplashScreenCredentialDialog,
                new CredentialDisplayData
                {
                    DataSourceName = source.SourceName,
                    ShowAutoLoginOption = source.AllowAutoLoginWithStoredCredentials
                },
                true);

            // If the completion message arrived while the dialog request was being sent, the
            // request ends at once with no token.
            lock (_authLock)
            {
                if (_authenticationCompleteReceived)
                {
                    return null;
                }
                _FinishedWithCurrentDataSource.Reset();
            }
            bool set = _FinishedWithCurrentDataSource.WaitOne(20);
            // Waiting in 20 ms slices with DoEvents between them keeps Windows Forms messages
            // flowing on this thread, so the dialog's replies can arrive while the call blocks.
            while(!set)
            {
                System.Windows.Forms.Application.DoEvents();
                set = _FinishedWithCurrentDataSource.WaitOne(20);
            }
            // Null unless OnCredentialDataReady stored a token after a successful validation, or
            // an auto-login stored one earlier.
            return _savedDataSource.SavedAuthenticationData.NewToken;
        }
        /// <summary>
        /// Handle results from the credential Dialog.
        /// </summary>
        private static void OnCredentialDataReady(object obj)
        {
            var eventData = obj as CredentialData;
            var validationResults = new ValidationResults { Succeeded = true };

            // Validation runs only for an OK result while the saved source still has a credentials
            // dialog that has not been disposed.
            if (eventData?.Result == MessageBoxResult.OK)
            {
                if (_savedDataSource != null && _savedDataSource.SavedAuthenticationData?.CredentialsDialog?.IsDisposed == false)
                {
                    try
                    {
                        _savedDataSource.SavedAuthenticationData.CredentialsDialog.ValidateCredentials(
                            eventData.UserName,
                            eventData.Credential,
                            eventData.AutoLogin,
                            true);
                    }
                    catch (Exception ex)
                    {
                        // On a failed validation the localized error goes back to the splash
                        // screen and the method returns without setting the event, so
                        // RequestCredentials keeps waiting and the user can try again.
                        validationResults.Succeeded = false;
                        validationResults.ErrorMessage = GetLocalizedExceptionMessage(ex);
                        StudyBrowserIncomingMediator.Instance.NotifyColleagues(
                            StudyBrowserIncomingMessages.
                                IncomingMessageSplashScreenCredentialsValidationResults,
                            validationResults,
                            true);
                        return;
                    }

                    _savedDataSource.SavedAuthenticationData.NewToken =
                        _savedDataSource.CleanupAuthentication(
                            _savedDataSource.SavedAuthenticationData, eventData.AutoLogin);
                    StudyBrowserIncomingMediator.Instance.NotifyColleagues(
                        StudyBrowserIncomingMessages.IncomingMessageSplashScreenCredentialsValidationResults,
                            validationResults,
                            true);
                    // Success sends a result with Succeeded true, then releases the waiting
                    // request, which returns the token stored just above.
                    _FinishedWithCurrentDataSource.Set();
                }
                else if (!(_savedDataSource != null &&
                    _savedDataSource.SavedAuthenticationData?.CredentialsDialog?.IsDisposed == false))
                {
                    try
                    {
                        GenerateExceptionForCallStack();
                    }
                    catch (Exception ex)
                    {
                        Logging.Default.Warning(
                            "SplashScreenAuthentication.OnCredentialDataReady is expecting a valid instance of CredentialsForm", ex);
                    }
                }
            }

            // Reached after a successful validation, after Cancel or any other result, and when
            // the dialog is missing; not reached after a failed validation because of the early
            // return.
            if (_savedDataSource != null)
            {
                if (eventData?.Result == MessageBoxResult.Cancel)
                {
                    _savedDataSource.UserCanceledAuthentication = true;
                }
                _savedDataSource.Status = DataSourceStatus.NotAuthenticated; //PV-1445
                _FinishedWithCurrentDataSource.Set();
            }
        }

        private static void GenerateExceptionForCallStack()
        {
            throw new Exception();
        }


        /// <summary>
        /// Checks every known exception type in turn; a later match would overwrite an earlier one,
        /// and any other type keeps its own Message text.
        /// </summary>
        private static string GetLocalizedExceptionMessage(Exception ex)
        {
            string messageText = ex.Message;

            if (ex is PasswordHasExpiredException)
            {
                messageText = Strings.AccountExpired;
            }

            if (ex is UserAccountIsLockedException)
            {
                messageText = Strings.AccountLocked;
            }

            if (ex is InvalidUserOrPasswordException)
            {
                messageText = Strings.InvalidUsernameOrPassword;
            }

            if (ex is UserNotAuthorizedForProductException)
            {
                // Takes the first single-quoted run of letters, spaces and apostrophes and strips
                // the outer quotes, so "not authorized for 'Image Viewer'" gives "Image Viewer";
                // with no match the name is an empty string.
                Match m = Regex.Match(ex.Message, @"'[A-Za-z' ]+'");
                messageText = string.Format(Strings.NotAuthorizedForProduct, m.Value.Trim('\''));
            }

            if (ex is InvalidCredentialTypeException)
            {
                messageText = Strings.InvalidCredentialType;
            }

            if (ex is UserCredentialsHaveExpiredException)
            {
                messageText = Strings.SessionExpired;
            }

            if (ex is RoleLimitExceededException)
            {
                // This Exception does not have an explicit property to determine which role exceeded the limit, so need to parse message
                var roleName = ex.Message.Split(' ');
                // Takes the fifth space-separated word, so "Limit reached for role Radiologist"
                // gives "Radiologist"; a message with fewer than five words throws
                // IndexOutOfRangeException.
                messageText = string.Format(Strings.RoleLimitExceeded, roleName[4]);
            }

            if (ex is UserFeatureLimitExceededException)
            {
                messageText = Strings.UserFeatureLimitExceeded;
            }

            return messageText;
        }
    }
}
