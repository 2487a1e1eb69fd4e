/*
 * Lists DICOM photometric interpretations and declares an enumerator returning file paths.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
	public enum PhotoEnum
	{
		MONOCHROME1,
		MONOCHROME2,
		PALETTE_COLOR,
		RGB,
		HSV,
		ARGB,
		CMYK,
		YBR_FULL,
		YBR_FULL_422,
		YBR_PARTIAL_422,
		YBR_PARTIAL_420,
		YBR_ICT,
		YBR_RCT
	}

	public interface IFileEnumerator
	{
		IEnumerable<string> GetPaths();
	}
}
