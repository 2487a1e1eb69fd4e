/*
 * Point annotation that labels its anchor with patient-space coordinates. The anchor's pixel
 * position is scaled by pixel spacing, projected onto the image's two orientation vectors and
 * offset by the patient position. The result is formatted once, cached, and copied into clones.
 * The marker is a small cross, and the store receives both the point and the text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Libraries.Dicom
{
    [XmlType("SerializedAnnotationCoordinates")]
    public class AnnotationCoordinates : AnnotationAnchor, IAnnotationText
    {
        private string text = "";
        /// <summary>
        /// Set once and never cleared, so the text reflects the anchor at the first GetText call
        /// after the point became valid.
        /// </summary>
        private bool updated = false;

        public AnnotationCoordinates() : base()
        { }

        protected override void DrawPointClientCoords(IGraphicsRenderer graphics, PointF point)
        {
            // Draws a plus sign 6 pixels across in client coordinates.
            graphics.DrawLine(Pen, new PointF[] { new PointF(point.X, point.Y - 3), new PointF(point.X, point.Y + 3) });
            graphics.DrawLine(Pen, new PointF[] { new PointF(point.X-3, point.Y), new PointF(point.X+3, point.Y) });
        }

        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            if (AnchorValid)
            {
                annotationStore.StorePointGraphic(Anchor);
                annotationStore.StoreText(new SimpleText()
                {
                    Text = GetText(),
                    AnchorPoint = Anchor,
                    LinkAnchorPointAndText = false
                });
            }
        }

        private void UpdateText()
        {
            if (!updated && IsValid())
            {
                if (_image.HasImageOrientation)
                {
                    // Anchor.X / Width * (PixelSpacingX * Width) reduces to Anchor.X *
                    // PixelSpacingX: pixel 100 at a spacing of 0.5 gives 50 along the first
                    // orientation vector.
                    var xx = Anchor.X / _image.Width * (_image.PixelSpacingX * _image.Width);
                    var xx_x = xx * _image.OrientationX.x;
                    var xx_y = xx * _image.OrientationX.y;
                    var xx_z = xx * _image.OrientationX.z;

                    var yy = Anchor.Y / _image.Height * (_image.PixelSpacingY * _image.Height);
                    var yy_x = yy * _image.OrientationY.x;
                    var yy_y = yy * _image.OrientationY.y;
                    var yy_z = yy * _image.OrientationY.z;

                    // Each patient axis is the sum of both projected offsets plus the image's
                    // position on that axis.
                    var x = xx_x + yy_x + _image.PatientPosition.x;
                    var y = xx_y + yy_y + _image.PatientPosition.y;
                    var z = xx_z + yy_z + _image.PatientPosition.z;
                    // Each axis is shown as a magnitude with one decimal plus a letter chosen by
                    // sign: a non-negative x gives L, y gives P and z gives S.
                    text = String.Format(Strings.AnnotationCoordinates0001,
                        Math.Abs(x).ToString("F1"), (x >= 0) ? "L" : "R",
                        Math.Abs(y).ToString("F1"), (y >= 0) ? "P" : "A",
                        Math.Abs(z).ToString("F1"), (z >= 0) ? "S" : "I");
                }
                else
                {
                    // An image without orientation gets a fixed placeholder, which is also marked
                    // updated and so is not retried.
                    text = "N/A";
                }
                updated = true;
            }
        }

        protected override Annotation CreateClone()
        {
            var newAnnotation = new AnnotationCoordinates();
            // The clone takes the cached text and flag, so it shows the same text without
            // recomputing.
            newAnnotation.text = text;
            newAnnotation.updated = updated;
            return newAnnotation;
        }

        public override string GetText()
        {
            if (!updated)
            {
                UpdateText();
            }
            return text;
        }
    }
}
