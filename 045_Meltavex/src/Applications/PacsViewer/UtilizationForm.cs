/*
 * Dialog that shows which study is meant and returns the position and comment entered; OK and
 * Cancel both close it without checks.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// Asks for the utilization position and a comment on the study it names.
	/// </summary>
	public partial class UtilizationForm : Form
	{
		public UtilizationForm(string studyID, string studyUID, string accessionNum, string patientID, string lastName,
			string firstName, DateTime? birthDate, string anatomicalArea, string modality, string patientGroup)
		{
			InitializeComponent();
			// Two lines: name, patient ID and short birth date, then accession number (the study
			// UID when that is empty), modality and area; a null birth date leaves a blank.
			infoLabel.Text = string.Format("{0}, {1} ({2}) {3}\n{4} {5} {6}", lastName, firstName, patientID,
				birthDate.HasValue ? birthDate.Value.ToShortDateString() : string.Empty,
				string.IsNullOrEmpty(accessionNum) ? studyUID : accessionNum, modality, anatomicalArea);
		}

		public string Position
		{
			// Trimmed, so blank input gives an empty string.
			get { return positionCombo.Text.Trim(); }
		}

		public string Comment
		{
			get { return commentBox.Text; }
		}
	}
}
