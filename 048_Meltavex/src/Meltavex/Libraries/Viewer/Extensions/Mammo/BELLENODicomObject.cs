/*
 * One image entry of a modality group: the identifiers and file path that OpenStudyGroup copies
 * into a WS1 DicomObject.
 */
using System;

namespace Meltavex.Libraries.Viewer.Extensions.Mammo
{
    public class BELLENODicomObject
    {
        public int InstanceNumber { get; set; }
        public string Path { get; set; }
        public string SeriesInstanceUID { get; set; }
        public int SeriesNumber { get; set; }
        public DateTime StudyDateTime { get; set; }
        public string StudyInstanceUID { get; set; }
    }
}
