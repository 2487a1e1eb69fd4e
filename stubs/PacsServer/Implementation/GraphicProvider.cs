using System.Collections.Generic;
using System.IO;
using System.Linq;
using Meltavex.Common.DicomData;

// Stand-in for the PACS server's graphic provider (a class of the server program, which is not in
// this source), with only the member the server-side anonymizer (007) calls: the presentation states
// (series of modality PR) stored for a study.
namespace Meltavex.PACS.Services.Implementation
{
    public static class GraphicProvider
    {
        public static IEnumerable<DicomFile> RetrievePRsForStudy(string studyUid)
        {
            var patientData = new PatientDataManager();
            return patientData.ReadSeriesForStudy(studyUid)
                              .Where(series => series.Modality == "PR")
                              .SelectMany(series => patientData.ReadDatasets(series.SeriesUID))
                              .Select(dataset => DicomFile.FromStream(new MemoryStream(File.ReadAllBytes(PatientDataManager.PathOf(dataset.InstanceUID)))))
                              .ToList();
        }
    }
}
