/*
 * Base drawing models for the scene tree. DummyModel is a fixed node: finished, not moveable, with
 * no draw type, stage or views. It reports itself as not visible, is never hit by the mouse and
 * draws nothing. EmptyModel and the frame-of-reference models build on it. EmptyModel is a visible
 * container that draws its visible children. CopyParentModel takes its draw settings, name, menu,
 * visibility and mouse mapping from its parent.
 */
using System.Windows;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;


namespace Meltavex.PACS.Graphics.Drawing
{
    public abstract class DummyModel : DrawingModel
    {
        public DummyModel()
        {
            // These start values mark the node as complete and static, so it never enters an
            // interactive drawing stage.
            ModelFinished = true;
            Moveable = false;
            DrawStage = DrawStage.Stage0_None;
            DrawType = DrawType.None;
            VisibleViews = FixedView.None;
        }

        /// <summary>
        /// The node has no geometry to check, so it always counts as valid.
        /// </summary>
        public override bool ModelValid
        {
            get { return true; }
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return false;
        }

        public override AnnotationMouseMode MouseMode
        {
            get { return AnnotationMouseMode.None; }
        }

        /// <summary>
        /// No geometry means no mapping, so a fresh Vector3 comes back whatever the mouse point is.
        /// </summary>
        public override Vector3 MouseToWorld(Vector2 mousePoint,
                                             IDrawingContainer container)
        {
            return new Vector3();
        }

        /// <summary>
        /// Hit tests always miss, so the node can't be picked with the mouse.
        /// </summary>
        public override bool DoesIntersect(Vector2 mousePoint,
                                           IDrawingContainer container)
        {
            return false;
        }

        public override void Draw(ImageDrawingArgs e)
        {}
    }

    public class EmptyModel : DummyModel
    {
        /// <summary>
        /// It reports itself visible so that a parent's visibility check lets its children be
        /// drawn.
        /// </summary>
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return true;
        }

        public override string Name
        {
            get { return "Empty Model"; }
        }

        public override void Draw(ImageDrawingArgs e)
        {
            // Each child decides its own visibility for e.Container. Visible children are drawn
            // with the same arguments, in Children order.
            foreach (IDrawingModel model in Children)
            {
                if (model.IsVisibleInContainer(e.Container))
                {
                    model.Draw(e);
                }
            }
        }
    }

    public abstract class CopyParentModel : DrawingModel
    {
        protected override void OnParentChanged()
        {
            // The values are copied only when the parent changes, so later edits on the parent
            // aren't picked up. When the parent becomes null, the old values stay.
            base.OnParentChanged();
            if (Parent != null)
            {
                DrawType = Parent.DrawType;
                DrawStage = Parent.DrawStage;
                VisibleViews = Parent.VisibleViews;
            }
        }
        
        public override string Name
        {
            // Without a parent the name is empty rather than null.
            get { return Parent == null ? "" : Parent.Name; }
        }

        public override bool HasClickMenu
        {
            get { return Parent != null && Parent.HasClickMenu; }
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return Parent != null && Parent.IsVisibleInContainer(container);
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint,
                                             IDrawingContainer container)
        {
            // With no parent the result is a fresh Vector3; otherwise the parent's mapping is used
            // unchanged.
            return Parent == null
                     ? new Vector3()
                     : Parent.MouseToWorld(mousePoint, container);
        }
    }

    public class FrameOfReferenceModel : DummyModel
    {
        /// <summary>
        /// It carries the UID string but otherwise acts like any DummyModel.
        /// </summary>
        public string FrameOfReferenceUID { get; set; }

        public override string Name
        {
            get { return "Frame of Reference"; }
        }
    }

    public class SubSeriesModel : DummyModel
    {
        public override string Name
        {
            get { return "Subseries Frame of Reference"; }
        }
    }
}
