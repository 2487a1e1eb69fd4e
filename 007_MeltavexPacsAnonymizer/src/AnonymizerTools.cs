using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Security.Cryptography;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Utilities;
using Meltavex.Instrumentation;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.Anonymizer
{

    public class AnonymizerTools
    {
        /// <summary>
        /// Shared by every static and instance helper here; System.Random is not thread-safe, so
        /// concurrent callers can corrupt its state. Seeding from the tick count means two
        /// instances created in the same tick would repeat values.
        /// </summary>
        public static readonly Random Rand = new Random((int)DateTime.Now.Ticks);
        const string IdGeneratorString = "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890";

        private int _lastNamesCount = 0;
        private int _maleNamesCount = 0;
        private int _femaleNamesCount = 0;
        private int _anonyminizeGroupCount = 0;
        private int _anonyminizeInstitutionCount = 0;
        private readonly AnonymizerNames _anonymizerNames;

        #region Static Data Modifiers 


        /// <summary>
        /// Calculates an anonymized birth date. A missing birth date is replaced by one for a patient age 18-71 years old.
        /// Adds a random number of days, up to a year, and a random time of day to the original birth date.
        /// </summary>
        /// <param name="originalBirthDate"></param>
        /// <returns></returns>
        public static DateTime AnonymizeBirthDate(DateTime originalBirthDate)
        {
            // Test first for missing data, which is likely.  These numbers are somewhat arbitrary.
            if (originalBirthDate == DateTime.MinValue)
            {
                // Next(18, 72) returns 18 through 71 inclusive, matching the summary's age range.
                int age = Rand.Next(18, 72);
                DateTime y = DateTime.Now;
                y = y.AddYears(-age);
                originalBirthDate = y.Date;
            }

            var x = originalBirthDate.Date;
            // Next's upper bound is exclusive: this adds 1-366 days in a leap year and 1-365
            // otherwise, so the result always lands after the original date, by up to a year.
            DateTime r = x.AddDays(DateTime.IsLeapYear(x.Year) ? Rand.Next(1, 367) : Rand.Next(1, 366));
            r = r.AddMinutes(Rand.Next(0, 60 * 24));
            // Seconds come from the current clock, not Rand, so they fall in 0-59 and vary with
            // the time of the call.
            x = r.AddSeconds(DateTime.Now.Second);
            return x;
        }

        public static void ScrubDataset(DicomFile df)
        {
            // Each removal bumps the counter first, so the logged step identifies which Remove
            // threw; steps past the fixed list count the private tags.
            int step = 0;  // We keep track of incremental progress for debugging.
            try
            {
                // Remove some commonly added data.
                step++;
                // Removed by its raw numeric tag value rather than a named dictionary entry.
                const uint leadingZero = 2428945;
                df.DataSet.Remove(leadingZero);

                // These are elements known to carry PHI.
                step++;
                df.DataSet.Remove(VrDictionary.Tags.SopInstanceUid);                     // (0008,0018)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.InstitutionName);                    // (0008,0080)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.InstitutionAddress);                 // (0008,0081)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.PatientsTelephoneNumbers);            // (0010,2154)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.ReferringPhysiciansName);             // (0008,0090)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.RequestingPhysician);                // (0032,1032)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.NameOfPhysiciansReadingStudy);       // (0008,1060)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.OperatorsName);                      // (0008,1070)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.AccessionNumber);                    // (0008,0050)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.StationName);                        // (0008,1010)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.StudyDescription);                   // (0008,1030)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.SeriesDescription);                  // (0008,103E)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.PerformingPhysiciansName);            // (0008,1050)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.ReferencedSopInstanceUid);           // (0008,1155)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.PatientsAge);                         // (0010,1010)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.AdditionalPatientHistory);           // (0010,21B0)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.DeviceSerialNumber);                 // (0018,1000)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.InstanceCreatorUid);                 // (0008,0014)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.ReferringPhysiciansAddress);          // (0008,0092)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.ReferringPhysiciansTelephoneNumbers); // (0008,0094)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.InstitutionalDepartmentName);        // (0008,1040)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.PhysiciansOfRecord);                 // (0008,1048)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.OperatorsName);                      // (0008,1070)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.AdmittingDiagnosesDescription);      // (0008,1080)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.OtherPatientIds);                    // (0010,1000)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.DerivationDescription);              // (0008,2111)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.OtherPatientNames);                  // (0010,1001)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.PatientsSize);                        // (0010,1020)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.MedicalRecordLocator);               // (0010,1090)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.EthnicGroup);                        // (0010,2160)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.Occupation);                         // (0010,2180)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.SynchronizationFrameOfReferenceUid); // (0020,0200)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.ImageComments);                      // (0020,4000)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.RequestAttributesSequence);          // (0040,0275)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.Uid);                                // (0040,A124)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.ContentSequence);                    // (0040,A730)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.StorageMediaFileSetUid);             // (0088,0140)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.ReferencedFrameOfReferenceUid);      // (3006,0024)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.RelatedFrameOfReferenceUid);         // (3006,00C2)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.PatientsName);                        // (0010,0010)
                step++;
                df.DataSet.Remove(VrDictionary.Tags.StudyId);                            // (0020,0010)
                step++;
                df.DataSet.Remove(0x00050059u);                                          // (0005,0059)

                // Tags are collected first and removed after the loop because removing from the
                // dataset while enumerating it would invalidate the enumerator.
                var removeElements = new List<VrDictionary.Tags>();
                foreach (Element elem in df.DataSet)
                {
                    // The upper 16 bits of a tag are its group number; odd groups are private in
                    // DICOM. Group 0x7053 and any tag known to NRDictionary are kept.
                    uint subST = (uint)elem.Tag >> 16;
                    if (subST % 2 != 0 && subST != 0x7053 &&
                        !Meltavex.Common.DicomData.Dicom.NRDictionary.Exists((uint)elem.Tag))
                    {
                        removeElements.Add(elem.Tag);
                    }
                }
                foreach (var ro in removeElements)
                {
                    step++;
                    df.DataSet.Remove(ro);
                }
            }
            catch (Exception e)
            {
                Logging.Default.Error(
                    $"Scrubbing DICOM file could not remove tag found at step {step}, possible non-standard DICOM file processed",
                    ErrorSeverity.Information, e);
            }
        }

        public static string GenerateUniqueId(int maxSize)
        {
            // The allocation here is replaced by ToCharArray on the next line.
            var chars = new char[IdGeneratorString.Length];
            chars = IdGeneratorString.ToCharArray();
            byte[] data = new byte[1];
            var crypto = new RNGCryptoServiceProvider();
            // The first single-byte draw is discarded; only the maxSize draw feeds the result.
            crypto.GetNonZeroBytes(data);
            data = new byte[maxSize];
            crypto.GetNonZeroBytes(data);
            var result = new StringBuilder(maxSize);

            foreach (var b in data)
            {
                // Bytes are nonzero (1-255) and the modulus is 35, not 36, so the final character
                // '0' is never produced and the mapping is not uniform. maxSize 0 yields an empty
                // string.
                result.Append(chars[b % (chars.Length - 1)]);
            }
            return result.ToString();
        }

        public static string TeachingFileUniquePatientID()
        {
            const string prefix = "TF-";
            // Gives "TF-" plus 8 characters, 11 in total.
            return prefix + GenerateUniqueId(8);
        }

        public static string UniqueIdWithPrefixSuffix(string prefix = null, string suffix = null)
        {
            // A null or empty prefix or suffix is skipped, so the bare 8-character id is returned.
            var uId = GenerateUniqueId(8);
            if (!string.IsNullOrEmpty(prefix)) uId = prefix + uId;
            if (!string.IsNullOrEmpty(suffix)) uId += suffix;
            return uId;
        }

        public static string UniqueIdWithSizePrefixSuffix(int size, string prefix = null, string suffix = null)
        {
            var uId = GenerateUniqueId(size);
            if (!string.IsNullOrEmpty(prefix)) uId = prefix + uId;
            if (!string.IsNullOrEmpty(suffix)) uId += suffix;
            return uId;
        }

        public static DateTime RandomDateOfBirthFromStudyDateOrAge(DateTime? studyDate, int age = 0)
        {
            // Without a study date the reference is the current UTC time; the age is counted back
            // from it.
            var dt1 = studyDate ?? DateTime.UtcNow;
            // A non-positive age is replaced by a random 1-109.
            var tAge = age > 0 ? age : Rand.Next(1, 110);
            var dt2 = dt1.AddYears(-tAge).Date;
            // As in AnonymizeBirthDate, 1-366 days plus a random minute of day are added, so the
            // result can fall up to a year after reference minus age.
            dt2 =
                dt2.AddDays(DateTime.IsLeapYear(dt2.Year) ? Rand.Next(1, 367) : Rand.Next(1, 366))
                    .AddMinutes(Rand.Next(0, 60 * 24));
            return dt2;
        }

        public static DateTime RandomDateOfBirthBasedOnOriginal(DateTime? orgDob)
        {
            // Next(-15, 15) gives -15 through 14; zero is turned into 1 so a supplied date is
            // always shifted.
            var amt = Rand.Next(-15, 15);
            if (amt == 0) amt = 1;
            // A null original falls back to a wholly random date from 1930 through 2007.
            return orgDob?.AddDays(amt) ?? RandomDateTime(1930, 2007);
        }

        public static DateTime RandomDateTime(int minYear = 1930, int maxYear = 2007)
        {
            int year = Rand.Next(minYear, maxYear + 1);
            int month = Rand.Next(1, 13);
            // DaysInMonth keeps the day valid, e.g. 1 to 29 for February 2004.
            int day = Rand.Next(1, DateTime.DaysInMonth(year, month) + 1);
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Calculates the age based on the date of birth against the study date.
        /// </summary>
        /// <param name="studyDate">A study date.</param>
        /// <param name="birthDate">A date of birth.</param>
        /// <returns></returns>
        public static int DetermineAge(DateTime? studyDate, DateTime? birthDate)
        {
            if (studyDate.HasValue && birthDate.HasValue)
            {
                // Only the years are subtracted, so a birthday later in the study year still
                // counts: born 2000-12-31, studied 2010-01-01 gives 10.
                return studyDate.Value.Year - birthDate.Value.Year;
            }
            // If either date is missing, a random age of 1-109 is returned rather than an error.
            return Rand.Next(1, 110);
        }

        /// <summary>
        /// Creates a unique random Accession number.
        /// </summary>
        /// <returns>An Accession number string.</returns>
        public static string RandomAccession()
        {
            // NextDouble is below 1, so the result spans 1000000000 to 9999999998: always ten
            // digits. It is random, not checked for uniqueness.
            return (1000000000L + (long)(Rand.NextDouble() * 8999999999L))
                   .ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a medical imaging uid to a SHA256 hash code. This uses 
        /// the Meltavex.Utilities.Encryption.GetHash method, the same method 
        /// as is used in Anonymizer for SHA256 hashing. It will convert a 
        /// string uid to a 32 character hash, the same way that happens in 
        /// Anonymizer.
        /// </summary>
        /// <param name="srcUid">A uid or GUID as string.</param>
        /// <returns>A 32 character hash, the SHA256 hash of the uid string.</returns>
        public static string UidStringToSha256HashString(string srcUid)
        {
            // A SHA256 digest is 32 bytes, so the hex string here is 64 lowercase characters; "32
            // character" in the summary counts bytes.
            return BitConverter.ToString(Encryption.GetHash(srcUid))
                .Replace("-", "").ToLower();
        }

        /// <summary>
        /// Takes a hash string, hashUid, presumably created from a uid using
        /// Meltavex.Utilities.Encryption.GetHash method, and a normal uid
        /// string, srcUid, and checks whether the hashUid is the equivalent 
        /// to the hash of the given srcUid. It does this by converting 
        /// the srcUid to a hash and comparing hashes for a match.
        /// </summary>
        /// <param name="hashUid">A string representing a SHA256 hash.</param>
        /// <param name="srcUid">A uid or GUID string.</param>
        /// <returns>Whether hashUid is a valid hash of srcUid.</returns>
        public static bool CompareHashUidToStringUid(string hashUid, string srcUid)
        {
            var testStr = UidStringToSha256HashString(srcUid);
            // The comparison is ordinal and case-sensitive; an uppercase hex hash never matches.
            return hashUid == testStr;
        }

        #endregion

        #region Anonymizer Lists Methods

        /// <summary>
        /// Counts are captured once; later edits to the lists are not reflected, and an empty list
        /// makes Rand.Next(0) return 0, so indexing throws.
        /// </summary>
        public AnonymizerTools()
        {
            _anonymizerNames = new AnonymizerNames();
            _lastNamesCount = _anonymizerNames.LastNameList.Count;
            _maleNamesCount = _anonymizerNames.MaleNameList.Count;
            _femaleNamesCount = _anonymizerNames.FemaleNameList.Count;
            _anonyminizeGroupCount = _anonymizerNames.AnonyminizeGroupList.Count;
            _anonyminizeInstitutionCount = _anonymizerNames.AnonyminizeInstitutionList.Count;
        }

        public AnonymizerNames AnonymizerNames
        {
            get { return _anonymizerNames; }
        }

        /// <summary>
        /// Gets a random last name from the loaded list of last names.
        /// </summary>
        public string RandomLastName()
        {
            return _anonymizerNames.LastNameList[Rand.Next(_lastNamesCount)];
        }

        /// <summary>
        /// Gets a random male name from the loaded list of male names.
        /// </summary>
        public string RandomMaleName()
        {
            return _anonymizerNames.MaleNameList[Rand.Next(_maleNamesCount)];
        }

        /// <summary>
        /// Gets a random female name from the loaded list of female names.
        /// </summary>
        public string RandomFemaleName()
        {
            return _anonymizerNames.FemaleNameList[Rand.Next(_femaleNamesCount)];
        }

        /// <summary>
        /// Gets a random group for the anonymized patient from the loaded list
        /// of groups.
        /// </summary>
        public string RandomPatientGroup()
        {
            return _anonymizerNames.AnonyminizeGroupList[Rand.Next(_anonyminizeGroupCount)];
        }

        /// <summary>
        /// Gets a random institution for the anonymized study from the loaded
        /// list of institutions.
        /// </summary>
        public string RandomInstitution()
        {
            return _anonymizerNames.AnonyminizeInstitutionList[Rand.Next(_anonyminizeInstitutionCount)];
        }

        /// <summary>
        /// Gets an institution for the anonymized study from the loaded
        /// list of institutions associated with the given patient group.
        /// </summary>
        public string GetInstitutionByGroup(string group)
        {
            var idx = _anonymizerNames.AnonyminizeGroupList.IndexOf(group);
            // The institution is taken at the same index as the group, so the two lists must stay
            // aligned; a group missing or beyond the institution list gets the fixed fallback
            // name.
            if (idx >= 0 && idx < _anonyminizeInstitutionCount)
                return _anonymizerNames.AnonyminizeInstitutionList[idx];
            return "Anonymized Institution";
        }

        /// <summary>
        /// Creates a random physician name based on the hash code of the name 
        /// of the patient. Use to randomize different, but equivalent names
        /// in order to distinguish names and make the produced physician
        /// names replicable based on the name of the original patient.
        /// </summary>
        /// <param name="patientName">The name of the patient whose name determines
        /// the hash of the physician name, so as to connect the physician to 
        /// the patient in a replicable way.</param>
        /// <returns>A physician name as a PersonName instance.</returns>
        public PersonName GeneratePhysicianNameFromPatientName(PersonName patientName)
        {
            // Seeded from the patient name's hash code so the same name yields the same physician
            // in a process; string hash codes can differ between processes or runtimes, so this is
            // not stable across them.
            var physRand = new Random(patientName.GetHashCode());
            var physName = new PersonName();

            // Draw order is fixed (sex, first name, last name); reordering changes every generated
            // name.
            var r = physRand.Next(0, 2);

            physName.FirstName = r == 0
                ? _anonymizerNames.MaleNameList[physRand.Next(_maleNamesCount)]
                : _anonymizerNames.FemaleNameList[physRand.Next(_femaleNamesCount)];

            physName.LastName = _anonymizerNames.LastNameList[physRand.Next(_lastNamesCount)];

            return physName;
        }

        #endregion
    }
}
