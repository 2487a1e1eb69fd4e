/*
 * Builds a logging context for a browser study model by copying its patient group, ID, name,
 * accession, study date and modality into a StudyContext, which is used when logging retrieval
 * errors.
 */
using static Meltavex.Instrumentation.Logging;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Messaging
{
    internal static class StudyBrowserModelExtensions
    {
        public static Context GetLoggingContext(this BrowserStudyModel model)
        {
            return new StudyContext
            {
                PatientGroup = model.PatientGroup,
                PatientID = model.PatientId,
                PatientFirstName = model.FirstName,
                PatientLastName = model.LastName,
                Accession = model.Accession,
                StudyDate = model.StudyDate,
                Modality = model.Modality
            };
        }
    }
}
