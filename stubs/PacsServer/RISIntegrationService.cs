// Stand-in for the PACS server's RIS integration service (RISIntegrationService): a study's
// procedure details and the procedures that match a filter (the dictation launcher's search),
// answered from the archive folder's DICOM files (the real server asks its RIS), and the upload of
// a dictated report, whose body is written into the folder beside the archive named as the folder
// plus ".reports" (the real server hands it to its RIS), where a study's reports are listed from.
// Other members are refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Meltavex.Integration.RIS;
using Meltavex.Integration.Shared;
using Meltavex.PACS.Services;
using Patient = Meltavex.Integration.RIS.Patient;
using PatientFilter = Meltavex.Integration.RIS.PatientFilter;
using PatientIdentifier = Meltavex.Integration.RIS.PatientIdentifier;

namespace Meltavex.Stubs.PacsServer
{
    public class RISIntegrationService : MarshalByRefObject, IIntegration
    {
        private readonly FolderArchive _archive;
        private readonly string _reportsFolder;

        public RISIntegrationService(FolderArchive archive)
        {
            _archive = archive;
            _reportsFolder = archive.Beside(".reports");
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void GetProcedureDetails(ProcedureIdentifier procedureID, out Patient patient, out Order order, out Procedure procedure)
        {
            PatientStudyInfo study = _archive.Index().FindStudies(new PatientStudiesFilter()).First(o => o.StudyUID == procedureID.StudyUID);
            patient = new Patient { PatientID = study.PatientID, PatientGroup = study.PatientGroup, LastName = study.LastName, FirstName = study.FirstName, Gender = study.Gender };
            order = new Order { Accession = study.Accession };
            procedure = ToProcedure(study);
        }

        private static Procedure ToProcedure(PatientStudyInfo study)
        {
            return new Procedure { PatientID = study.PatientID, PatientGroup = study.PatientGroup, StudyUID = study.StudyUID, Accession = study.Accession, ModalityType = study.Modality, Description = study.AnatomicalArea, StartDate = study.StudyDate };
        }

        /// <summary>
        /// The archive's studies that match each identifier the filter gives (patient, group, study, accession).
        /// </summary>
        public List<Procedure> FindProcedures(ProcedureFilter filter)
        {
            Func<string, string, bool> matches = (given, value) => string.IsNullOrEmpty(given) || given == value;
            return _archive.Index().FindStudies(new PatientStudiesFilter())
                .Where(o => matches(filter.PatientID, o.PatientID) && matches(filter.PatientGroup, o.PatientGroup) && matches(filter.StudyUID, o.StudyUID) && matches(filter.Accession, o.Accession))
                .Select(ToProcedure).ToList();
        }

        /// <summary>
        /// The reports uploaded for the study (UploadReport's files), oldest first.
        /// </summary>
        public List<DiagnosticReport> GetDiagnosticReports(ProcedureIdentifier procedureID)
        {
            return (Directory.Exists(_reportsFolder) ? Directory.GetFiles(_reportsFolder, procedureID.StudyUID + "-*") : new string[0])
                .Select(file => new DiagnosticReport { ReportID = long.Parse(Path.GetFileNameWithoutExtension(file).Substring(procedureID.StudyUID.Length + 1)), ReportType = Path.GetExtension(file).Substring(1), CreationDate = File.GetLastWriteTime(file) })
                .OrderBy(report => report.ReportID).ToList();
        }

        /// <summary>
        /// Keeps the report body as the file STUDYUID-N.TYPE in the reports folder.
        /// </summary>
        public void UploadReport(ProcedureIdentifier procedure, Patient patient, ReportInfo report, byte[] reportBody)
        {
            Directory.CreateDirectory(_reportsFolder);
            lock (this)
            {
                int number = Directory.GetFiles(_reportsFolder, procedure.StudyUID + "-*").Length + 1;
                File.WriteAllBytes(Path.Combine(_reportsFolder, string.Format("{0}-{1}.{2}", procedure.StudyUID, number, report.Format)), reportBody);
            }
        }

        List<Patient> IIntegration.FindPatients(PatientFilter filter) { throw new NotSupportedException(); }
        void IIntegration.CreateReport(ProcedureIdentifier procedure, ReportInfo report, byte[] reportBody) { throw new NotSupportedException(); }
        List<Physician> IIntegration.FindPhysicians(PhysicianFilter filter) { throw new NotSupportedException(); }
        List<Physician> IIntegration.GetProcedurePhysicians(ProcedureIdentifier procedure) { throw new NotSupportedException(); }
        void IIntegration.SetReportDictated(ProcedureIdentifier procedure) { throw new NotSupportedException(); }
        void IIntegration.SetScanStarted(ProcedureIdentifier procedure) { throw new NotSupportedException(); }
        void IIntegration.SetScanComplete(ProcedureIdentifier procedure) { throw new NotSupportedException(); }
        void IIntegration.SetPriority(ProcedureIdentifier procedure, ProcedurePriority priority) { throw new NotSupportedException(); }
        ProcedureIdentifier IIntegration.CreateProcedure(Patient patient, Order order, Procedure procedure) { throw new NotSupportedException(); }
        void IIntegration.UpdateProcedure(PatientIdentifier existingPatientID, Patient newPatient, ProcedureIdentifier existingProcedureID, Procedure newProcedure) { throw new NotSupportedException(); }
        void IIntegration.AssociateProcedureWithStudy(ProcedureIdentifier procedure, string studyUID) { throw new NotSupportedException(); }
        void IIntegration.DisassociateStudy(string studyUID) { throw new NotSupportedException(); }
        void IIntegration.TestConnection() { throw new NotSupportedException(); }
        List<Procedure> IIntegration.FindSimilarProcedures(ProcedureFilter filter) { throw new NotSupportedException(); }
        string IIntegration.GetProcedureSummary(ProcedureIdentifier procedureID) { throw new NotSupportedException(); }
        string IIntegration.GetDefaultReportContent(ProcedureIdentifier procedureID) { throw new NotSupportedException(); }
        List<StandardDiagnosticReport> IIntegration.GetStandardDiagnosticReports(StandardDiagnosticReportFilter filter) { throw new NotSupportedException(); }
        string IIntegration.GetDiagnosticReportURL(ProcedureIdentifier procedureID, string locationHint) { throw new NotSupportedException(); }
        Procedure IIntegration.GetExactProcedure(ProcedureIdentifier procedureID) { throw new NotSupportedException(); }
        byte[] IIntegration.GetDiagnosticReport(ProcedureIdentifier procedureIdentifiers, ReportFormat format, string auditAsUsername) { throw new NotSupportedException(); }
        void IIntegration.ChangePatientIDPatientGroup(string oldPatientID, string oldPatientGroup, string newPatientID, string newPatientGroup) { throw new NotSupportedException(); }
        bool IIntegration.VerifyDiagnosticReportVersion(long procedureID, DateTime contentDate) { throw new NotSupportedException(); }
        List<PhysicianData> IPhysicianData.FindPhysiciansData(PhysicianDataFilter filter) { throw new NotSupportedException(); }
        PhysicianData IPhysicianData.FindPhysicianDataByID(long physicianID) { throw new NotSupportedException(); }
        void IPhysicianData.AddOrUpdatePhysicianData(PhysicianData physician) { throw new NotSupportedException(); }
        PhysicianDataReference IPhysicianData.GetPhysicianDataReference() { throw new NotSupportedException(); }
        bool IPhysicianData.TestPhysicianDataOperation() { throw new NotSupportedException(); }
    }
}
