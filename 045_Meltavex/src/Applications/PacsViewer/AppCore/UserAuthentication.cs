#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using Meltavex.Applications.PacsViewer.StudyBrowser.Util;
using Meltavex.Common;
using Meltavex.Common.Configuration;
using Meltavex.Common.Remoting;
using static Meltavex.Instrumentation.Logging;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Security;
using Meltavex.Security.Exceptions;
using Meltavex.Shared.Messaging;

#endregion

namespace Meltavex.Applications.PacsViewer.AppCore
{
	internal class UserAuthentication : DataSource.IDataSourceMonitor
	{
		#region Fields

		private bool? _forceRestartWhenNewUserAuthenticates;
        private string _primaryWillForceExitMessage = string.Empty;
		private bool? _exitPacsIfNoSelectedWhenSessionExpires;

		// Save the original setting in case the primary changes users and the setting changes on us.
		private bool _primaryForceRestartWhenNewUserAuthenticates;
		private bool _primaryExitPacsIfNoSelectedWhenSessionExpires;
		
		private readonly object _expireddialoglock = new object();
		private UsageMonitor _usageMonitor = new UsageMonitor(TimeSpan.FromMinutes(1));
		private DataSources _dataSources;
		#endregion

        public UserAuthentication(DataSources dataSources)
        {
            // Threads in this domain get the Windows identity as their principal, which the
            // Windows-credential step relies on.
            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            _usageMonitor.UsageDetected += OnUsageDetected;
            // As a message filter, the monitor sees the application's input messages and raises
            // UsageDetected from them.
            Application.AddMessageFilter(_usageMonitor);

            _dataSources = dataSources;
            _dataSources.DataSourcesChanged += OnDataSourcesChanged;
            _dataSources.CacheDataSourceChanging += OnCacheDataSourceChanging;
            _dataSources.PrimaryArchiveChanging += OnPrimaryArchiveChanging;
            _dataSources.ConnectingDataSources += OnDataSourcesConnecting;
        }

		#region Properties

        public bool ForceRestartWhenNewUserAuthenticates
        {
            get
            {
                // The value is fetched from the primary archive once and then cached. If the
                // archive is missing, lacks the feature or the call fails, the field stays null,
                // false is returned, and the next read tries again.
                if (_forceRestartWhenNewUserAuthenticates == null)
                {
                    var primaryArchive = App.Instance.DataSources.PrimaryArchive;
                    if (primaryArchive != null && primaryArchive.SupportsFeature(FeatureListEnum.PacsUserAuthenticationOptions))
                    {
                        try
                        {
                            IPacsUserAuthentication pacsUserAuthentication = RemotingHelper.GetRemoteObject<IPacsUserAuthentication>(PacsServiceNames.SiteDataService.ToString(), App.Instance.DataSources.PrimaryArchive.IPAddress, (int)App.Instance.DataSources.PrimaryArchive.Port);
                            _forceRestartWhenNewUserAuthenticates = pacsUserAuthentication.ForceRestartWhenNewUserAuthenticates;
                        }
                        catch (Exception ex)
                        {
                            Default.Error("Error retrieving supported Force Restart PACS User Authentication features interface.", ex);
                        }
                    }
                }

                if (_forceRestartWhenNewUserAuthenticates == null)
                    return false;
                return _forceRestartWhenNewUserAuthenticates.Value;
            }
        }

        public bool ExitPacsIfNoSelectedWhenSessionExpires
		{
			get
			{
				// This is cached the same way as ForceRestartWhenNewUserAuthenticates: null means
				// not yet fetched and reads as false.
				if (_exitPacsIfNoSelectedWhenSessionExpires == null)
				{
					var primaryArchive = App.Instance.DataSources.PrimaryArchive;
                    if (primaryArchive != null && primaryArchive.SupportsFeature(FeatureListEnum.PacsUserAuthenticationOptions))
					{
						try
						{
							IPacsUserAuthentication pacsUserAuthentication = RemotingHelper.GetRemoteObject<IPacsUserAuthentication>(PacsServiceNames.SiteDataService.ToString(), App.Instance.DataSources.PrimaryArchive.IPAddress, (int)App.Instance.DataSources.PrimaryArchive.Port);
							_exitPacsIfNoSelectedWhenSessionExpires = pacsUserAuthentication.ExitPacsIfNoSelectedWhenSessionExpires;
						}
						catch (Exception ex)
						{
							Default.Error("Error retrieving supported Exit PACS User Authentication features interface.", ex);
							// Quality decision.  If we cannot get this setting, be quiet and go on.
						}
					}
				}

				if (_exitPacsIfNoSelectedWhenSessionExpires == null)
					return false;
				return _exitPacsIfNoSelectedWhenSessionExpires.Value;
			}
		}
		#endregion

