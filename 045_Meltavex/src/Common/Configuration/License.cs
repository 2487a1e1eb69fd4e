using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// The product licence: a signed XML file "{LicenseName}.NET.lic" beside the program, holding
    /// the package, edition, display name and the authorized features. A licence counts only when
    /// its signature verifies against the issuer's public key, which the product carries as the
    /// embedded resource "LicenseIssuer.xml"; without that key or without a valid file no licence
    /// loads, and nothing is authorized.
    /// </summary>
    [Serializable]
    public class License
    {
        private const string FileExtension = ".NET.lic";
        private const string IssuerKeyResource = "LicenseIssuer.xml";

        private static string _licenseName;
        private static License _current;

        private readonly List<string> _features = new List<string>();

        /// <summary>
        /// An empty licence: no package, nothing authorized.
        /// </summary>
        public License()
        {
        }

        public string Package { get; private set; }

        public string Edition { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// Name of the licence file, without extension; by default the running program's name.
        /// </summary>
        public static string LicenseName
        {
            get { return _licenseName ?? ApplicationSettings.ApplicationName; }
            set
            {
                _licenseName = value;
                _current = null;
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LicenseName + FileExtension); }
        }

        public static bool Exists
        {
            get { return File.Exists(FilePath); }
        }

        /// <summary>
        /// The verified licence of this program. Throws when there is none or it does not verify.
        /// </summary>
        public static License Current
        {
            get
            {
                if (_current == null)
                {
                    if (!Exists)
                        throw new FileNotFoundException("No license file.", FilePath);
                    _current = Load(File.ReadAllText(FilePath));
                }
                return _current;
            }
        }

        /// <summary>
        /// Installs a licence given as text (the XML itself, or that XML base64-encoded) as this
        /// program's licence file. Throws, and changes nothing, when it does not verify.
        /// </summary>
        public static void Apply(string licenseText)
        {
            if (String.IsNullOrEmpty(licenseText))
                throw new ArgumentNullException("licenseText");

            string xml = licenseText.TrimStart().StartsWith("<")
                ? licenseText
                : Encoding.UTF8.GetString(Convert.FromBase64String(licenseText));
            Load(xml);
            File.WriteAllText(FilePath, xml);
            _current = null;
        }

        public bool IsAuthorized<T>(T feature)
        {
            return _features.Exists(f => String.Equals(f, feature.ToString(), StringComparison.OrdinalIgnoreCase));
        }

        private static License Load(string xml)
        {
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            using (var reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                document.Load(reader);
            }

            var signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
                throw new CryptographicException("The license is not signed.");
            var signed = new SignedXml(document);
            signed.LoadXml((XmlElement)signatures[0]);
            using (RSA issuer = IssuerKey())
            {
                if (!signed.CheckSignature(issuer))
                    throw new CryptographicException("The license signature is not valid.");
            }

            XmlElement root = document.DocumentElement;
            var license = new License
            {
                Package = Text(root, "Package"),
                Edition = Text(root, "Edition"),
                DisplayName = Text(root, "DisplayName")
            };
            foreach (XmlNode feature in root.SelectNodes("Feature"))
            {
                license._features.Add(feature.InnerText.Trim());
            }
            return license;
        }

        private static RSA IssuerKey()
        {
            Assembly assembly = typeof(License).Assembly;
            string name = Array.Find(assembly.GetManifestResourceNames(), n => n.EndsWith(IssuerKeyResource, StringComparison.Ordinal));
            if (name == null)
                throw new CryptographicException("The license issuer key is not part of this build.");
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                var rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(reader.ReadToEnd());
                return rsa;
            }
        }

        private static string Text(XmlElement root, string name)
        {
            XmlNode node = root.SelectSingleNode(name);
            return (node != null) ? node.InnerText.Trim() : null;
        }
    }
}
