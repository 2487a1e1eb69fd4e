using System;
using System.Collections.Generic;
using System.Drawing;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    internal class SingleImageFinding : SRFinding
    {
        /// <summary>
        /// Set by the first geometry added; later geometries must reference the same image.
        /// </summary>
        private string _uid;
        protected List<SpatialCoordinate> _cadGeometries = new List<SpatialCoordinate>();

        
        public SingleImageFinding(string codeMeaning)
            : base(codeMeaning)
        {

        }

        public SingleImageFinding()
        {

        }

        /// <summary>
        /// Adds a new spatial coordinate. Current unsupported: different UIDs within the same calc marker, multipoint graphic 
        /// coordinates
        /// </summary>
        /// <param name="newGeometry">Calc SpatialCoordinate to add</param>
        public void AddGeometry(SpatialCoordinate newGeometry)
        {
            //Verify the objectUIDs match
            if (_uid != null && newGeometry.ReferencedImage != _uid)
                throw new Exception(string.Format(Strings.R_SingleImageFinding0001, _uid, newGeometry.ReferencedImage));

            //Update it it doesn't
            if (_uid == null)
                _uid = newGeometry.ReferencedImage;

            //Overwrite graphic type for mass markers
            if (newGeometry.FindingPartType == FindingPartType.Mass && this.FindingType == FindingType.BreastDensity)
                newGeometry.GraphicType = GraphicType.SquareAroundCenter;
            else if(newGeometry.FindingPartType == FindingPartType.Mass && this.FindingType == FindingType.CalcCluster)
                newGeometry.GraphicType = GraphicType.TriangleAroundCenter;

            _cadGeometries.Add(newGeometry);
        }


        public override void Draw(IGraphicsRenderer g, Rectangle destRect, Rectangle imageRect, string uid, FindingPartType partToDisplay, int size)
        {
            //Draw nested CAD SRFindings if they are in scope
            if ((partToDisplay & FindingPartType.Legend) == FindingPartType.Legend)
            {
                foreach (SRFinding child in Findings)
                {
                    child.Draw(g, destRect, imageRect, uid, partToDisplay, size);
                }
            }

            foreach (SpatialCoordinate geom in _cadGeometries)
            {
                //Check that the marker is within scope so that masses or
                //calcifications can be filtered
                if (geom.ReferencedImage == uid && (geom.FindingPartType & partToDisplay) == geom.FindingPartType)
                {
                    geom.Draw(g, destRect, imageRect, size);
                }
            }
        }

        public override List<string> MatchingUIDs
        {
            get
            {
                //Return only this UID
                return new List<string>(new string[]{_uid});
            }
        }
    }
}
