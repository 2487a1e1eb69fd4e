/*
 * Fills a DICOM image view model's geometry, display and annotation state from its underlying
 * DicomFileDocument, and keeps the ultrasound calibration regions in step when the image is
 * rotated or flipped. DicomImageInit runs the whole load in order: scalar tags first, then
 * calibration regions, then the per-frame values from RefreshFrameRelatedProperties, then the
 * derived slice location, window defaults, display rectangle and overlays. Each per-frame getter
 * reads the top-level data set element first and falls back to the multi-frame functional group
 * sequences through GetMultiFrameSequenceAttribute. Regions are parsed into _regions once, and
 * every later change to them is written back into the data set by SaveRegions, unless parsing
 * failed earlier. Legacy 5.x binary annotations are converted into one new overlay and their
 * source tags are then removed.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Meltavex.Common.ComponentModel;
    using Meltavex.Common.DicomData;
    using Meltavex.Pacs.Documents;
    using Meltavex.PACS.Graphics;

    public partial class ImageDicomFileDocumentViewModel : ViewModel<ImageDicomFileDocument>
    {
        /// <summary>
        ///   Contains the DICOM-file intercept value. The 
        ///   pixel value is added to this intercept value.
        /// </summary>
        public float Intercept
        {
            // Holds whatever RefreshFrameRelatedProperties last set; a file without a usable slope
            // and intercept pair leaves this at its earlier value.
            get
            {
                return _intercept;
            }
        }

        /// <summary>
        /// Gets a value indicating whether pixel data changed.
        /// </summary>
        public bool HasPixelDataChanged
        {
            // Only reads the flag; nothing in this part of the class sets it.
            get
            {
                return _pixelDataChanged;
            }
        }

        /// <summary>
        /// Adds the view.
        /// </summary>
        /// <param name="view">The view.</param>
        internal void AddView(DicomImageView view)
        {
            // The Contains check keeps a view from being registered twice when AddView is called
            // again for the same view.
            if (!_views.Contains(view))
            {
                _views.Add(view);
            }
        }

        /// <summary>
        /// Removes the view.
        /// </summary>
        /// <param name="view">The view.</param>
        internal void RemoveView(DicomImageView view)
        {
            // Removes one registration of the view; since AddView never adds duplicates, this
            // leaves the view fully unregistered.
            _views.Remove(view);
        }

        /// <summary>
        ///   Initializes all the fields of the ImgDicomFile class
        /// </summary>
        private void DicomImageInit()
        {
            // We want to make sure that all of the fields are correctly initialized
            // ... so as we go, we'll be pulling all the info we can from the DICOM
            //     file.

            // Pull the modality
            this.GetString(Tag.MODALITY, ref _modality);

            // Pull the width
            this.GetInteger(Tag.COLUMNS, ref _width);

            // Pull the height
            this.GetInteger(Tag.ROWS, ref _height);

            // Read the pixel representation.
            this.GetInteger(Tag.PIXEL_REPRESENTATION, ref _pixelRepresentation);

            // If the DICOM file has a frame of reference UID, pull it
            this.GetString(Tag.FRAME_OF_REFERENCE_UID, ref _frameOfRefUID);

            // Read the image laterality.
            this.GetString(Tag.IMAGE_LATERALITY, ref _imageLaterality);

            // Read ViewPosition.
            this.GetString((Tag)VrDictionary.Tags.ViewPosition, ref _viewPosition);

            // If the file has the velocity encoding value, read it.
            this.GetInteger(Tag.GE_VENC, ref _venc);

            // If the file has the original series UID read it
            if (!this.GetString(PrivateSeriesUidTag, ref _originalSeriesUID))
            {
                // Only reached when the private series UID tag was not read, so the standard
                // Series Instance UID becomes the fallback original series.
                this.GetString(Tag.SERIES_INSTANCE_UID, ref _originalSeriesUID);
            }

            // Reads the lossy compression ratio as a float from its tag.
            this.GetFloat(Tag.LOSSY_IMAGE_COMPRESSION_RATIO, ref _compressionRatio);

            // The operation history list is only created when the private orientation sequence is
            // present and _numExtraChunks is still null; in every other case _operationHistory
            // keeps its prior value.
            if (this.GetElement((Tag)PrivateDictionary.Tags.NR_ORIENTATION_SEQUENCE) != null && _numExtraChunks == null)
            {
                _operationHistory = new List<PixelDataOperationEntry>();
            }

            // determine if the image is in a color model (the photometric interpretation is not monochrome), we assume RGB Full otherwise
            _isColorImage = this.PhotometricInterpretation.IndexOf("MONOCHROME") < 0;

            // Read Regions.
            try
            {
                // Must run after Columns and Rows are read, because InitRegions checks region
                // bounds against Width and Height, and before RefreshFrameRelatedProperties,
                // because GetPixelSpacing falls back to _regions. A failure is kept in
                // InitRegionsException, so loading goes on and only later region edits are blocked
                // by VerifyValidRegions.
                this.InitRegions();
            }
            catch (Exception ex)
            {
                // Store exception for later:
                this.InitRegionsException = ex;
            }

            // setup the initial frame number
            int frameNum = 0;
            // The starting frame is taken from the Instance Number only when the data set contains
            // element 0x00050061u; otherwise frame 0 is used.
            if (((DicomFileDocument)this.Model).DicomFile.DataSet.Exists(0x00050061u))
            {
                Element element = ((DicomFileDocument)this.Model).DicomFile.DataSet.Get(VrDictionary.Tags.InstanceNumber);
                if (element != null && element.VM > 0)
                {
                    // Instance Number is one-based, so it is decremented into a zero-based frame
                    // index: instance 3 becomes frame 2. A failed parse leaves 0, which the
                    // decrement turns into -1.
                    int.TryParse(Convert.ToString(element.GetValue(0)), out frameNum);
                    frameNum--;
                }

                // Clamps the -1 from a failed parse or an instance number of 0 back to frame 0, so
                // the functional group lookups never receive a negative index.
                if (frameNum < 0)
                {
                    frameNum = 0;
                }
            }

            // Pixel spacing, slice thickness, rescale, position, orientation and window values are
            // all filled here for the chosen frame; the slice location and the color window
            // defaults below depend on what this sets.
            this.RefreshFrameRelatedProperties(((DicomFileDocument)this.Model).DicomFile, frameNum);

            // Calculate SliceLocation.
            if (this.HasImageOrientation)
            {
                // Half of the image extent along the row direction in patient space: for Width 512
                // and column spacing 0.5, the row direction vector is scaled by 512 * 0.5 * 0.5 =
                // 128.
                Vector3D halfWidth = this.OrientationX.ScalarMultiply((this.Width * this._pixelSpacingX) * .5f);
                Vector3D halfHeight = this.OrientationY.ScalarMultiply((this.Height * this._pixelSpacingY) * .5f);
                // Moving from the first pixel's position by half the width and half the height
                // gives the image center, so the slice location describes the middle of the image
                // rather than its corner.
                Vector3D position = this.PatientPosition.Add(halfWidth).Add(halfHeight);

                // Picks the patient axis perpendicular to the closest plane: z for axial, y for
                // coronal and x for sagittal; any other plane value leaves _sliceLocation
                // untouched.
                switch (this.ClosestPlane)
                {
                    case Plane.Axial:
                        {
                            this._sliceLocation = position.z;
                            break;
                        }

                    case Plane.Coronal:
                        {
                            this._sliceLocation = position.y;
                            break;
                        }

                    case Plane.Sagittal:
                        {
                            this._sliceLocation = position.x;
                            break;
                        }
                }
            }
            else if (this.GetFloat(Meltavex.Pacs.ViewerDicomImaging.ImageDicomFileDocumentViewModel.Tag.SLICE_LOCATION, ref this._sliceLocation))
            {
                // Runs only when there is no orientation and the Slice Location tag was read. For
                // a feet-first supine patient position the sign is inverted, so a stored 12.5
                // becomes -12.5.
                string patientPositionString = string.Empty;
                if (this.GetString(Meltavex.Pacs.ViewerDicomImaging.ImageDicomFileDocumentViewModel.Tag.PATIENT_POSITION, ref patientPositionString, false) && patientPositionString == "FFS")
                {
                    this._sliceLocation = -this._sliceLocation;
                }
            }

            // Use a default window width of 255 and window center of 127 for color images.
            if (this.IsColorImage)
            {   // In RGB*, we want 255 colors so use a window width of 255 and center of 127.
                // These defaults replace any window values RefreshFrameRelatedProperties just read
                // from the file, so color images start with center 127 and width 255 unless
                // private view settings follow.
                this._windowCenter = 127;
                this._windowWidth = 255;
                // Private view settings take precedence over the color defaults when present.
                if (this.HasNRViewSettings)
                {   // Get the private view settings values if they're there.
                    this.GetInteger(PrivateWindowWidthTag, ref this._windowWidth);
                    this.GetInteger(PrivateWindowCenterTag, ref this._windowCenter);
                }
            }
            else if (this.HasNRViewSettings)
            {   // In monochrome images, we override with the private view settings values if they're present.
                // For monochrome images the window read from the file is kept unless the private
                // view settings supply width and center.
                this.GetInteger(PrivateWindowWidthTag, ref this._windowWidth);
                this.GetInteger(PrivateWindowCenterTag, ref this._windowCenter);
            }

            // The display rectangle starts as the full image, 0, 0, Width, Height, and the private
            // image geometry tags are then read into these same variables.
            int rectX = 0;
            int rectY = 0;
            int rectWidth = this.Width;
            int rectHeight = this.Height;

            this.GetInteger(PrivateImageXTag, ref rectX);
            this.GetInteger(PrivateImageYTag, ref rectY);
            this.GetInteger(PrivateImageWidthTag, ref rectWidth);
            this.GetInteger(PrivateImageHeightTag, ref rectHeight);

            // The rectangle is built from whatever the four reads left in place; for a 512 by 512
            // image with none of the private tags this yields (0, 0, 512, 512) when GetInteger
            // leaves absent values unchanged.
            this._rect = new Rectangle(rectX, rectY, rectWidth, rectHeight);

            // And now we load the overlays!
            this.LoadOverlays();
        }

        /// <summary>
        /// Recalculates the data that depends soly on a single frame of the DICOM dataset.
        /// </summary>
        /// <param name="df">The <see cref="DicomFile"/>.</param>
        /// <param name="frame">The frame being rendered.</param>
        private void RefreshFrameRelatedProperties(DicomFile df, int frame)
        {
            // Item1 is the row spacing and Item2 the column spacing, matching the order in which
            // they are assigned to the Y and X fields below.
            Tuple<float, float> pixelSpacing = this.GetPixelSpacing(df, frame);
            List<float> nrPixelSpacing = new List<float>();
            // The private spacing is used only when exactly two values are present; the first is
            // the vertical spacing and the second the horizontal.
            if (this.GetFloatList(PrivatePixelSpacingTag, ref nrPixelSpacing) && nrPixelSpacing.Count == 2)
            {
                this._nrPixelSpacingY = nrPixelSpacing[0];
                this._nrPixelSpacingX = nrPixelSpacing[1];
            }

            // A null result, meaning no spacing source was found, leaves the earlier spacing
            // fields unchanged rather than zeroing them.
            if (pixelSpacing != null)
            {
                this._pixelSpacingY = pixelSpacing.Item1;
                this._pixelSpacingX = pixelSpacing.Item2;
            }

            // Unlike the other values, slice thickness is always overwritten, becoming 0 when no
            // thickness element exists.
            this._sliceThickness = this.GetSliceThickness(df, frame);

            // Slope and intercept are replaced only as a pair; a file with neither keeps the
            // previous values.
            Tuple<float, float> rescaleSlopeIntercept = this.GetRescaleSlopeIntercept(df, frame);
            if (rescaleSlopeIntercept != null)
            {
                this._slope = rescaleSlopeIntercept.Item1;
                this._intercept = rescaleSlopeIntercept.Item2;
            }

            Vector3D imagePositionPatient = this.GetImagePositionPatient(df, frame);
            if (imagePositionPatient != null)
            {
                this._patientPos = imagePositionPatient;
            }

            // Orientation is read after the patient position so both are current for the frame
            // before CalculatePlane and the slice location use them.
            Tuple<Vector3D, Vector3D> orientation = this.GetImageOrientationPatient(df, frame);
            if (orientation != null)
            {
                this._orientationX = orientation.Item1;
                this._orientationY = orientation.Item2;
                // CalculatePlane reads _orientationX and _orientationY, so it must follow the two
                // assignments above.
                this.CalculatePlane();
            }

            // When the file carries window values they replace the current ones; DicomImageInit
            // may still override them afterwards for color images or private settings.
            Tuple<float, float> centerWidth = this.GetWindowCenterAndWidth(df, frame);
            if (centerWidth != null)
            {
                // The cast truncates toward zero, so a stored center of 40.7 becomes 40 and a
                // width of 399.9 becomes 399.
                this._windowCenter = (int)centerWidth.Item1;
                this._windowWidth = (int)centerWidth.Item2;
            }
        }

        /// <summary>
        /// Convenience overload that passes the dictionary tag on as its numeric value.
        /// </summary>
        private Element GetMultiFrameSequenceAttribute(DicomFile df, int frame, VrDictionary.Tags sequenceAttribute)
        {
            return this.GetMultiFrameSequenceAttribute(df, frame, (uint)sequenceAttribute);
        }

        /// <summary>
        /// Looks up an attribute inside the multi-frame functional groups, preferring the shared
        /// groups over the per-frame groups, and returns null when neither holds it.
        /// </summary>
        private Element GetMultiFrameSequenceAttribute(DicomFile df, int frame, uint sequenceAttribute)
        {
            Element attribute = null;
            // Shared functional groups apply to every frame, so only the first sequence item is
            // consulted.
            Element sharedGroups = df.DataSet.Get(VrDictionary.Tags.SharedFunctionalGroupsSequence);
            if (sharedGroups != null && sharedGroups.SequenceItemCount > 0)
            {
                attribute = sharedGroups.GetSequenceItem(0).Get(sequenceAttribute);
            }

            // Per-frame groups are searched only when the shared item lacks the attribute.
            if (attribute == null)
            {
                Element perFrameGroups = df.DataSet.Get(VrDictionary.Tags.PerFrameFunctionalGroupsSequence);
                // The count check guards the index: with 10 per-frame items, frame 10 or above
                // returns null instead of reading past the sequence.
                if (perFrameGroups != null && perFrameGroups.SequenceItemCount > frame)
                {
                    attribute = perFrameGroups.GetSequenceItem(frame).Get(sequenceAttribute);
                }
            }

            return attribute;
        }

        /// <summary>
        /// Returns spacing as (row, column), trying in turn top-level Pixel Spacing, the Pixel
        /// Measures functional group, Imager Pixel Spacing and finally the first calibration
        /// region; returns null when none applies.
        /// </summary>
        private Tuple<float, float> GetPixelSpacing(DicomFile df, int frame)
        {
            Tuple<float, float> pixelSpacing = null;

            // A top-level Pixel Spacing element wins over every fallback below.
            Element element = df.DataSet.Get(VrDictionary.Tags.PixelSpacing);
            if (element == null)
            {
                Element pixelMeasures = this.GetMultiFrameSequenceAttribute(df, frame, VrDictionary.Tags.PixelMeasuresSequence);
                if (pixelMeasures != null && pixelMeasures.SequenceItemCount > 0)
                {
                    element = pixelMeasures.GetSequenceItem(0).Get(VrDictionary.Tags.PixelSpacing);
                }
            }

            // Imager Pixel Spacing is tried only after both Pixel Spacing sources come up empty.
            if (element == null)
            {
                element = df.DataSet.Get(VrDictionary.Tags.ImagerPixelSpacing);
            }

            // The region fallback is used only when no spacing element exists at all, which relies
            // on InitRegions having run first.
            if (element == null && this._regions != null && this._regions.Count > 0)
            {
                RegionalCalibration region = this._regions[0];
                // Region deltas in centimeters are multiplied by 10, so 0.05 cm per pixel becomes
                // 0.5; any other unit type gives 0 for that axis.
                pixelSpacing = new Tuple<float, float>(region.UnitTypeY == UnitType.Centimeters ? region.UnitDeltaY * 10 : 0f, region.UnitTypeX == UnitType.Centimeters ? region.UnitDeltaX * 10 : 0f);
            }

            // An element with anything but two values yields no spacing from this step, and the
            // region fallback is not applied in that case either.
            if (element != null && element.VM == 2)
            {
                float pixelSpacingRow = 0;
                float pixelSpacingColumn = 0;

                // Parsing with the forced en-US culture keeps a decimal point such as in 0.35
                // valid on machines whose culture uses a comma; a failed parse leaves the value at
                // 0.
                float.TryParse(Convert.ToString(element.GetValue(0)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out pixelSpacingRow);
                float.TryParse(Convert.ToString(element.GetValue(1)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out pixelSpacingColumn);

                pixelSpacing = new Tuple<float, float>(pixelSpacingRow, pixelSpacingColumn);
            }

            return pixelSpacing;
        }

        /// <summary>
        /// Returns the Slice Thickness from the top level or the Pixel Measures functional group,
        /// and 0 when neither exists or the value cannot be parsed.
        /// </summary>
        private float GetSliceThickness(DicomFile df, int frame)
        {
            float sliceThickness = 0;

            Element element = df.DataSet.Get(VrDictionary.Tags.SliceThickness);
            if (element == null)
            {
                Element pixelMeasures = this.GetMultiFrameSequenceAttribute(df, frame, VrDictionary.Tags.PixelMeasuresSequence);
                if (pixelMeasures != null && pixelMeasures.SequenceItemCount > 0)
                {
                    element = pixelMeasures.GetSequenceItem(0).Get(VrDictionary.Tags.SliceThickness);
                }
            }

            // Only the first value is used; an element present with no values yields 0.
            if (element != null && element.VM > 0)
            {
                float.TryParse(Convert.ToString(element.GetValue(0)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out sliceThickness);
            }

            return sliceThickness;
        }

        /// <summary>
        /// Retrieves the multi frame rescale slope and intercept
        /// </summary>
        /// <param name="df">The dicom file.</param>
        /// <param name="frame">The frame being rendered.</param>
        /// <returns>A <see cref="Tuple{float, float}(Item1, Item2)"/> where Item1 is the rescale slope
        ///          and Item2 is the rescale intercept.</returns>
        private Tuple<float, float> GetRescaleSlopeIntercept(DicomFile df, int frame)
        {
            // Each of slope and intercept is looked up on its own, so one can come from the top
            // level and the other from the functional group.
            Tuple<float, float> rescale = null;

            Element slope = df.DataSet.Get(VrDictionary.Tags.RescaleSlope);
            Element intercept = df.DataSet.Get(VrDictionary.Tags.RescaleIntercept);

            // The Pixel Value Transformation sequence is only searched for whichever of the two is
            // still missing.
            if (slope == null || intercept == null)
            {
                Element pixelValueTransformations = this.GetMultiFrameSequenceAttribute(df, frame, VrDictionary.Tags.PixelValueTransformationSequence);
                if (pixelValueTransformations != null && pixelValueTransformations.SequenceItemCount > 0)
                {
                    if (slope == null)
                    {
                        slope = pixelValueTransformations.GetSequenceItem(0).Get(VrDictionary.Tags.RescaleSlope);
                    }

                    if (intercept == null)
                    {
                        intercept = pixelValueTransformations.GetSequenceItem(0).Get(VrDictionary.Tags.RescaleIntercept);
                    }
                }
            }

            // Both values must be present with at least one entry; otherwise null is returned and
            // the caller keeps its previous slope and intercept.
            if (slope != null && slope.VM > 0 && intercept != null && intercept.VM > 0)
            {
                float rescaleSlope = 0f;
                float rescaleIntercept = 0f;

                float.TryParse(Convert.ToString(slope.GetValue(0)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out rescaleSlope);
                float.TryParse(Convert.ToString(intercept.GetValue(0)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out rescaleIntercept);

                rescale = new Tuple<float, float>(rescaleSlope, rescaleIntercept);
            }
         
            return rescale;
        }

        /// <summary>
        /// Retrieves the multi frame image position
        /// </summary>
        /// <param name="df">The dicom file.</param>
        /// <param name="frame">The frame being rendered.</param>
        /// <returns>a vector containing the image position</returns>
        public Vector3D GetImagePositionPatient(DicomFile df, int frame)
        {
            // Returns null unless exactly three coordinates are found, so the caller keeps its
            // previous position.
            Vector3D imagePos = null;
            Element imagePosElement = df.DataSet.Get(VrDictionary.Tags.ImagePositionPatient);
            if (imagePosElement == null)
            {
                Element planePosition = this.GetMultiFrameSequenceAttribute(df, frame, VrDictionary.Tags.PlanePositionSequence);
                if (planePosition != null && planePosition.SequenceItemCount > 0)
                {
                    imagePosElement = planePosition.GetSequenceItem(0).Get(VrDictionary.Tags.ImagePositionPatient);
                }
            }
            // A coordinate that fails to parse becomes 0 while the other two still count.
            if (imagePosElement != null && imagePosElement.VM == 3)
            {
                float valueX = 0f, valueY = 0f, valueZ = 0f;
                float.TryParse(Convert.ToString(imagePosElement.GetValue(0)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out valueX);
                float.TryParse(Convert.ToString(imagePosElement.GetValue(1)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out valueY);
                float.TryParse(Convert.ToString(imagePosElement.GetValue(2)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out valueZ);
                imagePos = new Vector3D(valueX, valueY, valueZ);
            }

            return imagePos;
        }

        /// <summary>
        /// Retrieves the multi frame image orientation
        /// </summary>
        /// <param name="df">The dicom file.</param>
        /// <param name="frame">The frame being rendered.</param>
        /// <returns>a tuple containing the row and column orientation vectors</returns>
        private Tuple<Vector3D, Vector3D> GetImageOrientationPatient(DicomFile df, int frame)
        {
            // Returns null unless exactly six direction cosines are found.
            Tuple<Vector3D, Vector3D> imageOrientation = null;
            Element imageOrientationElement = df.DataSet.Get(VrDictionary.Tags.ImageOrientationPatient);
            if (imageOrientationElement == null)
            {
                Element planePosition = this.GetMultiFrameSequenceAttribute(df, frame, VrDictionary.Tags.PlaneOrientationSequence);
                if (planePosition != null && planePosition.SequenceItemCount > 0)
                {
                    imageOrientationElement = planePosition.GetSequenceItem(0).Get(VrDictionary.Tags.ImageOrientationPatient);
                }
            }
            // The first three values form the row direction vector and the last three the column
            // direction vector; a position reached via Item1 and Item2 in that order.
            if (imageOrientationElement != null && imageOrientationElement.VM == 6)
            {
                float valueX = 0f, valueY = 0f, valueZ = 0f;
                Vector3D imageOrientationValuesA = null;
                Vector3D imageOrientationValuesB = null;
                float.TryParse(Convert.ToString(imageOrientationElement.GetValue(0)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out valueX);
                float.TryParse(Convert.ToString(imageOrientationElement.GetValue(1)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out valueY);
                float.TryParse(Convert.ToString(imageOrientationElement.GetValue(2)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out valueZ);
                imageOrientationValuesA = new Vector3D(valueX, valueY, valueZ);

                // The same three locals are reused for the second vector after the first has
                // already been built from them.
                float.TryParse(Convert.ToString(imageOrientationElement.GetValue(3)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out valueX);
                float.TryParse(Convert.ToString(imageOrientationElement.GetValue(4)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out valueY);
                float.TryParse(Convert.ToString(imageOrientationElement.GetValue(5)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out valueZ);

                imageOrientationValuesB = new Vector3D(valueX, valueY, valueZ);
                imageOrientation = new Tuple<Vector3D, Vector3D>(imageOrientationValuesA, imageOrientationValuesB);
            }

            return imageOrientation;
        }

        /// <summary>
        /// Retrieves the multi frame center and width
        /// </summary>
        /// <param name="df">The dicom file.</param>
        /// <param name="frame">The frame being rendered.</param>
        /// <returns>A <see cref="Tuple{float, float}(Item1, Item2)"/> where Item1 is the center (level) value
        ///          and Item2 is the width value.</returns>
        private Tuple<float, float> GetWindowCenterAndWidth(DicomFile df, int frame)
        {
            // Returns (center, width) from the first value of each element, or null when either is
            // missing.
            Tuple<float, float> centerAndWidth = null;
            
            Element center = df.DataSet.Get(VrDictionary.Tags.WindowCenter);
            Element width = df.DataSet.Get(VrDictionary.Tags.WindowWidth);

            // Falls back to the Frame VOI LUT functional group for whichever of center or width is
            // missing at the top level.
            if (center == null || width == null)
            {
                Element windowValues = this.GetMultiFrameSequenceAttribute(df, frame, VrDictionary.Tags.FrameVoiLutSequence);
                if (windowValues != null && windowValues.SequenceItemCount > 0)
                {
                    if (center == null)
                    {
                        center = windowValues.GetSequenceItem(0).Get(VrDictionary.Tags.WindowCenter);
                    }

                    if (width == null)
                    {
                        width = windowValues.GetSequenceItem(0).Get(VrDictionary.Tags.WindowWidth);
                    }
                }
            }

            // Both must be present with at least one value; an image carrying only a center yields
            // null.
            if (center != null && center.VM > 0 && width != null && width.VM > 0)
            {
                float windowCenter = 0;
                float windowWidth = 0;

                float.TryParse(Convert.ToString(center.GetValue(0)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out windowCenter);
                float.TryParse(Convert.ToString(width.GetValue(0)), System.Globalization.NumberStyles.Float, ForceEnUsCultureInfo, out windowWidth);

                centerAndWidth = new Tuple<float, float>(windowCenter, windowWidth);
            }

            return centerAndWidth;
        }

        /// <summary>
        /// Automatically orient the prone ct to head first supine.
        /// </summary>
        private void AutoOrientProne()
        {
            // Only acts when orientation is known, and marks the image as handled afterwards, so
            // the flip can happen at most once per view model.
            if (this.HasImageOrientation)
            {
                Vector3D visualOrientation = this.GetVisualOrientation();
                // Treats a CT image as prone when the displayed row direction points mostly along
                // the negative x axis: a visual orientation of (-0.9, 0.1, 0.2) qualifies, while
                // (0.9, 0.1, 0.2) or a dominant y or z component does not.
                if /* prone ct */ (
                    (!this._isOrientedProne) &&
                    (Math.Abs(visualOrientation.x) > Math.Abs(visualOrientation.y)) &&
                    (Math.Abs(visualOrientation.x) > Math.Abs(visualOrientation.z)) &&
                    (visualOrientation.x < 0) && this._modality == "CT")
                {
                    // rotate 180 about the vertical-axis
                    this.FlipAroundVerticalAxis(true);
                }
                // Set even when no flip was needed, so later calls do nothing.
                _isOrientedProne = true;
            }
        }

        /// <summary>
        /// Computes the on-screen row direction by applying the current rotation and flip to the
        /// image orientation matrix and returning its first row.
        /// </summary>
        private Vector3D GetVisualOrientation()
        {
            // The rotation axis is the image normal, the cross product of the row and column
            // directions, so the rotation stays in the image plane.
            Meltavex.PACS.Graphics.Matrix m = this.OrientationMatrix;
            Vector3D normal = this.OrientationX.Cross(this.OrientationY);
            Meltavex.PACS.Graphics.Matrix rotMatrix = this.RotationAboutVector(normal, this.RotationDegrees);
            m = Meltavex.PACS.Graphics.Matrix.Multiply(m, rotMatrix);

            // A flip is applied as a 180 degree turn about the second row of the already rotated
            // matrix.
            if (this.FlipAlongVerticalAxis)
            {
                Meltavex.PACS.Graphics.Matrix flipMatrix = this.RotationAboutVector(new Vector3D(m.M21, m.M22, m.M23), 180f);
                m = Meltavex.PACS.Graphics.Matrix.Multiply(m, flipMatrix);
            }

            // The first row of the composed matrix is the row direction after rotation and flip.
            return new Vector3D(m.M11, m.M12, m.M13);
        }

        /// <summary>
        /// returns a matrix representing the rotation 
        /// about a vector
        /// </summary>
        /// <param name="vector">The axis of rotation.</param>
        /// <param name="degrees">The rotation angle in degrees.</param>
        /// <returns>The rotation matrix.</returns>
        private Meltavex.PACS.Graphics.Matrix RotationAboutVector(Vector3D vector, float degrees)
        {
            // Converts degrees to radians, for example 90 becomes about 1.5708, and passes the
            // negated angle to the axis rotation.
            float radians = (float)Math.PI * degrees / 180;
            return Meltavex.PACS.Graphics.Matrix.RotationAxis(new Vector3(vector.x, vector.y, vector.z), -radians);
        }

        /// <summary>
        /// Initializes the calibration regions.
        /// </summary>
        private void InitRegions()
        {
            // A fresh list is built and only assigned at the end, so a thrown bounds error leaves
            // _regions as it was before the call.
            List<RegionalCalibration> regions = new List<RegionalCalibration>();

            // Regions are read only when the document loaded without error and the ultrasound
            // region sequence exists; otherwise _regions becomes an empty list.
            if (((DicomFileDocument)this.Model).LoadException == null && this.Exists(Tag.SEQUENCE_OF_US_REGIONS))
            {
                Element element = this.GetElement(Tag.SEQUENCE_OF_US_REGIONS);
                for (int i = 0; i < element.SequenceItemCount; i++)
                {
                    // Each item's four boundary values are converted to unsigned integers before
                    // the range checks.
                    uint minLeftBoundary = Convert.ToUInt32(element.GetSequenceItemElement(VrDictionary.Tags.RegionLocationMinX0, i).GetValue(0));
                    uint minTopBoundary = Convert.ToUInt32(element.GetSequenceItemElement(VrDictionary.Tags.RegionLocationMinY0, i).GetValue(0));
                    uint maxRightBoundary = Convert.ToUInt32(element.GetSequenceItemElement(VrDictionary.Tags.RegionLocationMaxX1, i).GetValue(0));
                    uint maxBottomBoundary = Convert.ToUInt32(element.GetSequenceItemElement(VrDictionary.Tags.RegionLocationMaxY1, i).GetValue(0));

                    // sanity check the region size coordinates here so we don't have to do it when we're drawing later
                    if ((uint)minLeftBoundary > this.Width || (uint)maxRightBoundary > this.Width)
                    {
                        // A region edge beyond the image width aborts the whole read; an edge
                        // equal to Width is still accepted.
                        throw new InvalidDicomImageException((uint)Tag.SEQUENCE_OF_US_REGIONS, "Region bounds are invalid.");
                    }

                    if ((uint)minTopBoundary > this.Height || (uint)maxBottomBoundary > this.Height)
                    {
                        throw new InvalidDicomImageException((uint)Tag.SEQUENCE_OF_US_REGIONS, "Region bounds are invalid.");
                    }

                    // Pull the reference point if we have one.
                    Point referencePoint = Point.Empty;
                    bool hasReferencePoint = false;

                    // The reference point is optional; without both coordinates the region keeps
                    // Point.Empty and HasReferencePoint stays false.
                    Element referencePointX = element.GetSequenceItemElement(VrDictionary.Tags.ReferencePixelX0, i);
                    Element referencePointY = element.GetSequenceItemElement(VrDictionary.Tags.ReferencePixelY0, i);
                    if (referencePointX != null && referencePointY != null)
                    {
                        referencePoint = new Point(
                            Convert.ToInt32(referencePointX.GetValue(0)), 
                            Convert.ToInt32(referencePointY.GetValue(0)));
                        hasReferencePoint = true;
                    }

                    // Width and height come from max minus min: boundaries 10 and 110 give a width
                    // of 100. Unit types, deltas and spatial format are converted from the item's
                    // stored values.
                    RegionalCalibration rc = new RegionalCalibration
                    {
                        Bounds = new Rectangle((int)minLeftBoundary, (int)minTopBoundary, (int)(maxRightBoundary - minLeftBoundary), (int)(maxBottomBoundary - minTopBoundary)),
                        UnitTypeX = (UnitType)Convert.ToUInt16(element.GetSequenceItemElement(VrDictionary.Tags.PhysicalUnitsXDirection, i).GetValue(0)),
                        UnitTypeY = (UnitType)Convert.ToUInt16(element.GetSequenceItemElement(VrDictionary.Tags.PhysicalUnitsYDirection, i).GetValue(0)),
                        UnitDeltaX = (float)Convert.ToDouble(element.GetSequenceItemElement(VrDictionary.Tags.PhysicalDeltaX, i).GetValue(0)),
                        UnitDeltaY = (float)Convert.ToDouble(element.GetSequenceItemElement(VrDictionary.Tags.PhysicalDeltaY, i).GetValue(0)),

                        ReferencePoint = referencePoint,
                        HasReferencePoint = hasReferencePoint,

                        RegionSpatialFormat = (RegionSpatialFormat)Convert.ToUInt16(element.GetSequenceItemElement(VrDictionary.Tags.RegionSpatialFormat, i).GetValue(0))
                    };

                    regions.Add(rc);
                }
            }

            // Replaces the region list only after every item parsed and passed the bounds checks.
            _regions = regions;
        }

        /// <summary>
        /// Verify if the regions can be modified safely.
        /// </summary>
        private void VerifyValidRegions()
        {
            // Any region edit is refused once InitRegions failed, with the original failure as the
            // inner exception.
            if (this.InitRegionsException != null)
            {
                throw new InvalidOperationException("The regions defined within this image cannot be modified, due to an error intepreting the original region information.", this.InitRegionsException);
            }
        }

        /// <summary>
        /// Saves the regional calibration information back to the image.
        /// </summary>
        private void SaveRegions()
        {
            // Stops before writing anything when the regions could not be read at load time.
            this.VerifyValidRegions();

            // Writes back only into an existing region sequence of a document that loaded cleanly;
            // without one the edited _regions stay in memory only.
            if (((DicomFileDocument)this.Model).LoadException == null && this.Exists(Tag.SEQUENCE_OF_US_REGIONS))
            {
                Element element = this.GetElement(Tag.SEQUENCE_OF_US_REGIONS);
                for (int i = 0; i < _regions.Count; i++)
                {
                    RegionalCalibration rc = _regions[i];

                    element.GetSequenceItemElement(VrDictionary.Tags.RegionLocationMinX0, i).SetValue(0, (uint)rc.Bounds.X);
                    element.GetSequenceItemElement(VrDictionary.Tags.RegionLocationMinY0, i).SetValue(0, (uint)rc.Bounds.Y);
                    // The max boundary is stored as X plus Width, the inverse of how InitRegions
                    // derived Width from the two boundaries.
                    element.GetSequenceItemElement(VrDictionary.Tags.RegionLocationMaxX1, i).SetValue(0, (uint)(rc.Bounds.X + rc.Bounds.Width));
                    element.GetSequenceItemElement(VrDictionary.Tags.RegionLocationMaxY1, i).SetValue(0, (uint)(rc.Bounds.Y + rc.Bounds.Height));
                    element.GetSequenceItemElement(VrDictionary.Tags.PhysicalUnitsXDirection, i).SetValue(0, (ushort)rc.UnitTypeX);
                    element.GetSequenceItemElement(VrDictionary.Tags.PhysicalUnitsYDirection, i).SetValue(0, (ushort)rc.UnitTypeY);
                    element.GetSequenceItemElement(VrDictionary.Tags.PhysicalDeltaX, i).SetValue(0, (double)rc.UnitDeltaX);
                    element.GetSequenceItemElement(VrDictionary.Tags.PhysicalDeltaY, i).SetValue(0, (double)rc.UnitDeltaY);
                    // Reference pixel values are written only for regions that carry a reference
                    // point.
                    if (rc.HasReferencePoint)
                    {
                        element.GetSequenceElement(VrDictionary.Tags.ReferencePixelX0).SetValue(0, rc.ReferencePoint.X);
                        element.GetSequenceElement(VrDictionary.Tags.ReferencePixelY0).SetValue(0, rc.ReferencePoint.Y);
                    }

                }
            }
        }

        /// <summary>
        /// Rotates the regional calibration by 90 degrees and saves to the image.
        /// </summary>
        /// <param name="newWidth">The new width of the image.</param>
        /// <param name="newHeight">The new height of the image.</param>
        /// <param name="rotateRight">True if rotation is to the right (CW), else false for left (CCW).</param>
        private void RotateRegions(float newWidth, float newHeight, bool rotateRight)
        {
            // Rotates every region's bounds, units and reference point for a quarter turn, then
            // writes them back through SaveRegions.
            this.VerifyValidRegions();

            foreach (RegionalCalibration rc in _regions)
            {
                RectangleF newBounds = rc.Bounds;

                // For a clockwise turn the new X is measured from the new right edge: with
                // newWidth 480 and bounds (10, 20, 100, 50), X becomes 480 - (20 + 50) = 410 and Y
                // becomes the old X, 10.
                if (rotateRight)
                {
                    // The old X is saved before newBounds is changed so it can become the new Y.
                    float tempX = rc.Bounds.X;
                    newBounds.X = newWidth - (rc.Bounds.Y + rc.Bounds.Height);
                    newBounds.Y = tempX;
                }
                else
                {
                    // For a counterclockwise turn the new Y is measured from the new bottom: with
                    // newHeight 640 and bounds (10, 20, 100, 50), Y becomes 640 - (10 + 100) = 530
                    // and X becomes the old Y, 20.
                    float tempX = rc.Bounds.X;
                    newBounds.X = rc.Bounds.Y;
                    newBounds.Y = newHeight - (tempX + rc.Bounds.Width);
                }

                // Regardless of rotation, mark width and height are swapped.
                float tempWidth = rc.Bounds.Width;
                newBounds.Width = rc.Bounds.Height;
                newBounds.Height = tempWidth;

                // A quarter turn exchanges the axes, so the unit types and physical deltas per
                // pixel are swapped along with width and height.
                UnitType tempUnitType = rc.UnitTypeX;
                rc.UnitTypeX = rc.UnitTypeY;
                rc.UnitTypeY = tempUnitType;

                float tempUnitDelta = rc.UnitDeltaX;
                rc.UnitDeltaX = rc.UnitDeltaY;
                rc.UnitDeltaY = tempUnitDelta;

                // The bounds are assigned before the reference point line, which therefore reads
                // the already swapped width and height.
                rc.Bounds = newBounds;
                rc.ReferencePoint = new Point(rc.ReferencePoint.Y + (int)rc.Bounds.Width, rc.ReferencePoint.X + (int)rc.Bounds.Height);
            }

            this.SaveRegions();
        }

        /// <summary>
        /// Flips the regional calibration to all of the regions associated with this image.
        /// </summary>
        /// <param name="newWidth">The new width of the image.</param>
        /// <param name="newHeight">The new height of the image.</param>
        /// <param name="flipHorizontal">True if flip is to the horizontal (invert Y coordinate), else vertical (invert X coordinate).</param>
        private void FlipRegions(float newWidth, float newHeight, bool flipHorizontal)
        {
            // Mirrors every region's bounds and reference point inside an image of the given size,
            // then writes them back through SaveRegions.
            this.VerifyValidRegions();

            foreach (RegionalCalibration rc in _regions)
            {
                RectangleF newBounds = rc.Bounds;
                Point newReferencePoint = rc.ReferencePoint;

                // Adjust position in respect to flip.
                if (flipHorizontal)
                {
                    // Mirrors vertically: with newHeight 480 and a region at Y 20 with height 50,
                    // the new Y is 480 - 70 = 410.
                    newBounds.Y = newHeight - (rc.Bounds.Y + rc.Bounds.Height);
                    newReferencePoint.X = (int)rc.Bounds.Height - rc.ReferencePoint.Y;
                }
                else
                {
                    // Mirrors across the vertical axis: with newWidth 640 and a region at X 10
                    // with width 100, the new X is 640 - 110 = 530.
                    newBounds.X = newWidth - (rc.Bounds.X + rc.Bounds.Width);
                    newReferencePoint.X = (int)rc.Bounds.Width - rc.ReferencePoint.X;
                }

                rc.Bounds = newBounds;
                rc.ReferencePoint = newReferencePoint;
            }

            this.SaveRegions();
        }

        /// <summary>
        /// Calculate the plane (xy, xz, or yz) closest to the image.
        /// </summary>
        private void CalculatePlane()
        {
            // The normal's signs are folded to a fixed pattern (x and z non-negative, y
            // non-positive) so that opposite facing slices map to the same plane.
            Vector3D normal = this._orientationX.Cross(this._orientationY);
            if (normal.x < 0)
            {
                normal.x *= -1;
            }

            if (normal.y > 0)
            {
                normal.y *= -1;
            }

            if (normal.z < 0)
            {
                normal.z *= -1;
            }

            // Starts with axial as the best plane and its distance from the folded normal.
            float currentDistance = Math.Abs(PLANE_NORMALS[(int)Plane.Axial].Subtract(normal).Magnitude);
            _plane = Plane.Axial;
            // Walks the plane values from coronal to sagittal, relying on their numeric order in
            // the Plane enum.
            for (int i = (int)Plane.Coronal; i <= (int)Plane.Sagittal; i++)
            {
                float distance = Math.Abs(ImageDicomFileDocumentViewModel.PLANE_NORMALS[i].Subtract(normal).Magnitude);
                // The strict comparison keeps the earlier plane on a tie, so a normal equally far
                // from two candidates resolves to the one tested first.
                if (distance < currentDistance)
                {
                    currentDistance = distance;
                    _plane = (Plane)i;
                }
            }
        }

        /// <summary>
        /// Loads the overlays in the document.
        /// </summary>
        private void LoadOverlays()
        {
            // If we couldn't open up the file to load, we don't have
            // anything to do:
            if (((DicomFileDocument)this.Model).LoadException != null)
            {
                return;
            }

            // Clearing first means a reload replaces the overlay list instead of appending
            // duplicates.
            _overlays.Clear();

            List<uint> overlayGroups = this.OverlayGroups;

            for (int i = 0; i < overlayGroups.Count; i++)
            {
                uint curGrp = overlayGroups[i];
                // Each group value is combined with the overlay data tag by a bitwise OR, and an
                // overlay is built when either the standard or the older private data element
                // exists in that group.
                if (this.Exists((Tag)((uint)Tag.OVERLAY_DATA | curGrp))
                    || this.Exists((Tag)((uint)OldMeltavexTag.NR_OVERLAY_DATA | curGrp)))
                {
                    // The group value sits in the upper 16 bits of the tag, so shifting right by
                    // 16 yields the group number the Overlay constructor receives.
                    Overlay overlay = new Overlay(this, (curGrp >> 16));
                    _overlays.Add(overlay);
                }
            }

            // Runs after the regular overlays so the converted legacy overlay is appended at the
            // end of the list.
            this.Convert5XAnnotations();
        }

        /// <summary>
        /// Converts 5x fusionviewer annotations to the new annotation and adds to display.
        /// </summary>
        private void Convert5XAnnotations()
        {
            // If we couldn't open up the file to load, we don't have
            // anything to do:
            if (((DicomFileDocument)this.Model).LoadException != null)
            {
                return;
            }

            // If any of the annotations is valid, create an overlay group of it.
            if (!this.Exists((Tag)OldMeltavexTag.NR_PREV_LINE_ANNOTATION)
                && !this.Exists((Tag)OldMeltavexTag.NR_PREV_TEXT_ANNOTATION)
                && !this.Exists((Tag)OldMeltavexTag.NR_PREV_MEASURE_ANNOTATION))
            {
                return;
            }

            // Falls back to the current time when the stored annotation date is missing or cannot
            // be parsed.
            DateTime dicomDate = DateTime.Now;
            string dicomString = string.Empty;
            this.GetString((Tag)OldMeltavexTag.NR_PREV_ANNOTATION_DATE, ref dicomString, false);
            try
            {
                // DateTime.Parse throws on an empty or malformed string, which the empty catch
                // turns into keeping the current time.
                dicomDate = DateTime.Parse(dicomString);
            }
            catch
            {
                // we could not parse the date/time, that's ok
            }

            dicomString = string.Empty;
            this.GetString((Tag)OldMeltavexTag.NR_PREV_ANNOTATING_DOCTOR, ref dicomString);

            // The annotating doctor string names the new overlay and is passed to every annotation
            // created below.
            Overlay oOverlay = new Overlay(this, dicomString);
            oOverlay.SetTimeStamp = dicomDate;

            // Backwards compatability to 5.x fusion viewer - we only contain one frame.
            Overlay.Frame frame = oOverlay.GetFrame(0);
            // Every converted annotation shares one magenta brush, a one pixel pen and an 8 point
            // Arial font.
            System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Magenta);
            System.Drawing.Pen oPen = new System.Drawing.Pen(brush, 1f);
            System.Drawing.Font textFont = new System.Drawing.Font("Arial", 8f);

            System.IO.Stream bPenStream = null;
            // Line data is a run of 8-byte points, each two Int32 values; a point with negative X
            // ends the current stroke.
            if (this.GetBinaryData((Tag)OldMeltavexTag.NR_PREV_LINE_ANNOTATION, ref bPenStream))
            {
                // get binary pen data
                bPenStream.Position = 0;
                System.IO.BinaryReader reader = new System.IO.BinaryReader(bPenStream, System.Text.Encoding.ASCII);

                // The point count is the byte length divided by 8, so a 40-byte stream gives 5
                // points and any trailing partial point is ignored.
                int numPoints = ((int)bPenStream.Length) / 8;

                // get first point
                AnnotationPen pen = (AnnotationPen)Annotation.CreateAnnotation(AnnotationType.Pen, dicomString, oPen, brush, textFont, this, 0);

                // Negative X closes the current stroke and starts a new pen, so the sequence
                // (1,1), (5,5), (-1,0), (7,7), (9,9) yields two strokes of two points each.
                for (int i = 0; i < numPoints; i++)
                {
                    float x = reader.ReadInt32();
                    float y = reader.ReadInt32();
                    System.Drawing.PointF oPoint = new System.Drawing.PointF(x, y);

                    // old 5x EOP
                    if (oPoint.X < 0f)
                    {
                        // store last annotation
                        if (pen != null && pen.TransformablePoints.Count > 1)
                        {
                            // Strokes with fewer than two points are dropped rather than added to
                            // the frame.
                            pen.Complete = true;
                            frame.Annotations.Add(pen);
                        }

                        // get ready for next pen annotation
                        pen = (AnnotationPen)Annotation.CreateAnnotation(AnnotationType.Pen, dicomString, oPen, brush, textFont, this, 0);
                    }
                    else
                    {
                        // Non-negative points extend the stroke in progress.
                        pen.AddPoint(oPoint);
                    }
                }

                // store last annotation
                if (pen != null && pen.TransformablePoints.Count > 1)
                {
                    pen.Complete = true;
                    frame.Annotations.Add(pen);
                }

                // delete binary annotation
                this.Remove((Tag)OldMeltavexTag.NR_PREV_LINE_ANNOTATION);
            }

            // The stream variable is reset so a false return from the next read cannot leave the
            // line data in place.
            bPenStream = null;
            if (this.GetBinaryData((Tag)OldMeltavexTag.NR_PREV_TEXT_ANNOTATION, ref bPenStream))
            {
                // get binary text data
                bPenStream.Position = 0;
                System.IO.BinaryReader reader = new System.IO.BinaryReader(bPenStream, System.Text.Encoding.ASCII);

                // Text data starts with an Int32 annotation count, followed per annotation by an
                // anchor X and Y, a character count and that many ASCII bytes.
                int numAnnotations = reader.ReadInt32();
                // The loop also stops when fewer than 12 bytes remain, the size of the anchor and
                // count header, so a count larger than the data cannot read past the end.
                for (int i = 0; i < numAnnotations && bPenStream.Length - bPenStream.Position >= 12; i++)
                {
                    // get anchor point
                    AnnotationText textAnnotation = (AnnotationText)Annotation.CreateAnnotation(AnnotationType.Text, dicomString, oPen, brush, textFont, this, 0);
                    float x = reader.ReadInt32();
                    float y = reader.ReadInt32();
                    textAnnotation.Anchor = new PointF(x, y);

                    // build string
                    int numChar = reader.ReadInt32();
                    // A negative count or one longer than the remaining bytes ends the conversion
                    // instead of building a partial string.
                    if (numChar < 0 || numChar > bPenStream.Length - bPenStream.Position)
                    {
                        break;
                    }

                    // The bytes are decoded as ASCII into the annotation text.
                    byte[] textBytes = reader.ReadBytes(numChar);
                    textAnnotation.Text = System.Text.Encoding.ASCII.GetString(textBytes, 0, textBytes.Length);
                    textAnnotation.Complete = true;

                    frame.Annotations.Add(textAnnotation);
                }

                // delete binary annotation
                this.Remove((Tag)OldMeltavexTag.NR_PREV_TEXT_ANNOTATION);
            }

            bPenStream = null;
            if (this.GetBinaryData((Tag)OldMeltavexTag.NR_PREV_MEASURE_ANNOTATION, ref bPenStream))
            {
                // get binary measurement data
                bPenStream.Position = 0;
                System.IO.BinaryReader reader = new System.IO.BinaryReader(bPenStream, System.Text.Encoding.ASCII);

                // Each measurement record is 20 bytes: start X and Y, end X and Y, and a trailing
                // Int32 that is read and discarded; a 60-byte stream gives 3 measurements.
                int numAnnotations = ((int)bPenStream.Length) / 20;
                for (int i = 0; i < numAnnotations; i++)
                {
                    AnnotationMeasureLength measureAnnotation = (AnnotationMeasureLength)Annotation.CreateAnnotation(AnnotationType.MeasureLength, dicomString, oPen, brush, textFont, this, 0);
                    // start point
                    float x = reader.ReadInt32();
                    float y = reader.ReadInt32();
                    measureAnnotation.StartPoint = new PointF(x, y);

                    // end point
                    x = reader.ReadInt32();
                    y = reader.ReadInt32();
                    measureAnnotation.EndPoint = new PointF(x, y);

                    // discard byte counter
                    reader.ReadInt32();

                    // mesure annotations complete after the initial drawing
                    measureAnnotation.Complete = true;

                    // All converted annotations go onto frame 0 of the new overlay.
                    frame.Annotations.Add(measureAnnotation);
                }

                // delete binary annotation
                this.Remove((Tag)OldMeltavexTag.NR_PREV_MEASURE_ANNOTATION);
            }

            // The overlay is added even when none of the three blocks produced an annotation,
            // since reaching here only requires one legacy tag to exist.
            _overlays.Add(oOverlay);
        }
    }
}
