/*
 * Drives the patient CD creators through reflection, because the concrete creator types and their
 * steps are not public. Create builds a creator from a type name. Call invokes a parameterless
 * method declared on PatientCDCreator, and Set writes one of its fields. StagedIsoCreator stages
 * two DICOM images made with dcmtk's dump2dcm, copies dcmgpdir into a tools folder, and points the
 * ISO creator at both. The tests run the creator's steps in a fixed order and read the resulting
 * ISO back with DiscUtils, deleting their temporary root in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using DiscUtils.Iso9660;
using Meltavex.Applications.PacsViewer;
using Xunit;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// The patient CD creators as CDBurningProviders makes them (by type, non-public): the ISO
    /// creator writes the staged study and the DICOMDIR it makes into an ISO 9660 image, and the
    /// IMAPI2 disc creator finds no recorder on the stand-in disc master.
    /// </summary>
    public class PatientCDCreatorTests
    {
        /// <summary>
        /// The non-public creator types and the Strings resource class are looked up by full name
        /// in the assembly that holds PatientCDCreator.
        /// </summary>
        private static readonly Assembly Library = typeof(PatientCDCreator).Assembly;
        /// <summary>
        /// Covers public and non-public instance members, so Call and Set can reach protected or
        /// private steps and fields.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        private static PatientCDCreator Create(string typeName)
        {
            // The throwOnError argument of true makes a wrong type name fail at once instead of
            // returning null. The second true lets Activator use a non-public parameterless
            // constructor.
            return (PatientCDCreator)Activator.CreateInstance(Library.GetType("Meltavex.Applications.PacsViewer." + typeName, true), true);
        }

        private static object Call(object creator, string method)
        {
            try
            {
                // Only methods declared on PatientCDCreator with no parameters are found. If the
                // method is virtual, Invoke runs the concrete creator's override.
                return typeof(PatientCDCreator).GetMethod(method, Any, null, Type.EmptyTypes, null).Invoke(creator, null);
            }
            catch (TargetInvocationException e)
            {
                // Unwraps the reflection wrapper, so a failing step surfaces as its own exception
                // type and message.
                throw e.InnerException;
            }
        }

        private static void Set(object creator, string field, object value)
        {
            // The field must be declared on PatientCDCreator itself, since the lookup starts at
            // that type and not at the concrete creator.
            typeof(PatientCDCreator).GetField(field, Any).SetValue(creator, value);
        }

        private static string Strings(string name)
        {
            // Lets a test compare a message with the same resource text the library uses.
            return (string)Library.GetType("Meltavex.Applications.PacsViewer.Strings", true).GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
        }

        // A secondary-capture image written by dcmtk's dump2dcm.
        private static void WriteImage(string path, int number)
        {
            // The dump text goes to a sibling file with .txt appended, which is removed once it
            // has been converted.
            string dump = path + ".txt";
            File.WriteAllText(dump,
                "(0008,0016) UI =SecondaryCaptureImageStorage\n" +
                "(0008,0018) UI [1.2.826.0.1.3680043.2.1143.9." + number + "]\n" +
                "(0008,0060) CS [OT]\n" +
                "(0010,0010) PN [Test^Patient]\n(0010,0020) LO [PID1]\n" +
                "(0020,000d) UI [1.2.826.0.1.3680043.2.1143.7]\n(0020,000e) UI [1.2.826.0.1.3680043.2.1143.8]\n" +
                "(0020,0010) SH [1]\n(0020,0011) IS [1]\n(0020,0013) IS [" + number + "]\n" +
                "(0028,0002) US 1\n(0028,0004) CS [MONOCHROME2]\n(0028,0010) US 2\n(0028,0011) US 2\n" +
                "(0028,0100) US 8\n(0028,0101) US 8\n(0028,0102) US 7\n(0028,0103) US 0\n" +
                "(7fe0,0010) OB 01\\02\\03\\04\n");
            // WaitForExit is required: the output file must exist before the assertion runs and
            // before the dump is deleted.
            Process.Start(new ProcessStartInfo("dump2dcm", "-g \"" + dump + "\" \"" + path + "\"") { UseShellExecute = false }).WaitForExit();
            File.Delete(dump);
            // Fails here when dump2dcm produced nothing, rather than later in the ISO comparison.
            Assert.True(File.Exists(path));
        }

        private static PatientCDCreator StagedIsoCreator(string root, string fileName)
        {
            // Images 1 and 2 differ in their SOP instance UID suffix and instance number.
            string staging = Path.Combine(root, "Prep");
            string series = Path.Combine(staging, "DICOM", "ST1", "SE1");
            Directory.CreateDirectory(series);
            WriteImage(Path.Combine(series, "IM1"), 1);
            WriteImage(Path.Combine(series, "IM2"), 2);

            // The unpacked CD tools hold dcmgpdir; here it is dcmtk's.
            string tools = Path.Combine(root, "Tools");
            Directory.CreateDirectory(tools);
            // Needs dcmtk's dcmgpdir at /usr/bin; File.Copy throws when it is absent.
            File.Copy("/usr/bin/dcmgpdir", Path.Combine(tools, "dcmgpdir"));

            PatientCDCreator creator = Create("IMAPI2PatientISOCreator");
            // FileName is looked up on the concrete type rather than on PatientCDCreator.
            creator.GetType().GetProperty("FileName").SetValue(creator, fileName);
            Set(creator, "_stagingDir", staging);
            Set(creator, "_patientCDDir", tools);
            return creator;
        }

        [Fact]
        public void IsoCreatorWritesTheStudyAndItsDicomDirIntoAnIso9660Image()
        {
            string root = Path.Combine(Path.GetTempPath(), "PatientISO" + Guid.NewGuid().ToString("N"));
            string output = Path.Combine(root, "Out");
            Directory.CreateDirectory(output);
            try
            {
                PatientCDCreator creator = StagedIsoCreator(root, "Patient.iso");
                // FilePath is static and so shared by every creator; the ISO is expected at
                // FilePath combined with FileName.
                PatientCDCreator.FilePath = output;

                // CreateDICOMDir must run before BurnCD, because the image is compared with a
                // DICOMDIR that exists in staging.
                creator.Initialize();
                Call(creator, "CheckForDisc");
                Call(creator, "CreateDICOMDir");
                Call(creator, "BurnCD");
                Call(creator, "EndCDCreation");

                string staging = Path.Combine(root, "Prep");
                using (FileStream iso = File.OpenRead(Path.Combine(output, "Patient.iso")))
                using (CDReader reader = new CDReader(iso, true))
                {
                    foreach (string name in new[] { "DICOMDIR", @"DICOM\ST1\SE1\IM1", @"DICOM\ST1\SE1\IM2" })
                    {
                        using (Stream file = reader.OpenFile(name, FileMode.Open))
                        using (MemoryStream copy = new MemoryStream())
                        {
                            file.CopyTo(copy);
                            // Byte-for-byte equality with the staged file shows that the image
                            // holds the staged study and its DICOMDIR unchanged.
                            Assert.Equal(File.ReadAllBytes(Path.Combine(staging, name.Replace('\\', Path.DirectorySeparatorChar))), copy.ToArray());
                        }
                    }
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void IsoInAFolderThatDoesNotExistIsNotWrittenAndRaisesNothing()
        {
            string root = Path.Combine(Path.GetTempPath(), "PatientISO" + Guid.NewGuid().ToString("N"));
            string missing = Path.Combine(root, "NoSuchFolder");
            try
            {
                PatientCDCreator creator = StagedIsoCreator(root, "Patient.iso");
                PatientCDCreator.FilePath = missing;

                // Any exception from a step fails the test, because Call rethrows it.
                creator.Initialize();
                Call(creator, "CheckForDisc");
                Call(creator, "BurnCD");
                Call(creator, "EndCDCreation");

                // The folder still not existing shows that no step created it or wrote the ISO.
                Assert.False(Directory.Exists(missing));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void DiscCreatorStopsWhenNoRecorderIsFound()
        {
            PatientCDCreator creator = Create("IMAPI2PatientCDCreator");

            Exception e = Assert.Throws<Exception>(() => creator.Initialize());
            // The message must equal the library's resource string XPPatientCDCreator0004.
            Assert.Equal(Strings("XPPatientCDCreator0004"), e.Message);
        }
    }
}
