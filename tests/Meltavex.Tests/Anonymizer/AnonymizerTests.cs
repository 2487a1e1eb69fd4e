/*
 * Writes a small Secondary Capture DICOM study to a temporary file and runs the server-side
 * anonymizer on it. The tests check that the patient id, name and the study, series and image UIDs
 * are replaced, and that a second run with a new anonymizer object returns the same replacements
 * from the map. A study missing its instance UID must be rejected. The static constructor points
 * the product settings at the test database and creates the four map tables if they are absent.
 * Each test writes the file with WriteStudy before calling Anonymize, and Dispose deletes it
 * afterwards.
 */
using System;
using System.IO;
using Meltavex.Common.Configuration;
using Meltavex.Common.Data.Helpers;
using Meltavex.Common.DicomData;
using Meltavex.Dicom;
using Meltavex.Libraries.Dicom;
using Meltavex.Tests.Data;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.Anonymizer
{
    /// <summary>
    /// The server-side anonymizer on a study the test writes, keeping its map in PostgreSQL.
    /// </summary>
    [Collection("PostgreSQL")]
    public class AnonymizerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own file path and its
        /// own patient id and UIDs, and runs never meet in the shared map.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dcm");
        /// <summary>
        /// An 11-character id: "P" followed by the first 10 hex digits of a new GUID.
        /// </summary>
        private readonly string patientId = "P" + Guid.NewGuid().ToString("N").Substring(0, 10);
        private readonly string studyUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
        private readonly string seriesUid = Meltavex.Common.DicomData.DicomData.GenerateUid();
        private readonly string imageUid = Meltavex.Common.DicomData.DicomData.GenerateUid();

        /// <summary>
        /// Runs once, before the class is first used, so the database is ready before any test
        /// anonymizes. Because every statement uses IF NOT EXISTS, repeated test runs against the
        /// same database keep their tables and rows.
        /// </summary>
        static AnonymizerTests()
        {
            // Done before any anonymizer is created, so the settings the product reads name the
            // test database.
            ProductSettings.OverrideConnectionString(TestDatabase.ConnectionString);
            // The map tables of the anonymizer's model (Data/AnonymizedStudyModel.xml).
            PgSqlHelper.ExecuteNonQuery(TestDatabase.ConnectionString, System.Data.CommandType.Text,
                "CREATE SCHEMA IF NOT EXISTS pacs;" +
                "CREATE TABLE IF NOT EXISTS pacs.anonymized_patient_map (id BIGSERIAL PRIMARY KEY, source_patient_hash VARCHAR, anonymized_patient_id VARCHAR, anonymized_patient_group VARCHAR, anonymized_first_name VARCHAR, anonymized_last_name VARCHAR, anonymized_patient_gender VARCHAR, anonymized_birth_time TIMESTAMP NOT NULL);" +
                "CREATE TABLE IF NOT EXISTS pacs.anonymized_study_map (id BIGSERIAL PRIMARY KEY, anon_patient BIGINT NOT NULL, source_study_hash VARCHAR, anonymized_study_uid VARCHAR, anonymized_study_id VARCHAR, anonymized_accession VARCHAR, created_on_date TIMESTAMP NOT NULL);" +
                "CREATE TABLE IF NOT EXISTS pacs.anonymized_series_map (id BIGSERIAL PRIMARY KEY, anon_study_id BIGINT NOT NULL, source_series_hash VARCHAR, anonymized_series_uid VARCHAR);" +
                "CREATE TABLE IF NOT EXISTS pacs.anonymized_image_map (id BIGSERIAL PRIMARY KEY, anon_study_id BIGINT NOT NULL, anon_series_id BIGINT NOT NULL, source_image_hash VARCHAR, anonymized_image_uid VARCHAR);");
        }

        public void Dispose()
        {
            // Checked because a test may fail before WriteStudy creates the file.
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// With withImageUid false, the dataset has no SOP Instance UID, although the meta header
        /// still carries imageUid as the media storage instance UID.
        /// </summary>
        private void WriteStudy(bool withImageUid)
        {
            var file = new Meltavex.Common.DicomData.DicomFile();
            file.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            file.MetaData.MediaStorageSopClassUid = WellKnownASNs.SecondaryCaptureImageStorage;
            file.MetaData.MediaStorageSopInstanceUid = new Uid(imageUid);
            file.DataSet.Add(new Element(Tags.SopClassUid, VR.UI, "1.2.840.10008.5.1.4.1.1.7"));
            if (withImageUid)
                file.DataSet.Add(new Element(Tags.SopInstanceUid, VR.UI, imageUid));
            // These fixed values are the same in every test. Only the patient id and the UIDs vary
            // between tests.
            file.DataSet.Add(new Element(Tags.StudyDate, VR.DA, "20200102"));
            file.DataSet.Add(new Element(Tags.AccessionNumber, VR.SH, "ACC123"));
            file.DataSet.Add(new Element(Tags.Modality, VR.CS, "OT"));
            file.DataSet.Add(new Element(Tags.PatientsName, VR.PN, "Doe^John"));
            file.DataSet.Add(new Element(Tags.PatientId, VR.LO, patientId));
            file.DataSet.Add(new Element(Tags.PatientsBirthDate, VR.DA, "19600101"));
            file.DataSet.Add(new Element(Tags.PatientsSex, VR.CS, "M"));
            file.DataSet.Add(new Element(Tags.StudyInstanceUid, VR.UI, studyUid));
            file.DataSet.Add(new Element(Tags.SeriesInstanceUid, VR.UI, seriesUid));
            file.DataSet.Add(new Element(Tags.SeriesNumber, VR.IS, "1"));
            // The DICOM file is saved and disposed here, before Anonymize opens the same path
            // through a different DicomFile type.
            file.SaveAs(path);
            file.Dispose();
        }

        private string[] Anonymize()
        {
            // RequiredTags.None lets the file open even without a SOP Instance UID. The rejection
            // test therefore gets the anonymizer's own error, not a failure to open the file.
            using (var df = new Meltavex.Libraries.Dicom.DicomFile(path, RequiredTags.None))
            {
                // Changes the opened dataset in place. The values below are read back from the
                // same df after the change.
                new Meltavex.Pacs.Anonymizer.Anonymizer(true).AnonymizeFromStoreDatasets(df, path);
                // The order is fixed, and the tests index into it: 0 patient id, 1 patient name, 2
                // study UID, 3 series UID, 4 SOP instance UID.
                return new[]
                {
                    df.GetString(DicomDataset.Tag.PATIENT_ID), df.GetString(DicomDataset.Tag.PATIENT_NAME),
                    df.GetString(DicomDataset.Tag.STUDY_INSTANCE_UID), df.GetString(DicomDataset.Tag.SERIES_INSTANCE_UID),
                    df.GetString(DicomDataset.Tag.SOP_INSTANCE_UID)
                };
            }
        }

        [Fact]
        public void AStudyGetsNewPatientAndUidsAndTheSameOnesTheSecondTime()
        {
            WriteStudy(true);

            string[] first = Anonymize();
            // A replaced patient id starts with "ANON".
            Assert.StartsWith("ANON", first[0]);
            Assert.NotEqual(patientId, first[0]);
            Assert.NotEqual("Doe^John", first[1]);
            Assert.NotEqual(studyUid, first[2]);
            Assert.NotEqual(seriesUid, first[3]);
            Assert.NotEqual(imageUid, first[4]);

            // The map is in PostgreSQL: a new anonymizer (new contexts) gives the same ids.
            string[] second = Anonymize();
            // Comparing the whole array shows that the patient, study, series and image entries
            // written by the first run were all found again.
            Assert.Equal(first, second);
        }

        [Fact]
        public void ADatasetWithoutItsInstanceUidIsRejected()
        {
            WriteStudy(false);

            // Assert.Throws<Exception> passes only for exactly System.Exception, not for a derived
            // exception type.
            var error = Assert.Throws<Exception>(() => Anonymize());
            Assert.Equal("Anonymizer could not validate dataset data.", error.Message);
        }
    }
}
