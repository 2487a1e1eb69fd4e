namespace Meltavex.PACS.Graphics.Drawing.Orientation
{
	public static class PatientPositionExtensions
	{
		/// <summary>
		/// The lying position of a DICOM patient position; head or feet first does not matter,
		/// and the decubitus (side) positions have no prone or supine to give.
		/// </summary>
		public static PatientPosition ToLyingPosition(this Meltavex.Dicom.PatientPosition position)
		{
			switch (position)
			{
				case Meltavex.Dicom.PatientPosition.HeadFirstProne:
				case Meltavex.Dicom.PatientPosition.FeetFirstProne:
					return PatientPosition.Prone;
				case Meltavex.Dicom.PatientPosition.HeadFirstSupine:
				case Meltavex.Dicom.PatientPosition.FeetFirstSupine:
					return PatientPosition.Supine;
				default:
					return PatientPosition.Unknown;
			}
		}
	}
}
