using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using static Meltavex.Common.DicomData.VrDictionary;
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.Documents;
using DicomFile = Meltavex.Libraries.Dicom.DicomFile;


namespace Meltavex.Pacs.ViewerDicomImaging
{
	public partial class ImageDicomFileDocumentViewModel : ViewModel<ImageDicomFileDocument>
	{
		#region Internal Helper Classes
		/// <summary>
		/// Projects the plane of another image onto this one and returns the line where the two
		/// planes cross, in this image's pixel coordinates. It returns a flag-only Reference when
		/// the frames of reference differ, when the orientations match, or when the other image has
		/// no orientation.
		/// </summary>
		private Reference CalculateReference(ImageDicomFileDocumentViewModel image, Vector3D normal, bool allowDifferentFrameOfReference)
		{
			// Planes from different frames of reference share no patient coordinate system. Unless
			// the caller allows it, they give no usable crossing line.
			if (!allowDifferentFrameOfReference &&  FrameOfReferenceUID != image.FrameOfReferenceUID)
			{
				return new Reference(false, true, Width, Height);
			}

			// If both images have the same row and column directions, the planes are parallel and
			// never cross. The cross product below would then be zero and every division would
			// fail.
			if (OrientationX == image.OrientationX && OrientationY == image.OrientationY)
			{
				return new Reference(true, false, Width, Height);
			}

			if (image.OrientationX == null || image.OrientationY == null)
			{
				return new Reference(true, false, Width, Height);
			}

			Vector3D imageNormal = image.OrientationX.Cross(image.OrientationY);
			// The direction of the crossing line is the cross product of the two plane normals.
			// Its length sets the step used for the second point below.
			Vector3D p = imageNormal.Cross(normal);

			// The axis with the largest component of p is picked. Setting that coordinate to zero
			// when solving for a point on the line keeps the divisor as far from zero as possible.
			int maximal = 0;
			Vector3D q = new Vector3D();
			q.x = p.x >= 0 ? p.x : -p.x;
			q.y = p.y >= 0 ? p.y : -p.y;
			q.z = p.z >= 0 ? p.z : -p.z;
			if (q.x > q.y)
			{
				if (q.x > q.z)
				{
					maximal = 1;
				}
				else
				{
					maximal = 3;
				}
			}
			else
			{
				if (q.y > q.z)
				{
					maximal = 2;
				}
				else
				{
					maximal = 3;
				}
			}

			Vector3D v1 = new Vector3D();
			// Each plane is written as n·x + d = 0. The d values come from each image's patient
			// position, which is the point the plane passes through.
			float d1 = -imageNormal.Dot(image.PatientPosition);
			float d2 = -normal.Dot(PatientPosition);
			// The two plane equations are solved with the chosen coordinate fixed at 0. The result
			// is one point v1 that lies on both planes.
			switch (maximal)
			{
				case 1:
					v1.x = 0;
					v1.y = (d2 * imageNormal.z - d1 * normal.z) / (p.x);
					v1.z = (d1 * normal.y - d2 * imageNormal.y) / (p.x);
					break;
				case 2:
					v1.x = (d1 * normal.z - d2 * imageNormal.z) / (p.y);
					v1.y = 0;
					v1.z = (d2 * imageNormal.x - d1 * normal.x) / (p.y);
					break;
				case 3:
					v1.x = (d2 * imageNormal.y - d1 * normal.y) / (p.z);
					v1.y = (d1 * normal.x - d2 * imageNormal.x) / (p.z);
					v1.z = 0;
					break;
			}

			// A second point 100 units along the line direction gives two points that define the
			// line. Their projection into this image gives the line's on-screen direction.
			Vector3D v2 = p.ScalarMultiply(100.0f);
			Vector3D v3 = v1.Add(v2);

			// Each point is made relative to this image's origin and projected onto its row and
			// column axes. Dividing by the magnitudes allows for direction vectors that are not
			// unit length.
			v1 = v1.Subtract(PatientPosition);
			PointF point1 = new PointF(v1.Dot(OrientationX) / OrientationX.Magnitude, v1.Dot(OrientationY) / OrientationY.Magnitude);

			v3 = v3.Subtract(PatientPosition);
			PointF point2 = new PointF(v3.Dot(OrientationX) / OrientationX.Magnitude, v3.Dot(OrientationY) / OrientationY.Magnitude);

			// The projections are in patient units. Dividing by pixel spacing turns them into
			// pixel coordinates.
			point1.X = point1.X / _pixelSpacingX;
			point1.Y = point1.Y / _pixelSpacingY;
			point2.X = point2.X / _pixelSpacingX;
			point2.Y = point2.Y / _pixelSpacingY;

			// Calculate the endpoint of the reference line. Reference lines are vertical lines in frame of reference of ImageOrientation,
			// so if the two points have the same x coordinate extend the line in the y direction. If two points have the same y coordinate,
			// extend line in the x direction.

			if (Math.Abs(point1.X - point2.X) < 0.01f)
			{
				// The ends are kept 25 pixels in from the top and left edges and 15 pixels in from
				// the bottom and right edges. The same 25/15 margins are used for the sloped case
				// below. For example, with Height 512, a vertical line runs from y=25 to y=497.
				point1.Y = 25;
				point2.Y = Height - 15;
			}
			else if (Math.Abs(point1.Y - point2.Y) < 0.01f)
			{
				point1.X = 25;
				point2.X = Width - 15;
			}
			else
			{
				// If we are here, the reference lines are lines. We want the reference lines to be able to move all the way to the
				// edges of the image. The following code makes sure that the reference will go to the edges if it does not intersect
				// the image's sides.
				if (point1.X > point2.X)
				{
					// The points are ordered so that point1 is on the left. This lets point1 be
					// pushed to the left margin and point2 to the right margin.
					float x = point1.X;
					float y = point1.Y;
					point1.X = point2.X;
					point1.Y = point2.Y;
					point2.X = x;
					point2.Y = y;
				}

				// Slop-intercept for line for reference in the other image
				float slope = (point2.Y - point1.Y) / (point2.X - point1.X);
				// Example: with points (10,10) and (20,30), slope = 2 and intercept = -10. The
				// left end at x=25 then gets y=40.
				float intercept = point2.Y - slope * point2.X;

				point1.X = 25; // x extended to the left side of image
				point1.Y = point1.X * slope + intercept; // find y, using line equation

				// if y is off the image...
				if (point1.Y < 25)
				{
					point1.Y = 25;
					// The line leaves through the top margin before it reaches x=25, so x is
					// solved from y on the same line. The vertical and horizontal cases are
					// handled above, so slope is not zero here.
					point1.X = (point1.Y - intercept) / slope;
				}
				else if (point1.Y > (Height - 15))
				{
					point1.Y = (Height - 15);
					point1.X = (point1.Y - intercept) / slope;
				}

				//------------------ Second endpoint -----------
				point2.X = Width - 15; // x extended to the right side of image
				point2.Y = point2.X * slope + intercept; // find y, using line equation

				// if y is off the image...
				if (point2.Y < 25)
				{
					point2.Y = 25;
					point2.X = (point2.Y - intercept) / slope;
				}
				else if (point2.Y > (Height - 15))
				{
					point2.Y = (Height - 15);
					point2.X = (point2.Y - intercept) / slope;
				}
			}

			// Lines that actually cross carry the other image's slice location as a label,
			// formatted with one decimal place.
			return new Reference(image.SliceLocation.ToString("F1"), point1, point2);
		}
		/// <summary>
		/// Same plane-crossing calculation as CalculateReference, but projected into the spine
		/// label's image instead of this one. The cross product order and the roles of d1 and d2
		/// are swapped to match. It returns the given reference only if the crossing line cuts the
		/// edge of the label annotation's polygon, and null otherwise.
		/// </summary>
		private SpineLabelReference CalculateSpineLabelReference(SpineLabelReference spineLabelReference, Vector3D normal)
		{
			if (FrameOfReferenceUID != spineLabelReference.FrameOfRefUID)
			{
				return null;
			}

			if (OrientationX == spineLabelReference.OrientationX && OrientationY == spineLabelReference.OrientationY)
			{
				return null;
			}

			if (spineLabelReference.OrientationX == null || spineLabelReference.OrientationY == null)
			{
				return null;
			}

			Vector3D imageNormal = spineLabelReference.OrientationX.Cross(spineLabelReference.OrientationY);
			// The operand order is reversed compared with CalculateReference. This reverses the
			// line direction but not the line itself.
			Vector3D p = normal.Cross(imageNormal);

			int maximal = 0;
			Vector3D q = new Vector3D();
			q.x = p.x >= 0 ? p.x : -p.x;
			q.y = p.y >= 0 ? p.y : -p.y;
			q.z = p.z >= 0 ? p.z : -p.z;

			if (q.x > q.y)
			{
				if (q.x > q.z)
				{
					maximal = 1;
				}
				else
				{
					maximal = 3;
				}
			}
			else
			{
				if (q.y > q.z)
				{
					maximal = 2;
				}
				else
				{
					maximal = 3;
				}
			}

			Vector3D v1 = new Vector3D();
			float d1 = -normal.Dot(PatientPosition);
			float d2 = -imageNormal.Dot(spineLabelReference.PatientPos);
			switch (maximal)
			{
				case 1:
					v1.x = 0;
					v1.y = (d2 * normal.z - d1 * imageNormal.z) / (p.x);
					v1.z = (d1 * imageNormal.y - d2 * normal.y) / (p.x);
					break;
				case 2:
					v1.x = (d1 * imageNormal.z - d2 * normal.z) / (p.y);
					v1.y = 0;
					v1.z = (d2 * normal.x - d1 * imageNormal.x) / (p.y);
					break;
				case 3:
					v1.x = (d2 * normal.y - d1 * imageNormal.y) / (p.z);
					v1.y = (d1 * imageNormal.x - d2 * normal.x) / (p.z);
					v1.z = 0;
					break;
			}

			Vector3D v2 = p.ScalarMultiply(100.0f);
			Vector3D v3 = v1.Add(v2);

			v1 = v1.Subtract(spineLabelReference.PatientPos);
			PointF point1 = new PointF(v1.Dot(spineLabelReference.OrientationX) / spineLabelReference.OrientationX.Magnitude, v1.Dot(spineLabelReference.OrientationY) / spineLabelReference.OrientationY.Magnitude);

			v3 = v3.Subtract(spineLabelReference.PatientPos);
			PointF point2 = new PointF(v3.Dot(spineLabelReference.OrientationX) / spineLabelReference.OrientationX.Magnitude, v3.Dot(spineLabelReference.OrientationY) / spineLabelReference.OrientationY.Magnitude);

			point1.X = point1.X / spineLabelReference.PixelSpacingX;
			point1.Y = point1.Y / spineLabelReference.PixelSpacingY;
			point2.X = point2.X / spineLabelReference.PixelSpacingX;
			point2.Y = point2.Y / spineLabelReference.PixelSpacingY;

			// Calculate the endpoint of the reference line. Reference lines are vertical lines in frame of reference of ImageOrientation,
			// so if the two points have the same x coordinate extend the line in the y direction. If two points have the same y coordinate,
			// extend line in the x direction.

			if (Math.Abs(point1.X - point2.X) < 0.01f)
			{
				// Unlike reference lines, these ends are clipped to the full label image extent
				// with no margins.
				point1.Y = 0;
				point2.Y = spineLabelReference.Height;
			}
			else if (Math.Abs(point1.Y - point2.Y) < 0.01f)
			{
				point1.X = 0;
				point2.X = spineLabelReference.Width;
			}
			else
			{
				// If we are here, the reference lines are lines. We want the reference lines to be able to move all the way to the
				// edges of the image. The following code makes sure that the reference will go to the edges if it does not intersect
				// the image's sides.
				if (point1.X > point2.X)
				{
					float x = point1.X;
					float y = point1.Y;
					point1.X = point2.X;
					point1.Y = point2.Y;
					point2.X = x;
					point2.Y = y;
				}

				// Slop-intercept for line for reference in the other image
				float slope = (point2.Y - point1.Y) / (point2.X - point1.X);

				// Both ends are pushed 1000 pixels outward along the line. They are then pulled
				// back to the image bounds one edge at a time.
				point1.X = point1.X - 1000.0f;
				point1.Y = point1.Y - 1000.0f * slope;
				point2.X = point2.X + 1000.0f;
				point2.Y = point2.Y + 1000.0f * slope;
				if (point1.X < 0)
				{
					point1.Y = point1.Y + (0 - point1.X) * slope;
					point1.X = 0;
				}
				if (point1.Y < 0)
				{
					point1.X = point1.X + Math.Abs(point1.Y / slope);
					point1.Y = 0;
				}
				if (point1.Y > spineLabelReference.Height)
				{
					point1.X = point1.X + Math.Abs((point1.Y - spineLabelReference.Height) / slope);
					point1.Y = spineLabelReference.Height;
				}
				if (point2.X > spineLabelReference.Width)
				{
					point2.Y = point2.Y - (point2.X - spineLabelReference.Width) * slope;
					point2.X = spineLabelReference.Width;
				}
				if (point2.Y < 0)
				{
					point2.X = point2.X - Math.Abs(point2.Y / slope);
					point2.Y = 0;
				}
				if (point2.Y > spineLabelReference.Height)
				{
					point2.X = point2.X - Math.Abs((point2.Y - spineLabelReference.Height) / slope);
					point2.Y = spineLabelReference.Height;
				}
			}

			SpineLabelReference newSpineLabelReference = null;
			List<PointF> poly = spineLabelReference.SpineLabelAnnotation.GetContainingPolyFImageCoords();
			// A polygon needs at least two points to have an edge. With fewer, the result stays
			// null.
			if (poly.Count > 1)
			{
				for (int i = 0; i < poly.Count; i++)
				{
					PointF startPoint = poly[i];
					// The last point is joined back to the first, so the closing edge of the
					// polygon is also tested.
					PointF secondPoint = poly[i == poly.Count - 1 ? 0 : i + 1];
					if (LinesIntersect(point1, point2, startPoint, secondPoint))
					{
						newSpineLabelReference = spineLabelReference;
						break;
					}
				}
			}
			return newSpineLabelReference;
		}

