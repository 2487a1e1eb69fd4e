namespace Meltavex.PACS.Graphics.Drawing.Orientation
{
	/// <summary>
	/// How the patient lies, as the endoscopic views label it ("Prone: ", "Supine: "). Kept apart
	/// from the DICOM Meltavex.Dicom.PatientPosition (head/feet first), which converts to it with
	/// ToLyingPosition.
	/// </summary>
	public enum PatientPosition
	{
		Unknown,
		Prone,
		Prone_LateralLeft,
		Prone_LateralRight,
		Prone_Lithotomy,
		Supine,
		Supine_LateralLeft,
		Supine_LateralRight,
		Supine_Lithotomy
	}
}
