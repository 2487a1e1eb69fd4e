namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// An edge of a Box: the line where two of its planes meet, trimmed by the other planes of the
    /// box so only the part inside it remains.
    /// </summary>
    public class BoxPlaneIntersection : PlaneIntersection
    {
        private readonly BoxPlane _first;
        private readonly BoxPlane _second;

        public BoxPlaneIntersection(BoxPlane first, BoxPlane second)
        {
            _first = first;
            _second = second;
        }

        public override Line WorldLine
        {
            get
            {
                var line = Line.FromPlanesIntersection(_first.WorldCrossPlane, _second.WorldCrossPlane);
                var planes = _first.AllPlanes;
                if (planes != null)
                {
                    foreach (var p in planes)
                    {
                        if (p != _first && p != _second)
                        {
                            line = Line.Clip(line, p.WorldCrossPlane);
                        }
                    }
                }
                return line;
            }
        }
    }
}
