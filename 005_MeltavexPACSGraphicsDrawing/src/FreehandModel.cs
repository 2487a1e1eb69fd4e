using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// A closed outline in its local XY plane given by its points in that plane; the points are
    /// the control points of its closed spline.
    /// </summary>
    public class FreehandModel : Spline2DModel
    {
        public FreehandModel()
        {
            Spline.Closed = true;
        }

        public List<Vector2> Points
        {
            get { return Spline.ControlPoints.Select(v => new Vector2(v.X, v.Y)).ToList(); }
            set
            {
                Spline.SetControlPoints(value.Select(p => new Vector3(p, 0)));
                ChangeSignal.Fire();
            }
        }
    }
}
