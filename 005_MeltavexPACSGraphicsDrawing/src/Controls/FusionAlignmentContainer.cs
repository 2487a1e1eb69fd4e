/*
 * Gives a 3D fusion view that, while the scene has an alignment mode set, turns mouse moving
 * operations into transforms on the model that holds the image being aligned, instead of passing
 * them to the base container. The cursor shows the current alignment mode. With the mode at None,
 * every operation falls through to the base behaviour. After an aligned operation the scene's
 * change signal is fired. Click and double-click handling are overridden to do nothing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Resources;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public class FusionAlignmentContainer : FusionContainer3D
    {
        public FusionAlignmentContainer() 
        {
            // Only the parameterless constructor turns this off; the constructor taking a scene
            // and camera keeps the base value.
            MoveOnBoundingBoxChanged = false;
        }

        public FusionAlignmentContainer(SceneModel scene, ICamera camera) : base(scene, camera) { }

        public override System.Windows.Forms.Cursor Cursor
        {
            get
            {
                // With no scene there is no mode to show, so the base cursor is used; any mode
                // other than the three listed also falls back to it.
                if (Scene == null)
                    return base.Cursor;

                switch (Scene.AlignMode)
                {
                    case AlignmentMode.Translate:
                        return Resources.Bitmaps.GetCursor("alignTranslate.cur");
                    case AlignmentMode.Rotate:
                        return Resources.Bitmaps.GetCursor("alignRotate.cur");
                    case AlignmentMode.Scale:
                        return Resources.Bitmaps.GetCursor("alignScale.cur");
                    default:
                        return base.Cursor;
                }
            }

            set { base.Cursor = value; }
        }

        protected override void SetupControlViewSettings(FixedView fixedView)
        {
            this.ControlSettings = Drawing.ControlSettings.GetDefaultFusionAlignmentControlSettings();
            ViewSettings.SetDefaultMprViewSettings(this.ViewSettings);
        }

        /// <summary>
        /// Returns the first grid whose presentation ID equals the scene's current series ID, or
        /// null when none matches.
        /// </summary>
        private Image3DGrid GetSelectedGrid()
        {
            foreach (var grid in Scene.GetAllDecendantsOfType<Image3DGrid>())
            {
                if (Scene.CurrentSeriesID == grid.PixelRegion.PresentationID)
                {
                    return grid;
                }
            }
            return null;
        }

        protected override void InterpretMovingOperation(MovingOperation op, float delta)
        {
            if (Scene.AlignMode == AlignmentMode.None)
            {
                base.InterpretMovingOperation(op, delta);
                return;
            }

            // The grid to move is found by matching its pixel info presentation ID to the scene's
            // alignment ID, not the current series.
            var gridModel = Scene.GetAllDecendantsOfType<Image3DGrid>().FirstOrDefault(g => g.PixelRegion.PixelInfo.PresentationId == Scene.FusionAlignmentID);
            var frameOfReferenceModelCount = Scene.GetAllDecendantsOfType<FrameOfReferenceModel>().Count();
            // By default the subseries that owns the grid is the model that gets moved.
            IDrawingModel model = gridModel.GetFirstAncestorsOfType<SubSeriesModel>();

            // between frame of reference alignment, get closest fore parent frame of reference and move
            if (frameOfReferenceModelCount > 1)
            {
                // With two or more frames of reference in the scene, the grid's nearest
                // frame-of-reference ancestor is moved instead, so everything under it shifts
                // together.
                model = gridModel.GetFirstAncestorsOfType<FrameOfReferenceModel>();
            }
            
            if (model != null)
            {
                switch (op)
                {
                    case MovingOperation.Vertical:
                        // Each step is composed onto the existing parent transform, so movements
                        // add up; vertical movement runs against the camera's up vector and
                        // horizontal along its right vector, scaled by delta.
                        model.ToParentTransform *= Matrix.Translation(-Camera.CameraUp * delta);
                        break;
                    case MovingOperation.Horizontal:
                        model.ToParentTransform *= Matrix.Translation(Camera.CameraRight * delta);
                        break;
                    case MovingOperation.Roll:
                        // Moving to the world center, rotating and moving back makes the rotation
                        // pivot on the world center; the angle is delta divided by 10 and negated,
                        // so a delta of 5 gives -0.5.
                        model.ToParentTransform *= Matrix.Translation(-Camera.WorldCenter) * Matrix.RotationAxis(Camera.CameraForward, -delta / 10f) * Matrix.Translation(Camera.WorldCenter);
                        break;
                    case MovingOperation.Zoom:
                        // A delta of 2 gives a factor of 0.8 (shrink) and a delta of -2 gives 1.2
                        // (grow), applied evenly on all axes about the world center.
                        var zoom = (1f - delta / 10f);
                        model.ToParentTransform *= Matrix.Translation(-Camera.WorldCenter) * Matrix.Scaling(zoom, zoom, zoom) * Matrix.Translation(Camera.WorldCenter);
                        break;
                }
            }

            // Fired even when no model was found.
            Scene.ChangeSignal.Fire(this, false);
        }

        protected override void MouseFilter_MouseDoubleClick(object sender, MouseEventArgs e) {}

        protected override void OnMouseClick(MouseEventArgs e){ }
    }
}
