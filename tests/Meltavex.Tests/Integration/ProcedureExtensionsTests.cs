/*
 * Round-trips a Procedure through ToProcedureIdentifier and back. Accession, modality, procedure
 * ID, study UID and facility survive. Notes comes back null and HasReport false, so the identifier
 * does not carry them.
 */
using System;
using Meltavex.Integration.RIS;
using Xunit;

namespace Meltavex.Tests.Integration
{
    public class ProcedureExtensionsTests
    {
        [Fact]
        public void ProcedureToIdentifierKeepsKeysAndMapsModality()
        {
            var procedure = new Procedure
            {
                Accession = "ACC1", ModalityType = "CT", PatientGroup = "G", PatientID = "P1",
                ProcedureID = 42, StartDate = new DateTime(2020, 1, 2), StudyUID = "1.2.3",
                FacilityName = "Main", Notes = "dropped", HasReport = true
            };

            var back = procedure.ToProcedureIdentifier().ToProcedure();

            Assert.Equal("ACC1", back.Accession);
            Assert.Equal("CT", back.ModalityType);
            Assert.Equal(42, back.ProcedureID);
            Assert.Equal("1.2.3", back.StudyUID);
            Assert.Equal("Main", back.FacilityName);
            Assert.Null(back.Notes);
            Assert.False(back.HasReport);
        }
    }
}