		/// <summary>
		/// Parametric segment intersection. ua and ub are the positions of the crossing point along
		/// each segment, and they must both lie in [0,1]. Parallel or collinear segments
		/// (denominator 0) count as not crossing.
		/// </summary>
		private bool LinesIntersect(PointF startPoint1, PointF endPoint1, PointF startPoint2, PointF endPoint2)
		{
			float denom = ((endPoint1.X - startPoint1.X) * (endPoint2.Y - startPoint2.Y)) - ((endPoint1.Y - startPoint1.Y) * (endPoint2.X - startPoint2.X));
			if (denom == 0)
			{
				return false;
			}
			float nume_a = ((startPoint1.Y - startPoint2.Y) * (endPoint2.X - startPoint2.X)) - ((startPoint1.X - startPoint2.X) * (endPoint2.Y - startPoint2.Y));
			float nume_b = ((startPoint1.Y - startPoint2.Y) * (endPoint1.X - startPoint1.X)) - ((startPoint1.X - startPoint2.X) * (endPoint1.Y - startPoint1.Y));
			float ua = nume_a / denom;
			float ub = nume_b / denom;
			if (ua < 0 || ua > 1 || ub < 0 || ub > 1)
			{
				return false;
			}
			return true;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Rotates every annotation on every overlay frame, the active annotation of each frame,
		/// and the annotations held by the annotation manager. The new width and height are the
		/// dimensions after rotation.
		/// </summary>
		private void RotateAnnotations(float newWidth, float newHeight, bool bRotateRight)
		{
			for (int k = 0; k < _overlays.Count; k++)
			{
				Overlay overlay = _overlays[k];

				for (int frame = 0; frame < NumFrames; frame++)
				{
					if (overlay.GetFrame(frame) != null)
					{
						if (overlay.GetFrame(frame).Annotations != null)
						{
							for (int i = 0; i < overlay.GetFrame(frame).Annotations.Count; i++)
							{
								if (overlay.GetFrame(frame).Annotations[i] != null)
								{
									RotateAnnotation(newWidth, newHeight, bRotateRight, (Annotation)overlay.GetFrame(frame).Annotations[i]);
								}
							}
						}

						if (AnnotationManager != null && AnnotationManager.GetActiveAnnotation(InstanceUidForAnnotations, frame) != null)
						{
							RotateAnnotation(newWidth, newHeight, bRotateRight, AnnotationManager.GetActiveAnnotation(InstanceUidForAnnotations, frame));
						}
					}
				}
			}

			for (int frameIndex = 0; frameIndex < NumFrames; ++frameIndex)
			{
				// AnnotationManager is used here before its null check.
				IEnumerable<Annotation> annotations = AnnotationManager.GetAnnotations(this, frameIndex);
				if (annotations != null)
				{
					foreach (Annotation annotation in annotations)
					{
						RotateAnnotation(newWidth, newHeight, bRotateRight, annotation);
					}
				}
				if (AnnotationManager != null && AnnotationManager.GetActiveAnnotation(InstanceUidForAnnotations, frameIndex) != null)
				{
					RotateAnnotation(newWidth, newHeight, bRotateRight, AnnotationManager.GetActiveAnnotation(InstanceUidForAnnotations, frameIndex));
				}
			}
		}

		/// <summary>
		/// Same scope as RotateAnnotations, but for mirroring.
		/// </summary>
		private void FlipAnnotations(float newWidth, float newHeight, bool bFlipHorizontal)
		{
			for (int k = 0; k < _overlays.Count; k++)
			{
				Overlay overlay = _overlays[k];

				for (int frame = 0; frame < NumFrames; frame++)
				{
					if (overlay.GetFrame(frame) != null && overlay.GetFrame(frame).Annotations != null)
					{
						for (int i = 0; i < overlay.GetFrame(frame).Annotations.Count; i++)
						{
							if (overlay.GetFrame(frame).Annotations[i] != null)
							{
								FlipAnnotation(newWidth, newHeight, bFlipHorizontal, (Annotation)overlay.GetFrame(frame).Annotations[i]);
							}
						}
					}
				}
			}

			if (AnnotationManager != null)
			{
				for (int frame = 0; frame < NumFrames; frame++)
				{
					IEnumerable<Annotation> annotations = AnnotationManager.GetAnnotations(this, frame);
					if (annotations != null)
					{
						foreach (Annotation annotation in annotations)
						{
							FlipAnnotation(newWidth, newHeight, bFlipHorizontal, annotation);
						}
					}
					if (AnnotationManager.GetActiveAnnotation(InstanceUidForAnnotations, frame) != null)
					{
						FlipAnnotation(newWidth, newHeight, bFlipHorizontal, AnnotationManager.GetActiveAnnotation(InstanceUidForAnnotations, frame));
					}
				}
			}
		}

		private void RotateAnnotation(float newWidth, float newHeight, bool rotateRight, Annotation annotation)
		{
			if (annotation != null)
			{
				// PointF is a struct, so each point is copied out, changed, and written back into
				// the list. The list is then assigned back to the annotation.
				ArrayList points = annotation.TransformablePoints;
				if (rotateRight)
				{
					for (int i = 0; i < points.Count; ++i)
					{
						PointF pt = (PointF)points[i];
						float tmp = pt.X;
						// Rotating right maps (x,y) to (newWidth - y, x). For example, with
						// newWidth 300, the point (10,20) becomes (280,10).
						pt.X = newWidth - pt.Y;
						pt.Y = tmp;
						points[i] = pt;
					}
				}
				else
				{
					for (int i = 0; i < points.Count; ++i)
					{
						PointF pt = (PointF)points[i];
						float oldX = pt.X;
						pt.X = pt.Y;
						// Rotating left maps (x,y) to (y, newHeight - x).
						pt.Y = newHeight - oldX;
						points[i] = pt;
					}
				}
				annotation.TransformablePoints = points;
			}
		}

		private void FlipAnnotation(float newWidth, float newHeight, bool flipHorizontal, Annotation annotation)
		{
			if (annotation != null)
			{
				ArrayList points = annotation.TransformablePoints;
				// A horizontal flip mirrors over the horizontal axis, so only Y changes.
				if (flipHorizontal)
				{
					for (int i = 0; i < points.Count; ++i)
					{
						PointF pt = (PointF)points[i];
						pt.Y = newHeight - pt.Y;
						points[i] = pt;
					}
				}
				else
				{
					for (int i = 0; i < points.Count; ++i)
					{
						PointF pt = (PointF)points[i];
						pt.X = newWidth - pt.X;
						points[i] = pt;
					}
				}
				annotation.TransformablePoints = points;
			}
		}

		private int BytesPerPixel
		{
			get
			{
				// Palette images store 1-byte indices and colour images use 3 bytes per pixel. For
				// other images, bits are rounded up to whole bytes: BPP 12 gives 2 and BPP 8 gives
				// 1.
				return PaletteColor ? 1 : (this._isColorImage ? 3 : ((this.BPP + 7) / 8));
			}
		}
		/// <summary>
		/// Copies rows in reverse order: source row 0 goes to the last row of the target. The width
		/// and height parameters are ignored in favour of the Width and Height properties, so both
		/// buffers must hold at least Width*Height*BytesPerPixel bytes.
		/// </summary>
		private unsafe void FlipAroundHorizontalAxis(int width, int height, byte[] oldPixelData, byte[] newPixelData)
		{
			int bytesPerPixel = this.BytesPerPixel;
			int bytesPerRow = this.Width * bytesPerPixel;
			fixed (byte* pOldBuf = oldPixelData)
			{
				fixed (byte* pNewBuf = newPixelData)
				{
					byte* newRow = (byte*)pNewBuf + ((Height - 1) * bytesPerRow);
					byte* oldRow = (byte*)pOldBuf;
					for (int i = 0; i < Height; i++)
					{
						for (int j = 0; j < bytesPerRow; j++)
						{
							newRow[j] = oldRow[j];
						}
						oldRow += bytesPerRow;
						newRow -= bytesPerRow;
					}
				}
			}
		}

		private unsafe void FlipAroundVerticalAxis(int width, int height, byte[] oldPixelData, byte[] newPixelData)
		{
			int bytesPerPixel = this.BytesPerPixel;
			int bytesPerRow = this.Width * bytesPerPixel;

			fixed (byte* pOldBuf = oldPixelData)
			{
				fixed (byte* pNewBuf = newPixelData)
				{
					byte* newRow = (byte*)pNewBuf;
					byte* oldRow = (byte*)pOldBuf;
					for (int i = 0; i < Height; i++)
					{
						for (int j = 0; j < bytesPerRow; j += bytesPerPixel)
						{
							for (int k = 0; k < bytesPerPixel; k++)
							{
								// This is calculating the position of the source data we want to copy.
								newRow[(bytesPerRow - 1) - (j + (((bytesPerPixel - 1) - k)))] = oldRow[j + k];
							}
						}
						oldRow += bytesPerRow;  // We increment the source row by the byte offset to get the next row.
						newRow += bytesPerRow;  // We increment the target row by the byte offset to get the next row.
					}
				} // pNewBuf
			} // pOldBuf
		}

		/// <summary>
		/// Clockwise rotation. Source row r becomes target column height-1-r, and source column c
		/// becomes target row c. The target buffer is laid out height pixels wide and width rows
		/// tall.
		/// </summary>
		private unsafe void RotateRight(int width, int height, byte[] oldPixelData, byte[] newPixelData)
		{
			int bytesPerPixel = this.BytesPerPixel;
			int rowByteCount = width * bytesPerPixel;
			int newRowByteCount = height * bytesPerPixel;
			int newRowCount = width;

			fixed (byte* pOldBuf = oldPixelData)
			{
				fixed (byte* pNewBuf = newPixelData)
				{
					// newCol starts at the byte offset of the last pixel in a target row and moves
					// left one pixel for each source row.
					for (int row = 0, newCol = newRowByteCount - 1 - (bytesPerPixel - 1); row < height && newCol >= 0; ++row, newCol -= bytesPerPixel)
					{
						for (int col = 0, newRow = 0; col < rowByteCount && newRow < newRowCount; ++newRow, col += bytesPerPixel)
						{
							for (int i = 0; i < bytesPerPixel; ++i)
							{
								pNewBuf[newRow * newRowByteCount + newCol + i] = pOldBuf[row * rowByteCount + col + i];
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Anticlockwise rotation. Source row r becomes target column r, and source column c
		/// becomes target row width-1-c.
		/// </summary>
		private unsafe void RotateLeft(int width, int height, byte[] oldPixelData, byte[] newPixelData)
		{
			int bytesPerPixel = this.BytesPerPixel;
			int rowByteCount = width * bytesPerPixel;
			int newRowByteCount = height * bytesPerPixel;
			int newRowCount = width;

			fixed (byte* pOldBuf = oldPixelData)
			{
				fixed (byte* pNewBuf = newPixelData)
				{
					for (int row = 0, newCol = 0; row < height && newCol < newRowByteCount; ++row, newCol += bytesPerPixel)
					{
						for (int col = 0, newRow = newRowCount - 1; col < rowByteCount && newRow >= 0; --newRow, col += bytesPerPixel)
						{
							for (int i = 0; i < bytesPerPixel; ++i)
							{
								pNewBuf[newRow * newRowByteCount + newCol + i] = pOldBuf[row * rowByteCount + col + i];
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the current row and column directions back to Image Orientation (Patient) as six
		/// floats, row direction first. This keeps the dataset in step after a rotate or flip.
		/// </summary>
		private void SetOrientationElement()
		{
			if (Model.LoadException != null || OrientationX == null || OrientationY == null)
			{
				return;
			}
			List<float> orientation = new List<float>
			{
				OrientationX.x,
				OrientationX.y,
				OrientationX.z,
				OrientationY.x,
				OrientationY.y,
				OrientationY.z,
			};
			SetFloatList(Tag.IMAGE_ORIENTATION_PATIENT, orientation);
		}
		#endregion

		protected void OnAnnotationComplete(Annotation annotation)
		{
			if (AnnotationComplete != null)
			{
				AnnotationComplete(this, annotation);
			}
		}

		public void FireChangedEvent(int frame, bool needsSaving)
		{
			if (Changed != null)
			{
				Changed(this, frame, needsSaving);
			}
		}

		internal void FirePixelDataChangedEvent(int frame, bool justAppendedCompressedData)
		{
			// Once set, the flag stays true. Appending already-compressed data by itself does not
			// count as a pixel change.
			_pixelDataChanged = _pixelDataChanged || !justAppendedCompressedData;
			if (PixelDataChanged != null)
			{
				PixelDataChanged(this, frame, justAppendedCompressedData);
			}
		}


		#region Pixel Data Retrieval Functions
		/// <summary>
		/// Get a core member variable
		/// </summary>
		/// <returns>variable requested</returns>
		public PixelData GetPixelData(int frame)
		{
			// An out-of-range frame gives null rather than throwing.
			if (frame >= 0 && frame < _frames.Count())
			{
				return _frames[frame];
			}
			return null;
		}

		public int NumFrames
		{
			get
			{
				return _numFrames;
			}
		}

		public int OriginalNumberOfFrames
		{
			get
			{
				if (Model.LoadException == null)
				{
					// A stored private original frame count takes precedence over Number of
					// Frames. That count is written when a single frame is split out, so it
					// reflects the source multiframe image. The value is -1 when the file failed
					// to load.
					if (Model.GetIOD<NRMultiFrameModuleIOD>().HasMeltavexOriginalNumberOfFrames)
					{
						return Model.GetIOD<NRMultiFrameModuleIOD>().MeltavexOriginalNumberOfFrames;
					}
					else
					{
						return Model.GetIOD<MultiFrameModuleIOD>().NumberOfFrames;
					}
				}
				return -1;
			}
		}

		public bool IsPixelDataEncapsulated
		{
			get
			{
				lock (this)
				{
					// A file that failed to load is reported as encapsulated. Otherwise, pixel
					// data with more than one value (fragments) counts as encapsulated.
					return Model.LoadException != null || (Exists(Tag.PIXEL_DATA) && GetElement(Tag.PIXEL_DATA).VM > 1);
				}
			}
		}

		public bool PaletteColor
		{
			get
			{
				return _paletteColor;
			}
		}

		/// <summary>
		/// gets a list of all the overlay group numbers in this DataSet. We need to make a new list because
		/// using the original ElementList will raise an exception if the list changes (and it does)
		/// </summary>
		/// <returns></returns>
		public List<uint> OverlayGroups
		{
			get
			{
				var results = new List<uint>(20);
				if (Model.LoadException == null)
				{
					// Overlays live in repeating groups 6000-60FF. The returned values are group
					// offsets, such as 0x00020000 for group 6002, so they can be ORed into a base
					// overlay tag.
					ElementList oldList = Model.DicomFile.DataSet.GetRange(0x60000000u, 0x60FFFFFFu);
					uint last = uint.MaxValue;
					foreach (Element element in oldList)
					{
						//checks if we have moved into elements with a new group number
						if ((((uint)element.Tag & 0xFFFF0000) - 0x60000000u) != last)
						{
							last = ((uint)element.Tag & 0xFFFF0000) - 0x60000000u;
							// Only even groups are kept, because odd groups are private.
							if (((last >> 16) % 2) == 0)
							{
								results.Add(last);
							}
						}
					}
				}
				return results;
			}
		}

		public string AbstractSyntax
		{
			get
			{
				string retVal = string.Empty;
				if (Model.LoadException == null)
				{
					Element syntaxElement = Model.DicomFile.DataSet.Get(VrDictionary.Tags.SopClassUid);
					if (syntaxElement != null)
						retVal = (string)syntaxElement.GetValue(0);
				}
				return retVal;
			}
		}
		#endregion

		#region Attribute Removal and Restoration Functions
		/// <summary>
		/// Remove all the private tags that we added for Meltavex
		/// </summary>
		public void PrepFileForDICOMTransfer()
		{
			RemoveNRPrivateTags();
		}

		/// <summary>
		/// create a single-frame DicomFile version of one of the frames in this image.
		/// This image will have only the PixelData from that frame, and it's modified with
		/// image matrix tags such as NUMBER_OF_FRAMES accordingly.
		/// NOTE: this function clones most of the data in this image
		/// </summary>
		/// <param name="frame">number of the frame to use</param>
		/// <returns>new DicomFile that has just this one frame's pixel data</returns>
		public DicomFile CreateSingleFrameImage(int frame)
		{
			// With a load failure, null is returned instead of a file.
			if (Model.LoadException != null)
			{
				return null;
			}
			lock (this)
			{
				int oldFrames = 1;
				GetInteger(Tag.NUMBER_OF_FRAMES, ref oldFrames);
				// Pixel data is taken out of the source dataset before cloning. This stops the
				// whole multiframe pixel buffer from being copied, and the finally block puts it
				// back.
				byte[] newPixelData = _frames[frame].GetPixelDataBuffer(true);
				Element pixelDataElement = Model.DicomFile.DataSet.Get(VrDictionary.Tags.PixelData);
				Remove(Tag.PIXEL_DATA);

				try
				{
					ElementList workingList = Model.DicomFile.DataSet.Clone();
					Element element = new Element(VrDictionary.Tags.PixelData, VR.OW, new MemoryStream(newPixelData, 0, newPixelData.Length, true, true));
					workingList.Add(element);
					DicomFile newFile = new DicomFile();
					newFile.Dataset = workingList;

					//manually copy over the TSN of this image
					newFile._file.MetaData.Tsn = Model.DicomFile.MetaData.Tsn;

					// The original frame count is kept in a private tag.
					// RestoreMultiframeImageFields uses it to decide whether to restore the
					// multiframe identity.
					newFile.Remove(DicomDataset.Tag.NUMBER_OF_FRAMES);
					newFile.SetInteger(DicomDataset.Tag.NR_ORIGINAL_NUMBER_OF_FRAMES, oldFrames);

					//this next bit of code ensures that we preserve the instance UIDs of the frame if it's the
					//last frame we're copying, if not, we have to generate a new set of UIDs for this one.
					//we don't need to worry about the study & frame UIDs because that stays the same for
					//the entire dataset.
					if (frame < (oldFrames - 1))
					{
						newFile.Remove(DicomDataset.Tag.SERIES_INSTANCE_UID);
						newFile.Remove(DicomDataset.Tag.MEDIA_STORAGE_SOP_INSTANCE_UID);
						newFile.Remove(DicomDataset.Tag.SOP_INSTANCE_UID);
						newFile.Remove(DicomDataset.Tag.SOP_INSTANCE_UID);
					}

					return newFile;
				}
				finally
				{
					//put the pixel data element back in the original list
					Model.DicomFile.DataSet.Add(pixelDataElement);
				}
			}
		}

		/// <summary>
		/// this restores the original DICOM tags to a multiframe image that were written
		/// by us for DicomFile special reasons. For now, this is instance number,
		/// Series UID and SOP instance UID
		/// </summary>
		public void RestoreMultiframeImageFields()
		{
			if (Model.LoadException == null)
			{
				int numFrames = 1;
				int instanceNumber = 1;
				string originalSeriesUID = "";
				string originalSopInstanceUID = "";
				GetInteger(Tag.NR_ORIGINAL_NUMBER_OF_FRAMES, ref numFrames);
				GetInteger(Tag.NR_ORIGINAL_IMAGE_NUMBER, ref instanceNumber);
				GetString(Tag.NR_ORIGINAL_SERIES_UID, ref originalSeriesUID);
				GetString(Tag.NR_ORIGINAL_SOP_INSTANCE_UID, ref originalSopInstanceUID);
				// Restoring only happens for images split from a multiframe source. An empty
				// stored SOP instance UID is replaced by a fresh one instead of being written out
				// empty.
				if (numFrames > 1)
				{
					SetInteger(Tag.INSTANCE_NUMBER, instanceNumber);
					SetString(Tag.SERIES_INSTANCE_UID, originalSeriesUID);
					SetString(Tag.SOP_INSTANCE_UID, (originalSopInstanceUID.Length > 0) ? originalSopInstanceUID : GenerateUID());

					Remove(Tag.NR_ORIGINAL_NUMBER_OF_FRAMES);
					Remove(Tag.NR_ORIGINAL_IMAGE_NUMBER);
					Remove(Tag.NR_ORIGINAL_SERIES_UID);
					Remove(Tag.NR_ORIGINAL_SOP_INSTANCE_UID);
				}
			}
		}

		/// <summary>
		/// remove all data from our private Meltavex Tags (NRORIGINAL_UID, etc), This is where
		/// the actual array of tags that we use is stored.
		/// </summary>
		public void RemoveNRPrivateTags()
		{
			// NRPrivateTags holds the list of private tags. Overlay groups are handled separately
			// because their tags depend on the group.
			foreach (Tag t in NRPrivateTags)
			{
				this.Remove(t);
			}
			RemoveNRPrivateOverlays();
		}

		/// <summary>
		/// removes all NR-private overlays from the DataSet for this DICOM file.
		/// </summary>
		public void RemoveNRPrivateOverlays()
		{
			if (Model.LoadException == null)
			{
				List<uint> groups = this.OverlayGroups;

				for (int i = 0; i < groups.Count; ++i)
				{
					uint group = groups[i];
					// Only overlays that carry the private description tag are treated as private,
					// and those are removed together with all of their standard overlay elements.
					if (this.Exists((Tag)((uint)OldMeltavexTag.NR_OVERLAY_DATA | group)))
					{
						Remove((Tag)((uint)OldMeltavexTag.NR_OVERLAY_DATA | group));
						Remove((Tag)((uint)OldMeltavexTag.NR_OVERLAY_USERNAME | group));
						Remove((Tag)((uint)OldMeltavexTag.NR_OVERLAY_DATE | group));
						Remove((Tag)((uint)OldMeltavexTag.NR_OVERLAY_TIME | group));
						Remove((Tag)((uint)Tag.OVERLAY_GROUP_LENGTH | group));
						Remove((Tag)((uint)Tag.OVERLAY_ROWS | group));
						Remove((Tag)((uint)Tag.OVERLAY_COLUMNS | group));
						Remove((Tag)((uint)Tag.OVERLAY_PLANES | group));
						Remove((Tag)((uint)Tag.NUMBER_OF_FRAMES_IN_OVERLAY | group));
						Remove((Tag)((uint)Tag.OVERLAY_DESCRIPTION | group));
						Remove((Tag)((uint)Tag.OVERLAY_TYPE | group));
						Remove((Tag)((uint)Tag.OVERLAY_SUBTYPE | group));
						Remove((Tag)((uint)Tag.OVERLAY_ORIGIN | group));
						Remove((Tag)((uint)Tag.IMAGE_FRAME_ORIGIN | group));
						Remove((Tag)((uint)Tag.OVERLAY_PLANE_ORIGIN | group));
						Remove((Tag)((uint)Tag.OVERLAY_BITS_ALLOCATED | group));
						Remove((Tag)((uint)Tag.OVERLAY_BIT_POSITION | group));
						Remove((Tag)((uint)Tag.ROI_AREA | group));
						Remove((Tag)((uint)Tag.ROI_MEAN | group));
						Remove((Tag)((uint)Tag.ROI_STANDARD_DEVIATION | group));
						Remove((Tag)((uint)Tag.OVERLAY_LABEL | group));
						Remove((Tag)((uint)Tag.OVERLAY_DATA | group));
					}
				}
			}
		}
		/// <summary>
		/// remove all attributes from the DataSet that are not related to image display.
		/// </summary>
		public void PurgeExtraneousElements()
		{
			PurgeExtraneousElements(new Tag[] { });
		}

		/// <summary>
		/// added tagsToKeep because the VIEWER runs losslessTranscodes, which removes the
		/// ROWS and COLS tag wrongfully. So the KAID can pass these tags to be kept.
		/// </summary>
		/// <param name="tagsToKeep"></param>
		public void PurgeExtraneousElements(Tag[] tagsToKeep)
		{
			if (Model.LoadException == null)
			{
				//prepare a list of tags with the inputted tags:
				System.Collections.ArrayList tagsToLeave = new System.Collections.ArrayList(tagsToKeep);
				// The caller's tags are combined with the tags needed for display, then sorted.
				// The merge below needs both lists in ascending order.
				AddNecessaryTags(tagsToLeave);

				tagsToLeave.Sort(new TagComparer());
				if (Model.DicomFile.DataSet != null)
				{
					Model.DicomFile.DataSet.Sort();
					ElementList newList = new ElementList();

					// A single ordered merge pass: the dataset is sorted, and kept tags are taken
					// from the front of the sorted list. An element is kept only on an exact tag
					// match.
					foreach (Element element in Model.DicomFile.DataSet)
					{
						uint elementTag = (uint)element.Tag;

						uint nextTag = 0;
						if (tagsToLeave.Count > 0)
						{
							nextTag = (uint)(Tag)tagsToLeave[0];
						}
						// overlay groups and private group 0005 elements are always kept
						if ((elementTag >= 0x60000000u && elementTag < 0x70000000u)
							|| (elementTag >= 0x00050000u && elementTag < 0x00060000u))
						{
							newList.Add(element);
							continue;
						}
						// Kept tags below the current element are skipped, because the dataset has
						// no element for them.
						while (elementTag > nextTag && tagsToLeave.Count > 0)
						{
							tagsToLeave.RemoveAt(0);
							if (tagsToLeave.Count > 0)
							{
								nextTag = (uint)(Tag)tagsToLeave[0];
							}
						}
						if (tagsToLeave.Count > 0 && elementTag >= nextTag && elementTag == nextTag)
						{
							//this is an element that should be left, since it is an element of this image
							newList.Add(element);
							tagsToLeave.RemoveAt(0);
						}
					}
					Model.DicomFile.DataSet = newList;
				}
			}
		}
		#endregion
	}
}
