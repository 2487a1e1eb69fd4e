/*
 * Runs a throwaway foreground cupsd whose configuration, spool and logs all live under one
 * temporary folder, and redirects CUPS_SERVER and PRINTER to it for the whole process. The
 * constructor picks a port, writes the three configuration files, starts cupsd and waits for its
 * listener. Spooled lists the queued data files. Dispose restores both variables and stops the
 * daemon.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Meltavex.Tests.Dicom;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// A private CUPS server (Debian's cups-daemon) on a free port of 127.0.0.1 with one stopped, accepting
    /// queue, so what a program prints stays in its spool folder; CUPS_SERVER and PRINTER point Mono's printing at it.
    /// </summary>
    internal sealed class PrivateCups : IDisposable
    {
        /// <summary>
        /// Each instance gets its own GUID-named folder, which serves as ServerRoot.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cups-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Earlier values, possibly null, are kept for Dispose; setting null removes the variable
        /// again.
        /// </summary>
        private readonly string server = Environment.GetEnvironmentVariable("CUPS_SERVER");
        private readonly string printer = Environment.GetEnvironmentVariable("PRINTER");
        private readonly Process cupsd;

        public PrivateCups()
        {
            int port = DcmtkPeer.FreePort();
            foreach (string sub in new[] { "spool", "cache", "state", "tmp", "log" })
                Directory.CreateDirectory(Path.Combine(dir, sub));
            // Listens on loopback only and allows every request at the root location.
            File.WriteAllText(Path.Combine(dir, "cupsd.conf"), "Listen 127.0.0.1:" + port + "\nLogLevel warn\n<Location />\n  Order allow,deny\n  Allow all\n</Location>\n");
            File.WriteAllText(Path.Combine(dir, "cups-files.conf"), string.Format("ServerRoot {0}\nRequestRoot {0}/spool\nCacheDir {0}/cache\nStateDir {0}/state\n" +
                "TempDir {0}/tmp\nAccessLog {0}/log/access_log\nErrorLog {0}/log/error_log\nPageLog {0}/log/page_log\nFileDevice Yes\n", dir));
            // Stopped but accepting, so jobs are queued and kept in the spool rather than sent to
            // /dev/null.
            File.WriteAllText(Path.Combine(dir, "printers.conf"), "<Printer PV>\nState Stopped\nAccepting Yes\nDeviceURI file:///dev/null\n</Printer>\n");
            // -f keeps cupsd in the foreground, so this Process is the daemon itself and Kill
            // stops it.
            cupsd = Process.Start(new ProcessStartInfo("cupsd", "-f -c \"" + dir + "/cupsd.conf\" -s \"" + dir + "/cups-files.conf\"") { UseShellExecute = false });
            DcmtkPeer.AwaitListener(port, () => cupsd.HasExited);
            Environment.SetEnvironmentVariable("CUPS_SERVER", "127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("PRINTER", "PV");
        }

        /// <summary>
        /// The documents the queue holds.
        /// </summary>
        public string[] Spooled()
        {
            // Only files whose names start with d are listed, sorted by name.
            return Directory.GetFiles(Path.Combine(dir, "spool"), "d*").OrderBy(f => f).ToArray();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("CUPS_SERVER", server);
            Environment.SetEnvironmentVariable("PRINTER", printer);
            // Kills the daemon only if it is still running; WaitForExit then waits for its exit
            // either way before the handle is released.
            if (!cupsd.HasExited)
                cupsd.Kill();
            cupsd.WaitForExit();
            cupsd.Dispose();
        }
    }
}
