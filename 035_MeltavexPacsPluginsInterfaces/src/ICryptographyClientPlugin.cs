using Meltavex.Pacs.Plugins.Interfaces;

namespace Meltavex.Pacs.Plugins.Interfaces
{
    /// <summary>
    /// Separate from IMeltavexPlugin; only carries the callback that does the encryption work.
    /// </summary>
    public interface ICryptographyClientPlugin
    {
        ICryptographyClientPluginCallback CryptographyCallback { get; set; }
    }
    public interface ICryptographyClientPluginCallback
    {
        string Encrypt(string message, byte[] key, byte[] salt);
        /// <summary>
        /// success reports whether decryption worked, so a failed decrypt does not have to throw.
        /// </summary>
        string Decrypt(string encryptedMessage, byte[] key, byte[] salt, out bool success);
    }
}
