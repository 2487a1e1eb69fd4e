/*
 * Describes a node in a tree of drawable models: each has an Id, a parent and children, and a
 * settable transform to its parent from which the read-only world transform is exposed. A
 * container calls it to test visibility and mouse hits, draw, decide redraws on change signals,
 * order children and route mouse create, edit and menu events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IDrawingModel : IChangeSignalOwner, IDisposable
	{
		Guid Id { get; set; }
		IDrawingModel Parent { get; set; }
		DrawingModelCollection Children { get; }
		IGraphicsProvider GraphicsProvider { get; }
		Matrix ToParentTransform { get; set; }				// Use this to modify primary transform
		Matrix ToWorldTransform { get; }                    // Do not modify directly *** Read only value ***
		event EventHandler TransformChanged;

		Vector3 MouseToWorld( Vector2 mousePoint, IDrawingContainer container );
		bool ShouldSave { get; }
		bool IsVisibleInContainer( IDrawingContainer container );
		bool DoesIntersect( Vector2 mousePoint, IDrawingContainer container );
		void Draw( ImageDrawingArgs e );
		bool ShouldContainerDrawChildren { get; }
		bool ShouldRedrawOnChange( IDrawingContainer container, ChangeSignalArgs e );
		IEnumerable<IDrawingModel> GetSortedChildren( IDrawingContainer container );
		BoundingBox? WorldBoundingBox { get; }
		void OnMouseMove( MouseDrawingArgs e );
		void OnDragCreate( MouseDrawingArgs e );
		void OnDragEdit( MouseDrawingArgs e );
		void OnClickCreate( MouseDrawingArgs e );
		void OnClickMenu( MouseDrawingArgs e );
		event EventHandler CursorChanged;
		Cursor Cursor { get; }
		string Name { get; }
		FixedView VisibleViews { get; set; }
		/// <summary>
		/// MouseMode is a flags value, so one model may combine ClickCreate, DragCreate and
		/// DragEdit.
		/// </summary>
		AnnotationMouseMode MouseMode { get; }
		bool HasClickMenu { get; }
	}
}
