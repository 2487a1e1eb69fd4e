/*
 * Bit flags for image icons that combine by OR; for example, 3 means key image plus critical
 * finding.
 */
using System;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    [Flags]
    public enum ImageIconType
    {
        none = 0,
        keyImages = 1,
        criticalFinding = 2,
        TeachingFile = 4,
    }
}
