/*
 * Declares calibration choices: none, estimated from DPI, or read from EDID.
 */
namespace Meltavex.PACS.Graphics.Drawing.Settings
{
	public enum CalibrationMethod
	{
		None,
		EstimatedFromDpi,
		ReadFromEdid
	}
}
