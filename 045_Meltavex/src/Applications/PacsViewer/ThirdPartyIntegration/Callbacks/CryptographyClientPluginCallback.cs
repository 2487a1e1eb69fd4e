/*
 * Exposes the application's Encryption helpers to plugins, passing message, key and salt straight
 * through; Decrypt hands back Encryption's success flag unchanged.
 */
using System;
using Meltavex.Utilities;
using Meltavex.Pacs.Plugins.Interfaces;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration.Callbacks
{
    [Serializable]
    public class CryptographyClientPluginCallback : PluginRefObject, ICryptographyClientPluginCallback
    {
        #region Public Methods
        public string Decrypt(string encryptedMessage, byte[] key, byte[] salt, out bool success)
        {
            return Encryption.Decrypt(encryptedMessage, key, salt, out success);
        }

        public string Encrypt(string message, byte[] key, byte[] salt)
        {
            return Encryption.Encrypt(message, key, salt);
        }
        #endregion
    }
}
