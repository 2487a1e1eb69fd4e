/*
 * Adds an extend-curve mode to a freehand path. The context menu item toggles the mode and swaps
 * the container's left mouse bindings, saving the old ones so they can be restored. Entering the
 * mode places a hidden DraggingModel child at the second-to-last control point, shrinks the other
 * point models and centres the camera there. Dragging that model builds a temporary path in
 * _dragPts, which is drawn over the spline and passed on to OnDragCreate at each step. When a path
 * drag ends in extend mode, the drag model is rebuilt at the new end and the camera follows.
 * LoadTextures supplies the texture used to draw the drag models.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Resources;
using OpenTK;
using Point = System.Drawing.Point;
using Region3i = Meltavex.PACS.Graphics.Region3i;
using Vector2 = OpenTK.Vector2;
using Vector3 = OpenTK.Vector3;


namespace Meltavex.PACS.Graphics.Drawing
{
    using System;
    using System.Windows.Controls;
    

    public class FreeHandExtendable : FreehandPath
    {
        /// <summary>
        /// A point model with no context menu and no move of its own; the parent reacts to its
        /// DragEdit events instead.
        /// </summary>
        private class DraggingModel : PointModel
        {
            public DraggingModel() {}

            public override String Name { get { return "Draggable Icon"; }}

            public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
            {
                // Typically this is a hidden object with no points, so don't show a context menu.
            }

            // this isn't needed since we control the parent model
            protected override void DoMove(MouseDrawingArgs e)
            {
            }
        }

        /// <summary>
        /// _added is true only while _endDrM is attached as a child.
        /// </summary>
        private DraggingModel _endDrM;
        private ITexture2D _dragTexture;
        private List<Vector3> _dragPts;
        private bool _added;
        private bool _extendMode;
        /// <summary>
        /// Bindings held from entering extend mode until RestoreMouseBindings copies them back.
        /// </summary>
        private IEnumerable<MouseBinding> _savedMouseBindings;

        // Construction

        //------------------------------
        public FreeHandExtendable()
        {
            ReadOnly = false;
        }

        //------------------------------
        public FreeHandExtendable(Vector3 startPt)
        {
            ReadOnly = false;
        }

        public bool ExtendMode { get { return _extendMode; } set { _extendMode = value; } }

        // Functions

        //------------------------------
        public void LoadTextures()
        {
            // Builds an ARGB texture the size of the bitmap and fills it between lock and unlock;
            // TrackDisposable ties the texture's disposal to this model.
            using (Bitmap bmp = Bitmaps.GetBitmap("circle-2424.png"))
            {
                var stream = PixelStream.FromBitmap(bmp);

                var region = new PixelRegion(stream.PixelRegion.Width,
                    stream.PixelRegion.Height, PixelType.ARGB);

                _dragTexture = GraphicsProvider.CreateSingleTexture2D(
                    region, 1);

                stream.Fill(_dragTexture.LockForWriting());
                _dragTexture.UnlockAll();

                TrackDisposable(_dragTexture);
            }
        }

        //------------------------------
        protected override void DrawSpline(ImageDrawingArgs e)
        {
            base.DrawSpline(e);

            // _dragPts is null before the first drag and cleared at its end, so this strip shows
            // only during an end-point drag.
            if(_dragPts != null && _dragPts.Count > 0)
            {
                // Path points
                e.Renderer.DrawSimple(DrawingType.LineStrip, _dragPts, Color, ToWorldTransform);
            }
        }

        //------------------------------
        protected override void DrawChildPoints(ImageDrawingArgs e,
            IDrawingContainer container)
        {
            // Only visible DraggingModels are drawn here, as white size-24 textured dots at their
            // in-parent positions.
            List<Vector4> dots = new List<Vector4>();

            foreach (var pm in GetAllDecendantsOfType<DraggingModel>())
            {
                if (pm.IsVisibleInContainer(container))
                    dots.Add(new Vector4(pm.InParentPosition, 24));
            }

            e.Renderer.DrawDots(dots, PixelValue.White, _dragTexture, ToWorldTransform);
        }

        //------------------------------
        public override void AddToolStripItems(ToolStripItemCollection menu,
            IDrawingContainer container)
        {
            base.AddToolStripItems(menu, container);

            var toolStripExtendItem = new ToolStripMenuItem("Extend Curve Mode");
            toolStripExtendItem.Checked = _extendMode;
            // The toggle runs first, so ReplaceMouseBindings receives the new mode value, and then
            // a redraw is requested.
            toolStripExtendItem.Click += (o, args) =>
            {
                ToogleExtendMode(container);
                ReplaceMouseBindings(container, _extendMode);
                ChangeSignal.Fire(container, true);
            };
            menu.Add(toolStripExtendItem);
        }

        //------------------------------
        public void ToogleExtendMode(IDrawingContainer container)
        {
            // With no container the mode stays unchanged.
            if(container == null) 
                return;
            _extendMode = _extendMode ? false : true;

            if (_extendMode)
            {
                UpdateDraggableEndPoints();

                if (_endDrM != null)
                    CenterCameraOnPoint(container, _endDrM.WorldCenter);
            }
            else
            {
                RemoveEndDragModel();
            }
        }

        private void ReplaceMouseBindings(IDrawingContainer container, bool extendMode)
        {
            if (extendMode)
            {
                // The cast assumes the container derives from DrawingContainerBase. The current
                // bindings are saved before extend-mode left-button bindings replace them.
                _savedMouseBindings = (container as DrawingContainerBase).ControlSettings.MouseBindings;
                (container as DrawingContainerBase).ControlSettings.ReplaceLeftMouseBindings_ExtendMode();
            }
            else
                RestoreMouseBindings(container);
        }

        public void RestoreMouseBindings(IDrawingContainer container)
        {
            // If nothing was saved, the current bindings stay in place.
            if (_savedMouseBindings != null)
                (container as DrawingContainerBase).ControlSettings.MouseBindings =
                    new List<MouseBinding>(_savedMouseBindings);
        }
        
        //------------------------------
        protected override void EndDragging(MouseDrawingArgs e)
        {
            base.EndDragging(e);

            // After the base class finishes the drag, the end drag model is rebuilt at the new end
            // of the curve and the camera centres on the release point.
            if (_extendMode)
            {
                UpdateDraggableEndPoints();
                CenterCameraOnPoint(e.DrawingContainer, e.WorldCurrent);
            }
        }

        //------------------------------
        private void UpdateDraggableEndPoints()
        {
            try
            {
                // This needs more than two control points. idx2 picks the second-to-last one; with
                // 5 control points it is 3. Children is read at the same index, which assumes
                // children and control points line up.
                int count = Spline.ControlPoints.Count;

                if (count > 2)
                {
                    int idx1 = 1;
                    int idx2 = count - 2;
                    var drawingModel1 = Children[idx1];
                    var drawingModel2 = Children[idx2];
                    var end_pointModel = drawingModel2 as PointModel;

                    // if end-point, replace with a drag-model
                    if (end_pointModel != null)
                    {
                        // Any earlier drag model is detached first, so at most one stays attached.
                        if (_endDrM != null && _added)
                        {
                            RemoveEndDragModel();
                        }

                        _endDrM = new DraggingModel();
                        base.Children.Add(_endDrM);

                        _endDrM.ShowOnAllSlices = true;
                        _endDrM.InParentPosition = end_pointModel.InParentPosition;

                        _added = true;
                        _endDrM.DragEdit += On_DraggingModel_DragEdit;

                        // Every other point model is set to size 0, leaving the drag model as the
                        // only sized point.
                        DisableChildPointModelsHitTest();
                    }
                }

            }
            catch(Exception ex)
            {
                // don't throw anything
            }
        }

        private void RemoveEndDragModel()
        {
            // The field keeps its reference after removal; only _added shows whether it is still a
            // child.
            if (_endDrM == null)
                return;
            _endDrM.RemoveFromParent();
            _endDrM.DragEdit -= On_DraggingModel_DragEdit;
            _added = false;
        }

        private void _startDrM_DragEdit(object sender, MouseDrawingArgs e)
        {
        }

        private void On_DraggingModel_DragEdit(object sender, MouseDrawingArgs e)
        {
            // Start opens a new list with the current point, intermediate steps (None) append, and
            // End clears the list; points are stored in model space, and every step goes on to
            // OnDragCreate.
            if (e.DragOp == DragOp.Start)
            {
                _dragPts = new List<Vector3>();
                _dragPts.Add(Vector3.TransformCoordinate(e.WorldCurrent, FromWorldTransform));
            }
            else if (e.DragOp == DragOp.None)
            {
                _dragPts.Add(Vector3.TransformCoordinate(e.WorldCurrent, FromWorldTransform));
            }
            else if (e.DragOp == DragOp.End)
            {
                _dragPts.Clear();
            }

            OnDragCreate(e);
        }

        //------------------------------
        void CenterCameraOnPoint(IDrawingContainer container, Vector3 pt)
        {
            var camera = container.Camera;
            // Shifts the camera by the gap between its centre and pt, so the camera centre lands
            // on pt.
            camera.ToParentTransform = camera.ToParentTransform * Matrix.Translation(pt - camera.WorldCenter);
            camera.ChangeSignal.Fire(container, false);
        }

        //------------------------------
        private void SwitchEndPoint(int idx, DraggingModel drm, PointModel pm)
        {
            // The point model at idx is replaced by the drag model. Its position is inserted at
            // the same index in _startPoints, Children and the control points, so all three stay
            // aligned.
            var ipp = pm.InParentPosition;
            pm.RemoveFromParent();

            _startPoints.Insert(idx, ipp);
            Children.Insert(idx, drm);
            Spline.ControlPoints.Insert(idx, ipp);

            drm.ShowOnAllSlices = true;
            drm.InParentPosition = ipp;
        }

        //------------------------------
        private void UpdateDragEndPoint(DraggingModel drm, PointModel pm)
        {
            drm.InParentPosition = pm.InParentPosition;
        }

        //------------------------------
        private void DisableChildPointModelsHitTest()
        {
            // Both loops skip DraggingModels; the disable loop sets size 0 and the restore loop
            // sets size 5.
            foreach (var pm in GetAllDecendantsOfType<PointModel>())
            {
                if (pm != null && !(pm is DraggingModel))
                    pm.Size = 0;
            }
        }

        private void RestoreChildPointModels()
        {
            foreach (var pm in GetAllDecendantsOfType<PointModel>())
            {
                if (pm != null && !(pm is DraggingModel))
                    pm.Size = 5;
            }
        }
    } // end of FreeHandExtentable
}
