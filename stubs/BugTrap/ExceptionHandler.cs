// Stand-in for the BugTrap .NET wrapper (BugTrapN): the crash handler. InstallHandler hooks the
// AppDomain's unhandled exceptions; HandleException raises BeforeUnhandledException, writes a text
// report (application, exception, and every attached log file and registry export) into
// ReportFilePath, then raises AfterUnhandledException. No dialog, mail or upload.
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace IntelleSoft.BugTrap
{
    public class ExceptionHandler
    {
        public ExceptionHandler()
        {
            AppName = AppDomain.CurrentDomain.FriendlyName;
            ReportFilePath = Path.Combine(Path.GetTempPath(), "BugTrap");
        }

        public event UnhandledExceptionEventHandler BeforeUnhandledException;

        public event UnhandledExceptionEventHandler AfterUnhandledException;

        public string AppName { get; set; }

        public string AppVersion { get; set; }

        public string ReportFilePath { get; set; }

        public void InstallHandler()
        {
            AppDomain.CurrentDomain.UnhandledException -= OnDomainUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnDomainUnhandledException;
        }

        public void UninstallHandler()
        {
            AppDomain.CurrentDomain.UnhandledException -= OnDomainUnhandledException;
        }

        public void HandleException(Exception exception)
        {
            HandleException(exception, ExceptionType.DomainException, false);
        }

        public void SaveSnapshot(Exception exception, string fileName)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!Directory.Exists(folder)) { Directory.CreateDirectory(folder); }

            var report = new StringBuilder();
            report.AppendFormat("Application: {0} {1}", AppName, AppVersion).AppendLine();
            report.AppendFormat("Time: {0:yyyy-MM-dd HH:mm:ss}", DateTime.Now).AppendLine();
            report.AppendLine("Exception:");
            report.AppendLine(exception != null ? exception.ToString() : "(none)");
            foreach (BaseLogFileEntry entry in new LogFiles().Entries)
            {
                report.AppendLine();
                report.AppendFormat("----- {0} -----", entry.LogFileName).AppendLine();
                // A registry export's file is only read as it stands, and nothing here writes it,
                // whereas BugTrap exports the key itself when it builds the report.
                if (File.Exists(entry.LogFileName))
                {
                    using (var reader = new StreamReader(new FileStream(entry.LogFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        report.AppendLine(reader.ReadToEnd());
                    }
                }
            }
            // The snapshot is one plain text file, where BugTrap saves a ZIP archive of its report
            // files.
            File.WriteAllText(fileName, report.ToString());
        }

        /// <summary>
        /// Writes the key and its sub-keys in the registry editor's .reg text format. A key that
        /// does not exist gives a file with the header only.
        /// </summary>
        public void ExportRegKey(string fileName, string key)
        {
            var text = new StringBuilder();
            text.AppendLine("Windows Registry Editor Version 5.00");
            using (RegistryKey regKey = OpenKey(key))
            {
                if (regKey != null) { AppendKey(text, regKey); }
            }
            File.WriteAllText(fileName, text.ToString(), Encoding.Unicode);
        }

        private void OnDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            HandleException(e.ExceptionObject as Exception, ExceptionType.DomainException, e.IsTerminating);
        }

        private void HandleException(Exception exception, ExceptionType exceptionType, bool isTerminating)
        {
            var args = new UnhandledExceptionDelegateArgs(exception, exceptionType, isTerminating);
            if (BeforeUnhandledException != null) { BeforeUnhandledException(this, args); }

            SaveSnapshot(exception, Path.Combine(ReportFilePath, String.Format("{0}_{1:yyyyMMdd_HHmmss}.txt", AppName, DateTime.Now)));

            if (AfterUnhandledException != null) { AfterUnhandledException(this, args); }
        }

        private static RegistryKey OpenKey(string key)
        {
            int slash = key.IndexOf('\\');
            string rootName = slash < 0 ? key : key.Substring(0, slash);
            string path = slash < 0 ? String.Empty : key.Substring(slash + 1);
            RegistryKey root;
            switch (rootName.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE": case "HKLM": root = Registry.LocalMachine; break;
                case "HKEY_CURRENT_USER": case "HKCU": root = Registry.CurrentUser; break;
                case "HKEY_CLASSES_ROOT": case "HKCR": root = Registry.ClassesRoot; break;
                case "HKEY_USERS": case "HKU": root = Registry.Users; break;
                default: return null;
            }
            return path.Length == 0 ? root : root.OpenSubKey(path);
        }

        private static void AppendKey(StringBuilder text, RegistryKey key)
        {
            text.AppendLine().AppendFormat("[{0}]", key.Name).AppendLine();
            foreach (string name in key.GetValueNames())
            {
                object value = key.GetValue(name);
                string label = name.Length == 0 ? "@" : Quote(name);
                if (value is int)
                {
                    text.AppendFormat("{0}=dword:{1:x8}", label, (int)value).AppendLine();
                }
                else
                {
                    text.AppendFormat("{0}={1}", label, Quote(Convert.ToString(value))).AppendLine();
                }
            }
            foreach (string subKeyName in key.GetSubKeyNames())
            {
                using (RegistryKey subKey = key.OpenSubKey(subKeyName))
                {
                    if (subKey != null) { AppendKey(text, subKey); }
                }
            }
        }

        private static string Quote(string value)
        {
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
