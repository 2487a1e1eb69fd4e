/*
 * Gives a 2D camera its orientation from a spline model in the scene instead of from its own axes.
 * The SplineCurve property finds that spline lazily. It first looks for a descendant of TopModel
 * whose Id matches SplineCurveId, then falls back to the first spline not hidden from cameras. It
 * caches whichever it finds, keeps SplineCurveId in step and raises the change events. Cut-angle
 * changes are written onto the spline itself, and CameraRight rotates a normal of the spline's
 * centerline by that angle, so the camera follows them.
 */
using System;
using System.Linq;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class CameraCurveMPR2D : CameraXY, ICameraCurve
    {
        /// <summary>
        /// Cached spline. It stays null until the SplineCurve getter finds one or a caller assigns
        /// one.
        /// </summary>
        ISplineModel _splineCurve;
        public Guid SplineCurveId { get; set; }

        #region events
        public event EventHandler SplineCurveChanged;
        public event EventHandler LabelChanged;
        public event EventHandler CutAngleChanged;

        /// <summary>
        /// Fires LabelChanged alongside SplineCurveChanged, so label subscribers hear about every
        /// spline change.
        /// </summary>
        void OnSplineCurveChanged(EventArgs e)
        {
            if (this.SplineCurveChanged != null)
                this.SplineCurveChanged(this, e);
            if (this.LabelChanged != null)
                this.LabelChanged(this, e);
        }
        void OnCutAngleChanged(EventArgs e)
        {
            if (this.CutAngleChanged != null)
                this.CutAngleChanged(this, e);
        }
        #endregion

        public ISplineModel SplineCurve
        {
            get
            {
                // The search runs only while the cache is empty. Once a spline is cached, later
                // reads skip it even if SplineCurveId is changed.
                if (this._splineCurve == null)
                {
                    ISplineModel spl = (from model in this.TopModel.GetAllDecendantsOfType<ISplineModel>()
                                        where model.Id == this.SplineCurveId
                                        select model).FirstOrDefault();
                    // Fallback for when no model carries the stored Id, for example while it is
                    // still an empty Guid.
                    if (spl == null)
                        spl = FindFirstPath();
                    if (spl != null)
                    {
                        this._splineCurve = spl;
                        this.SplineCurveId = spl.Id;
                        // The event fires after the cache is filled, so a handler that reads
                        // SplineCurve gets the cached spline and does not start another search.
                        OnSplineCurveChanged(EventArgs.Empty);
                    }
                }
                return this._splineCurve;
            }
            set
            {
                this._splineCurve = value;
                // Clearing the spline resets the Id to an empty Guid, so the next read searches
                // again and may pick up the first visible spline.
                this.SplineCurveId = (value == null) ? new Guid() : value.Id;
                OnSplineCurveChanged(EventArgs.Empty);
            }
        }
        private ISplineModel FindFirstPath()
        {
            // Only a SceneModel top model is searched; any other kind yields null.
            SceneModel sm = this.TopModel as SceneModel;
            if (sm != null)
            {
                return (from model in sm.GetAllDecendantsOfType<ISplineModel>()
                                where model.HideFromCamera == false
                                select model).FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// The delta is stored on the spline model rather than on the camera. With no spline the
        /// call does nothing and no event fires.
        /// </summary>
        protected override void ChangeCutAngle(float delta)
        {
            if (this.SplineCurve != null)
            {
                this.SplineCurve.CutAngle += delta;
                OnCutAngleChanged(EventArgs.Empty);
            }
        }

        public override Vector3 CameraRight
        {
            get
            {
                if (this.SplineCurve != null)
                {
                    // Takes a normal of the centerline direction, rotates it about that direction
                    // by CutAngle, then negates and normalizes it. Without a spline the result is
                    // Vector3.Zero.
                    Line l = this.SplineCurve.FindCenterline();
                    Vector3 vp = Vector3.GetANormal(l.Direction);
                    Matrix rM = Matrix.RotationAxis(l.Direction, this.SplineCurve.CutAngle);
                    return -Vector3.Normalize(Vector3.TransformNormalOrtho(vp, rM));
                }
                return Vector3.Zero;
            }
        }
    }
}