		#region Methods

		private void OnDataSourcesChanged()
		{
			App.UpdateSplashScreenStatus(Strings.SplashInfo_Setting_Up_Data_Source_Monitoring);

            foreach (DataSource source in _dataSources.Sources)
            {
				// Every source reports expiry and errors back to this instance.
				source.Monitor = this;
            }

		}

		private void OnCredentialsFormAuthenticationRequired(object sender, AuthenticationRequiredEventArgs args)
		{
			// Called from the user interface, so don't do anything slow in here, like a database operation.
			try
			{
				bool checkPasswordExpiration;
				// The out flag tells the dialog to start a password change instead of finishing
				// the login.
				args.AuthenticationResult = AuthenticationHelper.Authenticate(args.HostName, args.Port, args.UserName, args.Password, out checkPasswordExpiration);
				args.IsPasswordExpired = checkPasswordExpiration;
			}
			catch (Exception ex)
			{
				args.Error = ex;
			}
		}

		private void OnCredentialsFormPasswordChangedRequired(object sender, PasswordChangeRequiredEventArgs args)
		{
			// Called from the user interface, so don't do anything slow in here, like a database operation.
			try
			{
				var userData = RemotingHelper.GetRemoteObject<IUserData>(ServiceNames.UserData.ToString(), args.HostName, args.Port);
				var userID = userData.GetUserID(args.UserName);

				// An unknown user name leaves the password unchanged without setting an error.
				if (userID.HasValue)
				{
					var id = userID.Value;
					userData.UpdatePassword(id, args.OldPassword, args.NewPassword);
				}
			}
			catch (Exception ex)
			{
				args.Error = ex;
			}
		}

		private void OnUsageDetected(object sender, EventArgs e)
		{
			// Usage is reported on a thread-pool thread so the message filter never blocks the UI
			// thread on remote calls.
			new MethodInvoker(ReportActivity).BeginInvoke(null, null);
		}

		private void OnCacheDataSourceChanging(DataSource currentDataSource, DataSource newDataSource)
		{
			// If the cache is being changed to another data source then authenticate it and monitor it for expiration.
			if (newDataSource != null)
			{
				// A new cache source is monitored even when it is not supported, but it is
				// authenticated only if supported and not yet authenticated.
				newDataSource.Monitor = this;

				if (newDataSource.Status != DataSourceStatus.NotSupported && !newDataSource.Authenticated)
				{
					newDataSource.Authenticate();
				}
			}
		}

		private void OnPrimaryArchiveChanging(DataSource currentDataSource, DataSource newDataSource)
		{
            // When the primary archive changes.
            if (newDataSource != null)
            {
                // monitor it for expiration.
                newDataSource.Monitor = this;

                // normally authenticating occurs in the getter of the property Authenticated, but if the user had clicked logoff,
                // then we want to restart the authentication process with the login dialog
                if (!newDataSource.UserCanceledAuthentication)
                {
                    newDataSource.ForceAuthenticationAttempt = true;
                    newDataSource.Authenticate();
                    newDataSource.ForceAuthenticationAttempt = false;
                }

                // The agreement check runs even when authentication was skipped. It only prompts
                // when the source is authenticated.
                AcceptUserAgreement(newDataSource);
            }
        }

		private void OnDataSourcesConnecting(List<DataSource> dataSources)
		{
            ConnectDataSources(dataSources);
		}

		#region Authentication

