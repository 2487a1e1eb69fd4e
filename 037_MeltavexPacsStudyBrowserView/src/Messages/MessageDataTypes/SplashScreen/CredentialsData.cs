/*
 * Data types for the login flow: what to show in a credential prompt, a validation result, the
 * user's entered credentials with the dialog result, and a message that needs the user to act.
 */
using System.Windows;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.SplashScreen
{
    public class CredentialDisplayData
    {
        public string DataSourceName { get; set; }
        public bool ShowAutoLoginOption { get; set; }
    }

    public class ValidationResults
    {
        public bool Succeeded;
        public string ErrorMessage;
    }

    public class CredentialData
    {
        public string UserName { get; set; }
        public string Credential { get; set; }
        public bool AutoLogin { get; set; }
        public MessageBoxResult Result { get; set; }
    }

    public class UserRequiredResponse
    {
        public string ButtonText;
        public string Message;
    }
}
