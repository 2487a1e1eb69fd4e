using System;
using System.Linq;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// The intention of this class is to override the DoesIntersect
	/// method and call the base class.  This allows the LabelModel
	/// to be left-clickable like normal drawing models.
	/// 
	/// There are two parts to consider:
	/// 1. LabelModel is a drawing model, therefore, the default behavior for clicking
	///	on a model is to move it file
	///	
	///	2. When a mouse click occurs, the system loops over all the models in the
	///	container at that level and asks them if they DoesIntersect the mouse point.
	///	If they answer true, the event is set to them.  This means that a label that is
	///	not visible, should return false from the query.  In the derived class, there
	///	is no concept of visible, so the DoesIntersect instead returns if the label is
	///	hovering over the defined label text area. 
	/// </summary>
	internal class LabelModelClickable : LabelModel
	{
		public LabelModelClickable()
		{
			
		}

		/// <summary>
		/// Does the current location of the mouse point intersect the label?
		/// </summary>
		/// <param name="mousePoint"></param>
		/// <param name="container"></param>
		/// <returns></returns>
		public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
		{
			// Both checks come first so a hidden label or one with no text never claims the click,
			// leaving the event free for models beneath it.
			if(Visible	/* Can't fail to see it */
				&& ModelValid /* Must have text to see anything */
				)
			{
				RectangleF textBounds = GetBounds(container);
				if(textBounds.Contains(new PointF(mousePoint.X, mousePoint.Y)))
				{
					// Returning true hands the event to this label, so the cursor is reset to the
					// normal pointer while hovering over its text.
					Cursor = DefaultCursor;
					return true;					
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the text rectangle in window coordinates, placed relative to the projected
		/// anchor by Alignment and Pad, matching how the text is laid out around the anchor.
		/// </summary>
		protected override RectangleF GetBounds(IDrawingContainer container)
		{
			Size textSize = GetSize(container);
			int width = textSize.Width;
			int height = textSize.Height;
			Vector3 wcLabelAnchor = GetWorldAnchorPoint(container);
			Matrix xform = container.ViewTransform * container.ProjectionTransform;
			// The anchor goes world to view to projection to window, so the rectangle lives in the
			// same space as the mouse point it is tested against.
			Vector4 wsLabelAnchor = Vector3.Transform(wcLabelAnchor, xform * container.Viewport.ToWindowTransform);
			Vector2 wsTextPoint = new Vector2(wsLabelAnchor.X, wsLabelAnchor.Y);
			
			switch(Alignment)
			{
				case System.Drawing.ContentAlignment.TopLeft:
				case System.Drawing.ContentAlignment.MiddleLeft:
				case System.Drawing.ContentAlignment.BottomLeft:
					wsTextPoint.X += Pad; break;
				case System.Drawing.ContentAlignment.TopCenter:
				case System.Drawing.ContentAlignment.MiddleCenter:
				case System.Drawing.ContentAlignment.BottomCenter: 
					// Integer halving: a 13 pixel wide text shifts left by 6, leaving the box one
					// pixel right of exact centre.
					wsTextPoint.X -= width / 2; break;
				case System.Drawing.ContentAlignment.TopRight:
				case System.Drawing.ContentAlignment.MiddleRight:
				case System.Drawing.ContentAlignment.BottomRight:
					// Right alignment puts the whole text plus the pad to the left of the anchor;
					// for width 80 and Pad 10 the box starts 90 pixels left.
					wsTextPoint.X -= width + Pad; break;
			}

			switch(Alignment)
			{
				case System.Drawing.ContentAlignment.TopLeft:
				case System.Drawing.ContentAlignment.TopCenter:
				case System.Drawing.ContentAlignment.TopRight:
				    // Top alignment moves the box down by Pad, so the text hangs below the anchor
				    // in window coordinates where Y grows downward.
				    wsTextPoint.Y += Pad; break;
				case System.Drawing.ContentAlignment.MiddleLeft:
				case System.Drawing.ContentAlignment.MiddleCenter:
				case System.Drawing.ContentAlignment.MiddleRight:
					wsTextPoint.Y -= height / 2; break;
				case System.Drawing.ContentAlignment.BottomLeft:
				case System.Drawing.ContentAlignment.BottomCenter:
				case System.Drawing.ContentAlignment.BottomRight:
				    // Bottom alignment lifts the box by its full height plus Pad so the text sits
				    // above the anchor.
				    wsTextPoint.Y -= height + Pad; break;
			}

			return new RectangleF(wsTextPoint.X, wsTextPoint.Y, width, height);
		}
	}
}
