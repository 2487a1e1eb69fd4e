/*
 * Writes each setting's log text into hourly files in a staging directory and later moves the
 * finished files to that setting's output directory. One shared instance holds the staging path,
 * and setting that path creates the folder if it is missing. OutputMessagesBySetting adds text to
 * the file named for the current hour. CopyFilesForSettingToOutputDirectory moves every other file
 * belonging to the setting, or all of them when shutting down, and renames a file when the
 * destination name is taken.
 */
using System;
using System.Diagnostics;
using System.IO;
using Meltavex.Pacs.ViewerStatistics.Logging;

namespace Meltavex.Pacs.ViewerStatistics.Logging
{
    public class FileHelper
    {
        private string stagingDirectory;

        private static readonly FileHelper mInstance = new FileHelper();
        public static FileHelper Instance
        {
            get { return mInstance; }
        }

        public string StagingDirectory
        {
            get
            {
                return stagingDirectory;
            }
            set
            {
                stagingDirectory = value;
                // Setting the path always tries to create the folder, so callers need no separate
                // setup step.
                CreateStagingDirectoryIfNeeded();
            }
        }

        private void CreateStagingDirectoryIfNeeded()
        {
            if (!Directory.Exists(stagingDirectory))
            {
                try
                {
                    Directory.CreateDirectory(stagingDirectory);
                }
                catch (Exception e)
                {
                    // A creation failure is only written to trace output, so the setter still
                    // returns normally.
                    Trace.WriteLine(string.Format("ViewerStatistics:  Unable to created staging directory {0} - {1}", stagingDirectory, e.Message));
                }
            }
        }

        public string GetCurrentStagingFileName(LoggerSetting setting)
        {
            return GetStagingFileName(setting, DateTime.Now);
        }


        private string GetStagingFileName(LoggerSetting messages, DateTime date)
        {
            // The "H" format is the 24-hour clock without a leading zero, so a new file starts
            // each hour. Machine name and ID are joined with no separator: MachineName "WS1", ID 0
            // and Name "NCCLog" give "WS10-NCCLog-" followed by year-month-day-hour and ".txt".
            var fileName = string.Format("{0}{1}-{2}-{3}.txt", Environment.MachineName, messages.ID, messages.Name,  date.ToString("yyyy-MM-dd-H"));
            // Path.Combine throws ArgumentNullException if StagingDirectory was never assigned.
            return Path.Combine(StagingDirectory, fileName);
        }

        public void OutputMessagesBySetting(LoggerSetting setting, string messages)
        {
            if (setting != null)
            {
                if (setting.Enabled)
                {
                    var destinationFileName = GetCurrentStagingFileName(setting);
                    // The first flush in an hour creates that hour's file, and later flushes in
                    // the same hour append to it.
                    if (!File.Exists(destinationFileName))
                    {
                        File.WriteAllText(destinationFileName, messages);
                    }
                    else
                    {
                        File.AppendAllText(destinationFileName, messages);
                    }
                }
            }
        }

        public void CopyFilesForSettingToOutputDirectory(LoggerSetting setting, bool shuttingDown)
        {
            if (setting == null)
            {
                return;
            }
            var enabled = setting.Enabled;
            if (!enabled)
            {
                return;
            }

            if (string.IsNullOrEmpty(stagingDirectory))
            {
                return;
            }
            

            // The wildcard matches every hourly file of this setting, including the one still
            // being written this hour.
            var filesInStagingFolder =
                Directory.GetFiles(stagingDirectory, string.Format("{0}{1}-{2}*.txt",
                                                                   Environment.MachineName,
                                                                    setting.ID, setting.Name));
            // This is the current hour's file name. It is left in staging while the program runs,
            // so a file still receiving appends is not moved.
            var dateInFileName = Path.GetFileName(GetCurrentStagingFileName(setting));
            foreach (var filename in filesInStagingFolder)
            {
                var destinationFilename = Path.GetFileName(filename);

                // A file moves if its name differs, ignoring case, from the current hour's file.
                // When shuttingDown is true, every matching file moves.
                if ((destinationFilename != null && !destinationFilename.Equals(dateInFileName, StringComparison.InvariantCultureIgnoreCase))
                        | shuttingDown)
                {
                    var destination = Path.Combine(setting.OutputDirectory, destinationFilename);
                    // Handle conflicts
                    int copyCount = 2;
                    // Each retry builds on the previous candidate name. If "A.txt" exists the next
                    // try is "A(2).txt", and if that also exists the next is "A(2)(3).txt".
                    while (File.Exists(destination))
                    {
                        destination = Path.Combine(Path.GetDirectoryName(destination), string.Format("{0}({1}){2}", Path.GetFileNameWithoutExtension(destination), copyCount++, Path.GetExtension(destination)));
                    }
                    // The copy is followed by a delete of the staging file, which together act as
                    // a move. If the copy throws, the staging file stays in place.
                    File.Copy(filename, destination, true);
                    File.Delete(filename);
                }
                
            }
        }

    }
}
