using System.Collections.Generic;

using Meltavex.Pacs.ComponentModel;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// What one patient CD/DVD burn takes: the creator that writes the media, the studies to put on
    /// it, and whether their reports go along.
    /// </summary>
    public class BurnCDDVDParams : ExecutableParams
    {
        public PatientCDCreator CDCreator { get; set; }

        public List<PatientCDCreator.StudyToBurn> StudyList { get; set; }

        public bool IncludeReports { get; set; }
    }
}
