// Stand-in for the PACS server's site data service (SiteDataService), its site part (ISiteData):
// the site's integration point (the addresses of its reports, report manager, documents and
// other-workstation web pages) and the parameter formats the viewer appends to them, read at each
// call from the lines "NAME=VALUE" of the file beside the archive folder named as the folder plus
// ".site" (NAME an IntegrationPoint field or a ...ParameterFormat property; the real server keeps
// them in its database and serves the pages, which this stand-in does not); and the critical-findings
// records the viewer stores with their notification methods, appended as tab-separated lines to the
// file beside the folder named as the folder plus ".findings". Other members are refused.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Meltavex.Integration.RIS;
using Meltavex.PACS.Services;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.Stubs.PacsServer
{
    public partial class SiteDataService : ISiteData
    {
        private readonly string _siteFile;
        private readonly string _findingsFile;

        public SiteDataService(FolderArchive archive)
        {
            _siteFile = archive.Beside(".site");
            _findingsFile = archive.Beside(".findings");
        }

        private string Setting(string name)
        {
            string line = File.Exists(_siteFile) ? File.ReadAllLines(_siteFile).FirstOrDefault(o => o.StartsWith(name + "=")) : null;
            return line == null ? null : line.Substring(name.Length + 1);
        }

        /// <summary>
        /// The site's one integration point (so the best for every address), or null when the file
        /// names none of its addresses.
        /// </summary>
        public IntegrationPoint GetBestIntegrationPoint(string serverAddress)
        {
            var point = new IntegrationPoint();
            var set = typeof(IntegrationPoint).GetFields().Select(field => new { field, value = Setting(field.Name) }).Where(o => o.value != null).ToArray();
            foreach (var o in set)
            {
                o.field.SetValue(point, o.value);
            }
            return set.Length == 0 ? null : point;
        }

        public string StudyDocumentsParameterFormat { get { return Setting("StudyDocumentsParameterFormat") ?? ""; } set { throw new NotSupportedException(); } }

        public string ReportManagerParameterFormat { get { return Setting("ReportManagerParameterFormat") ?? ""; } set { throw new NotSupportedException(); } }

        public string ViewStudyOnOtherWorkstationParameterFormat { get { return Setting("ViewStudyOnOtherWorkstationParameterFormat") ?? ""; } set { throw new NotSupportedException(); } }

        /// <summary>
        /// Appends "RECORD id study user findings"; the id is the record's number in the file.
        /// </summary>
        public decimal? InsertStudyFindingRecord(StudyFindingRecord record)
        {
            lock (this)
            {
                int id = (File.Exists(_findingsFile) ? File.ReadAllLines(_findingsFile).Count(o => o.StartsWith("RECORD\t")) : 0) + 1;
                File.AppendAllText(_findingsFile, string.Join("\t", "RECORD", id, record.StudyUID, record.UserID, record.Findings) + Environment.NewLine);
                return id;
            }
        }

        /// <summary>
        /// Appends "NOTIFICATION record recipient type value success comment".
        /// </summary>
        public void InsertNotificationMethod(NotificationMethod method)
        {
            lock (this)
            {
                File.AppendAllText(_findingsFile, string.Join("\t", "NOTIFICATION", method.Record, method.Recipient, (NotificationType)method.Type, method.Value, method.Success, method.Comment) + Environment.NewLine);
            }
        }

        IntegrationPoint[] ISiteData.IntegrationPoints { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        void ISiteData.BypassReferringMedicalGroupRestrictions(bool isBypassed) { throw new NotSupportedException(); }
        bool ISiteData.GetBypassReferringMedicalGroupRestrictions() { throw new NotSupportedException(); }
        bool ISiteData.UseObjectStore { get { throw new NotSupportedException(); } }
        bool ISiteData.RouteWhenAssigned() { throw new NotSupportedException(); }
        List<AbstractSyntax> ISiteData.ReadAbstractSyntaxes() { throw new NotSupportedException(); }
        void ISiteData.InsertAbstractSyntax(string uid) { throw new NotSupportedException(); }
        List<ExtraElementInfo> ISiteData.ReadExtraElements() { throw new NotSupportedException(); }
        void ISiteData.ContactSupport(string user, string message) { throw new NotSupportedException(); }
        void ISiteData.SubmitFeedback(string user, string message) { throw new NotSupportedException(); }
        List<UnknownUserInfo> ISiteData.CreateUnknownUser(string firstName, string lastName) { throw new NotSupportedException(); }
        List<UnknownUserInfo> ISiteData.ReadUnknownUser(int unknownUserID) { throw new NotSupportedException(); }
        void ISiteData.DeleteUnknownUser(int unknownUserID) { throw new NotSupportedException(); }
        byte[] ISiteData.GetSiteFile(FileType fileType, CultureInfo culture) { throw new NotSupportedException(); }
        SiteCompanyInfo ISiteData.GetCompanyInfo() { throw new NotSupportedException(); }
        string ISiteData.ImageRootPath { get { throw new NotSupportedException(); } }
        bool ISiteData.ForceIndirectUserAuditing { get { throw new NotSupportedException(); } }
        string ISiteData.Url { get { throw new NotSupportedException(); } }
        List<PrinterInfo> IPrinterData.ReadPrinters() { throw new NotSupportedException(); }
        PrinterInfo IPrinterData.ReadPrinter(int id) { throw new NotSupportedException(); }
        void IPrinterData.DeletePrinter(int id) { throw new NotSupportedException(); }
        void IPrinterData.UpdatePrinter(Printer printer) { throw new NotSupportedException(); }
        void IPrinterData.CreatePrinter(Printer printer) { throw new NotSupportedException(); }
        List<CriticalFinding> IFindingsData.ReadDefinedCriticalFindings() { throw new NotSupportedException(); }
        CriticalFinding IFindingsData.ReadCriticalFinding(string name) { throw new NotSupportedException(); }
        void IFindingsData.InsertCriticalFinding(CriticalFinding finding) { throw new NotSupportedException(); }
        void IFindingsData.UpdateCriticalFinding(CriticalFinding finding) { throw new NotSupportedException(); }
        void IFindingsData.DeleteCriticalFinding(string name) { throw new NotSupportedException(); }
        List<StudyFindingsRecord> IFindingsData.ReadStudyFindingRecordsByDateRange(DateTime? dateFrom, DateTime? dateTo) { throw new NotSupportedException(); }
        List<LexiconInfo> ILexiconData.ReadLexicons(string modality) { throw new NotSupportedException(); }
        void ILexiconData.InsertLexicon(Lexicon lexicon) { throw new NotSupportedException(); }
        void ILexiconData.UpdateLexicon(Lexicon lexicon) { throw new NotSupportedException(); }
        void ILexiconData.DeleteLexicon(int lexiconID) { throw new NotSupportedException(); }
        List<ModalityInfo> IModalitiesData.ReadModalities() { throw new NotSupportedException(); }
        List<ModalityInfo> IModalitiesData.ReadModalitiesInUse() { throw new NotSupportedException(); }
        byte IModalitiesData.ReadNumberOfPriorRelatedStudiesToRoute(string code) { throw new NotSupportedException(); }
        void IModalitiesData.UpdateModalityUsage(string modality, bool inUse) { throw new NotSupportedException(); }
        string IReportsData.StudyReportsParameterFormat { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IOrthopedicTemplateData.OrthopedicTemplatesParameterFormat { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IHL7Data.HL7BrokerIP { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IHL7Data.HL7BrokerSendPort { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IBarcodeData.BarcodePreamble { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IBarcodeData.BarcodePostamble { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        List<NotificationInfo> INotificationData.SelectNotificationMethodsByRecord(long record) { throw new NotSupportedException(); }
        List<DicomLabelInfo> IDicomLabelsData.ReadDicomLabels() { throw new NotSupportedException(); }
        List<DicomLabelInfo> IDicomLabelsData.ReadDicomLabelsByModality(string modality) { throw new NotSupportedException(); }
        List<DicomLabelInfo> IDicomLabelsData.UpdateDicomLabel(DicomLabel label) { throw new NotSupportedException(); }
        void IDicomLabelsData.RemoveDicomLabel(DicomLabelInfo label) { throw new NotSupportedException(); }
        string IDicomSourceData.AETitle { get { throw new NotSupportedException(); } }
        int IDicomSourceData.DicomPort { get { throw new NotSupportedException(); } }
        List<DicomSourceInfo> IDicomSourceData.ReadDicomSources() { throw new NotSupportedException(); }
        DicomSourceInfo IDicomSourceData.ReadDicomSource(string name, string aeTitle) { throw new NotSupportedException(); }
        DicomSourceInfo IDicomSourceData.ReadDicomSourceByAETitle(string aeTitle) { throw new NotSupportedException(); }
        bool IDicomSourceData.IsApprovedDicomSource(string aeTitle, string address) { throw new NotSupportedException(); }
        void IDicomSourceData.DeleteDicomSource(string sourceName, string aeTitle) { throw new NotSupportedException(); }
        void IDicomSourceData.UpdateDicomSource(DicomSource source) { throw new NotSupportedException(); }
        int IArchiveData.ReadLossyDays(int phase) { throw new NotSupportedException(); }
        void IArchiveData.UpdateLossyDays(int phase, int days) { throw new NotSupportedException(); }
        int IArchiveData.ReadLossyCompression(int phase, string modality) { throw new NotSupportedException(); }
        void IArchiveData.UpdateLossyCompression(int phase, string modality, int ratio) { throw new NotSupportedException(); }
        bool IArchiveData.EnableLocalOrNetworkBackup { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IArchiveData.BackupIP { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IArchiveData.BackupPort { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IArchiveData.EnableOffsiteBackup { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IArchiveData.EnableCompression { get { throw new NotSupportedException(); } }
        string IArchiveData.OffsiteIP { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IArchiveData.OffsitePort { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IArchiveData.ArchiveDICOMIP { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IArchiveData.ArchiveDICOMPort { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IArchiveData.ArchiveDICOMAETitle { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IArchiveData.ArchiveDICOMTransferSyntax { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IArchiveData.ArchiveType { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IArchiveData.DelayBackup { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        DateTime IArchiveData.BackupDelayStart { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        DateTime IArchiveData.BackupDelayEnd { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IArchiveData.CompressArchive { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IArchiveData.DelayCompression { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        DateTime IArchiveData.CompressionDelayStart { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        DateTime IArchiveData.CompressionDelayEnd { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IArchiveData.EnableMultiSourcePatientMatching { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        long IArchiveData.GetStudyCount() { throw new NotSupportedException(); }
        long IArchiveData.GetUnarchivedCount() { throw new NotSupportedException(); }
        long IArchiveData.GetArchivedCount() { throw new NotSupportedException(); }
        ArchiveStatus IArchiveData.ArchiveStatus { get { throw new NotSupportedException(); } }
        bool IToolData.AllowManualCalibration { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IPacsUserAuthentication.ForceRestartWhenNewUserAuthenticates { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IPacsUserAuthentication.ExitPacsIfNoSelectedWhenSessionExpires { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IQuerySettingsData.AlwaysShowStatStudies { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IQuerySettingsData.StatStudiesOnTop { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IQuerySettingsData.DaysToEmphasizeStatStudies { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        bool IDictationSettings.AllowComparisonDictation { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IDicomTagReplacementSettings.DicomFilterReplacementTags { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IDicomTagReplacementSettings.DicomFilterSelectorAttributeAliases { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    }
}
