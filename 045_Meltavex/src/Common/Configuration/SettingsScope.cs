/*
 * Reads and writes the named values of one registry key, opening the key afresh for each call and
 * closing it again. Every getter goes through Read, which turns any stored value into
 * invariant-culture text that the getter then parses. Every setter stores text through SetString,
 * which creates the key if it is missing. Deleting and reading leave a missing key alone.
 */
using System;
using System.Globalization;
using System.Security;
using Microsoft.Win32;

namespace Meltavex.Common.Configuration
{
    /// <summary>
    /// One scope of settings (Machine, User, Site or Ubiquitous): named values kept under one
    /// registry key. Values are stored as invariant-culture text; a value that is missing or that
    /// does not parse gives the caller's default.
    /// </summary>
    public class SettingsScope
    {
        private readonly RegistryKey _hive;
        private readonly string _path;

        public SettingsScope(RegistryKey hive, string path)
        {
            _hive = hive;
            _path = path;
        }

        /// <summary>
        /// True when this scope cannot be written, e.g. machine settings for a user without
        /// administrative rights.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                try
                {
                    // CreateSubKey opens or creates the key with write access, so a null result
                    // and an access exception both count as read-only; when writing is allowed,
                    // this test itself creates the key.
                    using (RegistryKey key = _hive.CreateSubKey(_path))
                    {
                        return key == null;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    return true;
                }
                catch (SecurityException)
                {
                    return true;
                }
            }
        }

        public bool Exists(string name)
        {
            return Read(name) != null;
        }

        public string GetString(string name, string defaultValue)
        {
            return Read(name) ?? defaultValue;
        }

        public int GetInt(string name, int defaultValue)
        {
            int result;
            // A stored "42" gives 42, while "4.2", an empty string or a missing value gives
            // defaultValue, because TryParse fails on null and on text that is not an integer.
            return int.TryParse(Read(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public double GetDouble(string name, double defaultValue)
        {
            double result;
            return double.TryParse(Read(name), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public bool GetBool(string name, bool defaultValue)
        {
            bool result;
            // bool.TryParse ignores case, so the "True" and "False" that SetBool writes read back,
            // and so does "true"; any other text gives the default.
            return bool.TryParse(Read(name), out result) ? result : defaultValue;
        }

        public void SetString(string name, string value)
        {
            using (RegistryKey key = _hive.CreateSubKey(_path))
            {
                // A null value is stored as an empty string, which Exists then reports as present
                // and GetInt or GetBool turn into their default.
                key.SetValue(name, value ?? string.Empty, RegistryValueKind.String);
            }
        }

        public void SetInt(string name, int value)
        {
            SetString(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetBool(string name, bool value)
        {
            SetString(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void DeleteSetting(string name)
        {
            using (RegistryKey key = _hive.OpenSubKey(_path, true))
            {
                if (key != null)
                {
                    // Passing false makes deleting a value that is not there a no-op instead of an
                    // error.
                    key.DeleteValue(name, false);
                }
            }
        }

        private string Read(string name)
        {
            using (RegistryKey key = _hive.OpenSubKey(_path, false))
            {
                // Convert.ToString turns a non-string value, such as a DWORD written by other
                // code, into its invariant-culture text, so the parsing getters can still read it.
                object value = (key != null) ? key.GetValue(name) : null;
                return (value != null) ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
            }
        }
    }
}
