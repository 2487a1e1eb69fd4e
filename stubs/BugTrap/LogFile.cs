// Stand-in for the BugTrap .NET wrapper (BugTrapN): a log file written as plain text lines, one
// entry a line with its time and level. Entries above LogLevel are dropped; LogEchoMode copies each
// entry to stdout, stderr or the debugger.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace IntelleSoft.BugTrap
{
    public class LogFile : IDisposable
    {
        private StreamWriter _writer;

        public LogFile()
        {
            LogLevel = LogLevelType.All;
        }

        public LogFile(string fileName, LogFormatType logFormat)
            : this()
        {
            Open(fileName, logFormat);
        }

        public string FileName { get; private set; }

        public LogFormatType LogFormat { get; private set; }

        public LogLevelType LogLevel { get; set; }

        public LogEchoType LogEchoMode { get; set; }

        public void Open(string fileName, LogFormatType logFormat)
        {
            Close();
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!Directory.Exists(folder)) { Directory.CreateDirectory(folder); }
            FileName = fileName;
            LogFormat = logFormat;
            _writer = new StreamWriter(new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.UTF8);
            // A stream log reaches the file at every entry; the others on Flush or Close.
            _writer.AutoFlush = logFormat == LogFormatType.Stream;
        }

        public void Append(string entry)
        {
            Append(LogLevelType.Info, entry);
        }

        public void Append(string format, object[] args)
        {
            Append(LogLevelType.Info, String.Format(format, args));
        }

        public void Append(LogLevelType logLevel, string format, object[] args)
        {
            Append(logLevel, String.Format(format, args));
        }

        public void Append(LogLevelType logLevel, string entry)
        {
            if (_writer == null || logLevel == LogLevelType.None || logLevel > LogLevel)
            {
                return;
            }

            // Apart from Stream's flushing, the format changes nothing, so an Xml log gets these
            // same text lines, whereas BugTrap writes Xml logs as XML.
            string line = String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, logLevel, entry);
            _writer.WriteLine(line);
            if ((LogEchoMode & LogEchoType.StdOut) != 0) { Console.Out.WriteLine(line); }
            if ((LogEchoMode & LogEchoType.StdErr) != 0) { Console.Error.WriteLine(line); }
            if ((LogEchoMode & LogEchoType.DbgOut) != 0) { Debugger.Log(0, null, line + Environment.NewLine); }
        }

        public void Clear()
        {
            if (_writer != null)
            {
                _writer.Flush();
                _writer.BaseStream.SetLength(0);
            }
        }

        public void Flush()
        {
            if (_writer != null) { _writer.Flush(); }
        }

        public void Close()
        {
            if (_writer != null)
            {
                _writer.Dispose();
                _writer = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        public override string ToString()
        {
            return FileName;
        }
    }
}