		public AuthenticationToken Authenticate(DataSource source, bool autoLogin)
		{
			// Only PACS and generic data sources are authenticated here. Any other type, or null,
			// yields a null token without any prompting.
			if (source == null || (source.Type != DataSource.SourceType.NovaPacs && source.Type != DataSource.SourceType.NovaPacsLite))
				return null;

			var log = string.Format("<UserAuthentication> - Authenticate called for datasource {0} and autoLogin = {1}", source.SourceName, autoLogin);
			Trace.WriteLine(log);
			AuthenticationToken authToken = null;
			var previousAuthToken = source.AuthToken;
			string dialogTitle = string.Format(Strings.MainForm0057, source.SourceName, source.IPAddress);
			string windowsDialogTitle = string.Format(Strings.MainForm0058, App.Instance.ServiceProvider.Resolve<ILicenseManager>().Name, dialogTitle);
			// This is set up front and only recalculated in the interactive branch below, so the
			// early returns and the automated path leave it true.
			source.UserPreviouslyUsedAutoLogin = true;
			// Step 0: If this is running in Limited Use Mode, Attempt Authentication using the Limited Use User
			if (App.Instance.IsRunningLimitedUseMode)
			{
				try
				{
					AuthenticateWithEncryptedGuidDelegate authenticateLimitedUseUser = AuthenticationHelper.AuthenticateWithEncryptedGuid;
					var ar = authenticateLimitedUseUser.BeginInvoke(source.IPAddress, (int)source.Port, App.CommandLine[IntegrationParameters.RunWithoutAuthenticationUser.ToString()],App.CommandLine[IntegrationParameters.RunWithoutAuthenticationUserLimitedUseToken.ToString()], null, null);
					WaitForAuthentication(windowsDialogTitle, ar);
					authToken = authenticateLimitedUseUser.EndInvoke(ar);
					if (authToken != null)
					{
						Trace.WriteLine("<UserAuthentication> - Authenticated using limited Use User");
						return authToken;
					}
				}
				catch (Exception ex)
				{
					Default.Error("Exception in Limited Use Mode during authentication", ex);
				}
			}
			// Step 1: Attempt Authentication using Authentication Ticket
			if (!(source.UseStoredCredential) && (autoLogin))
			{
			    try
			    {
					// retrieve the login ticket that was passed to the application, then remove it so
					// that it won't accidentally get used again
					var authTicketString = App.CommandLine.ContainsKey(IntegrationParameters.AuthenticationTicket.ToString()) ? App.CommandLine[IntegrationParameters.AuthenticationTicket.ToString()] : null;
					// The ticket is removed from the command line before it is parsed or used. A
					// later call, such as re-authentication after a session expires, then cannot
					// replay it. The removal happens even when the ticket turns out to be
					// malformed.
					App.CommandLine.Remove(IntegrationParameters.AuthenticationTicket.ToString());

					if (!string.IsNullOrEmpty(authTicketString))
					{
					    Trace.WriteLine("<UserAuthentication> - Attempt to authenticate using passed authentication ticket");
						// A malformed ticket string makes the Guid constructor throw
						// FormatException. That lands in the catch below, which shows an error box
						// and then moves on to the command-line credential step.
						var authTicket = new Guid(authTicketString);
						AuthenticateWithTicketDelegate authenticateWithTicket = AuthenticationHelper.Authenticate;
						var ar = authenticateWithTicket.BeginInvoke(source.IPAddress, (int)source.Port, authTicket, null, null);
						// The cancel form only appears if the server has not answered within one
						// second, so fast logins do not flash a dialog. If the user cancels, the
						// exception skips EndInvoke and the catch below reports it.
						if (!(ar.AsyncWaitHandle.WaitOne(1000, false)))
						{
							var frm = new AsyncCancelForm(windowsDialogTitle, Strings.R_MainForm0096, ar.AsyncWaitHandle);

							var result = frm.ShowDialog(App.Instance.BrowserParentWindow) == DialogResult.Cancel;

							frm.Dispose();
							frm = null;

							if (result)
							{
								throw new ApplicationException(Strings.MainForm0059);
							}
						}
						authToken = authenticateWithTicket.EndInvoke(ar);
						if ((authToken != null))
						{
							Trace.WriteLine("<UserAuthentication> - Authenticated using passed authentication ticket");
						}
						// Once a ticket was supplied, this attempt ends here even when the token
						// is null. The later steps, including the login dialog, are not tried.
						return authToken;
					}
				}
				catch (Exception ex)
				{
					App.UIDispatch(new Func<DialogResult>(() => ErrorBox.Show(App.Instance.BrowserParentWindow, Strings.MainForm0080, ex, Strings.MainForm0081)));
				}
			//Step 2: Attempt Authentication using External/Calling Credentials 
			    try
			    {
					// retrieve the login credentials were passed to the application, then remove it so
					// that it won't accidentally get used again
					var authMeltavexUser = App.CommandLine.ContainsKey(IntegrationParameters.MeltavexExternalUserId.ToString()) ? App.CommandLine[IntegrationParameters.MeltavexExternalUserId.ToString()] : null;
					// The user id and password are read together and removed together, so a
					// partial pair is never left behind for a later attempt.
					var authMeltavexPassword = App.CommandLine.ContainsKey(IntegrationParameters.MeltavexExternalPassword.ToString()) ? App.CommandLine[IntegrationParameters.MeltavexExternalPassword.ToString()] : null;
					App.CommandLine.Remove(IntegrationParameters.MeltavexExternalUserId.ToString());
					App.CommandLine.Remove(IntegrationParameters.MeltavexExternalPassword.ToString());

					// Both values must be non-empty. If only one is present, the pair is discarded
					// and the Windows step is tried instead.
					if (!string.IsNullOrEmpty(authMeltavexUser) && !string.IsNullOrEmpty(authMeltavexPassword))
					{
						Trace.WriteLine("<UserAuthentication> - Attempt to authenticate using commandline arguments");
						AuthenticateWithMeltavexDelegate authenticateWithMeltavex = AuthenticationHelper.Authenticate;
						var ar = authenticateWithMeltavex.BeginInvoke(source.IPAddress, (int)source.Port, authMeltavexUser, authMeltavexPassword, null, null);
						WaitForAuthentication(windowsDialogTitle, ar);
						authToken = authenticateWithMeltavex.EndInvoke(ar);
						if ((authToken != null))
						{
							Trace.WriteLine("<UserAuthentication> - Authenticated using commandline arguments");
						}
						// As with the ticket, supplying credentials ends the attempt here whether
						// or not they were accepted.
						return authToken;
					}
				}
				catch (Exception ex)
				{
					App.UIDispatch(new Func<DialogResult>(() => ErrorBox.Show(App.Instance.BrowserParentWindow, string.Format(Strings.R_UserAuthentication0003, source.IPAddress, source.Port), ex, Strings.MainForm0081)));
				}
			// Step 3: Attempt Authentication using Windows if the user is not explicitly trying to logon
			    try
				{
						// Holding Alt while authentication starts skips Windows login, so the user
						// can reach the dialog and sign in as someone else.
						if (((Control.ModifierKeys & Keys.Alt) != (Keys.Alt)))
						{
							Trace.WriteLine("<UserAuthentication> - Attempt to authenticate using Windows credentials");
							AuthenticateDelegate authenticate = AuthenticationHelper.Authenticate;
							var ar = authenticate.BeginInvoke(source.IPAddress, (int)source.Port, null, null);
							WaitForAuthentication(windowsDialogTitle, ar);
							authToken = authenticate.EndInvoke(ar);
							// This line is reached only if EndInvoke did not throw. The token is
							// returned as is, which may still be null.
							Trace.WriteLine(string.Format("<UserAuthentication> - Authenticated using Windows credentials for user {0}", source.ExpiringUserName));
							return authToken;
						}
			   }
			   catch (InvalidUserException ex)
			   {
				    // An unknown Windows user is an expected outcome. It is logged verbosely only,
				    // and the method falls through to the credentials dialog.
				    Default.Verbose(string.Format(Strings.R_MainForm0098, source.IPAddress, source.Port), ex);
			   }
			   catch (Exception ex)
			   {
				    // Other Windows-login failures are shown only when neither the splash screen
				    // nor automation is active. In every case the method falls through to the
				    // dialog.
				    if (!App.Instance.IsSplashScreenVisible() && !App.IsAutomated)
				    {
					    App.UIDispatch(new Func<DialogResult>(() => ErrorBox.Show(App.Instance.BrowserParentWindow, string.Format(Strings.R_MainForm0098, source.IPAddress, source.Port), ex, Strings.R_MainForm0099)));
				    }
			   }
		}
			// Step 4: Attempt Authentication using User Credentials Dialog
			// Recreate the dialog each time to support cancel later in this method
			Trace.WriteLine("<UserAuthentication> - Attempt to authenticate using Meltavex Credentials, Automated login or Login");
			var dlg = new CredentialsForm(source.IPAddress, (int)source.Port,dialogTitle);
			// Stored credentials are used only when the source allows them and this is an
			// automatic login. The & operator evaluates both sides, but the result equals &&.
			dlg.LoginWithStoredCredentials = source.UseStoredCredential & autoLogin;
			dlg.AllowStoreCredentials = source.AllowAutoLoginWithStoredCredentials;

			dlg.AuthenticationRequired += OnCredentialsFormAuthenticationRequired;
			// validate password against the user service of the datasource
			dlg.ValidatePassword = authArgs =>
				{
					var userService = RemotingHelper.GetRemoteObject<IUserData>(ServiceNames.UserData.ToString(), source.IPAddress, (int)source.Port);

					var token = authArgs.AuthToken as AuthenticationToken;
					// The password is checked only when the dialog holds an AuthenticationToken.
					// Any other token type is skipped silently.
					if (token != null)
						userService.ValidatePassword(token.UserInformation.UserID, authArgs.Password);
				};
			dlg.PasswordChangeRequired += OnCredentialsFormPasswordChangedRequired;

			// Save off the data.  If the session has expired, store the token that is already present so that we can 
			// later compare the previously authenticated token with the new one to see if the user now has changed.
			// This data cannot be a field in the object because there may be a different authentication task going on
			// with a different source.
			source.SavedAuthenticationData = new UserAuthenticationSavedData
			{
				AutoLogin = autoLogin,
				CredentialsDialog = dlg,
				PreviousToken = previousAuthToken
			};

			// Step 4a: This is an automated login step.  The dialog will be bypassed if the provided credentials check out
			if (App.CommandLine.ContainsKey("DataSourceLogin") || App.IsAutomated)
			{
				var dataSourcesLogin = App.AutomationHost.GetDataSourceLogin();
				if (dataSourcesLogin == null)
				{
					// Automated logins may arrive over remoting after this point, so the lookup is
					// retried once after 2.5 seconds before giving up.
					Thread.Sleep(2500); // wait for hidden login over remoting to happen
					dataSourcesLogin = App.AutomationHost.GetDataSourceLogin();
				}
				if (dataSourcesLogin != null && dataSourcesLogin.ContainsKey(source.IPAddress))
				{
					// ValidateCredentials runs the dialog's authentication without showing it.
					// CleanupAuthentication then reads the outcome back from the saved data
					// assigned above.
					dlg.ValidateCredentials(dataSourcesLogin[source.IPAddress]["UserName"], dataSourcesLogin[source.IPAddress]["Password"], false, false);
					authToken = source.CleanupAuthentication(source.SavedAuthenticationData, false);
					if ((authToken != null))
					{
						Trace.WriteLine("<UserAuthentication> - Authenticated using Data Source Login Info");
					}
				}
				else
				{
					// In the end, we didn't get authenticated.
					source.UserCanceledAuthentication = true;
					return null;
				}
			}
			else
			{
				// This will enable automatic login based on the current username from the prior active session
				source.UserPreviouslyUsedAutoLogin = source.UseStoredCredential & autoLogin && source.AllowAutoLoginWithStoredCredentials;

				// Step 5: RequestCredentials uses the dialog created in Step #4, then saves off the result to Step #4
				// so it can be retrieved later for async auth.  RequestCredentials is only called once per dialog.
				authToken = RequestCredentials(source, dlg);
				if (authToken != null)
				{
					Trace.WriteLine(string.Format("<UserAuthentication> - Authenticated using Meltavex Credentials for user {0}.", source.ExpiringUserName));
				}
			}
			return authToken;
		}

