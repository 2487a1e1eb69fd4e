using System.Collections.Generic;
using Meltavex.Integration.RIS;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
	/// <summary>
	/// What a dictation is saved against: the RIS to send it to, the procedure and patient, and the
	/// reports the procedure already has.
	/// </summary>
	public class SavingContext
	{
		public SavingContext()
		{
			ConnectionInfo = new ConnectionInfo();
			ProcedureIdentifier = new ProcedureIdentifier();
			Patient = new Patient();
			Procedure = new Procedure();
			ExistingReports = new List<DiagnosticReport>();
		}

		public ConnectionInfo ConnectionInfo { get; set; }
		public ProcedureIdentifier ProcedureIdentifier { get; set; }
		public Patient Patient { get; set; }
		public Procedure Procedure { get; set; }
		public List<DiagnosticReport> ExistingReports { get; set; }
	}
}
