/*
 * Holds one user overlay on an image as a table of per-frame Frame objects, and reads or writes it
 * through DICOM elements whose tags are offset by the overlay ID shifted into the group number.
 * Save writes overlay attributes plus a container blob in which each frame's annotations are
 * serialized with a length prefix. Load prefers that blob. Without it, Load falls back to plain
 * 1-bit overlay data and decodes it into one monochrome bitmap per frame. GetFrame creates frames
 * on demand, so saving visits every frame and creates the empty ones too.
 */
using System;
using System.Collections;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Pacs.Documents;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Represents a set of overlays on an image.
    /// </summary>
    public class Overlay
    {
        /// <summary>
        /// Owning image view model. It supplies frame count and dimensions, and every element read
        /// and write goes through it.
        /// </summary>
        private ImageDicomFileDocumentViewModel image;
        /// <summary>
        /// Author name, stored as the overlay comment. When it is null, Save writes nothing.
        /// </summary>
        private string userName;
        private DateTime timeStamp;
        /// <summary>
        /// Overlay ID. `id &lt;&lt; 16` is added to each base tag, so ID 2 adds 0x00020000 and
        /// moves the element two groups up.
        /// </summary>
        private uint id;

        /// <summary>
        /// Contains zero or more <link Overlay.Frame>Frames</link>.
        /// </summary>
        private Hashtable frames;

        /// <summary>
        /// CreateNew must run before the overlay is added to image.Overlays, because it reads the
        /// last overlay already in the list to choose this ID.
        /// </summary>
        [Obsolete("Use an annotation manager, like presentation state manager for annotations")]
        internal Overlay(ImageDicomFileDocumentViewModel image, string userName)
        {
            this.image = image;
            this.userName = userName;
            this.timeStamp = DateTime.Now;
            // Capacity equals the frame count with load factor 1, so the table is sized for one
            // entry per frame.
            this.frames = new Hashtable(image.NumFrames, 1);

            this.CreateNew();

            image.Overlays.Add(this);
        }

        /// <summary>
        /// Loads an existing overlay by ID; the author and timestamp are filled in only when Load
        /// finds the container blob.
        /// </summary>
        [Obsolete("Use an annotation manager, like presentation state manager for annotations")]
        internal Overlay(ImageDicomFileDocumentViewModel image, uint id)
        {
            this.image = image;
            this.id = id;
            this.frames = new Hashtable(image.NumFrames, 1);

            this.Load();
        }

        internal Frame GetFrame(int frameNumber)
        {
            // Hashtable returns null for a missing key, so an absent frame is created empty on
            // first access and then cached.
            Frame frame = (Frame)frames[frameNumber];

            if (frame == null)
            {
                frames[frameNumber] = (frame = new Frame(this, frameNumber));
            }

            return frame;
        }

        public uint ID
        {
            get { return id; }
        }

        public string User
        {
            get { return userName; }
        }

        public DateTime TimeStamp
        {
            get { return timeStamp; }
        }

        /// <summary>
        /// Sets the timestamp.
        /// </summary>
        internal DateTime SetTimeStamp
        {
            set { this.timeStamp = value; }
        }

        internal void Save()
        {
            // HasVoiceAnnotation is set inside Frame.Serialize, so it is read only after each
            // frame has been serialized.
            bool hasVoice = false;
            if (userName != null)
            {
                MemoryStream containerStream = null;
                BinaryWriter containerWriter = null;

                // The container holds, for each frame in order, a 4-byte length followed by that
                // many bytes of frame data. Load reads it back with the same layout and frame
                // count.
                for (int i = 0; i < image.NumFrames; i++)
                {
                    Frame frame = GetFrame(i);
                    MemoryStream ms = frame.Serialize();
                    hasVoice = hasVoice || frame.HasVoiceAnnotation;

                    if (containerStream == null)
                    {
                        containerStream = new MemoryStream((int)ms.Length);
                        containerWriter = new BinaryWriter(containerStream);
                    }
                    else
                    {
                        // SetLength extends the stream by the coming prefix and payload. The
                        // position stays at the old end, so the two writes below fill exactly that
                        // new space.
                        containerStream.SetLength(containerStream.Length + ms.Length + 4);
                    }

                    containerWriter.Write((int)ms.Length);
                    // GetBuffer returns the whole internal array, so the copy is limited to
                    // ms.Length bytes.
                    containerStream.Write(ms.GetBuffer(), 0, (int)ms.Length);
                }
                if (hasVoice)
                {
                    image.SetString(ImageDicomFileDocumentViewModel.ANNOTATION_TYPE, "VOICE");
                }
                // Describes a 1-bit graphics overlay the size of the image. The drawing itself
                // travels in the container blob written at the end.
                image.SetInteger(ImageDicomFileDocumentViewModel.OVERLAY_BITS_ALLOCATED + (this.id << 16), 0x00000001);
                image.SetInteger(ImageDicomFileDocumentViewModel.OVERLAY_BIT_POSITION + (this.id << 16), 0x00000000);
                image.SetInteger(ImageDicomFileDocumentViewModel.OVERLAY_ROWS + (this.id << 16), image.Height);
                image.SetInteger(ImageDicomFileDocumentViewModel.OVERLAY_COLUMNS + (this.id << 16), image.Width);
                image.SetString(ImageDicomFileDocumentViewModel.OVERLAY_VALUES + (this.id << 16), "G");
                image.SetString(ImageDicomFileDocumentViewModel.OVERLAY_TYPE + (this.id << 16), "USER");
                image.SetBinaryDataStream(ImageDicomFileDocumentViewModel.OVERLAY_DATA + (this.id << 16), new MemoryStream(new byte[] { 0x00, 0x00 }));// Note: this isn't including the frame number

                var multiFrameModuleIod = ((DicomFileDocument)image.Model).GetIOD<MultiFrameModuleIOD>();
                // Frame count and frame origin 1 are written only for multi-frame images.
                if (multiFrameModuleIod.NumberOfFrames > 1)
                {
                    image.SetInteger(ImageDicomFileDocumentViewModel.FIND_NUMBER_OF_FRAMES + (this.id << 16), ((DicomFileDocument)image.Model).GetIOD<MultiFrameModuleIOD>().NumberOfFrames);
                    image.SetInteger(ImageDicomFileDocumentViewModel.OVERLAY_IMAGE_FRAME_ORIGIN + (this.id << 16), 0x00000001);
                }

                image.SetString(ImageDicomFileDocumentViewModel.OVERLAY_COMMENTS + (this.id << 16), userName);
                // The date and time elements are both filled from the same timestamp.
                image.SetDate(ImageDicomFileDocumentViewModel.OVERLAY_DATE + (this.id << 16), timeStamp);
                image.SetDate(ImageDicomFileDocumentViewModel.OVERLAY_TIME + (this.id << 16), timeStamp);
                image.SetBinaryDataStream(ImageDicomFileDocumentViewModel.UNKNOWN + (this.id << 16), containerStream);
            }
        }

        private void CreateNew()
        {
            if (image.Overlays.Count > 0)
            {
                // IDs step by 2 from the last overlay in the list: the first overlay gets 0, then
                // 2, then 4.
                this.id = image.Overlays[image.Overlays.Count - 1].ID + 2;
            }
            else
            {
                this.id = 0;
            }
        }

        private unsafe void Load()
        {
            Stream containerStream = null;

            // When the container blob is present, the overlay was saved by Save, so the author,
            // timestamp and per-frame annotations are read back.
            if (image.GetBinaryData(ImageDicomFileDocumentViewModel.UNKNOWN + (this.id << 16), ref containerStream))
            {
                image.GetString(ImageDicomFileDocumentViewModel.OVERLAY_COMMENTS + (this.id << 16), ref userName);
                image.GetDate(ImageDicomFileDocumentViewModel.OVERLAY_DATE + (this.id << 16), ref timeStamp);
                image.GetDate(ImageDicomFileDocumentViewModel.OVERLAY_TIME + (this.id << 16), ref timeStamp);

                containerStream.Position = 0;
                BinaryReader containerReader = new BinaryReader(containerStream);

                for (int i = 0; i < image.NumFrames; i++)
                {
                    Frame frame = new Frame(this, i);
                    int length = containerReader.ReadInt32();
                    // Each frame length is checked against the bytes left, so a corrupt blob
                    // throws InvalidDataException instead of allocating an oversized buffer. A
                    // missing length prefix makes ReadInt32 throw EndOfStreamException.
                    if (length < 0 || length > containerStream.Length - containerStream.Position)
                    {
                        throw new InvalidDataException("Overlay frame length is out of range.");
                    }
                    byte[] buffer = new byte[length];
                    containerReader.Read(buffer, 0, length);
                    frame.Deserialize(new MemoryStream(buffer));

                    frames[i] = frame;
                }
            }
            else
            {
                // Falls back to plain overlay bit data. If that read fails on a compressed image,
                // the image is decompressed and the read is tried once more.
                if (!image.GetBinaryData(ImageDicomFileDocumentViewModel.OVERLAY_DATA + (this.id << 16), ref containerStream))
                {
                    if (image.Compressed)
                    {
                        image.Decompress();
                        image.GetBinaryData(ImageDicomFileDocumentViewModel.OVERLAY_DATA + (this.id << 16), ref containerStream);
                    }
                }

                // If neither element was found, no frames are loaded, and GetFrame creates empty
                // ones on demand.
                if (containerStream != null)
                {
                    containerStream.Position = 0;

                    Point location = new Point(0, 0);

                    // The origin is stored 1-based and converted to 0-based, with 0 kept as 0.
                    // Example: (10, 20) becomes (9, 19), and (1, 1) becomes (0, 0).
                    if (image.Exists(ImageDicomFileDocumentViewModel.OVERLAY_ORIGIN + (this.id << 16)))
                    {
                        int i = 0;
                        image.GetInteger(ImageDicomFileDocumentViewModel.OVERLAY_ORIGIN + (this.id << 16), 0, ref i);
                        location.X = (i == 0) ? i : i - 1;
                        i = 0;
                        image.GetInteger(ImageDicomFileDocumentViewModel.OVERLAY_ORIGIN + (this.id << 16), 1, ref i);
                        location.Y = (i == 0) ? i : i - 1;
                    }

                    // The overlay size is seeded with the image size before the overlay's own
                    // columns and rows elements are read.
                    int width = image.Width;
                    int height = image.Height;
                    image.GetInteger(ImageDicomFileDocumentViewModel.OVERLAY_COLUMNS + (this.id << 16), ref width);
                    image.GetInteger(ImageDicomFileDocumentViewModel.OVERLAY_ROWS + (this.id << 16), ref height);

                    // Each frame consumes the next width × height bits of the same stream,
                    // starting on a fresh byte because bit is reset for every frame.
                    for (int i = 0; i < image.NumFrames; i++)
                    {
                        Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format1bppIndexed);
                        ColorPalette palette = bitmap.Palette;
                        // Index 0 is black and index 1 is white, so set overlay bits show as
                        // white.
                        palette.Entries[0] = Color.FromArgb(0, 0, 0);
                        palette.Entries[1] = Color.FromArgb(255, 255, 255);
                        bitmap.Palette = palette;

                        BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);

                        try
                        {
                            // bit starts at 7 so that the first pixel triggers a byte read.
                            int bit = 7;
                            byte b = 0x00;

                            // Source bits are packed continuously across rows, least significant
                            // bit first. Destination rows are 1bpp, most significant bit first,
                            // and start at Scan0 + y × Stride. Example: source byte 0x01 sets the
                            // first pixel, written as 0x80 in the first destination byte.
                            for (int y = 0; y < height; y++)
                            {
                                unsafe
                                {
                                    byte* row = (byte*)bitmapData.Scan0 + (y * bitmapData.Stride);
                                    // rowBit starts at 8, so the first decrement gives 7, the
                                    // leftmost pixel of the row's first byte, without advancing
                                    // row.
                                    int rowBit = 8;

                                    for (int x = 0; x < width; x++)
                                    {
                                        if (++bit >= 8)
                                        {
                                            bit = 0;
                                            b = (byte)containerStream.ReadByte();
                                        }

                                        if (--rowBit < 0)
                                        {
                                            rowBit = 7;
                                            row++;
                                        }

                                        *row |= (byte)(((b & (0x01 << bit)) >> bit) << rowBit);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Releases the lock even if reading the stream throws.
                            bitmap.UnlockBits(bitmapData);
                        }

                        frames[i] = new Frame(this, 0, location, bitmap, new ArrayList(), new ArrayList(), null);
                    }
                }
            }
        }
        #region Inner Types

        /// <summary>
        /// One frame's overlay content: an optional bitmap at a location, plus annotation lists.
        /// Its serialized form carries only the annotations.
        /// </summary>
        internal class Frame
        {
            [Obsolete("Use an annotation manager, like presentation state manager for annotations")]
            internal Frame(Overlay overlay, int id)
            {
                this.overlay = overlay;
                this.id = id;
            }

            [Obsolete("Use an annotation manager, like presentation state manager for annotations")]
            internal Frame(Overlay overlay, int id, Point location, Bitmap bitmap, ArrayList annotations, ArrayList undoneAnnotations, Annotation annotationInProgress)
            {
                this.overlay = overlay;
                this.id = id;
                this.location = location;
                this.bitmap = bitmap;
                this.annotations = annotations;
                this.undoneAnnotations = undoneAnnotations;
                this.annotationInProgress = annotationInProgress;
            }

            public bool HasVoiceAnnotation
            {
                get { return _hasVoiceAnnotation; }
            }

            private Overlay overlay;
            private bool _hasVoiceAnnotation;

            public int ID
            {
                get { return id; }
            }

            public Point Location
            {
                get { return location; }
            }

            public Bitmap Bitmap
            {
                get { return bitmap; }
            }

            public ArrayList Annotations
            {
                get { return annotations; }
            }

            public ArrayList UndoneAnnotations
            {
                get { return undoneAnnotations; }
            }

            public Annotation AnnotationInProgress
            {
                get { return annotationInProgress; }
                set { annotationInProgress = value; }
            }

            public void Clear()
            {

            }

            /// <summary>
            /// Layout is a 4-byte count of non-null annotations, then a 4-byte length and the bytes
            /// for each one. With no annotations, the result is just the 4-byte zero count. Nulls
            /// are skipped both in the count and in the payload, so the two stay consistent.
            /// </summary>
            internal MemoryStream Serialize()
            {
                MemoryStream containerStream = null;
                // Get count of non-null annotations
                int annotationsCount = 0;
                foreach (object obj in Annotations)
                {
                    if ((Annotation)obj != null)
                    {
                        annotationsCount++;
                    }
                }

                if (annotationsCount == 0)
                {
                    containerStream = new MemoryStream(4);
                    BinaryWriter writer = new BinaryWriter(containerStream);
                    writer.Write(0);
                    writer.Flush();
                }
                else
                {
                    // Put annotations into stream
                    BinaryWriter annotationContainerWriter = null;
                    foreach (Annotation annotation in Annotations)
                    {
                        if (annotation != null)
                        {
                            // The voice flag is only ever set, never cleared, so it stays true for
                            // this Frame once any voice annotation has been serialized.
                            if (annotation is AnnotationVoice)
                            {
                                _hasVoiceAnnotation = true;
                            }
                            MemoryStream ms = annotation.Serialize();
                            // The count is written once, before the first annotation. Later
                            // annotations grow the stream with SetLength, as in Overlay.Save.
                            if (containerStream == null)
                            {
                                containerStream = new MemoryStream((int)ms.Length);
                                annotationContainerWriter = new BinaryWriter(containerStream);
                                annotationContainerWriter.Write(annotationsCount);
                                annotationContainerWriter.Flush();
                            }
                            else
                            {
                                containerStream.SetLength(containerStream.Length + ms.Length + 4);
                            }
                            annotationContainerWriter.Write((int)ms.Length);
                            containerStream.Write(ms.GetBuffer(), 0, (int)ms.Length);
                        }
                    }
                }
                return containerStream;
            }

            internal void Deserialize(Stream input)
            {
                BinaryReader containerReader = new BinaryReader(input);
                int countOfAnnotations = containerReader.ReadInt32();

                // Mirrors Serialize: reads the count, then each length-prefixed annotation. A
                // length beyond the remaining bytes throws, and annotations that deserialize to
                // null are dropped without affecting the ones after them.
                for (int i = 0; i < countOfAnnotations; i++)
                {
                    int annotationLength = containerReader.ReadInt32();
                    if (annotationLength < 0 || annotationLength > input.Length - input.Position)
                    {
                        throw new InvalidDataException("Annotation length is out of range.");
                    }

                    byte[] byteArray = containerReader.ReadBytes(annotationLength);
                    // Passes the owning overlay's image and this frame's ID to the annotation
                    // deserializer.
                    Annotation annotation = Annotation.Deserialize(new MemoryStream(byteArray), overlay.image, this.ID);
                    if (annotation != null)
                    {
                        Annotations.Add(annotation);
                    }
                }
            }

            /// <summary>
            /// Stays -1 until a constructor sets it.
            /// </summary>
            private int id = -1;
            private Point location = new Point(0, 0);
            private Bitmap bitmap;
            private ArrayList annotations = new ArrayList();
            private ArrayList undoneAnnotations = new ArrayList();
            private Annotation annotationInProgress;
        }
        #endregion
    }
}
