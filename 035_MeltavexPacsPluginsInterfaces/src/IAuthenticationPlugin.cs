using System.Collections;

namespace Meltavex.Pacs.Plugins.Interfaces
{
    /// <summary>
    /// Holds the signed-in user's identity; the plugin fills these after a successful Login.
    /// </summary>
    public interface IAuthenticationPluginCallback
    {
        string UserName { get; set; }
        string UserId { get; set; }
        string SiteName { get; set; }
    }

    public interface IAuthenticationPlugin : IMeltavexPlugin
    {
        IAuthenticationPluginCallback AuthenticationPluginCallback { get; set; }

        /// <summary>
        ///     Authenticate the user
        /// </summary>
        /// <param name="loginParams">key-value pair of parameters</param>
        /// <returns>true if the user is authenticated, false otherwise</returns>
        bool Login(IDictionary loginParams);

        /// <summary>
        ///     Logout the user
        /// </summary>
        /// <returns>true if the user logged out, false otherwise</returns>
        bool Logout();
    }
}
