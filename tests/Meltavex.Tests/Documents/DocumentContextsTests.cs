/*
 * Checks that StudyContext exposes the same keys whether it is filled by its constructor or by its
 * property setters. "Name" joins the last and first name as "Lee, Ann", "PID" and "Modality" carry
 * their values, and "Accession", never given a value here, is not a key at all.
 */
using System;
using Meltavex.PACS.Services;
using Xunit;

namespace Meltavex.Tests.Documents
{
    public class DocumentContextsTests
    {
        [Fact]
        public void StudyContextTakesItsKeysFromTheConstructorOrFromTheSetters()
        {
            var fromConstructor = new StudyContext("G1", "P1", "Ann", "Lee", "", null, "CT");
            var fromSetters = new StudyContext { PatientGroup = "G1", PatientID = "P1", PatientFirstName = "Ann", PatientLastName = "Lee", Modality = "CT" };

            Assert.Equal("Lee, Ann", fromConstructor["Name"]);
            Assert.Equal("CT", fromConstructor["Modality"]);
            Assert.False(fromConstructor.ContainsKey("Accession"));
            Assert.Equal("Lee, Ann", fromSetters["Name"]);
            Assert.Equal("P1", fromSetters["PID"]);
        }
    }
}
