/*
 * Converts between the full Procedure record and the lighter ProcedureIdentifier by copying the
 * eight fields they share. Modality is renamed to ModalityType along the way.
 */
namespace Meltavex.Integration.RIS
{
    public static class ProcedureIdentifierExtensions
    {
        /// <summary>
        /// Fields that ProcedureIdentifier lacks (PatientName, Status, Description, EndDate,
        /// Priority, Notes, HasReport) are left at their defaults. A Procedure sent through
        /// ToProcedureIdentifier and back loses them, and a null argument throws
        /// NullReferenceException.
        /// </summary>
        public static Procedure ToProcedure(this ProcedureIdentifier procedureIdentifier)
        {
            var procedure = new Procedure();
            procedure.Accession = procedureIdentifier.Accession;
            procedure.ModalityType = procedureIdentifier.Modality;
            procedure.PatientGroup = procedureIdentifier.PatientGroup;
            procedure.PatientID = procedureIdentifier.PatientID;
            procedure.ProcedureID = procedureIdentifier.ProcedureID;
            procedure.StartDate = procedureIdentifier.StartDate;
            procedure.StudyUID = procedureIdentifier.StudyUID;
            procedure.FacilityName = procedureIdentifier.FacilityName;

            return procedure;
        }
    }


    public static class ProcedureExtensions
    {
        /// <summary>
        /// Builds a new object field by field, so changing one object's properties afterwards does
        /// not change the other.
        /// </summary>
        public static ProcedureIdentifier ToProcedureIdentifier(this Procedure procedure)
        {
            var procedureId = new ProcedureIdentifier();
            procedureId.Accession = procedure.Accession;
            procedureId.Modality = procedure.ModalityType;
            procedureId.PatientGroup = procedure.PatientGroup;
            procedureId.PatientID = procedure.PatientID;
            procedureId.ProcedureID = procedure.ProcedureID;
            procedureId.StartDate = procedure.StartDate;
            procedureId.StudyUID = procedure.StudyUID;
            procedureId.FacilityName = procedure.FacilityName;

            return procedureId;
        }
    }
}
