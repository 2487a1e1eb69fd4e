/*
 * Decides which images share a stack. Two descriptors are equal when series UID, width, height and
 * slice thickness match exactly and spacing and in-plane axes agree within 0.1. Geometry is copied
 * from the image at construction, and the normal is the normalized cross product of the two
 * in-plane axes. ClosestToOrig, trigger time and acquisition time are stored but take no part in
 * Equals or GetHashCode, so images that differ only in those fields compare equal.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public class ImageStackDescriptor : IEquatable<ImageStackDescriptor>
    {
        public ImageStackDescriptor(IImage doc)
        {
            SeriesUID = doc.PixelInfo.SeriesUID;
            Width = doc.PixelRegion.Width;
            Height = doc.PixelRegion.Height;
            ColSpacing = doc.PixelOrientation.ColSpacing;
            RowSpacing = doc.PixelOrientation.RowSpacing;
            ImageOrientationX = doc.PixelOrientation.ImageOrientationX;
            ImageOrientationY = doc.PixelOrientation.ImageOrientationY;
            Vector3 position = doc.PixelOrientation.ImagePosition;
            Vector3 normal = Vector3.Cross(ImageOrientationX, ImageOrientationY);
            normal.Normalize();
            Normal = normal;
            Vector3 intersect;
            // Intersects the plane through the origin with this normal against the line from the
            // position along the normal, then rounds each coordinate of the result to two decimal
            // places.
            Plane.Intersects(new Plane(Vector3.Zero, normal), position, position + normal, out intersect);
            ClosestToOrig = new Vector3((float)Math.Round(intersect.X, 2), (float)Math.Round(intersect.Y,2), (float)Math.Round(intersect.Z,2));
            SliceThickness = doc.PixelOrientation.SliceThickness;
            TriggerTime = doc.PixelInfo.TriggerTime;
            AcquisitionTime = doc.PixelInfo.AcquisitionTime;
        }

        public string SeriesUID { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public float ColSpacing { get; private set; }

        public float RowSpacing { get; private set; }

        public Vector3 ImageOrientationX { get; private set; }

        public Vector3 ImageOrientationY { get; private set; }

        public Vector3 ClosestToOrig { get; private set; }

        public decimal TriggerTime { get; private set; }

        public int AcquisitionTime { get; private set; }

        public Vector3 Normal { get; private set; }

        public float SliceThickness { get; private set; }

        #region object overrides
        /// <summary>
        /// Just has to spit out a random number that will easily distribute
        /// </summary>
        /// <returns></returns>
        override public int GetHashCode()
        {
            // XORs the hash of each field, with spacings, orientation components and slice
            // thickness rounded to two decimal places first.
            return SeriesUID.GetHashCode()
                ^ Width.GetHashCode()
                ^ Height.GetHashCode()
                ^ Math.Round(ColSpacing, 2).GetHashCode()
                ^ Math.Round(RowSpacing,2).GetHashCode()
                ^ Math.Round(ImageOrientationX.X,2).GetHashCode()
                ^ Math.Round(ImageOrientationX.Y,2).GetHashCode()
                ^ Math.Round(ImageOrientationX.Z,2).GetHashCode()
                ^ Math.Round(ImageOrientationY.X,2).GetHashCode()
                ^ Math.Round(ImageOrientationY.Y,2).GetHashCode()
                ^ Math.Round(ImageOrientationY.Z,2).GetHashCode()
                ^ Math.Round(SliceThickness,2).GetHashCode();
        }
        #endregion

        #region IEquatable<ImageStackDescriptor> Members

        public bool Equals(ImageStackDescriptor other)
        {
            // Spacings of 0.70 and 0.75 differ by 0.05 and pass. Axes pass when their difference
            // vector is shorter than 0.1. Slice thickness, unlike spacing, must match exactly.
            var epsilon = .1f; //orientations are probably off just due to floating pt round off, and Eulers are not accurate at this level.
			if (SeriesUID == other.SeriesUID && 
				Width == other.Width &&
                Height == other.Height &&
                Math.Abs(ColSpacing - other.ColSpacing) < epsilon &&
                Math.Abs(RowSpacing - other.RowSpacing) < epsilon &&
                (ImageOrientationX - other.ImageOrientationX).Length < epsilon &&
                (ImageOrientationY - other.ImageOrientationY).Length < epsilon &&
                SliceThickness == other.SliceThickness)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
