/*
 * Keys a slice by its position and plane normal, so that a SortedList can order slices along the
 * normal. CompareTo projects the offset between two positions onto this descriptor's normal.
 * Equals treats descriptors that agree within 0.001 on every component as the same slice, and
 * CompareTo then returns 0.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public class ImageDescriptor: IComparable<ImageDescriptor>, IEquatable<ImageDescriptor>
    {
        #region properties
        public ImageDescriptor(IImage doc)
        {
            ImagePosition = doc.PixelOrientation.ImagePosition;
            Normal = doc.PixelOrientation.ImageNormal;
        }

        public Vector3 ImagePosition { get; private set; }
        public Vector3 Normal { get; private set; }

        #endregion
        #region IComparable<ImageDescriptor> Members

        public int CompareTo(ImageDescriptor other)
        {
            if (this.Equals(other))
                return 0;
            // With normal (0,0,1), this slice at z=0 and the other at z=5, dot is 5 and the result
            // is 1, so this slice sorts after the other: slices further along the normal come
            // first.
            float dot = Vector3.Dot(other.ImagePosition-this.ImagePosition, Normal);
            return dot.CompareTo(0);
        }

        #endregion

        #region IEquatable<ImageDescriptor> Members

        public bool Equals(ImageDescriptor other)
        {
            float EPSILON = .001f;
            return (Math.Abs(ImagePosition.X - other.ImagePosition.X) < EPSILON && //why does IsPresent Equal work, float precision problem?
                Math.Abs(ImagePosition.Y - other.ImagePosition.Y) < EPSILON &&
                Math.Abs(ImagePosition.Z - other.ImagePosition.Z) < EPSILON &&
                Math.Abs(Normal.X - other.Normal.X) < EPSILON &&
                Math.Abs(Normal.Y - other.Normal.Y) < EPSILON &&
                Math.Abs(Normal.Z - other.Normal.Z) < EPSILON);
        }

        #endregion
    }
}
