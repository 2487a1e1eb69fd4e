using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// Base of the settings stores. Each store has four scopes in the registry:
    /// Machine (HKLM\Software\Meltavex\{product}\{application}), User (the same path under HKCU),
    /// Site (HKLM\Software\Meltavex\{product}\Site, shared by all applications of the product) and
    /// Ubiquitous (HKLM\Software\Meltavex, shared by all products).
    /// </summary>
    public abstract class Settings
    {
        protected const string RootKey = @"Software\Meltavex";
        private const string CompanyFolder = "Meltavex";

        private static readonly HashSet<Type> _installed = new HashSet<Type>();

        protected Settings(string productName, string applicationName)
        {
            string productPath = RootKey + @"\" + productName;
            string path = string.IsNullOrEmpty(applicationName) ? productPath : productPath + @"\" + applicationName;
            Machine = new SettingsScope(Registry.LocalMachine, path);
            User = new SettingsScope(Registry.CurrentUser, path);
            Site = new SettingsScope(Registry.LocalMachine, productPath + @"\Site");
            Ubiquitous = new SettingsScope(Registry.LocalMachine, RootKey);
        }

        public SettingsScope Machine { get; private set; }

        public SettingsScope User { get; private set; }

        public SettingsScope Site { get; private set; }

        public SettingsScope Ubiquitous { get; private set; }

        /// <summary>
        /// Folder shared by all users of this machine.
        /// </summary>
        public static string AllUsersFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyFolder); }
        }

        /// <summary>
        /// Folder of the current user on this machine.
        /// </summary>
        public static string LocalUserFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CompanyFolder); }
        }

        /// <summary>
        /// Folder of the current user that roams with the user's profile.
        /// </summary>
        public static string RoamingUserFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CompanyFolder); }
        }

        /// <summary>
        /// Registers a class that reads settings. Registering a class again does nothing.
        /// </summary>
        public static void Install(Type settingsClass)
        {
            if (settingsClass == null)
                throw new ArgumentNullException("settingsClass");

            lock (_installed)
            {
                _installed.Add(settingsClass);
            }
        }

        /// <summary>
        /// Marks a class whose static properties are settings.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        public sealed class SettingsClassAttribute : Attribute
        {
        }
    }
}
