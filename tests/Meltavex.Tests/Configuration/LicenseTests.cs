/*
 * Both tests set the static License.LicenseName, so they share a collection that runs them one at
 * a time. With a name that has no file, no license exists: DicomFileSystem falls back to a
 * temporary store with its cache directory as the only archive directory, and the feature is not
 * authorized. A license file that is either unsigned or signed with a new key carried inside it
 * exists, yet reading or applying it throws CryptographicException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Meltavex.Common.Configuration;
using Meltavex.Libraries;
using Meltavex.Libraries.Configuration;
using Xunit;

namespace Meltavex.Tests.Configuration
{
    [Collection("License.LicenseName")]
    public class LicenseTests
    {
        [Fact]
        public void WithoutLicenseTheImageStoreIsTemporary()
        {
            // A random name, so no license file by that name can exist.
            License.LicenseName = "NoLicense" + Guid.NewGuid().ToString("N");
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                var fileSystem = new DicomFileSystem(root);

                Assert.False(License.Exists);
                Assert.True(fileSystem.TemporaryImageStore);
                // The only archive directory is ServerCacheDirectoryName under the root.
                Assert.Equal(new[] { Path.Combine(root, DicomFileSystem.ServerCacheDirectoryName) }, fileSystem.ArchiveDirectories);
                Assert.False(new License().IsAuthorized(ServerFeatures.ViewerTemporaryServer));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UnsignedOrSelfSignedLicenseIsRefused(bool selfSigned)
        {
            // Whitespace is preserved so the text written out is the text that was signed.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml("<License><Package>Server</Package><Feature>ViewerTemporaryServer</Feature></License>");
            if (selfSigned)
            {
                using (var key = new RSACryptoServiceProvider(2048))
                {
                    var signed = new SignedXml(document) { SigningKey = key };
                    // An empty reference URI covers the whole document. The enveloped transform
                    // leaves out the Signature element itself.
                    var reference = new Reference("");
                    reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                    signed.AddReference(reference);
                    signed.KeyInfo = new KeyInfo();
                    // The public key is placed in the signature, so it verifies against itself.
                    // The license must still be refused.
                    signed.KeyInfo.AddClause(new RSAKeyValue(key));
                    signed.ComputeSignature();
                    document.DocumentElement.AppendChild(signed.GetXml());
                }
            }
            License.LicenseName = "Refused" + Guid.NewGuid().ToString("N");
            // LicenseName + ".NET.lic" in the application base directory is the file
            // License.Exists finds, as the assertion below shows.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, License.LicenseName + ".NET.lic");
            File.WriteAllText(file, document.OuterXml);
            try
            {
                Assert.True(License.Exists);
                Assert.Throws<CryptographicException>(() => License.Current);
                Assert.Throws<CryptographicException>(() => License.Apply(document.OuterXml));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
