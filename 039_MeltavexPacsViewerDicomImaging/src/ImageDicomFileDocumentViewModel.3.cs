/*
 * Edits the pixel data and image geometry of a loaded DICOM image and maps points between image
 * and patient space. It covers rotation, inversion, padding to even size, cutting a multi-frame
 * image down to one frame, compression calls, bitmap import, annotation completion and saving.
 * Most public methods do nothing when Model.LoadException is set, and several throw while
 * DicomFile.IsLocked. Pixel edits replace each frame's buffer through SetPixelDataBuffer, fix the
 * matching dataset tags, then call FirePixelDataChangedEvent. Save and SaveTo run SaveData before
 * serializing, so per-frame extra-chunk counts reach the dataset first.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIODs;
using static Meltavex.Common.DicomData.VrDictionary;
using Meltavex.Common.DicomImaging;
using Meltavex.Common.DicomCommunications;
using Meltavex.Common.Configuration;

namespace Meltavex.Pacs.ViewerDicomImaging
{
	public partial class ImageDicomFileDocumentViewModel : Common.ComponentModel.ViewModel<Documents.ImageDicomFileDocument>
	{
		/// <summary>
		/// The pixel-editing methods below call FirePixelDataChangedEvent after they replace frame
		/// buffers.
		/// </summary>
		internal event PixelDataChangedEventHandler PixelDataChanged;

		/// <summary>
		/// Returns the cached rescale slope; the bitmap import methods reset it to 1.
		/// </summary>
		public float Slope
		{
			get { return _slope; }
		}

		/// <summary>
		/// Has two paths: with an OrientationManager the turn is only recorded as degrees for
		/// display, otherwise every frame's pixels, the Rows/Columns tags, the regions, the
		/// annotations and the patient geometry are rotated in place.
		/// </summary>
		public void RotateLeft(bool wasUserInitiated = true)
		{
			if (this.Model.LoadException != null)
			{
				return;
			}
			if (this.OrientationManager != null)
			{
				SOPCommonModuleIOD probeIOD = new SOPCommonModuleIOD(this.Model.DicomFile.DataSet);
				// A left turn is stored as -90; when the image is mirrored about the vertical axis
				// the sign is reversed to 90.
				short degrees = -90;
				if (this.FlipAlongVerticalAxis)
					degrees = 90;
				this.OrientationManager.AddRotationDegrees(probeIOD, degrees, wasUserInitiated);
				FireChangedEvent(-1, false);
			}
			else
			{
				// The rotation below works on raw uncompressed frame buffers, so compressed data
				// is expanded first.
				if (this.Compressed) this.Decompress();
				lock (this)
				{
					// The history entry keeps the dimensions from before the rotation.
					_operationHistory.Add(new PixelDataOperationEntry(PixelDataOperation.RotateLeft, this.Width, this.Height));
					int bpp = this.BytesPerPixel;
					int oldHeight = this.Height;
					int oldWidth = this.Width;
					Stream pixelData = _frames[0].GetPixelDataStream();
					// Gives up when frame 0 has no stream or it holds fewer bytes than one full
					// frame; for example 512 x 512 at 2 bytes per pixel needs 524288 bytes.
					if (pixelData == null || pixelData.Length < (this.Width * this.Height * bpp)) return;
					pixelData.Position = 0L;
					// Regions and annotations get the swapped dimensions (height, width) while
					// Width and Height still hold the old values.
					RotateRegions(this.Height, this.Width, false);
					RotateAnnotations(this.Height, this.Width, false);
					
					for (int frame = 0; frame < NumFrames; frame++)
					{
						byte[] original = _frames[frame].GetPixelDataBuffer(false);
						byte[] rotated = new byte[original.Length];

						// A left rotation keeps the pixel count, so the rotated buffer has the
						// original length.
						RotateLeft(this.Width, this.Height, original, rotated);
						_frames[frame].SetPixelDataBuffer(rotated);
					}
					var width = _width;
					if (this.Model.LoadException == null)
					{
						// Columns takes the old height: a 640-wide, 480-high image becomes 480
						// wide and 640 high. The tag and _width are written only when they differ.
						GetInteger(Tag.COLUMNS, ref width);
						if (width != oldHeight)
						{
							SetInteger(Tag.COLUMNS, oldHeight);
							_width = oldHeight;
						}
					}

					var height = _height;
					if (this.Model.LoadException == null)
					{
						GetInteger(Tag.ROWS, ref height);
						if (height != oldWidth)
						{
							SetInteger(Tag.ROWS, oldWidth);
							_height = oldWidth;
						}
					}
					// Moves the origin along the old row direction by Width * _pixelSpacingX. The
					// new row direction becomes the old column direction, and the new column
					// direction is the old row direction negated.
					if (this._patientPos != null && this._orientationX != null)
					{
						this.PatientPosition = this._patientPos.Add(this._orientationX.ScalarMultiply(this.Width * this._pixelSpacingX));
						// Swap orientationX and orientationY
						Vector3D swap = this._orientationX;
						this.OrientationX = this._orientationY;
						this.OrientationY = swap.ScalarMultiply(-1f);
					}
				}
				// Listeners hear about the layout change first and then about the new pixels, with
				// -1 as the frame argument.
				FireChangedEvent(-1, true);
				FirePixelDataChangedEvent(-1, false);
			}
		}

		///<summary>
		/// Inverts the pixel values of every frame.
		///</summary>
		public unsafe void Invert()
		{
			// A failed load leaves nothing to invert.
			if (this.Model.LoadException != null)
			{
				return;
			}
			if (this.Model.DicomFile.IsLocked)
			{
				throw new Exception("Please wait and try again later - Cannot invert an image that is being streamed.");
			}
			var width = this.Width;
			var height = this.Height;
			// PixelRepresentation 0 means unsigned samples, and anything else means signed.
			bool signed = _pixelRepresentation != 0;
			for (int frame = 0; frame < _numFrames; frame++)
			{
				byte[] originalData = _frames[frame].GetPixelDataBuffer(false);
				byte[] invertData = new byte[originalData.Length];
				fixed (byte* _originalData = originalData)
				{
					fixed (byte* _invertData = invertData)
					{
						// BPP 8 is handled one byte per sample; every other depth is treated as
						// 16-bit words. All bytes of the buffer are processed, so each colour
						// channel is inverted separately.
						if (BPP == 8)
						{
							int numPixels = originalData.Length;
							// For signed bytes, 127 - x + (-128) equals -1 - x, so -128 becomes
							// 127 and 0 becomes -1.
							if (signed)
							{
								sbyte* scan = (sbyte*)_originalData;
								sbyte* invert = (sbyte*)_invertData;
								for (int i = 0; i < numPixels; i++)
									*invert++ = (sbyte)(((int)SByte.MaxValue - (int)(*scan++)) + SByte.MinValue);
							}
							else
							{
								byte* scan = _originalData;
								byte* invert = _invertData;
								// For unsigned bytes the value becomes 255 - x, so 10 becomes 245.
								for (int i = 0; i < numPixels; i++)
									*invert++ = (byte)((int)Byte.MaxValue - (int)(*scan++));
							}
						}
						else
						{
							// The inversion uses the full 16-bit range, not Bits Stored; a 12-bit
							// value of 100 becomes 65435 when unsigned. An odd trailing byte is
							// left zero.
							int numPixels = originalData.Length / 2;
							if (signed)
							{
								short* scan = (short*)_originalData;
								short* invert = (short*)_invertData;
								for (int i = 0; i < numPixels; i++)
									*invert++ = (short)(((int)Int16.MaxValue - (int)(*scan++)) + (int)Int16.MinValue);
							}
							else
							{
								ushort* scan = (ushort*)_originalData;
								ushort* invert = (ushort*)_invertData;
								for (int i = 0; i < numPixels; i++)
									*invert++ = (ushort)((int)UInt16.MaxValue - (int)(*scan++));
							}
						}
					}
				}
				_frames[frame].SetPixelDataBuffer(invertData);
			}
			FirePixelDataChangedEvent(-1, false);
		}

		/// <summary>
		/// Each overlay saves itself, and only when the image loaded.
		/// </summary>
		public void SaveAnnotations()
		{
			if (this.Model.LoadException == null)
			{
				foreach (Overlay overlay in this.Overlays)
				{
					overlay.Save();
				}
			}
		}

		//*************************************************************
		public void Save()
		{
			if (this.Model.LoadException == null)
			{
				// Before writing, the file meta Media Storage SOP Class UID is taken from the
				// dataset's SOP Class UID through GetOrCreatePrivateASN.
				SOPCommonModuleIOD sopCommon = new NRSOPCommonModuleIOD(this.Model.DicomFile.DataSet);
				this.Model.DicomFile.MetaData.MediaStorageSopClassUid = WellKnownASNs.GetOrCreatePrivateASN((string)(Uid)sopCommon.SOPClassUID);
				// SaveData has to run before DicomFileSave so the extra-chunk element is in the
				// dataset that gets written. The lock keeps other locked edits on this instance
				// from running between the two steps.
				lock (this)
				{
					SaveData();
					DicomFileSave();
				}
			}
		}

		//*************************************************************
		public void SaveTo(Stream stream)
		{
			// Does the same work as Save, but writes to the caller's stream and leaves the file
			// meta SOP class unchanged.
			if (this.Model.LoadException == null)
			{
				lock (this)
				{
					SaveData();
					DicomFileSaveTo(stream);
				}
			}
		}

		//*************************************************************
		public void ClearAnnotationInProgress()
		{
			try
			{
				// Clears the in-progress annotation slot for every frame. A NullReferenceException
				// raised along the way is only traced and not rethrown.
				if (this.Model != null && this.Model.LoadException == null && AnnotationManager != null && AnnotationManager.HasActiveAnnotations)
				{
					for (int frameNumber = 0; frameNumber < NumFrames; frameNumber++)
					{
						AnnotationManager.SetActiveAnnotation(InstanceUidForAnnotations, frameNumber, null);
					}
				}
			}
			catch (NullReferenceException)
			{
				Trace.WriteLine("Null Reference Exception caught in ImageDicomFileDocumentViewModel.ClearAnnotationInProgress");
			}
		}

		//*************************************************************
		public bool HasActiveAnnotation(int frameNumber)
		{
			// Returns true only when the image loaded, an annotation manager exists, and that
			// frame has an active annotation.
			if (this.Model.LoadException == null && AnnotationManager != null && AnnotationManager.GetActiveAnnotation(InstanceUidForAnnotations, frameNumber) != null)
			{
				return true;
			}
			return false;
		}

		//*************************************************************
		public void SetAnnotationInProgressAsCompleted(int frameNumber)
		{
			if (this.Model.LoadException == null && AnnotationManager != null)
			{
				Annotation activeAnnotation = AnnotationManager.GetActiveAnnotation(InstanceUidForAnnotations, frameNumber);
				// An invalid or missing annotation stays active and nothing is raised.
				if (activeAnnotation != null && activeAnnotation.IsValid())
				{
					// The order matters: the annotation is marked complete, its active slot is
					// cleared, it is stored as a finished annotation (flagged multi-frame when the
					// original had more than one frame), and then the completion and change
					// notifications fire for that frame.
					activeAnnotation.Complete = true;
					AnnotationManager.SetActiveAnnotation(InstanceUidForAnnotations, frameNumber, null);
					AnnotationManager.AddAnnotation(activeAnnotation, InstanceUidForAnnotations, SOPClassUid, frameNumber, OriginalNumberOfFrames > 1);
					OnAnnotationComplete(activeAnnotation);
					FireChangedEvent(frameNumber, false);
				}
			}
		}

		///<summary>
		/// Converts the specified multi-frame image into a single-frame image.
		/// This frame of the multi-frame image should be showing when this is called.
		/// That way, it will show the exact same image afterwards.
		///</summary>
		public void ConvertToSingleFrame(int frameNumber)
		{
			// This does nothing for single-frame images or an out-of-range frame index.
			if (this.Model.LoadException != null || NumFrames == 1 || frameNumber >= NumFrames || frameNumber < 0)
			{
				return;
			}

			if (this.Model.DicomFile.IsLocked)
			{
				throw new Exception("Please wait and try again later - Cannot convert an image that is being streamed into a single frame image.");
			}

			// The chosen frame's stream is taken before _frames is cleared, because it becomes the
			// only pixel data afterwards.
			Stream stream = _frames[frameNumber].GetPixelDataStream();
			if (stream != null)
			{
				//clear out all of the frames and tags
				_frames.Clear();
				// The pixel data element's value at this frame index is replaced with an empty
				// stream. Then the pixel data, the frame count and one more tag are removed from
				// the dataset.
				this.Model.DicomFile.DataSet.Get((Tags)Tag.PIXEL_DATA).SetValue(frameNumber, new MemoryStream());
				Remove(Tag.PIXEL_DATA);
				Remove(Tag.NUMBER_OF_FRAMES);
				Remove((Tag)0x00050063u);

				// The kept stream is rewound and written as the new pixel data. A fresh PixelData
				// at index 0 is then rebuilt from the updated modules.
				stream.Position = 0L;
				this.Model.GetIOD<ImagePixelModuleIOD>().PixelData(stream);
				_numFrames = 1;
				_frames.Add(new PixelData(this.Model.GetIOD<ImagePixelModuleIOD>(), this.Model.GetIOD<GeneralImageModuleIOD>(), this.Model.DicomFile.MetaData, 0) { KeepCompressedData = this.KeepCompressedData });
				
				FireChangedEvent(frameNumber, true);
				FirePixelDataChangedEvent(frameNumber, false);
			}
		}

		public unsafe void PadToEvenDimensions()
		{
			if (this.Model.LoadException != null)
			{
				return;
			}
			if (this.Model.DicomFile.IsLocked)
			{
				throw new Exception("Please wait and try again later - Cannot pad an image that is being streamed to even dimensions.");
			}
			int oldWidth = this.Width;
			int oldHeight = this.Height;
			// Odd sizes grow by one: 511 x 512 becomes 512 x 512, and an already even image is
			// left untouched.
			int newWidth = oldWidth + (oldWidth % 2);
			int newHeight = oldHeight + (oldHeight % 2);
			if (newWidth != oldWidth || newHeight != oldHeight)
			{
				for (int frame = 0; frame < NumFrames; frame++)
				{
					int bpp = this.BytesPerPixel;
					byte[] newPixels = new byte[newWidth * newHeight * bpp];
					byte[] origPixels = _frames[frame].GetPixelDataBuffer(false);
					fixed (byte* newp = newPixels)
					{
						// Each old row is copied to the start of its row in the wider buffer. The
						// extra column and the extra bottom row stay zero.
						for (int i = 0; i < oldHeight; i++)
						{
							byte* dst = newp + i * newWidth * bpp;
							int srcOfs = i * oldWidth * bpp;
							Marshal.Copy(origPixels, srcOfs, new IntPtr(dst), oldWidth * bpp);
						}
					}
					_frames[frame].SetPixelDataBuffer(newPixels);
				}
				// The dimensions change only after every frame buffer has the padded size.
				this.Width = newWidth;
				this.Height = newHeight;
				FirePixelDataChangedEvent(-1, false);
			}
		}

		//*************************************************************
		public float DistanceFromImagePlane(Vector3D p)
		{
			if (this.Model.LoadException != null || OrientationX == null || OrientationY == null)
			{
				return 0f;
			}
			// The plane normal is the cross product of the row and column directions, and p0 is
			// the image origin.
			Vector3D n = OrientationX.Cross(OrientationY);
			Vector3D p0 = PatientPosition;
			// Returns the absolute, unsigned distance, in patient units only when the normal has
			// unit length. A missing orientation also returns 0, which looks the same as a point
			// lying on the plane.
			float d = Math.Abs(n.x * (p0.x - p.x) + n.y * (p0.y - p.y) + n.z * (p0.z - p.z));
			return d;
		}

		//*************************************************************
		public Vector3D PatientPointFromImagePoint(Point ip)
		{
			if (this.Model.LoadException != null || OrientationX == null || OrientationY == null)
			{
				return null;
			}
			// Walks from the origin ip.X pixels along the row and ip.Y pixels along the column.
			// With 0.5 spacing, point (10, 20) lies 5 and 10 units along those directions.
			Vector3D rx = OrientationX.ScalarMultiply(ip.X * PixelSpacingX);
			Vector3D ry = OrientationY.ScalarMultiply(ip.Y * PixelSpacingY);
			Vector3D v = PatientPosition.Add(rx).Add(ry);
			return v;
		}

		//*************************************************************
		public Point ImagePointProjectionFromPatientPoint(Vector3D p)
		{
			if (this.Model.LoadException != null || OrientationX == null || OrientationY == null)
			{
				return Point.Empty;
			}

			// Calculate n, vector normal to the image plane:
			Vector3D n = OrientationX.Cross(OrientationY);

			// Calculate shortest distance from p to image plane.  This is the magnitude
			// of projection of n on (p-p0).
			// This value is signed, so points along the +n side will be positive
			// distanceFromPlane, and -n side points will have negative distanceFromPlane values.
			float distanceFromPlane = n.Dot(p.Subtract(PatientPosition));

			// Calculate equivalent of p, but taking away the distance from the same side of the
			// image plane as p.
			Vector3D pproj = p.Subtract(n.ScalarMultiply(distanceFromPlane));

			// The pixel indices come from the offset's dot products with the row and column
			// directions, divided by spacing and rounded to the nearest pixel. A component along
			// the normal adds nothing when the directions are perpendicular to it. An offset of 5
			// along X with 0.5 spacing gives column 10.
			Vector3D distAvg = p.Subtract(PatientPosition);

			// Project distance vector:
			float xdot = distAvg.Dot(OrientationX) / PixelSpacingX;
			float ydot = distAvg.Dot(OrientationY) / PixelSpacingY;

			return new Point((int)Math.Round(xdot), (int)Math.Round(ydot));
		}

		//*************************************************************
		public float Compress(int ratio)
		{
			// Returns 0 without compressing when the load failed; otherwise returns what
			// DicomFileCompress reports.
			if (this.Model.LoadException != null || ErrorLoadingFile)
			{
				return 0f;
			}
			return DicomFileCompress(ratio);
		}
		public float CompressJPEG()
		{
			if (this.Model.LoadException != null || ErrorLoadingFile)
			{
				return 0f;
			}
			return DicomFileCompressJPEG();
		}
		public void Decompress()
		{
			if (this.Model.LoadException != null || ErrorLoadingFile)
			{
				return;
			}
			// Decompression and the prone auto-orientation run under one lock, so other locked
			// edits don't see data that is decompressed but not yet oriented.
			lock (this)
			{
				DicomFileDecompress();
				AutoOrientProne();
			}
		}

		#region Bitmap Conversion

		//*************************************************************
		public static void RGBToHSV(byte r, byte g, byte b, out byte h, out byte s, out byte v)
		{
			// Normalize RGB values (0-255)
			float normalizedRed = r * (1f / 255f);
			// The conversion yields bytes: V is the largest channel and S is delta/max. The hue,
			// as a fraction of a full turn, is scaled by 255 and truncated. Pure red gives (0,
			// 255, 255), and pure green gives a hue of about 85.
			float normalizedGreen = g * (1f / 255f);
			float normalizedBlue = b * (1f / 255f);
			float min = Math.Min(normalizedRed, Math.Min(normalizedGreen, normalizedBlue));
			float max = Math.Max(normalizedRed, Math.Max(normalizedGreen, normalizedBlue));
			float delta = max - min;

			v = (byte)(max * 255f);
			// Grays have no chroma, so hue and saturation are zero and only the value is kept.
			if (delta == 0)
			{
				s = h = 0;
				return;
			}
			
			s = (byte)((delta / max) * 255f);
			
			float deltaR = (((max - normalizedRed) * 1f / 6f) + (delta * .5f)) / delta;
			float deltaG = (((max - normalizedGreen) * 1f / 6f) + (delta * .5f)) / delta;
			float deltaB = (((max - normalizedBlue) * 1f / 6f) + (delta * .5f)) / delta;
			float hue = 0f;
			if (normalizedRed == max)
			{
				hue = deltaB - deltaG;
			}
			else if (normalizedGreen == max)
			{
				hue = (1f / 3f) + deltaR - deltaB;
			}
			else if (normalizedBlue == max)
			{
				hue = (2f / 3f) + deltaG - deltaR;
			}
			// The sector sums can fall just outside 0..1, so they are wrapped by one turn. Exactly
			// 1 stays and maps to 255.
			if (hue < 0f)
			{
				hue += 1;
			}
			else if (hue > 1f)
			{
				hue -= 1;
			}

			h = (byte)(hue * 255f);
		}

		//*************************************************************
		public static void HSVToRGB(byte h, byte s, byte v, out byte r, out byte g, out byte b)
		{
			// Zero saturation means gray: all three channels take the value.
			if (s == 0)
			{
				r = g = b = v;
				return;
			}

			// Normalize RGB values (0-255)
			float hue = h * (1f / 255f);
			float saturation = s * (1f / 255f);
			float value = v * (1f / 255f);

			// The hue is split into one of six sectors and a fraction within it. h = 128 gives
			// 3.01, so sector 3 with fraction 0.01. At full saturation and value that yields red
			// 0, green about 251 and blue 255. h = 255 reaches 6 and falls into the default case.
			hue *= 6f;
			int intHue = (int)hue;
			float fractHue = hue - intHue;

			float prefix = value * (1f - saturation);
			float suffix = value * (1f - (saturation * fractHue));
			float suffixMinus = value * (1f - saturation * (1 - fractHue));

			float rPrime, gPrime, bPrime;
			switch (intHue)
			{
				case 0:
					rPrime = value;
					gPrime = suffixMinus;
					bPrime = prefix;
					break;
				case 1:
					rPrime = suffix;
					gPrime = value;
					bPrime = prefix;
					break;
				case 2:
					rPrime = prefix;
					gPrime = value;
					bPrime = suffixMinus;
					break;
				case 3:
					rPrime = prefix;
					gPrime = suffix;
					bPrime = value;
					break;
				case 4:
					rPrime = suffixMinus;
					gPrime = prefix;
					bPrime = value;
					break;
				default:
					rPrime = value;
					gPrime = prefix;
					bPrime = suffix;
					break;
			}
			r = (byte)(rPrime * 255f);
			g = (byte)(gPrime * 255f);
			b = (byte)(bPrime * 255f);
		}

		//*************************************************************
		public unsafe void SetPixelDataFromBitmap(int frame, Bitmap bitmap)
		{
			if (this.Model.LoadException != null)
			{
				return;
			}
			// The frame must already exist in _frames, because this method never appends one. The
			// bitmap is read as 24-bit whatever its stored format.
			this.Width = bitmap.Width;
			this.Height = bitmap.Height;

			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, this.Width, this.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			try
			{
				SetInteger(Tag.BITS_ALLOCATED, 8);
				SetInteger(Tag.BITS_STORED, 8);
				SetInteger(Tag.HIGH_BIT, 7);
				SetInteger(Tag.WINDOW_CENTER, 128);
				SetInteger(Tag.WINDOW_WIDTH, 256);
				SetInteger(Tag.PIXEL_REPRESENTATION, 0);
				_pixelRepresentation = 0;

				SetInteger(Tag.PIXEL_PADDING_VALUE, 0);
				Remove(Tag.VOI_LUT);

				int lineLength = this.Width;
				int lineLength3 = this.Width * 3;
				int height = this.Height;

				byte[] buffer = null;
				// Colour or grayscale output is decided by the current Photometric Interpretation,
				// not by the bitmap.
				this._isColorImage = PhotometricInterpretation.IndexOf("MONOCHROME") < 0;
				if (this.IsColorImage)
				{
					SetInteger(Tag.SAMPLES_PER_PIXEL, 3);
					Remove(Tag.RESCALE_INTERCEPT);
					Remove(Tag.RESCALE_SLOPE);
					SetInteger(Tag.PLANAR_CONFIGURATION, 0); // interleaved
					buffer = new byte[lineLength * height * 3];

					for (int scanline = 0; scanline < height; scanline++)
					{
						for (int pixelOffset = 0; pixelOffset < lineLength3; pixelOffset += 3)
						{
							// GDI+ 24-bit rows store blue, green, red, so each triple is reversed
							// into interleaved RGB. Rows are addressed through Stride because
							// bitmap rows may be padded.
							buffer[scanline * lineLength3 + pixelOffset + 2] = ((byte*)data.Scan0 + scanline * data.Stride + pixelOffset)[0];
							buffer[scanline * lineLength3 + pixelOffset + 1] = ((byte*)data.Scan0 + scanline * data.Stride + pixelOffset)[1];
							buffer[scanline * lineLength3 + pixelOffset] = ((byte*)data.Scan0 + scanline * data.Stride + pixelOffset)[2];
						}
					}
				}
				else
				{
					SetInteger(Tag.SMALLEST_VALID_PIXEL_VALUE_RETIRED, 0);
					SetInteger(Tag.LARGEST_VALID_PIXEL_VALUE_RETIRED, 0xFF);
					SetInteger(Tag.SMALLEST_IMAGE_PIXEL_VALUE, 0);
					SetInteger(Tag.LARGEST_IMAGE_PIXEL_VALUE, 0xFF);
					SetInteger(Tag.SAMPLES_PER_PIXEL, 1);
					SetInteger(Tag.RESCALE_INTERCEPT, 0);
					this._intercept = 0f;
					SetInteger(Tag.RESCALE_SLOPE, 1);
					this._slope = 1f;

					Remove(Tag.PLANAR_CONFIGURATION); // no meaning for 1 sample per pixel
					this.WindowCenter = 128;
					this.WindowWidth = 256;
					buffer = new byte[lineLength * height];
					byte h, s, v;
					for (int scanline = 0; scanline < height; scanline++)
					{
						byte* line = (byte*)data.Scan0 + scanline * data.Stride;
						for (int offset = 0; offset < lineLength; offset++)
						{
							// The bytes arrive as blue, green, red and are passed so that RGBToHSV
							// receives them in red, green, blue order. Only V, the largest
							// channel, is kept; a pixel of R200 G50 B10 becomes 200.
							v = *line++;
							s = *line++;
							h = *line++;
							RGBToHSV(h, s, v, out h, out s, out v);
							buffer[scanline * lineLength + offset] = v;
						}
					}
				}
				_frames[frame].SetPixelDataBuffer(buffer);
			}
			finally
			{
				// The bits are unlocked in finally so the bitmap is released even if a tag write
				// throws.
				bitmap.UnlockBits(data);
			}
		}

		//*************************************************************
		public void SetNumExtraChunks(int frame, int num)
		{
			// Allocates one count per frame when no nonzero counts exist. That also replaces an
			// existing all-zero array.
			if (!HasExtraChunks)
			{
				_numExtraChunks = new byte[NumFrames];
			}
			// The count is stored as a byte, so 300 wraps to 44.
			_numExtraChunks[frame] = (byte)num;
		}

		//*************************************************************
		/// <summary>
		/// Updates image to reflect assignment of Bitmap's Color scheme to apropriate values.
		/// </summary>
		/// <param name="frame">Frame to refresh.</param>
		/// <param name="originalBitmap">Bitmap containing image of selected frame.</param>
		/// <param name="forceGray">Force values to fall under Gray spectrum?</param>
		public unsafe void SetDicomFromBitmap(int frame, Bitmap originalBitmap, bool forceGray)
		{
			if (this.Model.LoadException != null)
			{
				return;
			}
			// The dimensions, 8-bit unsigned sample tags and a default window are set before the
			// format is inspected. The window defaults are kept for the grayscale result.
			this.Width = originalBitmap.Width;
			this.Height = originalBitmap.Height;

			SetInteger(Tag.BITS_ALLOCATED, 8);
			SetInteger(Tag.BITS_STORED, 8);
			SetInteger(Tag.HIGH_BIT, 7);
			SetInteger(Tag.PIXEL_REPRESENTATION, 0);
			_paletteColor = false;
			_pixelRepresentation = 0;

			// Initiate with Mono2.  If not forcing gray then this will be replaced in the Format24bppRgb Clause.
			WindowCenter = 127;
			WindowWidth = 256;
			
			// Depending on what format the image uses
			if (originalBitmap.PixelFormat == PixelFormat.Format32bppRgb ||
				originalBitmap.PixelFormat == PixelFormat.Format24bppRgb)
			{
				// 24- and 32-bit RGB sources are redrawn into a new 24-bit bitmap, so both are
				// read with the same three-bytes-per-pixel layout.
				using (var image = new Bitmap(originalBitmap.Width, originalBitmap.Height, PixelFormat.Format24bppRgb))
				{
					using (Graphics gfx = Graphics.FromImage(image))
					{
						gfx.DrawImage(originalBitmap, 0, 0, image.Width, image.Height);
					}

					BitmapData data = image.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
					try
					{
						int lineLength = Width;
						int lineLength3 = Width * 3;
						int height = Height;

						byte[] buffer = null;
						// Forced gray keeps the largest channel of each pixel, the HSV value;
						// otherwise full RGB is stored.
						if (forceGray)
						{
							_isColorImage = false;
							SetString(Tag.PHOTOMETRIC_INTERPRETATION, "MONOCHROME2");
							SetInteger(Tag.SAMPLES_PER_PIXEL, 1);
							SetInteger(Tag.BITS_ALLOCATED, 8);
							SetInteger(Tag.BITS_STORED, 8);
							buffer = new byte[lineLength * height];
							for (int scanline = 0; scanline < height; scanline++)
							{
								byte* line = (byte*)data.Scan0 + scanline * data.Stride;
								for (int offset = 0; offset < lineLength; offset++)
								{
									byte b = *line++;
									byte g = *line++;
									byte r = *line++;
									RGBToHSV(r, g, b, out r, out g, out b);
									buffer[scanline * lineLength + offset] = b;
								}
							}
						}
						else
						{
							_isColorImage = true;
							SetInteger(Tag.SAMPLES_PER_PIXEL, 3);
							SetString(Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
							SetInteger(Tag.PLANAR_CONFIGURATION, 0);	// interleaved
							buffer = new byte[lineLength * height * 3];

							for (int scanline = 0; scanline < height; scanline++)
							{
								for (int pixelOffset = 0; pixelOffset < lineLength3; pixelOffset += 3)
								{
									buffer[scanline * lineLength3 + pixelOffset + 2] = ((byte*)data.Scan0 + scanline * data.Stride + pixelOffset)[0];
									buffer[scanline * lineLength3 + pixelOffset + 1] = ((byte*)data.Scan0 + scanline * data.Stride + pixelOffset)[1];
									buffer[scanline * lineLength3 + pixelOffset] = ((byte*)data.Scan0 + scanline * data.Stride + pixelOffset)[2];
								}
							}
						}

						// A frame index equal to the current frame count appends a new frame, so a
						// caller can build frames one after another.
						if (this._frames.Count == frame)
						{
							_frames.Add(new PixelData(this.Model.GetIOD<ImagePixelModuleIOD>(), this.Model.GetIOD<GeneralImageModuleIOD>(), this.Model.DicomFile.MetaData, frame) { KeepCompressedData = this.KeepCompressedData });
						}
						_frames[frame].SetPixelDataBuffer(buffer);
					}
					finally
					{
						image.UnlockBits(data);
					}
				}
			}
			else
			{
				// Every other format is read as 8-bit indexed data, and each palette index is
				// copied straight in as a gray level without looking up the palette.
				BitmapData data = originalBitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
				try
				{
					SetString(Tag.PHOTOMETRIC_INTERPRETATION, "MONOCHROME2");
					SetInteger(Tag.SAMPLES_PER_PIXEL, 1);
					int lineLength = Width;
					int height = Height;

					byte[] buffer = null;
					buffer = new byte[lineLength * height];
					for (int scanline = 0; scanline < height; scanline++)
					{
						byte* line = (byte*)data.Scan0 + scanline * data.Stride;
						for (int offset = 0; offset < lineLength; offset++)
						{
							byte v = *line++;
							buffer[scanline * lineLength + offset] = v;
						}
					}
					
					if (this._frames.Count == frame)
					{
						_frames.Add(new PixelData(this.Model.GetIOD<ImagePixelModuleIOD>(), this.Model.GetIOD<GeneralImageModuleIOD>(), this.Model.DicomFile.MetaData, frame) { KeepCompressedData = this.KeepCompressedData });
					}
					_frames[frame].SetPixelDataBuffer(buffer);
				}
				finally
				{
					originalBitmap.UnlockBits(data);
				}
			}
			// The frame count is recomputed because a frame may have been appended above.
			// Rescaling is then reset to slope 1 and intercept 0 to match the raw 8-bit samples.
			_numFrames = _frames.Count();

			Remove(Tag.RESCALE_SLOPE);
			this._slope = 1f;

			Remove(Tag.RESCALE_INTERCEPT);
			this._intercept = 0f;

			this._rect = new Rectangle(0, 0, Width, Height);

			FirePixelDataChangedEvent(-1, false);
		}

		#endregion

		public bool HasExtraChunks
		{
			// Reports true only when the count array exists and its counts sum above zero.
			get
			{
				bool hasExtraChunks = _numExtraChunks != null;
				if (hasExtraChunks)
				{
					int acc = 0;
					foreach (byte numChunks in _numExtraChunks)
					{
						acc += numChunks;
					}
					hasExtraChunks = acc > 0;
				}
				return hasExtraChunks;
			}
			set
			{
				// Setting false drops all counts. Setting true allocates a zeroed array sized to
				// NumFrames only when none exists, and keeps existing counts.
				if (!value)
				{
					_numExtraChunks = null;
				}
				else
				{
					if (_numExtraChunks == null)
					{
						_numExtraChunks = new byte[NumFrames];
					}
				}
			}
		}

		#region Support Functions

		//*************************************************************
		protected void AddNecessaryTags(ArrayList tags)
		{
			// Image-specific tags are appended after the tags that DicomFileAddNecessaryTags
			// supplies. The list holds both standard Tag and OldMeltavexTag values.
			DicomFileAddNecessaryTags(tags);

			tags.Add(Tag.IMAGE_LATERALITY);
			tags.Add(Tag.IMAGE_ORIENTATION_PATIENT);
			tags.Add(Tag.IMAGE_POSITION_PATIENT);
			tags.Add(Tag.PIXEL_SPACING);
			tags.Add(OldMeltavexTag.NR_PIXEL_SPACING);
			tags.Add(Tag.IMAGER_PIXEL_SPACING);
			tags.Add(Tag.WINDOW_CENTER);
			tags.Add(Tag.WINDOW_WIDTH);
			tags.Add(OldMeltavexTag.NR_WINDOW_CENTER);
			tags.Add(OldMeltavexTag.NR_WINDOW_WIDTH);
			tags.Add(OldMeltavexTag.NR_ZOOM_WIDTH);
			tags.Add(OldMeltavexTag.NR_ZOOM_HEIGHT);
			tags.Add(OldMeltavexTag.NR_ZOOM_X);
			tags.Add(OldMeltavexTag.NR_ZOOM_Y);
			tags.Add(Tag.RESCALE_SLOPE);
			tags.Add(Tag.RESCALE_INTERCEPT);
			tags.Add(OldMeltavexTag.NR_NUMBER_OF_EXTRA_CHUNKS);
			tags.Add(Tag.MASK_SUBTRACTION_SEQUENCE);
			tags.Add(Tag.RECOMMENDED_DISPLAY_FRAME_RATE);
			tags.Add(Tag.CINE_RATE);
			tags.Add(Tag.FRAME_TIME);
			tags.Add(Tag.FRAME_TIME_VECTOR);
			tags.Add(Tag.START_TRIM);
			tags.Add(Tag.STOP_TRIM);
			tags.Add(Tag.PREFERRED_PLAYBACK_SEQUENCING);
			tags.Add(Tag.PIXEL_PADDING_VALUE);
			tags.Add(Tag.FRAME_OF_REFERENCE_UID);
		}

		//*************************************************************
		private void SaveData()
		{
			if (this.Model.LoadException != null)
			{
				return;
			}
			// With nonzero counts, one US value per frame is written. An existing element is
			// updated value by value, and a new one is built and added. With no counts, the
			// element is removed.
			if (HasExtraChunks)
			{
				// Store number of extra chunks
				Element extraChunkElement = GetElement((Tag)OldMeltavexTag.NR_NUMBER_OF_EXTRA_CHUNKS);
				if (extraChunkElement == null)
				{
					extraChunkElement = new Element((uint)OldMeltavexTag.NR_NUMBER_OF_EXTRA_CHUNKS, VR.US);
					foreach (byte numExtraChunk in _numExtraChunks)
					{
						extraChunkElement.Add((ushort)numExtraChunk);
					}
					AddElement(extraChunkElement);
				}
				else
				{
					for (int i = 0; i < _numExtraChunks.Length; i++)
					{
						extraChunkElement.SetValue(i, (ushort)_numExtraChunks[i]);
					}
				}
			}
			else
			{
				Remove((Tag)OldMeltavexTag.NR_NUMBER_OF_EXTRA_CHUNKS);
			}
		}

		//*************************************************************
		public void CopyElement(uint tag, ElementList dest)
		{
			if (this.Model.LoadException != null)
			{
				return;
			}
			// The element is cloned so the destination list doesn't share it with this dataset. A
			// tag that isn't present is skipped silently.
			Element element = this.Model.DicomFile.DataSet.Get(tag);
			if (element != null)
			{
				dest.Add(element.Clone());
			}
		}

		#endregion
	}
}