		private static void WaitForAuthentication(string dialogTitle, IAsyncResult ar)
		{
			// While the splash screen is visible, no cancel form is shown. When the call answers
			// within one second, the one-second wait is the only delay. Either way, the unbounded
			// wait below then runs, so this method never returns before the call has completed.
			if (!(App.Instance.IsSplashScreenVisible()) && !(ar.AsyncWaitHandle.WaitOne(1000, false)))
			{
				var frm = new AsyncCancelForm(dialogTitle, Strings.R_MainForm0097, ar.AsyncWaitHandle);

				var result = frm.ShowDialog(App.Instance.BrowserParentWindow) == DialogResult.Cancel;

				frm.Dispose();
				frm = null;

				if (result)
				{
					// Throwing here is what lets a user cancel out of the current step. Each
					// caller's catch decides whether to report the cancel and continue.
					throw new ApplicationException(Strings.MainForm0060);
				}
			}
			// Wait infinitely for the authentication method to complete.
			ar.AsyncWaitHandle.WaitOne();
		}

		private AuthenticationToken RequestCredentials(DataSource source, CredentialsForm dlg)
		{
			// This code path is only called once per attempt, and most of the time, only when the user needs to enter their
			// credentials.  So it isn't required that this instance is actively used in the application environment to expect
			// it to live past its show.

			// Verify that the dlg is not disposed.
            if (dlg == null || dlg.IsDisposed)
            {
                Default.Warning("UserAuthentication.RequestCredentials has been passed a null or disposed CredentialsForm");
                return null;
            }

			if (App.Instance.IsSplashScreenVisible())
			{
                // During startup the splash screen owns the UI, so prompting is delegated to it
                // and none of the cancel or expiry handling below applies.
                return SplashScreenAuthentication.RequestCredentials(source, dlg);
			}

            // We also need to provide the interface to the application so it can shut down if the user hits "Cancel" etc.
            // We will, from that background thread, Dispatch to the UI thread to have the UI update appropriately.
            // The loaded study browser owns the dialogs (BrowserParentWindow), asked so without its
            // WPF type, which does not load where WPF is not installed (Mono).
            if (App.Instance.BrowserParentWindow != App.Instance.MainForm)
            {
                // Invoke is synchronous, so the dialog has closed and set its result before the
                // saved data is cleaned up below.
                // Invoke(Delegate, ...): Mono's WindowsBase has no Invoke<T>(Func<T>).
                MediatorDispatcher.GetUIDDispatcher().Invoke((Delegate)new Func<DialogResult>(() =>
                {
                    var result = dlg.ShowDialog(App.Instance.StudyBrowser.GetWin32Window());

                    // If user selected CANCEL then nothing to do.
                    if (result == DialogResult.Cancel)
                    {
                        source.UserCanceledAuthentication = true;
                        return result;
                    }

                    // Authentication success
                    // Refresh the filters because some data may become available after logging in
                    FilterMediator.Instance.NotifyColleagues(FilterMessages.Refresh, null);
                    return result;
                }));
            }
            else if (dlg.ShowDialog() == DialogResult.Cancel)
            {
                source.UserCanceledAuthentication = true;
            }

            // If the token returned is for the same instance, then we need to generate a new token.
            if (source.SessionExpired)
            {
                // After an expiry, clearing the previous token makes CleanupAuthentication treat
                // the login as new instead of reusing the old session's token.
                source.SavedAuthenticationData.PreviousToken = null;
            }

            return source.CleanupAuthentication(source.SavedAuthenticationData, false);
        }

