using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// The scene's clipping box: six ClippingPlane children, one on each face of the given bounds,
    /// facing inward.
    /// </summary>
    public class ClippingPlaneList : Box
    {
        public ClippingPlaneList(BoundingBox box)
            :
            base(box.GetInwardPlanes().Select(p => new ClippingPlane(p)))
        { }

        public override string Name
        {
            get
            {
                return "Clipping Planes";
            }
        }

        public IEnumerable<ClippingPlane> ClippingPlanes
        {
            get
            {
                return Planes.OfType<ClippingPlane>();
            }
        }

        /// <summary>
        /// The box the planes currently enclose.
        /// </summary>
        public BoundingBox GetClippingBox()
        {
            return GetBoundingBox();
        }
    }
}
