using System;
using System.Collections.Generic;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Singleton class AutoOrientationHelper.
    /// A utility to help with determining the rotations needed given a set of DICOM tags
    /// and a desired orientation.
    /// </summary>
    public sealed class AutoOrientationHelper
    {

        /// <summary>
        /// Lazy creation without locking; the singleton is meant to be used from one thread, or two
        /// instances may briefly be built.
        /// </summary>
        private static AutoOrientationHelper _instance;
        private IDictionary<char, Vector3D> _defaultAnatomicDirectionVectors;

        private AutoOrientationHelper()
        {
            _defaultAnatomicDirectionVectors = new Dictionary<char, Vector3D>();
            // 'U' maps to a zero vector; GetOrientationSteps replaces it with a real axis before
            // any cross product is taken.
            _defaultAnatomicDirectionVectors['U'] = new Vector3D(0.0f, 0.0f, 0.0f);
            // These vectors follow the DICOM patient frame where +x is left, +y is posterior and
            // +z is head, so anterior, right and feet are negative.
            _defaultAnatomicDirectionVectors['A'] = new Vector3D(0.0f, -1.0f, 0.0f);
            _defaultAnatomicDirectionVectors['P'] = new Vector3D(0.0f, 1.0f, 0.0f);
            _defaultAnatomicDirectionVectors['L'] = new Vector3D(1.0f, 0.0f, 0.0f);
            _defaultAnatomicDirectionVectors['R'] = new Vector3D(-1.0f, 0.0f, 0.0f);
            _defaultAnatomicDirectionVectors['H'] = new Vector3D(0.0f, 0.0f, 1.0f);
            _defaultAnatomicDirectionVectors['F'] = new Vector3D(0.0f, 0.0f, -1.0f);

        }

        /// <summary>
        /// Returns the Auto Orientation Helper instance
        /// </summary>
        public static AutoOrientationHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AutoOrientationHelper();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns a list OrientationStep that describe required steps to orient the image the way
        /// the right and bottom values describe.  Orientation should be expressed in standard DICOM nomenclature:
        /// A = Anterior
        /// P = Posterior
        /// L = Left
        /// R = Right
        /// H = Head
        /// F = Feet
        /// U = Unspecified, aligned as best as possible to the current image
        /// Here are some examples to help orient the image:
        /// right = "R" bottom = "A"  -- This means flip the right and left.
        /// right = "R" bottom = "F" -- This means flip the right and left and rotate it 90 degrees to the right.
        /// </summary>
        /// <param name="df">
        /// A <see cref="DicomFile"/> containing the orientation of the image.
        /// </param>
        /// <param name="right">
        /// A <see cref="System.Char"/> designating the desired image right orientation
        /// </param>
        /// <param name="bottom">
        /// A <see cref="System.Char"/> designating the desired image bottom orientation
        /// </param>
        /// <returns>A list of OrientationSteps describing how to orient the image</returns>
        public IEnumerable<OrientationStep> GetOrientationSteps(DicomFile df, char right, char bottom)
        {
            if (df == null)
            {
                throw new ArgumentNullException("df");
            }
            if (!IsValidOrientationValue(right))
            {
                throw new ArgumentException(String.Format("Unknown orientation value for right: {0}", right));
            }
            if (!IsValidOrientationValue(bottom))
            {
                throw new ArgumentException(String.Format("Unknown orientation value for bottom: {0}", bottom));
            }
            if (!IsValidOrientationPair(right, bottom))
            {
                throw new ArgumentException(String.Format("Invalid combination of values for right and bottom orientation: {0}, {1}", right, bottom));
            }

            IList<OrientationStep> list = new List<OrientationStep>();
            // "UU" asks for no change, so an empty list is returned without reading the file.
            if (!(right == 'U' && bottom == 'U'))
            {

                // Try Image Orientation (Patient) (0x0020, 0x0037), which gives the direction cosines
                // of the first row and the first column of the image with respect to the patient
                OrientationVector imageOrientation = GetImageOrientation(df);
                // Image Orientation (Patient) takes priority over Patient Orientation; if neither
                // is present the list stays empty.
                if (imageOrientation == null)
                {
                    // Try Patient Orientation (0x0020, 0x0020)
                    imageOrientation = GetImageOrientationFromPatientPosition(df);
                }
                OrientationVector desiredOrientation = GetOrientationVector(right, bottom);
                if (imageOrientation != null && desiredOrientation != null)
                {
                    // An unspecified right keeps the current right, unless that axis is parallel
                    // to the requested bottom, in which case the current bottom axis is used to
                    // keep the two perpendicular.
                    if (right == 'U')
                    {
                        // Choose current "right" as the desired "right" direction,
                        // to align image as best as possible to the saved view
                        Vector3D currentRight = imageOrientation.Right;
                        Vector3D negCurrentRight = imageOrientation.Right.ScalarMultiply(-1f);
                        if ((desiredOrientation.Bottom == currentRight) ||
                            (desiredOrientation.Bottom == negCurrentRight))
                        {
                            desiredOrientation.Right = imageOrientation.Bottom;
                        }
                        else
                        {
                            desiredOrientation.Right = imageOrientation.Right;
                        }
                    }
                    if (bottom == 'U')
                    {
                        // Choose current "bottom" as the desired "bottom" direction,
                        // to align image as best as possible to the saved view
                        Vector3D currentBottom = imageOrientation.Bottom;
                        Vector3D negCurrentBottom = imageOrientation.Bottom.ScalarMultiply(-1f);
                        if ((desiredOrientation.Right == currentBottom) ||
                            (desiredOrientation.Right == negCurrentBottom))
                        {
                            desiredOrientation.Bottom = imageOrientation.Right;
                        }
                        else
                        {
                            desiredOrientation.Bottom = imageOrientation.Bottom;
                        }
                    }

                    // Opposite normals mean a mirror image, which rotation alone cannot reach;
                    // after the flip the right vector is negated so the rotation step sees the
                    // flipped image.
                    if (NeedToFlipImage(imageOrientation, desiredOrientation))
                    {
                        list.Add(OrientationStep.FlipAroundVerticalAxis);
                        // Need to invert the orientation to get the rotation correct.
                        imageOrientation.Right = new Vector3D(-imageOrientation.Right.x, -imageOrientation.Right.y, -imageOrientation.Right.z);
                    }
                    double rotationRequired = GetRequiredRotation(imageOrientation, desiredOrientation);
                    // The angle is rounded to whole quarter turns, e.g. 3.14 rad becomes 2 steps;
                    // oblique angles snap to the nearest 90 degrees.
                    double times = Math.Round(Math.Abs(rotationRequired / (Math.PI / 2.0)));
                    if (rotationRequired > 0)
                    {
                        for (int i = 0; i < times; ++i)
                        {
                            list.Add(OrientationStep.RotateRight);
                        }
                    }
                    else if (rotationRequired < 0)
                    {
                        for (int i = 0; i < times; ++i)
                        {
                            list.Add(OrientationStep.RotateLeft);
                        }
                    }
                }
            }
            return list;
        }

        private bool IsValidOrientationValue(char value)
        {

            bool valid = false;
            switch (value)
            {
                case 'A':
                case 'F':
                case 'H':
                case 'L':
                case 'P':
                case 'R':
                case 'U':
                valid = true;
                break;
            }

            return valid;
        }

        /// <summary>
        /// Returns true if the combination of right and bottom represents a valid orientation, such as  "LA", "PH", etc.
        /// or "UU" meant to be aligned as best as possible to the saved view.
        /// </summary>
        private bool IsValidOrientationPair(char right, char bottom)
        {
            bool valid = false;
            if (right == 'L')
            {
                // A direction is invalid when paired with itself's opposite; pairs of identical
                // letters such as "LL" are still accepted here.
                valid = (bottom != 'R');
            }
            else if (right == 'R')
            {
                valid = (bottom != 'L');
            }
            else if (right == 'P')
            {
                valid = (bottom != 'A');
            }
            else if (right == 'A')
            {
                valid = (bottom != 'P');
            }
            else if (right == 'H')
            {
                valid = (bottom != 'F');
            }
            else if (right == 'F')
            {
                valid = (bottom != 'H');
            }
            else if (right == 'U')
            {
                valid = true;
            }
            return valid;
        }

        /// <summary>
        /// If we are able to compute the orientation vector from the patient orientation of the general image module, then return the vector.
        /// Otherwise return null.
        /// </summary>
        /// <param name="df"></param>
        /// <returns></returns>
        private OrientationVector GetImageOrientationFromPatientPosition(DicomFile df)
        {
            OrientationVector pOrientation = null;
            GeneralImageModuleIOD generalModule = new GeneralImageModuleIOD(df.DataSet);
            if (generalModule.HasPatientOrientation)
            {
                PatientOrientationIOD patientPositionIOD = generalModule.PatientOrientation;
                string rights = patientPositionIOD.RowsDirection;
                string columns = patientPositionIOD.ColumnsDirection;
                if (!(string.IsNullOrWhiteSpace(rights) || string.IsNullOrWhiteSpace(columns)))
                {
                    // Only the first letter of each Patient Orientation value is used, so an
                    // oblique code like "LP" reads as "L".
                    pOrientation = GetOrientationVector(rights[0], columns[0]);
                }
            }

            return pOrientation;
        }

        private OrientationVector GetOrientationVector(char right, char bottom)
        {
            return new OrientationVector(_defaultAnatomicDirectionVectors[right], _defaultAnatomicDirectionVectors[bottom]);
        }

        private OrientationVector GetImageOrientation(DicomFile df)
        {

            OrientationVector imageOrientation = null;
            Meltavex.Common.DicomData.Iod.ImagePlaneModuleIOD ipm = new Meltavex.Common.DicomData.Iod.ImagePlaneModuleIOD(df.DataSet);
            if (ipm != null && ipm.HasImageOrientationPatient)
            {
                ImageOrientationPatientIOD iopIOD = ipm.ImageOrientationPatient;
                Vector3D right = new Vector3D((float)iopIOD.RowX, (float)iopIOD.RowY, (float)iopIOD.RowZ);
                Vector3D bottom = new Vector3D((float)iopIOD.ColumnX, (float)iopIOD.ColumnY, (float)iopIOD.ColumnZ);
                imageOrientation = new OrientationVector(right, bottom);
            }

            return imageOrientation;
        }

        private bool NeedToFlipImage(OrientationVector imageOrientation, OrientationVector desiredOrientation)
        {
            // The cross product of row and column gives the image normal; a negative dot product
            // means the two orientations have opposite handedness.
            Vector3D imageZAxis = imageOrientation.Right.Cross(imageOrientation.Bottom);
            Vector3D desiredZAxis = desiredOrientation.Right.Cross(desiredOrientation.Bottom);
            float check = imageZAxis.Dot(desiredZAxis);
            return check < 0.0f;
        }

        private double GetRequiredRotation(OrientationVector imageOrientation, OrientationVector desiredOrientation)
        {
            double rotation = 0.0;
            // Acos gives 0 to pi with no sign; the cross product's direction against the desired
            // normal decides the direction, negative meaning RotateLeft.
            rotation = Math.Acos(imageOrientation.Right.Dot(desiredOrientation.Right));
            Vector3D rotationAxis = imageOrientation.Right.Cross(desiredOrientation.Right);
            Vector3D zAxis = desiredOrientation.Right.Cross(desiredOrientation.Bottom);
            if (rotationAxis.Dot(zAxis) > 0.0f)
            {
                rotation *= -1.0;
            }
            return rotation;
        }

        private class OrientationVector
        {
            public Vector3D Right;
            public Vector3D Bottom;

            public OrientationVector()
            {
                Right = null;
                Bottom = null;
            }

            public OrientationVector(Vector3D right, Vector3D bottom)
            {
                Right = right;
                Bottom = bottom;
            }
        }

        /// <summary>
        /// An orientation step returned by function GetOrientationSteps
        /// </summary>
        public enum OrientationStep
        {
            FlipAroundVerticalAxis,
            RotateLeft,
            RotateRight
        }
    }



}
