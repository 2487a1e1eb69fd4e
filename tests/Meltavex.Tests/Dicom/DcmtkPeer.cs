using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Meltavex.Tests.Dicom
{
    /// <summary>
    /// A dcmtk program (storescp, dcmqrscp, wlmscpfs, dcmprscp...) run in a scratch folder on a free
    /// port of 127.0.0.1; Dispose stops it and removes the folder. In the arguments, {port} and {dir}
    /// stand for Port and Dir.
    /// </summary>
    public sealed class DcmtkPeer : IDisposable
    {
        public readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dcmtk-" + Guid.NewGuid().ToString("N"))).FullName;
        public readonly int Port = FreePort();
        private readonly StringBuilder output = new StringBuilder();
        private Process process;

        public string Output { get { lock (output) return output.ToString(); } }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Starts the program and waits until it listens on Port.</summary>
        public DcmtkPeer Start(string program, string args)
        {
            process = Process.Start(Info(program, args));
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            if (!AwaitListener(Port, () => process.HasExited))
                throw new InvalidOperationException(program + " does not listen on " + Port + ": " + Output);
            return this;
        }

        /// <summary>Waits up to ten seconds (or until gaveUp) for a socket listening on port.</summary>
        public static bool AwaitListener(int port, Func<bool> gaveUp)
        {
            string listening = ":" + port.ToString("X4") + " ";
            for (int i = 0; i < 100 && !gaveUp(); i++)
            {
                if (File.ReadAllLines("/proc/net/tcp").Concat(File.ReadAllLines("/proc/net/tcp6"))
                        .Any(l => l.Contains(listening) && l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[3] == "0A"))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>Runs a dcmtk tool to its end in Dir and returns its output; throws when it fails.</summary>
        public string Run(string program, string args)
        {
            using (var tool = Process.Start(Info(program, args)))
            {
                string text = tool.StandardOutput.ReadToEnd() + tool.StandardError.ReadToEnd();
                tool.WaitForExit();
                if (tool.ExitCode != 0)
                    throw new InvalidOperationException(program + " " + args + ": " + text);
                return text;
            }
        }

        /// <summary>Writes a DICOM file from dcmdump-style lines with dump2dcm and returns its path.</summary>
        public string Dump2Dcm(string name, params string[] lines)
        {
            string dump = Path.Combine(Dir, name + ".txt"), file = Path.Combine(Dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(dump, lines);
            Run("dump2dcm", "\"" + dump + "\" \"" + file + "\"");
            return file;
        }

        /// <summary>The data set of a file as dcmdump prints it, without the file meta information.</summary>
        public string DataSet(string file)
        {
            string text = Run("dcmdump", "-q \"" + file + "\"");
            return string.Join("\n", text.Substring(text.IndexOf("# Dicom-Data-Set")).Split('\n').Skip(2));
        }

        /// <summary>
        /// Starts dcmqrscp with AE title aeTitle, holding the given files, and knowing moveAE at
        /// 127.0.0.1:movePort as a move destination.
        /// </summary>
        public static DcmtkPeer QueryRetrieve(string aeTitle, string moveAE, int movePort, params string[] files)
        {
            var peer = new DcmtkPeer();
            string db = Directory.CreateDirectory(Path.Combine(peer.Dir, "db")).FullName;
            File.WriteAllText(Path.Combine(peer.Dir, "dcmqrscp.cfg"), string.Format(
                "NetworkTCPPort = {0}\nMaxPDUSize = 16384\nMaxAssociations = 16\n" +
                "HostTable BEGIN\n{1} = ({1}, 127.0.0.1, {2})\nHostTable END\nVendorTable BEGIN\nVendorTable END\n" +
                "AETable BEGIN\n{3} {4} RW (100, 64mb) ANY\nAETable END\n", peer.Port, moveAE, movePort, aeTitle, db));
            if (files.Length > 0)
                peer.Run("dcmqridx", "\"" + db + "\" " + string.Join(" ", files.Select(f => "\"" + f + "\"")));
            // Forks for each association: 3.6.7 crashes after the first one in single-process mode.
            return peer.Start("dcmqrscp", "-v -c dcmqrscp.cfg");
        }

        /// <summary>
        /// Starts dcmprscp as the printer aeTitle (one 8x10 paper film per page), storing what it
        /// prints in Dir/db.
        /// </summary>
        public DcmtkPeer StartPrintScp(string aeTitle)
        {
            File.WriteAllText(Path.Combine(Dir, "print.cfg"), string.Format(
                "[[GENERAL]]\n[DATABASE]\nDirectory = db\n[PRINT]\nDirectory = spool\n[[COMMUNICATION]]\n[PRN]\n" +
                "Aetitle = {1}\nHostname = localhost\nPort = {0}\nType = LOCALPRINTER\nDisplayFormat = 1,1\n" +
                "FilmSizeID = 8INX10IN\nMediumType = PAPER\nFilmDestination = MAGAZINE\nBorderDensity = BLACK\nMagnificationType = REPLICATE\nMaxPDU = 16384\n", Port, aeTitle));
            Directory.CreateDirectory(Path.Combine(Dir, "db"));
            return Start("dcmprscp", "-c print.cfg -p PRN");
        }

        private ProcessStartInfo Info(string program, string args)
        {
            return new ProcessStartInfo(program, args.Replace("{port}", Port.ToString()).Replace("{dir}", Dir))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Dir
            };
        }

        public void Dispose()
        {
            if (process != null && !process.HasExited)
            {
                process.Kill();
                process.WaitForExit(10000);
            }
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
