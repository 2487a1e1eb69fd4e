/*
 * Declares one operation that opens a set of studies, optionally adding them to the current
 * workspace.
 */
namespace Meltavex.Pacs.PacsViewer.Interfaces
{
    using System.Collections.Generic;

    using Meltavex.Applications.PacsViewer.DicomViewer;

    internal interface IStudyOpener
    {
        void Open(IEnumerable<OpenStudyInfo> studies, bool addToCurrentWorkspace);
    }
}