		public void AuthenticationExpiring(DataSource dataSource)
		{
            Trace.WriteLine("<UserAuthentication> - Session is expiring for datasource: " + dataSource.SourceName);
	
			dataSource.ExpiringUserId = dataSource.UserID;
            dataSource.ExpiringUserName = dataSource.UserName;
			// The settings are captured while the expiring user's session is still valid. The
			// expiry prompt and the Cancel or No handling then follow the expiring user's
			// configuration, even if another user signs in.
			_primaryForceRestartWhenNewUserAuthenticates = ForceRestartWhenNewUserAuthenticates;
			_primaryExitPacsIfNoSelectedWhenSessionExpires = ExitPacsIfNoSelectedWhenSessionExpires;

            FilterMediator.Instance.NotifyColleagues(FilterMessages.Refresh, null);

			if (dataSource == _dataSources.PrimaryArchive)
            {
				// Preferences are saved before the primary session lapses, while the server still
				// accepts the current user.
				App.Instance.Preferences.Save();
                    
                Trace.WriteLine(string.Format("<UserAuthentication> - Expiring for primary datasource {0} for user {1}.", dataSource.SourceName, dataSource.ExpiringUserName));
			}
		}

	    public void AuthenticationExpired(DataSource dataSource)
	    {
            Trace.WriteLine(string.Format("<UserAuthentication> - AuthenticationExpired called for datasource: {0}.", dataSource.SourceName));

			FilterMediator.Instance.NotifyColleagues(FilterMessages.Refresh, null);

			// This lock only guards posting the handler. HandleExpiration takes the same lock
			// again on the UI thread, so expiries of several sources are handled one at a time.
			lock (_expireddialoglock)
            {
				Trace.WriteLine(string.Format("<UserAuthentication> - AuthenticationExpired for datasource: {0} Locking thread.", dataSource.SourceName));
                App.Instance.UIDispatcher.BeginInvoke((Action)(() =>
                    {
                        HandleExpiration(dataSource);
                    }));
            }
        }
        
