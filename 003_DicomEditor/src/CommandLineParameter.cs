using System;

namespace DicomEditor
{
    /// <summary>
    /// Public enumeration for command line parameters.
    /// </summary>
    public enum CommandLineParameter
    {
        /// <summary>The filepath to be opened.</summary>
        FilePath,
        /// <summary>The file path that will receive tag updates.</summary>
        CopyUpdatedFilesPath,
        /// <summary>
        /// Boolean (true or false) that indicates if the update folder should replace
        /// the original folder.
        /// </summary>
        ForceSaveToNewLocation
    };
}
