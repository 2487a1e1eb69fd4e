/*
 * Represents one face of a Box as a draggable cross plane, shown as a green line in MPR views. The
 * line is the intersection of this plane with the view's drawing plane, clipped against the other
 * planes of the parent box so it stays inside the box. Dragging any face moves the whole parent
 * box.
 */
using System.Collections.Generic;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class BoxPlane : CrossPlaneModel
    {
        internal BoxPlane(Plane p)
        {
            _plane = p;
            Color = PixelValue.Green;
            DrawType = DrawType.Tool;
        }

        public override string Name
        {
            get
            {
                return "Box Plane";
            }
        }

        public override AnnotationMouseMode MouseMode
        {
            get
            {
                return AnnotationMouseMode.DragCreate | AnnotationMouseMode.DragEdit;
            }
        }

        public override Plane CrossPlane
        {
            get
            {
                return _plane;
            }

            set
            {
                _plane = value;
            }
        }

        /// <summary>
        /// Returns the parent box's live plane list, including this plane, or null when the parent
        /// is not a Box.
        /// </summary>
        public List<BoxPlane> AllPlanes
        {
            get
            {
                var p = Parent as Box;
                if (p != null)
                {
                    return p.Planes;
                }
                return null;
            }
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer drawingContainer)
        {
            return (drawingContainer.FixedView & FixedView.GroupMprAny) != 0 && base.DoesIntersect(mousePoint, drawingContainer);
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return (container.FixedView & FixedView.GroupMprAny) != 0 && base.IsVisibleInContainer(container);
        }

        /// <summary>
        /// Besides the base rules, also redraws in the 3D view on every non-rapid change.
        /// </summary>
        public override bool ShouldRedrawOnChange(IDrawingContainer container, ChangeSignalArgs e)
        {
            return base.ShouldRedrawOnChange(container, e) || (!e.Rapid && container.FixedView == FixedView.ThreeD);
        }

        protected override IEnumerable<Line> GetLinesToDraw(IDrawingContainer container)
        {
            return new List<Line>() { GetLine(container) };
        }

        /// <summary>
        /// Starts from the full intersection line and clips it once per other plane of the box;
        /// planes parallel to the view's drawing plane are skipped.
        /// </summary>
        public Line GetLine(IDrawingContainer container)
        {
            var line = Line.FromPlanesIntersection(WorldCrossPlane, container.DefaultDrawingPlane);
            var planes = AllPlanes;

            if (planes != null)
            {
                foreach (var p in planes)
                {
                    var plane = p.WorldCrossPlane;

                    if (p != (object)this && !Plane.Parallel(plane, container.DefaultDrawingPlane))
                    {
                        line = Line.Clip(line, plane);
                    }
                }
            }
            return line;
        }

        /// <summary>
        /// Does not move this plane alone: it asks the parent Box to move as a whole and fires the
        /// parent's change signal with the rapid flag set. Without a Box parent the drag does
        /// nothing.
        /// </summary>
        public override void OnDragCreate(MouseDrawingArgs e)
        {
            var p = Parent as Box;
            if (p != null)
            {
                p.Move(e);
                Parent.ChangeSignal.Fire(e.DrawingContainer, true);
            }
        }

        public override void AddToolStripItems(System.Windows.Forms.ToolStripItemCollection menu, IDrawingContainer container)
        {
        }

    }
}
