/*
 * Holds the DICOM-style geometry of an image volume: position, three axis directions, spacings and
 * patient position. From these it derives a reference-coordinate matrix, the image normal and a
 * gravity direction, and FromTransform reads the same fields back out of a matrix.
 */
using System;
using Meltavex.Dicom;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// Contains all the attributes that determine pixel position and orientation in 3D. Based on the DICOM Model.
    /// I.e., this is intended to pin a pixel down how it relates to anatomy
    /// </summary>
    public class PixelOrientation : ICloneable
    {
        public Vector3 ImagePosition { get; set; }
        public Vector3 ImageOrientationX { get; set; }
        public Vector3 ImageOrientationY { get; set; }
        public Vector3 ImageOrientationZ { get; set; }
        public float ColSpacing { get; set; }
        public float RowSpacing { get; set; }
        public float SliceSpacing { get; set; }
        public float SliceThickness { get; set; }

        /// <summary>If True, then this isn't a DICOM pass-thru and almost surely should be treated with some skepticsim</summary>
        public bool ArtificialOrientation { get; set; }

        public PatientPosition PatientPosition { get; set; }
        public string FrameOfReferenceUID { get; set; }

        /// <summary>
        /// Rebuilt on each read from the current position, axes and spacings; SliceThickness plays
        /// no part.
        /// </summary>
        public Matrix ReferenceCoordinateSystemTransform
        {
            get { return Matrix.ReferenceCoordinateSystemTransform(ImagePosition, ImageOrientationX, ImageOrientationY, ImageOrientationZ, ColSpacing, RowSpacing, SliceSpacing); }
        }

        /// <summary>
        /// The defaults describe an identity geometry: origin at zero, axes along the unit vectors,
        /// and spacing 1.
        /// </summary>
        public PixelOrientation()
        {
            ImagePosition = Vector3.Zero;
            ImageOrientationX = Vector3.UnitX;
            ImageOrientationY = Vector3.UnitY;
            ImageOrientationZ = Vector3.UnitZ;
            ColSpacing = 1;
            RowSpacing = 1;
            SliceSpacing = 1;
            SliceThickness = 1;
            ArtificialOrientation = false;
        }

        /// <summary>
        /// Position is where the origin lands, each axis is a normalized transformed unit vector,
        /// and each spacing is that vector's transformed length. So a matrix scaling x by 0.5 gives
        /// ColSpacing 0.5 while ImageOrientationX stays unit length. Other fields keep the
        /// constructor defaults.
        /// </summary>
        public static PixelOrientation FromTransform(Matrix m)
        {
            return new PixelOrientation
                       {
                           ImagePosition = Vector3.TransformCoordinate(Vector3.Zero, m),
                           ImageOrientationX = Vector3.Normalize(Vector3.TransformNormalOrtho(Vector3.UnitX, m)),
                           ImageOrientationY = Vector3.Normalize(Vector3.TransformNormalOrtho(Vector3.UnitY, m)),
                           ImageOrientationZ = Vector3.Normalize(Vector3.TransformNormalOrtho(Vector3.UnitZ, m)),
                           ColSpacing = Vector3.TransformedLength(Vector3.UnitX, m), 
                           RowSpacing =  Vector3.TransformedLength(Vector3.UnitY, m), 
                           SliceSpacing = Vector3.TransformedLength(Vector3.UnitZ, m)
                       };
        }

        public Vector3 ImageNormal
        {
            // Uses only the X and Y axes, so the result can differ from ImageOrientationZ.
            get { return Vector3.Normalize(Vector3.Cross(ImageOrientationX, ImageOrientationY)); }
        }

        /// <summary>Not guaranteed to be accurate, should only be used as a last resort</summary>
        public bool HasPixelSpacing
        {
            // SliceSpacing is not checked.
            get { return RowSpacing != 0 && ColSpacing != 0; }
        }


        /// <summary>
        /// MemberwiseClone copies every field into a new object; this typed overload spares callers
        /// a cast.
        /// </summary>
        public PixelOrientation Clone()
        {
            return (PixelOrientation)MemberwiseClone();
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }

        #endregion

        /// <summary>
        /// Compares position and the three axes with exact ==. Spacings, patient position and frame
        /// of reference are ignored.
        /// </summary>
        public bool HasSameOrientation(PixelOrientation other)
        {
            return ImagePosition == other.ImagePosition &&
                   ImageOrientationX == other.ImageOrientationX &&
                   ImageOrientationY == other.ImageOrientationY &&
                   ImageOrientationZ == other.ImageOrientationZ;
        }

        /// <summary>
        /// Supine gives +Y, prone −Y, left decubitus +X and right decubitus −X, whether head or
        /// feet first. Any other PatientPosition falls back to the normalized ImageOrientationY.
        /// </summary>
        public Vector3 GetGravityDirection()
        {
            switch (PatientPosition)
            {
                case PatientPosition.HeadFirstSupine:
                case PatientPosition.FeetFirstSupine:
                    return new Vector3(0, 1, 0);
                case PatientPosition.HeadFirstProne:
                case PatientPosition.FeetFirstProne:
                    return new Vector3(0, -1, 0);
                case PatientPosition.HeadFirstDecubitusLeft:
                case PatientPosition.FeetFirstDecubitusLeft:
                    return new Vector3(1, 0, 0);
                case PatientPosition.HeadFirstDecubitusRight:
                case PatientPosition.FeetFirstDecubitusRight:
                    return new Vector3(-1, 0, 0);
                default:
                    return Vector3.Normalize(ImageOrientationY);
            }
        }
    }

}
