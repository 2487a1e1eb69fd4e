/*
 * Text attached to an annotation: its string, the point it anchors to, and a switch to hide it.
 */
using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging {
	public interface IAnnotationText {
		bool HideText { get; set; }
		string GetText();
		PointF GetTextAnchor();
	}
}