        private void HandleExpiration(DataSource dataSource)
        {
            lock (_expireddialoglock)
            {
                try
                {
                    Trace.WriteLine("<UserAuthentication> - Session has expired for datasource: " + dataSource.SourceName);

                    dataSource.SessionExpired = true;
                    // The extra warning text is shown only for the primary archive when the
                    // captured force-restart setting is on. Otherwise it is empty.
                    _primaryWillForceExitMessage = IsPrimaryWithForceRestart(dataSource) ? Strings.UserAuthentication_SelectingNoAtExpiredMessage : string.Empty;
                    if (MessageBox.Show(App.Instance.BrowserParentWindow, string.Format(Strings.R_UserAuthentication0004, dataSource.SourceName, _primaryWillForceExitMessage), Strings.SessionExpired, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        try
                        {
							Trace.WriteLine(string.Format("<UserAuthentication> - Authenticate called in HandleExpiration for datasource:{0} ", dataSource.SourceName));

                            // The flag is cleared first so that a cancel during this attempt can
                            // be detected afterwards.
                            dataSource.UserCanceledAuthentication = false;
                            dataSource.Authenticate(dataSource.UserPreviouslyUsedAutoLogin);

                            if (dataSource.UserCanceledAuthentication)
                            {
                                PerformActionForCancelOrNo(dataSource);
                            }

							// If a different user has now logged in, close all the actively open worklists.
							if (dataSource.UserID != dataSource.ExpiringUserId)
							{
								CommandProcessor.StudyBrowser_CloseAll(false);
								FilterMediator.Instance.NotifyColleagues(FilterMessages.Refresh, null);
							}
						}
						catch (Exception ex)
						{
							// Catch anything that could get thrown at this point and tell the user in a dialog box and the logfile.
							if (!App.IsAutomated)
							{
								App.UIDispatch(new Func<DialogResult>(() => ErrorBox.Show(App.Instance.BrowserParentWindow, Strings.R_UserAuthentication0005, ex, Strings.R_MainForm0099)));
							}
						}
					}
					else
					{
						PerformActionForCancelOrNo(dataSource);
					}
				}
				catch (Exception ex)
				{
					Default.Error("Error re-authenticating datasource after expiration", ex);
				}
				finally
				{
					Trace.WriteLine("<UserAuthentication> - Reseting expired session for datasource: " + dataSource.SourceName);

					// This runs in finally, so the expired state is always cleared, even if
					// prompting or re-authentication threw.
					dataSource.SessionExpired = false;
				}
			}
        }

        private bool IsPrimaryWithForceRestart(DataSource dataSource)
        {
            // This uses the value captured at expiry time, not the live property, which could
            // reflect a new user's settings.
            return (_primaryForceRestartWhenNewUserAuthenticates && dataSource == App.Instance.DataSources.PrimaryArchive);
        }

        private bool IsPrimaryWithForceShutdown(DataSource dataSource)
        {
            return (_primaryExitPacsIfNoSelectedWhenSessionExpires && dataSource == App.Instance.DataSources.PrimaryArchive);
        }

        private void PerformActionForCancelOrNo(DataSource dataSource)
        {
            // Only the primary archive with the captured exit setting shuts the browser down. Any
            // other source is marked as failed and canceled and stays unusable until it is
            // re-authenticated.
            if (IsPrimaryWithForceShutdown(dataSource))
            {
                ForceBrowserExit(dataSource.ExpiringUserName);
            }
            else
            {
                dataSource.Status = DataSourceStatus.Error;
                dataSource.UserCanceledAuthentication = true;
            }
        }

        private void ForceRestartWithLogin(DataSource dataSource)
        {
            Trace.WriteLine("<UserAuthentication> - ForceRestartWithLogin");
			Task.Factory.StartNew(() =>
				{
					var currentProcess = Process.GetCurrentProcess();
					var exe = Application.ExecutablePath;
					var ticket = AuthenticationHelper.GetAuthenticationTicket(dataSource.AuthToken).ToString();
					var arguments = string.Format("/Ticket={0}", ticket);
					// Logging is disposed before the process is killed so that pending entries are
					// written. The new instance signs in with the ticket taken from the current
					// token.
					Default.Dispose();
					Process.Start(exe, arguments);
					currentProcess.Kill();
				});
		}

        private void ForceBrowserExit(string expiringUserName)
        {
            Trace.WriteLine("<UserAuthentication> - ForceBrowserExit");
            Default.Warning(string.Format("User {0} login session has expired and the user {1} did not authenticate,  NovaPacs has been forced to Exit.", expiringUserName, expiringUserName));
			Task.Factory.StartNew(() =>
				{
					// The exit runs on a worker task so the calling UI handler can return first.
					// Logging is disposed beforehand for the same reason as above.
					Default.Dispose();
					Environment.Exit(0);
				});
		}

		public void AsynchronousError(DataSource dataSource, string message, Exception ex)
		{
			// Report the asynchronous authentication error to the user.
			App.Instance.ShowError(dataSource, message, new Context(Strings.R_UserAuthentication0006, dataSource.SourceName), ex);
		}

		#endregion

		private void ConnectDataSources(List<DataSource> dataSources)
		{
            if (dataSources != null)
            {
                foreach (DataSource source in dataSources)
                {
                    // A source is processed if it is neither authenticated nor disabled, or if its
                    // user agreement is still pending.
                    if ((source.Status != DataSourceStatus.OK && source.Status != DataSourceStatus.Disabled) || 
						(!source.HasAcceptedLicenseAgreement))
                    {
						// We need to set our monitor even if we can't connect to allow repairs.
						source.Monitor = this;

						// Sources already in error skip the connection test so that authentication
						// can repair them. A failing test skips the source entirely.
						if (source.Status != DataSourceStatus.Error)
						{
							// If testing the source fails, skip it.
							try
							{
								source.Test(true);
							}
							catch
							{
								continue;
							}
						}
                        source.Authenticate();

                        AcceptUserAgreement(source);
                    }
                }
            }
		}

        private void AcceptUserAgreement(DataSource dataSource)
        {
			// With the bypass parameter, the agreement is marked accepted without checking whether
			// the source is authenticated.
			if (App.CommandLine.ContainsKey(IntegrationParameters.BypassUserAgreement.ToString()))
			{
				// Bypass User Agreement by command line.
				dataSource.HasAcceptedLicenseAgreement = true;
               	return;
			}
						
			if (dataSource.Authenticated && !dataSource.HasAcceptedLicenseAgreement)
			{
				try
				{
					var siteData = dataSource.GetMeltavexServiceInterface<ISiteData>();
                	var agreementForm = new AcceptRejectForm(Strings.R_UserAuthentication0002, siteData.GetSiteFile(FileType.LicenseAgreement, System.Threading.Thread.CurrentThread.CurrentUICulture)) { TopMost = true };

					var result = agreementForm.ShowDialog();

					agreementForm.Hide();

					// Any result other than Yes counts as rejection. The session is logged out and
					// the whole application exits.
					dataSource.HasAcceptedLicenseAgreement = (result == DialogResult.Yes);

					if (result != DialogResult.Yes)
					{	
						dataSource.Logout();
                        dataSource.Status = DataSourceStatus.Error;
                        Default.Warning(string.Format("User agreement rejected from {0} datasource from user {1}.", dataSource.Name, dataSource.UserName));
						Environment.Exit(0);
					}
				}
				catch (Exception ex)
				{
                    // A failure to load or show the agreement is only reported. The flag stays
                    // unaccepted, so the next connection attempt asks again.
                    Default.Notify(string.Format("User agreement error from {0} datasource from user {1}.", dataSource.Name, dataSource.UserName ), ex.Message);
				}
			}
		}

		private void ReportActivity()
		{
            foreach (DataSource source in _dataSources.Sources)
            {
                try
                {
                    // Only authenticated sources are told about activity. A failure on one source
                    // is logged and does not stop the others.
                    if (source.Status == DataSourceStatus.OK)
                    {
                        source.ReportActivity();
                    }
                }
                catch (Exception ex)
                {
                    Default.Verbose(string.Format("Unable to report activity to datasource '{0}'.", source.SourceName), ex);
                }
            }
		}

		#endregion
	}
}
