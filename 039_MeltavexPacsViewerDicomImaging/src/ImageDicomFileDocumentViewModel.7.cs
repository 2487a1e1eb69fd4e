/*
 * Loads a DICOM image into per-frame pixel buffers and rewrites inconsistent files into a form the
 * viewer can display. DicomFileInit runs the steps in a fixed order: count frames, check required
 * tags, build one PixelData per frame, then StandardizeCompressionFields, FixPixelInfo,
 * EncapsulateFrames, optional ValidatePixelData, and a conversion chosen by photometric
 * interpretation. The steps share the _frames list, _numFrames and the transfer syntax in the file
 * meta data, and each later step relies on what earlier ones changed. Public helpers read source
 * image UIDs, look up elements, save under another name and replace a frame with JPEG data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.ComponentModel;
using Meltavex.Libraries.Dicom;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.ViewerDicomImaging
{
	public partial class ImageDicomFileDocumentViewModel : ViewModel<ImageDicomFileDocument>
	{
		#region Public methods and operators

		/// <summary>
		/// Set a Palette or YUV image frame.
		/// The tags TransferSyntaxUid and LossyImageCompression are set as well.
		/// </summary>
		/// <param name="frame">Frame to set.</param>
		/// <param name="jpegBuffer">JPEG buffer of palette or YUV image.</param>
		public void SetJpegPixelBuffer(int frame, byte[] jpegBuffer)
		{
			// Nothing is changed when the document failed to load; the call then returns without
			// any error.
			if (this.Model.LoadException == null)
			{
				// The transfer syntax belongs to the whole file, so setting it here marks every
				// frame as JPEG, not just the one being replaced. The value "01" in Lossy Image
				// Compression flags the data as lossy.
				this.Model.DicomFile.MetaData.Tsn = WellKnownTSNs.Jpeg_1;
				this.SetString(Tag.LOSSY_IMAGE_COMPRESSION, "01");
				// The frame index must lie within _frames, or the list indexer throws.
				_frames[frame].SetPixelDataBuffer(jpegBuffer);
			}
		}

		/// <summary>
		/// Save the file as a different name without messing with the current cached file path
		/// </summary>
		/// <param name="filename"></param>
		public void SaveAs(string filename)
		{
			// Either kind of load failure makes SaveAs return without writing anything.
			if (this.Model.LoadException != null || this.ErrorLoadingFile)
				return;
			// Locking on this instance serializes the save with FixPixelInfo, EncapsulateFrames
			// and the colour conversions, which lock on the same object.
			lock (this)
			{
				// Save writes to CachedFilePath, so the new name is swapped in for the duration of
				// Save and the previous path is put back afterwards.
				string fileName = this.Model.CachedFilePath;
				this.Model.CachedFilePath = filename;
				this.Save();
				this.Model.CachedFilePath = fileName;
			}
		}

		/// <summary>
		/// Returns the Referenced SOP Instance UID of each Source Image Sequence item, in sequence
		/// order and keeping duplicates. The result is an empty list, never null, when the model is
		/// missing, loading failed or the sequence is absent.
		/// </summary>
		public List<string> GetSourceImageUids()
		{
			var result = new List<string>();
			if (this.Model != null && this.Model.LoadException == null && this.Model.DicomFile != null && this.Model.DicomFile.DataSet != null)
			{
				var sourceImageSequence = this.Model.DicomFile.DataSet.Get(VrDictionary.Tags.SourceImageSequence);
				if (sourceImageSequence != null)
				{
					for (int i = 0; i < sourceImageSequence.SequenceItemCount; i++)
					{
						var item = sourceImageSequence.GetSequenceItem(i);
						// The Tag value is cast straight to the dataset's tag enumeration, so both
						// must use the same numeric tag values.
						var referencedUid = item.Get((VrDictionary.Tags)Tag.REFERENCED_SOP_INSTANCE_UID);
						if (referencedUid != null && referencedUid.VM > 0)
						{
							// Only the first value is used, and items whose value is not a string
							// are skipped.
							var uid = referencedUid.GetValue(0) as string;
							if (uid != null)
							{
								result.Add(uid);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The dataset is searched first and the file meta data only as a fallback, so a tag found
		/// in both comes from the dataset. Returns null when loading failed or the tag is found in
		/// neither.
		/// </summary>
		public Element GetElement(Tag tag)
		{
			Element element = null;
			if (this.Model != null && this.Model.LoadException == null)
			{
				element = DicomDatasetGetElement(tag);
				if (element == null && this.Model.DicomFile != null &&
					this.Model.DicomFile.MetaData != null && this.Model.DicomFile.MetaData.BaseElementList != null)
				{
					element = this.Model.DicomFile.MetaData.BaseElementList.Get((VrDictionary.Tags)tag);
				}
			}
			return element;
		}

		#endregion

		#region Special Member Functions and Operators

		/// <summary>
		/// Load entire DICOM file into memory and initialize it.
		/// </summary>
		private void DicomFileInit(Meltavex.Dicom.RequiredTags requiredTags, bool throwException, bool validatePixelData)
		{
			try
			{
				// Single-frame files often carry no Number of Frames. When the count is still 0
				// but pixel data exists, the file is treated as having one frame.
				this.GetInteger(Tag.NUMBER_OF_FRAMES, ref _numFrames);
				if (_numFrames == 0 && this.Exists(Tag.PIXEL_DATA))
					_numFrames = 1;
				// This only reserves room in the list. The list stays empty until frames are added
				// below.
				_frames.Capacity = _numFrames;
				// Make sure required elements are present.
				if ((requiredTags & Meltavex.Dicom.RequiredTags.Dataset) == Meltavex.Dicom.RequiredTags.Dataset)
				{
					this.CheckRequiredFields(_requiredDatasetTags);
				}
				if ((requiredTags & Meltavex.Dicom.RequiredTags.Image) == Meltavex.Dicom.RequiredTags.Image)
				{
					this.CheckRequiredFields(_requiredImageTags);
				}

				// Without pixel data _frames stays empty. For that reason the later steps check
				// Exists(PIXEL_DATA) before they index into it.
				if (this.Exists(Tag.PIXEL_DATA))
				{
						for (int i = 0; i < _numFrames; i++)
						{
							// Each frame object gets its zero-based index together with the pixel
							// and general image modules and the meta data, which carries the
							// transfer syntax.
							_frames.Add(new PixelData(this.Model.GetIOD<ImagePixelModuleIOD>(),
								this.Model.GetIOD<GeneralImageModuleIOD>(),
								this.Model.DicomFile.MetaData, i)
							{
								KeepCompressedData = this.KeepCompressedData
							});
						}
				}
				// The order matters. StandardizeCompressionFields may set a JPEG 2000 transfer
				// syntax that FixPixelInfo then reads, and FixPixelInfo decodes RLE before
				// EncapsulateFrames splits the data into frames.
				this.StandardizeCompressionFields();
				this.FixPixelInfo();
				this.EncapsulateFrames();
				// Validation runs after encapsulation, so each frame's own buffer is checked.
				if (validatePixelData)
					this.ValidatePixelData();

				#region more checking
				// A file without Photometric Interpretation is handled as MONOCHROME2.
				string pInterp = "MONOCHROME2";
				this.GetString(Tag.PHOTOMETRIC_INTERPRETATION, ref pInterp, false);
				// Palette images are flagged and then refused when the settings disallow them. The
				// thrown exception is wrapped by the catch below.
				if (pInterp == "PALETTE COLOR")
				{
					_paletteColor = true;
					if (!DicomSettings.AllowPaletteColorImages)
					{
						throw new Exception("Palette Color images are not supported.");
					}
				}
				else if (pInterp == "RGB")
				{
					// Interleaved RGB is required by the rest of the viewer, so colour-by-plane
					// data is rewritten first.
					this.FixPlanarPixelData();
				}
				else if (pInterp == "YBR_FULL")
				{
					// The planar fix must run first, because the YBR conversion reads each pixel
					// as three neighbouring bytes.
					this.FixPlanarPixelData();
					this.ConvertYBRFullToRGB();
				}
				else if (pInterp == "YBR_FULL_422")
				{
					// YBR_FULL_422 skips the planar fix because its converter reads its own
					// four-byte, two-pixel layout.
					this.ConvertYBRFull422ToRGB();
				}
				else
				{
					// Overlay extraction runs only for interpretations not handled above, such as
					// MONOCHROME1 and MONOCHROME2.
					this.FixOverlays();
				}

				#endregion
			} // end try
			catch (Exception e)
			{
				// The document is closed first. Every failure, including the ApplicationException
				// wrappers thrown by the helpers, then reaches the caller as
				// InvalidDicomImageException with the cause as inner exception.
				this.Close();
				throw new InvalidDicomImageException("Unable to fix inconsistencies in dicom file.", e);
			}
		} // end DicomFileInit

		#endregion
		#region Non-Public methods and operators

		#region Overrides

		/// <summary>
		/// Make sure certain required tags are included when doing a partial
		/// load on a file.
		/// </summary>
		/// <param name="tags">ArrayList of tags (actually an ArrayList of
		/// Tag). May already contain a number of tags which should be
		/// preserved.</param>
		protected void DicomFileAddNecessaryTags(System.Collections.ArrayList tags)
		{
			// Tags are appended to whatever the caller's list already holds, without removing
			// duplicates. The list covers identity, patient, study and series fields, the pixel
			// description and all six palette LUT elements, so a partial load still supports frame
			// building and FixPixelInfo's palette check.
			tags.Add(Tag.STUDY_INSTANCE_UID);
			tags.Add(Tag.SERIES_INSTANCE_UID);
			tags.Add(Tag.INSTANCE_NUMBER);
			tags.Add(Tag.SOP_INSTANCE_UID);
			tags.Add(Tag.SOP_CLASS_UID);
			tags.Add(Tag.PATIENT_ID);
			tags.Add(Tag.PATIENT_NAME);
			tags.Add(Tag.PATIENT_AGE);
			tags.Add(Tag.PATIENT_BIRTH_DATE);
			tags.Add(Tag.PATIENT_GENDER);
			tags.Add(Tag.STUDY_DATE);
			tags.Add(Tag.STUDY_TIME);
			tags.Add(Tag.STUDY_DESCRIPTION);
			tags.Add(Tag.STUDY_ID);
			tags.Add(Tag.SERIES_NUMBER);
			tags.Add(Tag.REFERRING_PHYSICIAN);
			tags.Add(Tag.PHYSICIAN_READING_STUDY);
			tags.Add(Tag.TECHNICIAN);
			tags.Add(Tag.MODALITY);
			tags.Add(Tag.SERIES_DESCRIPTION);
			tags.Add(Tag.SERIES_NUMBER);
			tags.Add(Tag.LOSSY_IMAGE_COMPRESSION);
			tags.Add(Tag.LOSSY_IMAGE_COMPRESSION_RATIO);
			tags.Add(Tag.PHOTOMETRIC_INTERPRETATION);
			tags.Add(Tag.PIXEL_REPRESENTATION);
			tags.Add(Tag.PIXEL_DATA);
			tags.Add(Tag.BITS_ALLOCATED);
			tags.Add(Tag.BITS_STORED);
			tags.Add(Tag.HIGH_BIT);
			tags.Add(Tag.COLUMNS);
			tags.Add(Tag.ROWS);
			tags.Add(Tag.SAMPLES_PER_PIXEL);
			tags.Add(Tag.PLANAR_CONFIGURATION);
			tags.Add(Tag.NUMBER_OF_FRAMES);
			tags.Add(Tag.RED_PALETTE_COLOR_LUT_DESCRIPTOR);
			tags.Add(Tag.GREEN_PALETTE_COLOR_LUT_DESCRIPTOR);
			tags.Add(Tag.BLUE_PALETTE_COLOR_LUT_DESCRIPTOR);
			tags.Add(Tag.RED_PALETTE_COLOR_LUT_DATA);
			tags.Add(Tag.GREEN_PALETTE_COLOR_LUT_DATA);
			tags.Add(Tag.BLUE_PALETTE_COLOR_LUT_DATA);
		}

		#endregion

		/// <summary>
		/// Exposes the _loadException field, which only this class can set. The checks in this file
		/// read Model.LoadException instead.
		/// </summary>
		public Exception LoadException
		{
			get
			{
				return this._loadException;
			}

			private set
			{
				this._loadException = value;
			}
		}

		/// <summary>
		/// Make sure that required fields are present in the dataset.  This
		/// function does not check for all required fields.
		/// </summary>
		/// <throws>InvalidDicomImageException,
		/// MissingRequiredDicomElementException</throws>
		private void CheckRequiredFields(ImageDicomFileDocumentViewModel.Tag[] requiredTags)
		{
			// Tags are checked in array order, and the first failing tag throws. A missing tag
			// raises MissingRequiredDicomElementException, while a present tag with no values (VM
			// 0) raises InvalidDicomImageException.
			foreach (ImageDicomFileDocumentViewModel.Tag i in requiredTags)
			{
				if (this.Exists(i))
				{
					if (this.GetElement(i).VM == 0)
					{
						throw new InvalidDicomImageException((uint)i,
							String.Format("Required tag ({0}) has no value.",
							i.ToString()));
					}
				}
				else
				{
					throw new MissingRequiredDicomElementException((uint)i);
				}
			}
		}

		/// <summary>
		/// Checks that each frame has a non-empty pixel stream.
		/// </summary>
		private void ValidatePixelData()
		{
			try
			{
				if (this.Exists(Tag.PIXEL_DATA))
				{
					// The frame count is read from the tag (default 1), not from _numFrames. Any
					// failure, including an index beyond _frames, is wrapped in
					// ApplicationException.
					int numFrames = 1;
					this.GetInteger(Tag.NUMBER_OF_FRAMES, ref numFrames);
					for (int frame = 0; frame < numFrames; frame++)
					{
						if (_frames[frame].GetPixelDataStream().Length == 0)
							throw new InvalidDicomImageException((uint)Tag.PIXEL_DATA,
								String.Format("Frame {0} contains no pixel data.", frame));
					}
				}
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to validate pixel data.", e);
			}
		}


		/// <summary>
		/// Sometimes we don't have the overlay data properly set. So we set the
		/// data ourselves.
		/// </summary>
		private void FixOverlays()
		{
			// Pulls overlay planes out of the unused high bits of 16-bit pixel words. Compressed
			// data is skipped, and so are files where bits allocated equals bits stored, because
			// no spare bits exist then.
			if (this.Compressed)
				return;
			try
			{
				int nBitsAllocated = 16;
				this.GetInteger(Tag.BITS_ALLOCATED, ref nBitsAllocated);
				int nBitsStored = 16;
				this.GetInteger(Tag.BITS_STORED, ref nBitsStored);
				if (nBitsAllocated == nBitsStored)
					return;
				var oGroups = this.OverlayGroups;
				if (oGroups.Count == 0)
					return;
				bool bFixed = false;
				int columns = 0, rows = 0;
				this.GetInteger(Tag.COLUMNS, ref columns);
				this.GetInteger(Tag.ROWS, ref rows);
				foreach (uint i in oGroups)
				{
					// The overlay group offset i is ORed into the tag numbers. Only groups that
					// have neither the overlay data element nor the element two above it get their
					// overlay extracted from the pixels.
					bool exists1 = this.Exists((Tag)((uint)Tag.OVERLAY_DATA | i));
					bool exists2 = this.Exists((Tag)(((uint)Tag.OVERLAY_DATA + 2) | i));
					if (!exists1 && !exists2)
					{
						bFixed = true;
						int bitPos = 0;
						this.GetInteger((Tag)((uint)Tag.OVERLAY_BIT_POSITION | i), ref bitPos);
						// One bit per pixel for every frame. For example, 512x512 with 2 frames
						// gives 524288 bits.
						BitArray overlay = new BitArray(columns * rows * _numFrames, false);

						// Image Frame Origin is 1-based and is converted to a 0-based frame index.
						// With origin 3 and 2 frames, frames 2 and 3 are read.
						int frames = _numFrames;
						this.GetInteger((Tag)((uint)Tag.NUMBER_OF_FRAMES_IN_OVERLAY | i), ref frames);
						int overlayLoc = 1;
						this.GetInteger((Tag)((uint)Tag.IMAGE_FRAME_ORIGIN | i), ref overlayLoc);
						overlayLoc--;
						for (int j = overlayLoc; j < overlayLoc + frames; j++)
						{
							// The buffer is read as 16-bit words, one per pixel, from the first
							// word of the frame.
							byte[] pdb = _frames[j].GetPixelDataBuffer(false);
							unsafe
							{
								fixed (byte* ptr = pdb)
								{
									ushort* uPtr = (ushort*)ptr;

									int offset = 0;
									for (int y = 0; y < rows; y++)
									{
										for (int x = 0; x < columns; x++)
										{
											// The position is frame offset plus row offset plus
											// column. For a 4x2 image, frame 1, y=1, x=2 gives
											// 8+4+2=14.
											int pos = j * columns * rows + y * columns + x;
											int bit = uPtr[offset] & (1 << bitPos);
											overlay.Set(pos, bit > 0 ? true : false);
											offset++;
										}
									}
								}
							}
						}
						// Bits are packed eight per byte, rounding up. For example, 10 overlay
						// bits need 2 bytes.
						uint len = (uint)((columns * rows * _numFrames + 7) / 8);
						byte[] b = new byte[len];
						int l = 0;
						// Packing is least significant bit first, so bit k of byte l holds
						// overlay[l*8+k].
						for (int i2 = 0; i2 < overlay.Length; )
						{
							for (int bit = 0; i2 < overlay.Length && bit < 8; bit++, i2++)
							{
								if (overlay[i2])
									b[l] |= (byte)(1 << bit);
							}
							l++;
						}
						// The new overlay is described as 1 bit allocated at bit position 0, with
						// the image's rows and columns, and is stored as OW data.
						this.SetInteger((Tag)((uint)Tag.OVERLAY_BITS_ALLOCATED | i), 1);
						this.SetInteger((Tag)((uint)Tag.OVERLAY_BIT_POSITION | i), 0);
						this.SetInteger((Tag)((uint)Tag.OVERLAY_ROWS | i), rows);
						this.SetInteger((Tag)((uint)Tag.OVERLAY_COLUMNS | i), columns);
						this.AddElement(new Element((VrDictionary.Tags)((uint)Tag.OVERLAY_DATA | i), VR.OW, new MemoryStream(b, 0, b.Length, true, true)));
						// For multi-frame images the overlay is declared to cover all frames,
						// starting from frame 1.
						if (_numFrames > 1)
						{
							this.SetInteger((Tag)((uint)Tag.NUMBER_OF_FRAMES_IN_OVERLAY | i), _numFrames);
							this.SetInteger((Tag)((uint)Tag.IMAGE_FRAME_ORIGIN | i), 1);
						}
						// The element list is re-sorted after AddElement so the new element sits
						// in tag order.
						this.Sort();
					}
				}
				// After extraction the overlay bits are removed from the pixel values.
				if (bFixed)
				{
					// When the stored bits fit in a byte, each 16-bit word keeps only its low
					// byte. For example, 0x1234 becomes 0x34, the buffer shrinks to one byte per
					// pixel, and Bits Allocated becomes 8.
					if (nBitsAllocated > 8 && nBitsStored <= 8)
					{
						for (int i = 0; i < _numFrames; i++)
						{
							byte[] imData = _frames[i].GetPixelDataBuffer(false);
							byte[] pixels = new byte[columns * rows];
							unsafe
							{
								fixed (byte* puData = imData)
								{
									ushort* puPixels = (ushort*)puData;
									for (int j = 0; j < pixels.Length; j++)
									{
										pixels[j] = (byte)(puPixels[j] & 0xff);
									}
								}
							}
							_frames[i].SetPixelDataBuffer(pixels);
						}
						nBitsAllocated = 8;
						this.SetInteger(Tag.BITS_ALLOCATED, nBitsAllocated);
					}
					else
					{
						// Otherwise each word is masked to its low nBitsStored bits. For example,
						// 12 stored bits give the mask 0x0FFF.
						for (int i = 0; i < _numFrames; i++)
						{
							byte[] arraybuffer = _frames[i].GetPixelDataBuffer(true);
							unsafe
							{
								fixed (byte* ptr = arraybuffer)
								{
									ushort* octaPtr = (ushort*)ptr;
									ushort x = 0;
									int bit = 0;
									for (; bit < nBitsStored; bit++)
										x |= (ushort)(1 << bit);
									bit = 0;
									// Despite its name, bit counts pixels here, one 16-bit word
									// each.
									for (; bit < columns * rows; bit++)
									{
										ushort* p = octaPtr + bit;
										*p = (ushort)(*p & x);
									}
								}
							}
							_frames[i].SetPixelDataBuffer(arraybuffer);
						}
					}
				}
			}
			catch (Exception e)
			{
				throw new ApplicationException("Unable to fix overlays.", e);
			}
		}

		/// <summary>
		/// The output size is width*height*bytesPerPixel. For example, 512x512 at 3 bytes gives
		/// 786432. Only one byte per pixel, or planar RGB with one 8-bit segment per colour decoded
		/// one after another, is accepted. Anything else throws ArgumentException.
		/// </summary>
		private byte[] RLEDecompress(Stream inStream, int bytesPerPixel, int width, int height)
		{
			byte[] outBuffer = null;

			//PackBits method
			uint outBufferSize = (uint)(width * height * bytesPerPixel);
			if (bytesPerPixel == 1)
				outBuffer = this.RLEDecompress8Bit(inStream, outBufferSize);
			else if (bytesPerPixel == 3)
			{
				ImagePixelModuleIOD pixIOD = this.Model.GetIOD<ImagePixelModuleIOD>();
				if (pixIOD.PlanarConfiguration == 1 && pixIOD.PhotometricInterpretation == "RGB")
					// This is a pseudo-planar image, so we can use the 8 bit
					// decompressor.
					outBuffer = this.RLEDecompress8Bit(inStream, outBufferSize);
				else
					throw new ArgumentException("Unsupported pixel format.");
			}
			else
				throw new ArgumentException(String.Format("Unsupported bytesPerPixel size: {0}.", bytesPerPixel));

			return outBuffer;
		}

		private unsafe byte[] RLEDecompress8Bit(Stream inStream, uint outBufferSize)
		{
			// The whole compressed stream is copied into memory from position 0 with one Read
			// call.
			byte[] inBuffer = new byte[inStream.Length];
			inStream.Position = 0;
			inStream.Read(inBuffer, 0, inBuffer.Length);

			byte[] outBuffer = new byte[outBufferSize];
			int outIndex = 0;
			// The header starts with a 32-bit segment count, so fewer than 4 bytes cannot be
			// decoded.
			if (inBuffer.Length < 4)
				throw new InvalidDicomImageException((uint)Tag.PIXEL_DATA, "RLE header is too short.");
			fixed (byte* cur = inBuffer)
			{
				byte* p = cur;
				byte* end = cur + inBuffer.Length;
				// The count is followed directly by one 32-bit offset per segment, each measured
				// from the start of the buffer.
				uint nSegments = *((uint*)p);
				p += 4;
				// The count is limited so that the offset table fits inside the buffer.
				if (nSegments > (uint)(inBuffer.Length - 4) / 4)
					throw new InvalidDicomImageException((uint)Tag.PIXEL_DATA, "Invalid RLE segment count.");
				uint[] uiFrame = new uint[nSegments];
				for (uint i = 0; i < nSegments; i++)
				{
					uiFrame[i] = *((uint*)p);
					p += 4;
				}

				uint[] byteCounts = new uint[nSegments];
				// Segment lengths are derived backwards: each segment ends where the next begins,
				// and the last ends at Length-1. For example, Length 100 with offsets 64 and 80
				// gives counts 16 and 19. Offsets that decrease or lie past the buffer end throw.
				uint uiPrevOffset = (uint)inBuffer.Length - 1;
				for (int i = (int)nSegments - 1; i >= 0; i--)
				{
					if (uiFrame[i] > uiPrevOffset)
						throw new InvalidDicomImageException((uint)Tag.PIXEL_DATA, "Invalid RLE segment offset.");
					byteCounts[i] = uiPrevOffset - uiFrame[i];
					uiPrevOffset = uiFrame[i];
				}
				// Segments are decoded in order into one output buffer, so three colour segments
				// produce red, then green, then blue planes.
				for (uint uiSegmentIndex = 0; uiSegmentIndex < nSegments; uiSegmentIndex++)
				{
					p = cur + uiFrame[uiSegmentIndex];
					uint uiDecodedBytes = 0;
					while (uiDecodedBytes < byteCounts[uiSegmentIndex])
					{
						// PackBits: n from 0 to 127 copies the next n+1 bytes, and n from -1 to
						// -127 repeats the next byte -n+1 times. For example, FE 41 writes 0x41
						// three times, while -128 consumes only the header byte. Input past the
						// end stops the run, and output past outBuffer is dropped.
						sbyte n = (sbyte)(*p);
						p++;
						uiDecodedBytes++;
						if (n >= 0 && n <= 127)
						{
							for (int i = 0; i < n + 1; i++)
							{
								if (p >= end)
									break;
								if (outIndex < outBuffer.Length)
									outBuffer[outIndex++] = *p;
								p++;
								uiDecodedBytes++;
							}
						}
						else if (n <= -1 && n >= -127)
						{
							if (p >= end)
								break;
							byte b = *p;
							p++;
							uiDecodedBytes++;
							for (int i = 0; i < -n + 1; i++)
							{
								if (outIndex < outBuffer.Length)
									outBuffer[outIndex++] = b;
							}
						}
					}
				}
			}

			return outBuffer;
		}

		/// <summary>
		/// Fix certain info about pixel data.  If the number of frames is > 0 then
		/// it sets the frame information if it is not set.
		/// </summary>
		private void FixPixelInfo()
		{
			lock (this)
			{
				try
				{
					// FixPixelInfo fills in Bits Allocated, checks palette LUTs, decodes RLE,
					// checks uncompressed lengths and corrects transfer syntaxes that do not match
					// the data.
					if (!this.Exists(Tag.PIXEL_DATA))
						return;
					//first take care of the bits allocated
					int bitsAlloc = 16;
					// GetInteger returns whether the tag was found. A missing Bits Allocated is
					// inferred from Bits Stored: more than 8 gives 16, otherwise 8. A missing Bits
					// Stored defaults to 16.
					if (!this.GetInteger(Tag.BITS_ALLOCATED, ref bitsAlloc))
					{
						int bitsStored = 16;
						this.GetInteger(Tag.BITS_STORED, ref bitsStored);
						bitsAlloc = bitsStored > 8 ? 16 : 8;
						this.SetInteger(Tag.BITS_ALLOCATED, bitsAlloc);
					}

					int numFrames = 1;
					if (this.Model.DicomFile.DataSet.Exists((VrDictionary.Tags)Tag.NUMBER_OF_FRAMES))
					{
						Element elem = this.Model.DicomFile.DataSet.Get((VrDictionary.Tags)Tag.NUMBER_OF_FRAMES);
						// The frame count is parsed from the raw string value. If parsing fails,
						// TryParse sets it to 0, and the frame loops below then do nothing.
						if (elem.VM > 0)
							int.TryParse((string)elem.GetValue(0), out numFrames);
					}
					// The number of values in the pixel data element decides how many buffers the
					// length check below walks.
					int frames = this.Model.DicomFile.DataSet.Get((VrDictionary.Tags)Tag.PIXEL_DATA).VM;
					//now compute the sizes
					this.GetInteger(Tag.BITS_ALLOCATED, ref bitsAlloc);
					// Bits are turned into whole bytes per sample. For example, 12 bits give 2
					// bytes. Any non-monochrome, non-palette interpretation is then fixed at 3
					// bytes per pixel.
					bitsAlloc = (bitsAlloc + 7) / 8;
					string photoMetricInterp = "";
					this.GetString(Tag.PHOTOMETRIC_INTERPRETATION, ref photoMetricInterp);
					if (!String.IsNullOrEmpty(photoMetricInterp) && photoMetricInterp.IndexOf("MONOCHROME") < 0 && photoMetricInterp != "PALETTE COLOR")
					{
						bitsAlloc = 3;
					}
					// A palette image needs all six LUT descriptor and data elements.
					if (photoMetricInterp == "PALETTE COLOR")
					{
						if (!this.Exists(Tag.RED_PALETTE_COLOR_LUT_DESCRIPTOR)
							|| !this.Exists(Tag.GREEN_PALETTE_COLOR_LUT_DESCRIPTOR)
							|| !this.Exists(Tag.BLUE_PALETTE_COLOR_LUT_DESCRIPTOR)
							|| !this.Exists(Tag.RED_PALETTE_COLOR_LUT_DATA)
							|| !this.Exists(Tag.GREEN_PALETTE_COLOR_LUT_DATA)
							|| !this.Exists(Tag.BLUE_PALETTE_COLOR_LUT_DATA))
						{
							throw new Exception("Palette Color image is missing one or more LUT elements.");
						}
					}
					int columns = 0, rows = 0;
					this.GetInteger(Tag.ROWS, ref rows);
					this.GetInteger(Tag.COLUMNS, ref columns);
					// RLE frames are decoded in place, and the transfer syntax becomes Explicit VR
					// Little Endian so later steps treat the data as uncompressed.
					if ((Uid)this.Model.DicomFile.MetaData.Tsn ==
						(Uid)WellKnownTSNs.RleLossless) // RLE compressed
					{
						for (int frame = 0; frame < numFrames; frame++)
						{
							Stream inStream = _frames[frame].GetPixelDataStream();
							_frames[frame].SetPixelDataBuffer(this.RLEDecompress(inStream, bitsAlloc, columns, rows));
						}
						this.Model.DicomFile.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
					}
					// The length check covers two cases. If the pixel element holds one value,
					// that buffer must hold every frame; otherwise each value must hold one frame.
					// For example, 2 frames of 256x256 16-bit monochrome in one value need 262144
					// bytes.
					if (!Compressed && !this.Model.DicomFile.MetaData.Tsn.Compressed
						&& photoMetricInterp != "YBR_FULL" && photoMetricInterp != "YBR_FULL_422")
					{
						// Make sure the uncompressed images have the correct
						// amount of pixel data.
						int nBytesInFrame = frames == 1 ? numFrames * bitsAlloc * columns * rows :
							bitsAlloc * columns * rows;

						for (int i = 0; i < frames; i++)
						{
							if (_frames[i].GetPixelDataStream().Length < nBytesInFrame)
							{
								// Stop here.  This exception
								// indicates that something massively bad happened.
								throw new InvalidDicomImageException((uint)Tag.PIXEL_DATA,
									"Pixel data length is too short.");
							}
						}
					}
					// A compressed transfer syntax whose first frame is already at least the full
					// raw size is treated as uncompressed.
					if (this.Model.DicomFile.MetaData.Tsn.Compressed)
					{
						if (_frames[0].GetPixelDataStream().Length >= // special cornerstone case
							(columns * rows * bitsAlloc))
						{
							this.Model.DicomFile.MetaData.Tsn =
								WellKnownTSNs.ExplicitVrLittleEndian;
						}
					}
					int size = (columns * rows * bitsAlloc);
					// Uncompressed YBR_FULL_422 data shorter than three bytes per pixel is
					// relabelled as JPEG. For example, a 4x2 image expects 24 bytes, and 16 bytes
					// triggers the switch.
					if (photoMetricInterp == "YBR_FULL_422" && !this.Model.DicomFile.MetaData.Tsn.Compressed
						&& _frames[0].GetPixelDataStream().Length < size) // this should actually be a 4-byte Color Space Identifier
					{
						this.Model.DicomFile.MetaData.Tsn = WellKnownTSNs.Jpeg_1;
					}
				} // end try
				catch (Exception ex)
				{
					throw new ApplicationException("Unable to fix pixel info.", ex);
				}
			}
		}

		// fix DCMTK compressions and other unknown conditions
		private void StandardizeCompressionFields()
		{
			// The four legacy tag numbers are read and then removed together. Their meaning comes
			// only from how the code below uses them.
			const uint legacyCompressionRatioTag = 0x00030003;
			const uint legacyImpulsiveNoisePixelsTag = 0x00050001;
			const uint legacyCompressionMethodTag = 0x00050003;
			const uint legacyCompressionRatioLocationTag = 0x00050007;
			try
			{
				String compMethod = null;
				// Nothing happens unless the legacy compression method tag is present and
				// non-empty. Any method other than KAKADU (compared in upper case) throws, and the
				// message substitutes another label when the value is JPEG2000.
				if (this.GetString((Tag)legacyCompressionMethodTag, ref compMethod, true))
				{
					if (compMethod != null && String.Empty != compMethod)
					{
						if (compMethod.ToUpper() != "KAKADU")
						{
							if (compMethod == "JPEG2000")
								compMethod = "MeltaVex 5.2 Wavelet";
							throw new InvalidDicomImageException(legacyCompressionMethodTag, "Unsupported compression library " + compMethod);
						}
						else
						{
							// A ratio above 1, for example 10.0, marks the data lossy JPEG 2000
							// and records the ratio. A ratio greater than 0 and up to 1 selects
							// lossless JPEG 2000. A missing or zero ratio leaves the transfer
							// syntax unchanged, though the legacy tags are still removed.
							float compRate = 0.0f;
							this.GetFloat((Tag)legacyCompressionRatioTag, ref compRate);
							if (compRate > 0.0f)
							{
								if (compRate > 1)
								{
									this.SetString(Tag.LOSSY_IMAGE_COMPRESSION, "01");
									this.SetFloat(Tag.LOSSY_IMAGE_COMPRESSION_RATIO, compRate);
									this.Model.DicomFile.MetaData.Tsn = WellKnownTSNs.JPEG2000;
								}
								else
								{
									this.Model.DicomFile.MetaData.Tsn = WellKnownTSNs.JPEG2000Lossless;
								}
							}
							this.Remove((Tag)legacyCompressionRatioTag);
							this.Remove((Tag)legacyImpulsiveNoisePixelsTag);
							this.Remove((Tag)legacyCompressionMethodTag);
							this.Remove((Tag)legacyCompressionRatioLocationTag);
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Unable to standardize compression fields.", ex);
			}
		}

		/// <summary>
		/// If the pixel data is not already encapsulated then if numframes > 1
		/// """encapsulate""" the frames. This may be a leftover from before, but who
		/// knows whats in all those files.  Seems that we don't always need to do this since
		/// the way the file is parsed uses the double byte boundary to parse up image frames
		/// </summary>
		private void EncapsulateFrames()
		{
			lock (this)
			{
				try
				{
					// Only multi-frame images whose single pixel stream is not yet encapsulated
					// are split up.
					if (_numFrames > 1 && this.GetElement(Tag.PIXEL_DATA) != null)
					{
						int columns = 0;
						int rows = 0;
						int bitsAlloc = 16;
						int samplesPerPixel = 1;
						this.GetInteger(Tag.COLUMNS, ref columns);
						this.GetInteger(Tag.ROWS, ref rows);
						this.GetInteger(Tag.BITS_ALLOCATED, ref bitsAlloc);
						this.GetInteger(Tag.SAMPLES_PER_PIXEL, ref samplesPerPixel);

						// For example, 512x512 at 16 bits with one sample gives 524288 bytes per
						// frame.
						int frameSize = columns * rows * (((bitsAlloc + 7) / 8) * samplesPerPixel);

						if (!this.IsPixelDataEncapsulated)
						{
							// The first frame's stream is treated as holding the data of every
							// frame, so it is read from position 0.
							Stream pixelDataStream = _frames[0].GetPixelDataStream();
							if (pixelDataStream != null) //the pixel data stream is available
							{
								pixelDataStream.Position = 0;
								int frames = _numFrames;
								List<byte[]> buffers = new List<byte[]>();
								if (!this.Compressed)
								{
									// Uncompressed data is cut into consecutive chunks of
									// frameSize bytes, in frame order.
									for (int i = 0; i < frames; i++)
									{
										byte[] scratch = new byte[frameSize];
										pixelDataStream.Read(scratch, 0, scratch.Length);
										buffers.Add(scratch);
									}
								}
								else
								{
									// Compressed data starts with one 32-bit value per frame, used
									// as that frame's byte length, followed by the frames' bytes
									// in order.
									BinaryReader reader = new BinaryReader(pixelDataStream);
									// Read frame locations
									uint[] frameLocs = new uint[frames];
									for (int i = 0; i < frames; i++)
									{
										frameLocs[i] = reader.ReadUInt32();
									}
									for (int i = 0; i < frames; i++)
									{
										byte[] scratch = reader.ReadBytes((int)frameLocs[i]);
										buffers.Add(scratch);
									}
								}
								// The combined pixel element is removed only after every buffer
								// has been read from its stream. Each buffer is then handed to the
								// frame with the same index.
								this.Remove(Tag.PIXEL_DATA);
								int cnt = 0;
								foreach (byte[] buffer in buffers)
								{
									_frames[cnt].SetPixelDataBuffer(buffer);
									cnt++;
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					throw new ApplicationException("Unable to encapsulate frames.", ex);
				}
			}
		}

		/// <summary>
		/// Swaps the first and third byte of each three-byte pixel in place, then labels the image
		/// RGB.
		/// </summary>
		private unsafe void ConvertBGRToRGB()
		{
			lock (this)
			{
				if (this.Compressed)
					return;

				int frames = 1;
				int rows = 0;
				int columns = 0;
				this.GetInteger(Tag.NUMBER_OF_FRAMES, ref frames);
				this.GetInteger(Tag.ROWS, ref rows);
				this.GetInteger(Tag.COLUMNS, ref columns);
				// columns becomes the row length in bytes, three per pixel.
				columns *= 3;

				for (int f = 0; f < frames; f++)
				{
					byte[] pixelData = _frames[f].GetPixelDataBuffer(true);
					fixed (byte* ptr = pixelData)
					{
						for (int y = 0; y < rows; y++)
						{
							for (int x = 0; x < columns; x += 3)
							{
								//the pixel to manipulate
								int pos = y * columns + x;
								//swap the BGR to RGB
								byte b = ptr[pos];
								ptr[pos] = ptr[pos + 2];
								ptr[pos + 2] = b;
							}
						}
					}

					_frames[f].SetPixelDataBuffer(pixelData);
				}

				this.SetString(Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
			} // lock (this)
		}

		/// <summary>
		/// Converts each interleaved Y, Cb, Cr triple to R, G, B in place. The image is then
		/// labelled RGB with planar configuration 0.
		/// </summary>
		private unsafe void ConvertYBRFullToRGB()
		{
			lock (this)
			{
				if (this.Compressed)
					return;


				int frames = 1;
				int rows = 0;
				int columns = 0;
				this.GetInteger(Tag.NUMBER_OF_FRAMES, ref frames);
				this.GetInteger(Tag.ROWS, ref rows);
				this.GetInteger(Tag.COLUMNS, ref columns);
				columns *= 3;

				for (int f = 0; f < frames; f++)
				{
					byte[] pixelData = _frames[f].GetPixelDataBuffer(true);
					// The frame must hold at least rows*columns*3 bytes, because columns has
					// already been tripled.
					if (pixelData.Length < rows * columns)
					{
						throw new InvalidDicomImageException((uint)Tag.PIXEL_DATA,
							"Invalid YBR_FULL image: not enough pixel data.");
					}
					fixed (byte* ptr = pixelData)
					{
						for (int y = 0; y < rows; y++)
						{
							for (int x = 0; x < columns; x += 3)
							{
								//the pixel to manipulate
								int pos = y * columns + x;
								byte r, g, b;
								ConvertYBRPixelToRGBPixel(ptr[pos], ptr[pos + 1], ptr[pos + 2], out r, out g, out b);
								ptr[pos] = r;
								ptr[pos + 1] = g;
								ptr[pos + 2] = b;
							}
						}
					}

					_frames[f].SetPixelDataBuffer(pixelData);
				}

				this.SetString(Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
				this.SetInteger(Tag.PLANAR_CONFIGURATION, 0);
			} // lock (this)
		}

		/// <summary>
		/// Color-by-plane pixel data (planar configuration 1: all red, then all green, then all
		/// blue samples of a frame) is rewritten color-by-pixel (R, G, B per pixel).
		/// </summary>
		private unsafe void FixPlanarPixelData()
		{
			lock (this)
			{
				if (this.Compressed)
					return;

				int planarConfiguration = 0;
				this.GetInteger(Tag.PLANAR_CONFIGURATION, ref planarConfiguration);
				// Only planar configuration 1 is rewritten; other values return untouched.
				if (planarConfiguration != 1)
					return;

				int frames = 1;
				int rows = 0;
				int columns = 0;
				this.GetInteger(Tag.NUMBER_OF_FRAMES, ref frames);
				this.GetInteger(Tag.ROWS, ref rows);
				this.GetInteger(Tag.COLUMNS, ref columns);
				int planeSize = rows * columns;

				for (int f = 0; f < frames; f++)
				{
					byte[] pixelData = _frames[f].GetPixelDataBuffer(true);
					if (pixelData.Length < planeSize * 3)
					{
						throw new InvalidDicomImageException((uint)Tag.PIXEL_DATA,
							"Invalid planar RGB image: not enough pixel data.");
					}
					byte[] interleaved = new byte[planeSize * 3];
					fixed (byte* src = pixelData)
					fixed (byte* dst = interleaved)
					{
						// For example, in a 2x2 frame (planeSize 4), pixel 1 takes bytes 1, 5 and
						// 9 of the source and writes them to bytes 3, 4 and 5.
						for (int i = 0; i < planeSize; i++)
						{
							dst[i * 3] = src[i];
							dst[i * 3 + 1] = src[planeSize + i];
							dst[i * 3 + 2] = src[2 * planeSize + i];
						}
					}

					_frames[f].SetPixelDataBuffer(interleaved);
				}

				this.SetInteger(Tag.PLANAR_CONFIGURATION, 0);
			} // lock (this)
		}

		/// <summary>
		/// YBR_FULL_422 stores two horizontally neighbouring pixels as Y1 Y2 Cb Cr, sharing the
		/// chroma; each frame is expanded to three RGB bytes per pixel.
		/// </summary>
		private unsafe void ConvertYBRFull422ToRGB()
		{
			lock (this)
			{
				if (this.Compressed)
					return;

				int frames = 1;
				int rows = 0;
				int columns = 0;
				this.GetInteger(Tag.NUMBER_OF_FRAMES, ref frames);
				this.GetInteger(Tag.ROWS, ref rows);
				this.GetInteger(Tag.COLUMNS, ref columns);
				// The pair count rounds up. For example, 5 columns give 3 pairs, and the second
				// pixel of the last pair is skipped by the x >= columns test.
				int pairs = (columns + 1) / 2;

				for (int f = 0; f < frames; f++)
				{
					byte[] pixelData = _frames[f].GetPixelDataBuffer(true);
					// Each source row is pairs*4 bytes, so a frame needs rows*pairs*4 bytes. With
					// 3 pairs, the pair at y=1, p=2 starts at byte (3+2)*4=20.
					if (pixelData.Length < rows * pairs * 4)
					{
						throw new InvalidDicomImageException((uint)Tag.PIXEL_DATA,
							"Invalid YBR_FULL_422 image: not enough pixel data.");
					}
					byte[] rgb = new byte[rows * columns * 3];
					fixed (byte* src = pixelData)
					fixed (byte* dst = rgb)
					{
						for (int y = 0; y < rows; y++)
						{
							for (int p = 0; p < pairs; p++)
							{
								int pos = (y * pairs + p) * 4;
								byte cb = src[pos + 2];
								byte cr = src[pos + 3];
								for (int k = 0; k < 2; k++)
								{
									int x = p * 2 + k;
									if (x >= columns)
										break;
									byte r, g, b;
									// Both pixels of a pair share Cb and Cr, and each uses its own
									// Y byte.
									ConvertYBRPixelToRGBPixel(src[pos + k], cb, cr, out r, out g, out b);
									int d = (y * columns + x) * 3;
									dst[d] = r;
									dst[d + 1] = g;
									dst[d + 2] = b;
								}
							}
						}
					}

					_frames[f].SetPixelDataBuffer(rgb);
				}

				this.SetString(Tag.PHOTOMETRIC_INTERPRETATION, "RGB");
				this.SetInteger(Tag.PLANAR_CONFIGURATION, 0);
			} // lock (this)
		}

		/// <summary>
		/// Replace the pixel data with a file stream pointing to a temp data dir
		/// </summary>
		/// <param name="source"></param>
		private FileStream CreateFileStreamFromMemoryStream(MemoryStream source, int frame)
		{
			// Writes one frame's pixel data to a file named from the series UID, image UID and
			// frame number under UnloadedDataDirectory. The directory is created first, and an
			// existing file of that name is overwritten.
			FileStream newStream = null;
			string newFile = Path.Combine(UnloadedDataDirectory,
				String.Format("{0}.{1}.{2}.{3}", this.Series.UID, this.Image.UID, frame, "pixeldata"));
			Directory.CreateDirectory(UnloadedDataDirectory);
			try
			{
				newStream = File.Create(newFile);
				source.WriteTo(newStream);
				newStream.Position = 0;
			}
			catch (Exception e)
			{
				// On failure the partial file is closed and deleted before the exception is
				// rethrown.
				if (newStream != null)
					newStream.Close();
				File.Delete(newFile);
				throw e;
			}
			// The returned stream is open and positioned at 0, and the caller must close it.
			return newStream;
		}

		#endregion
	} // end class ImageDicomFileDocumentViewModel
} // end namespace Meltavex.Pacs.ViewerDicomImaging
