/*
 * Holds the dictation request read from an XML file by XmlSerializer; DictationLauncher copies the
 * non-empty fields into startup arguments.
 */
namespace Meltavex.Applications.Multimedia.DictationLauncher
{
	public class FileBasedDictationStartupParameters
	{
		/// <summary>
		/// An int, so a missing element deserializes as 0, which is still passed on as "0".
		/// </summary>
		public int RemotePort { get; set; }
		public string RemoteAddress { get; set; }
		public string RemotingObject { get; set; }

		public string PatientID { get; set; }
		public string PatientGroup { get; set; }
		public string AccessionNumber { get; set; }
		public string StudyUID { get; set; }
		public string Ticket { get; set; }
		public string ContextDisplay { get; set; }

		public string Facility { get; set; }
		public string Modality { get; set; }

		public string Message { get; set; }
		public string AudioFormType { get; set; }
		public string FileName { get; set; }
		public string Procedure { get; set; }
	}
}
