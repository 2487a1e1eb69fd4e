/*
 * Builds the text for an orientation marker at one edge of an image, either from the image's
 * orientation vectors or, when those are missing, from its laterality data. Update must be called
 * to refresh the text. It works out which patient direction points toward this label's edge after
 * the image's rotation and flip, then turns the nonzero axis components into letters ordered from
 * largest to smallest. The label is fixed to the INFORMATION5 type and LARGE size and starts a new
 * line.
 */
#region Using Statements

using System;
using System.Collections;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.ClientData;
using Meltavex.PACS.Graphics;

#endregion

namespace Meltavex.Applications.PacsViewer
{
    public class OrientationLabel : ImageLabel
    {
        public enum VisualLocations
        {
            Top,
            Right,
            Left,
            Bottom
        };

        /// <summary>
        /// Which edge this label belongs to; Update uses it to pick the matrix row and sign.
        /// </summary>
        private VisualLocations _visualLocation;
        private string text = "";

        public OrientationLabel(VisualLocations visualLocation)
            : base(ImageLabel.LabelType.INFORMATION5, ImageLabel.LabelFontSize.LARGE, true, null)
        {
            _visualLocation = visualLocation;
        }

        public override string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        public void Update(IDicomImageView imageview)
        {
            // Without both orientation vectors no direction can be computed, so laterality text is
            // used instead.
            if (imageview.DicomImage.OrientationY == null ||
                imageview.DicomImage.OrientationX == null)
            {
                // For the two abstract syntaxes matched here, only the Top label changes, and only
                // when ImageLaterality is set; other edges keep their previous text.
                if (imageview.DicomImage.AbstractSyntax == Strings.R_ImageLabel0006 ||
                    imageview.DicomImage.AbstractSyntax == Strings.R_ImageLabel0007)

                {
                    if (_visualLocation == VisualLocations.Top
                        && !(imageview.DicomImage.ImageLaterality == null || imageview.DicomImage.ImageLaterality == String.Empty))
                    {
                        // Trimmed and upper-cased, so " l" matches "L". A value other than L, R or
                        // B leaves the earlier text, which the view-position step below may still
                        // extend.
                        string tmpText = imageview.DicomImage.ImageLaterality.Trim().ToUpper();
                        if (tmpText == "L")
                        {
                            text = Strings.R_ImageLabel0008;
                        }
                        else if (tmpText == "R")
                        {
                            text = Strings.R_ImageLabel0009;
                        }
                        else if (tmpText == "B")
                        {
                            text = Strings.R_ImageLabel0010;
                        } 
                        if (!(imageview.DicomImage.ViewPosition == null || imageview.DicomImage.ViewPosition == String.Empty))
                        {
                            text = String.Format(Strings.R_ImageLabel0011, text, imageview.DicomImage.ViewPosition);
                        }
                    }
                }
                else if (_visualLocation == VisualLocations.Left)
                {
                    // For other syntaxes, the Left label shows the raw laterality value, which may
                    // be null.
                    text = imageview.DicomImage.ImageLaterality;
                }
            }
            else
            {
                Vector3D orientation = new Vector3D();
                // The image normal, X cross Y, is the axis that in-plane rotation turns around.
                Vector3D zaxis = imageview.DicomImage.OrientationX.Cross(imageview.DicomImage.OrientationY);
                PACS.Graphics.Matrix orientationMatrix = imageview.DicomImage.OrientationMatrix;
                PACS.Graphics.Matrix zRotMat = RotationAboutVector(zaxis, imageview.DicomImage.RotationDegrees);
                orientationMatrix = Matrix.Multiply(orientationMatrix, zRotMat);

                if (imageview.DicomImage.FlipAlongVerticalAxis)
                {
                    // A flip is applied as a 180-degree turn about the matrix's current second
                    // row, taken after the rotation.
                    orientationMatrix = Matrix.Multiply(orientationMatrix,
                        RotationAboutVector(new Vector3D(orientationMatrix.M21, orientationMatrix.M22, orientationMatrix.M23), 180));
                }

                // Top and Bottom use the second row, Left and Right the first; Top and Left negate
                // it, so opposite edges get opposite letters.
                switch (_visualLocation)
                {
                    case VisualLocations.Top:
                        // Rounding to four places turns tiny values such as 1e-7 into 0, so they
                        // add no letter.
                        orientation = new Vector3D((float)Math.Round(orientationMatrix.M21, 4), 
                                                   (float)Math.Round(orientationMatrix.M22, 4), 
                                                   (float)Math.Round(orientationMatrix.M23, 4)).ScalarMultiply(-1);
                        break;
                    case VisualLocations.Bottom:
                        orientation = new Vector3D((float)Math.Round(orientationMatrix.M21, 4), 
                                                   (float)Math.Round(orientationMatrix.M22, 4), 
                                                   (float)Math.Round(orientationMatrix.M23, 4));
                        break;
                    case VisualLocations.Left:
                        orientation = new Vector3D((float)Math.Round(orientationMatrix.M11, 4), 
                                                   (float)Math.Round(orientationMatrix.M12, 4), 
                                                   (float)Math.Round(orientationMatrix.M13, 4)).ScalarMultiply(-1);
                        break;
                    case VisualLocations.Right:
                        orientation = new Vector3D((float)Math.Round(orientationMatrix.M11, 4), 
                                                   (float)Math.Round(orientationMatrix.M12, 4), 
                                                   (float)Math.Round(orientationMatrix.M13, 4));
                        break;
                }

                ArrayList components = new ArrayList();

                // Each nonzero axis adds one letter: x gives L or R, y gives P or A, z gives S or
                // I. For (0.5, -0.866, 0) the parts are L 0.5 and A 0.866, which sort to "AL"; an
                // all-zero vector gives an empty string.
                if (orientation.x != 0)
                {
                    components.Add(new VectorComponent(orientation.x >= 0 ? 'L' : 'R', orientation.x));
                }

                if (orientation.y != 0)
                {
                    components.Add(new VectorComponent(orientation.y >= 0 ? 'P' : 'A', orientation.y));
                }

                if (orientation.z != 0)
                {
                    components.Add(new VectorComponent(orientation.z >= 0 ? 'S' : 'I', orientation.z));
                }

                components.Sort();

                char[] letters = new char[components.Count];
                for (int i = 0; i < letters.Length; i++)
                {
                    letters[i] = ((VectorComponent)components[i]).label;
                }

                text = new string(letters);
            }
        }

        PACS.Graphics.Matrix RotationAboutVector(Vector3D vector, float degrees)
        {
            // E.g. 90 degrees becomes about 1.5708 radians, which is passed to RotationAxis as
            // -1.5708.
            float radians = (float)Math.PI * degrees / 180.0f;
            return PACS.Graphics.Matrix.RotationAxis(new PACS.Graphics.Vector3(vector.x, vector.y, vector.z), -radians);
        }

        /// <summary>
        /// Holds a direction letter and the absolute size of its component. CompareTo compares the
        /// other object to this one, so Sort puts the largest first. ArrayList.Sort is not stable,
        /// so equal sizes have no fixed order.
        /// </summary>
        private class VectorComponent : System.IComparable
        {
            public char label;
            public float component;

            public VectorComponent(char label, float component)
            {
                this.label = label;
                this.component = Math.Abs(component);
            }

            #region IComparable Members

            public int CompareTo(object obj)
            {
                return ((VectorComponent)obj).component.CompareTo(this.component);
            }

            #endregion
        }
    }
}
