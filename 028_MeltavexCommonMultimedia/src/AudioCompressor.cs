/*
 * Converts an audio file by running the external lame encoder as a child process, passing either
 * the caller's parameters or a default flag, then the quoted source and destination paths.
 * Compress checks its inputs, starts the process with both output streams redirected, and waits
 * for it to exit. The two handlers copy each nonempty line from those streams to Trace. If the
 * encoder exits nonzero or anything throws, the source is copied over the destination, so
 * toFilename still ends up holding the audio in its original format.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Meltavex.Common.Multimedia
{
   public class AudioCompressor
    {
      string _compressionParams;
      public string CompressionParams
      {    
         get
         { return _compressionParams; }

         set
         { _compressionParams = value; }
      }    

      /// <summary>
      /// Throws only for an empty source, a missing source or identical paths; later failures are
      /// caught and fall back to a plain copy.
      /// </summary>
      public void Compress(string fromFilename, string toFilename)
      {
         if (String.IsNullOrEmpty(fromFilename))
         {
            throw new ApplicationException(Strings.R_AudioCompressor0001);
         }

         if (!File.Exists(fromFilename))
         {
            throw new FileNotFoundException(String.Format(Strings.R_AudioCompressor0002, fromFilename));
         }

         // The comparison is on strings only, ignoring case, so "A.wav" against "a.wav" is
         // rejected, but a relative and an absolute path to the same file pass.
         if (fromFilename.Equals(toFilename, StringComparison.InvariantCultureIgnoreCase))
         {
            throw new ApplicationException(Strings.R_AudioCompressor0003);
         }

         Trace.WriteLine(String.Format("Beginning compression of file {0}, toFile is {1}.", fromFilename, toFilename));
         try
         {
            var startInfo = new ProcessStartInfo
            {
               // Without an extension Windows appends .exe (lame.exe) and Linux finds lame on the PATH.
               FileName = @"lame",
               UseShellExecute = false,
               CreateNoWindow = true,
               RedirectStandardOutput = true,
               RedirectStandardError = true
            };

            string compressionParams = CompressionParams;
            if (String.IsNullOrEmpty(compressionParams))
            {
               compressionParams = "-h"; // Sets high quality. h for high.
            }
            // WorkingDirectory is never set, so Path.Combine returns each path unchanged; with no
            // params, "x.org" and "x" give: -h "x.org" "x".
            startInfo.Arguments = String.Format("{0} \"{1}\" \"{2}\"",
                  compressionParams,
                  Path.Combine(startInfo.WorkingDirectory, fromFilename),
                  Path.Combine(startInfo.WorkingDirectory, toFilename));

            var process = new Process();
            process.OutputDataReceived += process_OutputDataReceived;
            process.ErrorDataReceived += process_ErrorDataReceived;
            process.StartInfo = startInfo;
            Trace.WriteLine("Spawning mp3 encoder process.");
            process.Start();
            // Asynchronous reading can only begin after Start, and draining both streams keeps the
            // encoder from stalling on a full pipe.
            process.BeginErrorReadLine();
            process.BeginOutputReadLine();
            // Wait for a max of 1 second each loop.
             while (!process.WaitForExit(1000)) {}
            Trace.WriteLine(String.Format("Mp3 encoder exited with {0} code {1}.", (process.ExitCode != 0 ? "error" : ""), process.ExitCode));

            if (process.ExitCode != 0)
            {
               Trace.WriteLine(String.Format("MP3 encoder failed to process file {0}, keeping original file format. Exit Code {1}", fromFilename, process.ExitCode));
               // Setting Normal clears a read-only attribute, which would otherwise make the
               // overwriting copy fail.
               if (File.Exists(toFilename))
               {
                  File.SetAttributes(toFilename, FileAttributes.Normal);
               }
               File.Copy(fromFilename, toFilename, true);
            }
            else
            {
               Trace.WriteLine(String.Format("Successfully encoded file {0} to file {1}.", fromFilename, toFilename));
            }
            
         } catch (Exception ex)
         {
            Trace.WriteLine(String.Format("MP3 encoder failed to process file {0}. Exception {1}", fromFilename, ex.ToString()));
            if (File.Exists(toFilename))
            {
               File.SetAttributes(toFilename, FileAttributes.Normal);
            }
            // If this copy throws, the exception reaches the caller.
            File.Copy(fromFilename, toFilename, true);
         }
      }

      void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
      {
         // Null Data marks the end of the stream.
         if (String.IsNullOrEmpty(e.Data)) return;
         Trace.WriteLine(e.Data);
      }

      void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
      {
         if (String.IsNullOrEmpty(e.Data)) return;
         Trace.WriteLine(e.Data);
      }
   }
}
