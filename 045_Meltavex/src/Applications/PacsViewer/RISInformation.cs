using System;

using Meltavex.Integration.RIS;
using Meltavex.Pacs.Documents;
using Patient = Meltavex.Integration.RIS.Patient;

namespace Meltavex.Applications.PacsViewer {
	/// <summary>
	/// Fetches the RIS order, patient and procedure of a study from the RIS integration service of
	/// the study's data source. The study browser and the study form run RetrieveRISInfo through a
	/// RISInfoRetriever delegate (BeginInvoke/EndInvoke) and show the result in RISInformationForm.
	/// </summary>
	internal static class RISInformation {
		/// <summary>
		/// What the RIS knows of one procedure.
		/// </summary>
		public class RISOrderProceduresInfo {
			public Patient Patient { get; set; }
			public Order Order { get; set; }
			public Procedure Procedure { get; set; }
		}

		public delegate RISOrderProceduresInfo RISInfoRetriever(PatientStudyDocumentData study);

		/// <summary>
		/// Asks the RIS of the study's data source for the study's procedure details. Returns null
		/// when the data source has no RIS integration service; errors of the service reach the
		/// caller (through EndInvoke).
		/// </summary>
		public static RISOrderProceduresInfo RetrieveRISInfo(PatientStudyDocumentData study) {
			IIntegration ris = study.Datasource.GetMeltavexServiceInterface<IIntegration>();
			if(ris == null)
				return null;

			Patient patient;
			Order order;
			Procedure procedure;
			ris.GetProcedureDetails(new ProcedureIdentifier
				{
					PatientGroup = study.Patient.PatientGroup,
					PatientID = study.Patient.ID,
					StudyUID = study.StudyInstanceUID,
					Accession = study.AccessionNumber,
					Modality = study.Modality
				}, out patient, out order, out procedure);

			return new RISOrderProceduresInfo { Patient = patient, Order = order, Procedure = procedure };
		}
	}
}
