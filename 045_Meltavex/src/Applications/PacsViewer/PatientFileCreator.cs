/*
 * Writes the staged patient CD content to a folder by plain file copying instead of building a
 * disc image. BurnCD first checks that the destination drive has more free space than the staging
 * tree, which also records totalBytes. It then copies the tree recursively, reporting percent
 * progress from the running bytesWritten total. The other creator hooks do nothing here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Meltavex.Instrumentation;

namespace Meltavex.Applications.PacsViewer
{
    class PatientFileCreator : PatientCDCreator
    {
        private String tempImageDir;
        private long totalBytes         = 0;
        /// <summary>
        /// Running total over all recursive calls; divided by totalBytes, it gives the progress
        /// percentage.
        /// </summary>
        private long bytesWritten       = 0;
        
        public PatientFileCreator()
        {
        }

        public override void Initialize()
        {
        }

        protected override void CheckForDisc()
        {
        }
            
        protected override void AddFile(string fileOnHD, string fileOnCD, bool isImageFile)
        {
        }

        protected override void CheckDependencies()
        {
        }
        
        protected override void EndCDCreation()
        {
        }

        protected override void CreateTempDirectory()
        {
            tempImageDir = Path.Combine(_stagingDir, "ImageTemp");
            if (Directory.Exists(tempImageDir))
            {
                foreach (string file in Directory.GetFiles(tempImageDir, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
                Directory.Delete(tempImageDir, true);
            }

            Directory.CreateDirectory(tempImageDir);
        }

        /// <summary>
        /// Does nothing when either directory is missing, and throws when free space is not
        /// strictly greater than the staging size.
        /// </summary>
        protected override void BurnCD()
        {
            if (Directory.Exists(_stagingDir) && Directory.Exists(PatientCDCreator.FilePath))
            {
                if (CheckIfSufficientSpace(_stagingDir, PatientCDCreator.FilePath))
                {
                    WalkAndCopyDirectoryTree(new DirectoryInfo(_stagingDir), PatientCDCreator.FilePath);
                }
                else
                {
                
                    throw new Exception(Strings.R_PatientCDCreator0036);
                }
            }
        }

        /// <summary>
        /// Copies the files of directory into destination, then creates each subdirectory there and
        /// recurses into it; CopyTo without overwrite throws if a file with that name already
        /// exists.
        /// </summary>
        public void WalkAndCopyDirectoryTree(DirectoryInfo directory, string destination)
        {
            foreach (FileInfo file in directory.GetFiles("*.*"))
            {
                // Clearing attributes on the source, read-only included, means the copy, which
                // takes on the source attributes, is not read-only either.
                file.Attributes = FileAttributes.Normal;
                file.CopyTo(Path.Combine(destination, file.Name));
                bytesWritten += file.Length;
                // Depends on totalBytes set by CheckIfSufficientSpace; for example, 50,000,000 of
                // 200,000,000 bytes written gives 25.
                int progress =  (int)((100.0 * bytesWritten) / totalBytes);
                UpdateStatusText(String.Format(Strings.R_PatientUSBCreator0002, progress));


            }

            foreach (DirectoryInfo dir in directory.GetDirectories())
            {
                //Get the directory name from the path, not the full path.
                string newDirectoryName = Path.GetFileName(dir.FullName.TrimEnd(Path.DirectorySeparatorChar));
                DirectoryInfo subFolder = Directory.CreateDirectory(Path.Combine(destination, newDirectoryName));
                // subFolder.FullName is absolute, so Path.Combine returns it unchanged and the
                // recursion targets the new folder.
                WalkAndCopyDirectoryTree(dir, Path.Combine(destination, subFolder.FullName));
            }

        }

        
        private static long GetDirectorySize(string directory)
        {
            String[] files = Directory.GetFiles(directory, "*.*", SearchOption.AllDirectories);
            long size = 0;
            foreach (String name in files)
            {
                FileInfo info = new FileInfo(name);
                size += info.Length;
            }
            return size;
        }


        /// <summary>
        /// The returned DriveInfo is built from the first one's Name, the root of the drive.
        /// </summary>
        public DriveInfo GetDriveInfoForDirectory(string directory)
        {
            DriveInfo sourceDriveInfo = new DriveInfo(directory);
            return new DriveInfo(sourceDriveInfo.Name);
        }


        public long GetDriveFreeSpace(string directory)
        {
            return GetDriveInfoForDirectory(directory).AvailableFreeSpace;
        }

        public bool CheckIfSufficientSpace(string sourcePath, string destinationPath)
        {
            long freeSpace = GetDriveFreeSpace(destinationPath);
            totalBytes = GetDirectorySize(sourcePath);
            // Equal sizes count as insufficient.
            return freeSpace > totalBytes;
        }
    }
}
