using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Meltavex.Common.DicomImaging.Interfaces;

using Meltavex.Common.DicomImaging;


namespace Meltavex.Libraries.Dicom
{

	#region Annotation

    public abstract class Annotation : IDisposable , IFinding
    {
        private int _colorArgb = Color.Yellow.ToArgb();

        /// <summary>
        /// Only show annotations by users in the following users list
        /// </summary>
        private static ArrayList _usersToShow = new ArrayList();
        
        /// <summary>
        /// The start date of range we want to show annotations for
        /// </summary>
        private static DateTime _startDate = DateTime.MinValue;




        /// <summary>
        /// Returns true if the given annotation fits the criteria in Annotation
        /// </summary>
        /// <param name="annotation"></param>
        /// <returns></returns>
        private bool PassesFilter(Annotation annotation)
        {
            //not one of the right users, don't show it
            if (UsersToShow.Count > 0 && !UsersToShow.Contains(annotation.AnnotationUserName)) {
                return false;
            }
            //has not been created after the start date yet, don't show it
            if (annotation.CreationTime < StartDate) { 
                return false;
            }
            return true;
        }


        /// <summary>
        /// The list of users we want to see annotations for
        /// </summary>
        public static ArrayList UsersToShow {
            get {
                return _usersToShow;
            }
        }


        /// <summary>
        /// The start date of the time range we wish to show annotations for
        /// </summary>
        public static DateTime StartDate {
            get { return _startDate; }
            set { _startDate = value; }
        }




        private string _fontName = "Arial";
        private float _fontSize = 12f;
        private FontStyle _fontStyle;
        private GraphicsUnit _fontUnit = GraphicsUnit.Point;
        private byte _fontGdiCharSet;
        private bool _fontGdiVerticalFont;
        private DateTime _creationTime = DateTime.Now;

        /// <summary>
        /// The attached Annotation store.
        /// </summary>
        private IAnnotationStore _annotationStore;

        protected DicomImage _image;
        protected int _frameNumber;

        private string _layer;
		private DrawingProperties _drawingProperties;

        /// <summary>
        /// Annotation store interface for saving annotations
        /// </summary>
        [XmlIgnore()]
        public IAnnotationStore AnnotationStore
        {
            get
            {
                return _annotationStore;
            }
            set
            {
                _annotationStore = value;
            }
        }

        /// <summary>
        /// The current layer we want to save this annotation to
        /// </summary>
        [XmlIgnore()]
        public string Layer
        {
            get
            {
                return _layer;
            }
            set
            {
                _layer = value;
            }
        }

        /// <summary>
        /// Save this annotation
        /// </summary>
        public void Save()
        {
            if (SaveAnnotation)
            {
                //no point in saving it if we are not interfaced to an annotation store
                if (AnnotationStore == null || _image == null) return;

                //save it to the annotation store
                AnnotationStore.StoreCustomData(Serialize(), _image.MyDicomFile, _image.NumFrames > 1 ? _frameNumber : (int?)null , Layer);

                //serialize it to the dicom file for compatibility
                SaveAnnotationToIOD(AnnotationStore);
            }
        }

        /// <summary>
        /// The image this annotation belongs to
        /// </summary>
        public DicomImage Image
        {
            get
            {
                return _image;
            }
        }

        protected abstract void SaveAnnotationToIOD(IAnnotationStore annotationStore);
        protected abstract Annotation CreateClone();

        public static Annotation CreateAnnotation(AnnotationType type, string userName, Pen pen, SolidBrush brush, Font font)
        {
            return CreateAnnotation(type, userName, pen, brush, font, null, 0);
        }
        public static Annotation CreateAnnotation(AnnotationType type, string userName, Pen pen, SolidBrush brush, Font font, DicomImage image)
        {
            return CreateAnnotation(type, userName, pen, brush, font, image, 0);
        }
        public static Annotation CreateAnnotation(AnnotationType type, string userName, Pen pen, SolidBrush brush, Font font, DicomImage image, int frameNumber)
        {
            return CreateAnnotation(type, null, userName, pen, brush, font, image, frameNumber);
        }
        public static Annotation CreateAnnotation(AnnotationType type, string annotationName, string userName, Pen pen, SolidBrush brush, Font font, DicomImage image, int frameNumber)
        {
            // Requires the mapped type to have a public parameterless constructor. Otherwise
            // GetConstructor returns null and Invoke throws. Undefined types map to the None
            // description.
            Annotation annotation = (Annotation)GetTypeDescription(type).AnnotatedType.GetConstructor(Type.EmptyTypes).Invoke(null);

            annotation.AnnotationUserName = userName;
            annotation.Name = annotationName;
            annotation.Pen = pen;
            annotation.Brush = brush;
            annotation.Font = font;
            annotation._image = image;
            annotation._frameNumber = frameNumber;
            // Freshly created annotations keep SaveAnnotation at its default of true, so Save()
            // stores them.
            annotation.IsMeltavexAnnotation = true;

            return annotation;
        }

        /// <summary>
        /// Create new annotations (set of all annotations) from the annotation store, don't do it otherwise!!!
        /// </summary>
        /// <param name="annotationStore"></param>
        /// <returns></returns>
        public static List<Annotation> CreateAnnotations(IAnnotationStore annotationStore)
        {
            //all the annotations
            List<Annotation> annotations = new List<Annotation>();

            Annotation annotation = null;

            //try getting the Meltavex annotations first
            Stream customDataStream = annotationStore.GetCustomData();

            //did we find a Meltavex annotation?
            if (customDataStream != null)  {
                // When custom data exists, only that one annotation is returned and any plain
                // store graphics are ignored. The two branches never mix.
                annotation = Deserialize(customDataStream, null, 0, annotationStore.GetCustomDataBytes());

                if (annotation != null)  {
                    annotation.AnnotationStore = annotationStore;
                    annotation.SaveAnnotation = false; //don't want to save it for the second time
                    annotation.IsMeltavexAnnotation = true;
                    annotations.Add(annotation);
                }
            }
            else {
                /*
                 * NON MELTAVEX ANNOTATIONS
                 * 
                 * Translate every graphic type to a Meltavex annotation type.
                 */
                #region Annotation Store Graphics
                foreach (PointF pt in annotationStore.GetPointGraphics())
                {
                    annotation = new AnnotationPoint();
                    annotation.AddPoint(pt);
                    annotation.AnnotationStore = annotationStore;
                    annotation.SaveAnnotation = false; //don't want to save it for the second time
                    annotation.IsMeltavexAnnotation = false;
                    annotations.Add(annotation);
                }
                foreach (SimpleCircle circle in annotationStore.GetCircleGraphics())
                {
                    annotation = new AnnotationCircle();

                    PointF center = circle.Center;
                    PointF pointOnCircumference = circle.PointOnCircumference;

                    // Store circles give a center and a rim point. They become the two ends of a
                    // horizontal diameter: center (10,10) with rim (13,14) gives radius 5 and
                    // points (5,10) and (15,10).
                    float radius = PDist(center, pointOnCircumference);

                    annotation.AddPoint(new PointF(center.X - radius, center.Y));
                    annotation.AddPoint(new PointF(center.X + radius, center.Y));
                                        
                    annotation.AnnotationStore = annotationStore;
                    annotation.SaveAnnotation = false; //don't want to save it for the second time
                    annotation.IsMeltavexAnnotation = false;
                    annotations.Add(annotation);
                }
                foreach (SimpleEllipse ellipse in annotationStore.GetEllipseGraphics())
                {
                    annotation = new AnnotationGeneralEllipse();
                    // Point order matters to the ellipse: major-axis ends first, then one
                    // minor-axis end.
                    annotation.AddPoint(ellipse.MajorAxisA);
                    annotation.AddPoint(ellipse.MajorAxisB);
                    annotation.AddPoint(ellipse.MinorAxisA);
                                       
                    annotation.AnnotationStore = annotationStore;
                    annotation.SaveAnnotation = false; //don't want to save it for the second time
                    annotation.IsMeltavexAnnotation = false;
                    annotations.Add(annotation);
                }
                foreach (SimplePolyLine polyLine in annotationStore.GetPolylineGraphics())
                {
                    annotation = new AnnotationPen();

                    foreach(PointF pt in polyLine.Points) {
                        // AddPoint silently drops points past GetMaxPoints(), so long polylines
                        // may be truncated.
                        annotation.AddPoint(pt);
                    }

                    annotation.AnnotationStore = annotationStore;
                    annotation.SaveAnnotation = false; //don't want to save it for the second time
                    annotation.IsMeltavexAnnotation = false;
                    annotations.Add(annotation);
                }
                foreach (SimpleText text in annotationStore.GetTexts())
                {
                    annotation = new AnnotationText();
                    ((AnnotationText)annotation).Text = text.Text;
                    annotation.AddPoint(text.AnchorPoint);

                    annotation.AnnotationStore = annotationStore;
                    annotation.SaveAnnotation = false; //don't want to save it for the second time
                    annotation.IsMeltavexAnnotation = false;
                    annotations.Add(annotation);
                }
                #endregion
            }

            return annotations;
        }


        private System.Drawing.Pen _pen;
        private System.Drawing.SolidBrush _brush;
        private System.Drawing.Font _font;

        
        private bool _isMeltavexAnnotation = false;
        private bool _hideText;

        [XmlElement("annotationColorARGB")]
        public int ColorARGB {
            set
            {
                _colorArgb = value;
                // Color is the single stored source of truth. Cached pen and brush are dropped and
                // rebuilt lazily from it on the next access.
                _pen = null;
                _brush = null;
            }
            get
            {
                return _colorArgb;
            }
        }
		[XmlIgnore()]
		public System.Drawing.Pen Pen {
			set {
				// Only the color of the given pen is kept. Its width, dash and other settings are
				// discarded, because the getter rebuilds a plain pen.
				_colorArgb = value.Color.ToArgb();
				this._brush = null;
				_pen = null;
			}
			get {
                return _pen ?? (this._pen = new System.Drawing.Pen(Color.FromArgb(this._colorArgb)));
			}
		}
		[XmlIgnore()]
		public SolidBrush Brush {
			set {
				// Only the color of the given brush is kept. Pen and brush always share one color.
				this._colorArgb = value.Color.ToArgb();
				_brush = null;
				_pen = null;
			}
			get {
                return _brush ?? (this._brush = new System.Drawing.SolidBrush(Color.FromArgb(this._colorArgb)));
			}
		}


		[XmlElement("annotationFontName")]
		public string FontName {
			set {
				this._fontName = value;
				this._font = null;
			}
			get {
				// Getters read back through Font, so they return what GDI+ actually created, which
				// may differ from the value set, for example through font substitution.
				return this.Font.Name;
			}
		}
        [XmlElement("annotationFontSize")]
        public float FontSize
        {
			set {
                this._fontSize = value;
				this._font = null;
			}
			get {
				return this.Font.Size;
			}
		}
        [XmlElement("annotationFontStyle")]
        public FontStyle FontStyle
        {
			set {
                this._fontStyle = value;
				this._font = null;
			}
			get {
				return this.Font.Style;
			}
		}
        [XmlElement("annotationFontGraphicsUnit")]
        public GraphicsUnit FontGraphicsUnit
        {
			set {
                this._fontUnit = value;
				this._font = null;
			}
			get {
				return this.Font.Unit;
			}
		}
        [XmlElement("annotationFontGdiCharSet")]
        public byte FontGdiCharSet
        {
			set {
                this._fontGdiCharSet = value;
				this._font = null;
			}
			get {
				return this.Font.GdiCharSet;
			}
		}
        [XmlElement("annotationFontGdiVerticalFont")]
        public bool FontGdiVerticalFont
        {
			set {
                this._fontGdiVerticalFont = value;
				this._font = null;
			}
			get {
				return this.Font.GdiVerticalFont;
			}
		}


		[XmlIgnore()]
        public DrawingProperties DrawingProperties
        {
			get {
                return _drawingProperties;
			}
			set {
                _drawingProperties = value;
			}
		}

		[XmlIgnore()]
		public Font Font {
			get {
                if (this._font != null) return _font;

				// The font is rebuilt from the six stored fields whenever a setter has cleared the
				// cache. Setting the fields in any order therefore yields one consistent font.
				this._font = new Font(this._fontName, this._fontSize, this._fontStyle, this._fontUnit, this._fontGdiCharSet, this._fontGdiVerticalFont);
				return this._font;
			}
			set {
				this._fontName = value.Name;
				this._fontSize = value.Size;
				this._fontStyle = value.Style;
				this._fontUnit = value.Unit;
				this._fontGdiCharSet = value.GdiCharSet;
				this._fontGdiVerticalFont = value.GdiVerticalFont;
				// Only the font's properties are copied. The passed Font object itself is never
				// cached here.
				this._font = null;
			}
		}

		[XmlElement("creationTime")]
        public DateTime CreationTime
        {
			get {
                return this._creationTime;
			}
			set {
                this._creationTime = value;
			}
		}



        private string _userName;
        private string _name;
        [XmlElement("name")]
		public string Name
        {
			get {
				return this._name;
			}
			set {
                this._name = value;				
			}
		}
        [XmlElement("userName")]
        public string AnnotationUserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
            }
        }

		#region AnnotationType

        /// <summary>
        /// Reads the type description attribute attached to the given annotation type, falling back to the None type
        /// </summary>
        private static TypeDescriptionAttribute GetTypeDescription(AnnotationType type)
        {
            TypeDescriptionAttribute[] attributes;
            if (Enum.IsDefined(typeof(AnnotationType), type)) {
                attributes = (TypeDescriptionAttribute[])type.GetType().GetField(type.ToString()).GetCustomAttributes(typeof(TypeDescriptionAttribute), false);
                if (attributes.Length != 0) return attributes[0];
            }

            type = Meltavex.Libraries.Dicom.AnnotationType.None;
            attributes = (TypeDescriptionAttribute[])type.GetType().GetField(type.ToString()).GetCustomAttributes(typeof(TypeDescriptionAttribute), false);
            // Falls back to the None description, and then to AnnotationUnknown if None carries no
            // attribute.
            if (attributes.Length != 0) return attributes[0];

            return new TypeDescriptionAttribute(typeof(AnnotationUnknown), "");
        }

        [XmlIgnore()]
        public AnnotationType AnnotationType
        {
            get
            {
                foreach (AnnotationType type in Enum.GetValues(typeof(AnnotationType))) {
                    // Reverse lookup scans every enum value. If several values map to the same
                    // class, the first in enum order wins. None is returned when nothing matches.
                    if (GetTypeDescription(type).AnnotatedType == this.GetType()) return type;
                }
                return Meltavex.Libraries.Dicom.AnnotationType.None;
            }
        }
		public static string AnnotationTypeDescription(AnnotationType type)
        {
			return GetTypeDescription(type).Description;
		}

		#endregion
		

        /// <summary>
        /// Is this a Meltavex annotation (vs Osirix or other local IOD annotation)
        /// </summary>
        [XmlIgnore()]
        public bool IsMeltavexAnnotation
        {
            get
            {
                return this._isMeltavexAnnotation;
            }
            private set
            {
                this._isMeltavexAnnotation = value;
            }
        }

        #region XMLMethods
        public virtual MemoryStream Serialize()
        {
            MemoryStream ms = new MemoryStream(512);
            BinaryWriter bw = new BinaryWriter(ms);
            //we are saving this so we can lookup the right type
            bw.Write((int)AnnotationType);

            // store the position and skip the length parameter
            long fpos1 = ms.Position;
            // Header is a 4-byte AnnotationType, then an 8-byte length placeholder. The real
            // length is patched in once the XML size is known, so the placeholder must stay
            // exactly 8 bytes.
            bw.Write((long)0);

            // serialize the data
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            serializer.Serialize(ms, this);

            // serialize the length
            long fpos2 = ms.Position;
            ms.Position = fpos1;
            // Length counts only the XML body after the 8-byte length field, not the type or
            // length header. Example: fpos1 = 4 and fpos2 = 312 give 312 - 12 = 300 bytes of XML.
            bw.Write((long)((fpos2 - (long)(fpos1 + 8L))));

            //finish up
            ms.Position = fpos2;

            // The stream is returned positioned at its end, not rewound. A caller reading it must
            // reset Position first.
            return ms;
        }
                  
        /// <summary>
        /// Only call from the Annotation store, deserializes and XML annotation stream 
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Annotation Deserialize(Stream stream, DicomImage image, int frameNumber, byte[] customDataBytes = null)
        {
            Annotation annotation = null;

            //no stream, no annotation
            if (stream == null) return null;

            //work from the start please
            stream.Position = 0;
            BinaryReader br = new BinaryReader(stream);

            //read the length
            AnnotationType type = (AnnotationType) br.ReadInt32();
            // Reads the header Serialize writes: an Int32 type, then an Int64 XML length. A stream
            // shorter than 12 bytes throws here before any check runs.
            long annotationLength = br.ReadInt64();

            //some erroneous annotation we have to discard
            if (annotationLength <= 0) return null;

            // Unknown or undefined type values resolve to AnnotationUnknown. Those are kept as raw
            // data from customDataBytes instead of being parsed as XML.
            Type t = GetTypeDescription(type).AnnotatedType;
            if (t == typeof(AnnotationUnknown)) {
                //cannot handle this annotation, we don't have the code to create an instance of it
                annotation = AnnotationUnknown.FromStream(stream, type, customDataBytes);
            }
            else {
                //this is a type we know, create this annotation
                long xmlStreamPosition = stream.Position;
                try {
                    XmlSerializer serializer = new XmlSerializer(t);
                    annotation = (Annotation)serializer.Deserialize(stream);

                } catch (Exception e) {
                    Trace.WriteLine(string.Format("Error deserializing annotation. Error: {0}", e.Message));
                    // Rewind to the start of the XML so the fallback reads the same bytes the
                    // failed attempt consumed.
                    stream.Position = xmlStreamPosition;
                    annotation = DeserializeByXmlTypeReflection(stream);
                }
            }

            //this means no annotation
            if (annotation == null) return null;

            // Complete also requires IsValid(), so a stored annotation whose points no longer
            // validate is dropped, not returned.
            if (!annotation.Complete) return null; //don't want to draw incomplete annotations

            annotation._image = image;
            annotation._frameNumber = frameNumber;

            // Annotations read from a store are marked not to be saved, so Save() never writes
            // them back a second time.
            annotation.SaveAnnotation = false;  //we don't want to save these
            annotation.IsMeltavexAnnotation = true;
            return annotation;
        }

        /// <summary>
        /// Deserialize by reading the XML type the long way (reflection), to handle missing TAG exception
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Annotation DeserializeByXmlTypeReflection(Stream stream)
        {
            Annotation annotation = null;

            //get the root name from the XML (ugly)
            long xmlStreamPosition = stream.Position;
            // Reads only up to the root element to learn its name. The position is restored
            // afterwards so the serializer sees the whole document.
            System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream);
            reader.MoveToContent();
            string rootName = reader.Name;
            reader.Close();
            stream.Position = xmlStreamPosition;

            //create an XMLRoot and assign it the value we just got from the XML header
            XmlRootAttribute root = new XmlRootAttribute();
            root.ElementName = rootName;

            //find the right annotation type
            foreach (AnnotationType type in Enum.GetValues(typeof(AnnotationType)))
            {
                //is this annotation and XmlType attribute
                System.Xml.Serialization.XmlTypeAttribute[] xmlTypes = (System.Xml.Serialization.XmlTypeAttribute[])
                    GetTypeDescription(type).AnnotatedType.GetCustomAttributes(typeof(System.Xml.Serialization.XmlTypeAttribute), false);

                //not all types have xml type attributes, handle this exception
                if (xmlTypes.Length == 0) continue;

                //are we a match?
                if (xmlTypes[0].TypeName != rootName) continue;

                //create the serializer on this type  with proper root
                XmlSerializer serializer = new XmlSerializer(GetTypeDescription(type).AnnotatedType, root);
                // Only the first enum type whose XmlType name equals the root name is used. If
                // none matches, null is returned.
                annotation = ((Annotation)serializer.Deserialize(stream));
                break;
            }
            return annotation;
        }

		/// <summary>
		/// CreateClone will copy the root annotation stuff in Annotation.cs, but you must copy your stuff in CreateClone
		/// </summary>
		public Annotation Clone() {
			Annotation newAnn = CreateClone();
			// Clones are always marked as Meltavex annotations, and SaveAnnotation stays at the
			// clone's default.
			newAnn.IsMeltavexAnnotation = true;

			// Cached GDI objects are shared with the original, not copied. Disposing them through
			// one annotation affects both.
			newAnn._font = _font;
			newAnn._pen = _pen;
			newAnn._brush = _brush;
			newAnn._colorArgb = _colorArgb;
			newAnn._creationTime = _creationTime;

			newAnn._frameNumber = _frameNumber;
			newAnn._image = _image;
			newAnn.Name = Name;
			newAnn.AnnotationUserName = AnnotationUserName;
			
			// Points go through AddPoint, so the clone's GetMaxPoints() limit applies. CreateClone
			// must not add points itself, or they would be doubled.
			Points.ForEach(pt => newAnn.AddPoint(pt));
			return newAnn;
		}
        #endregion



		#region Drawing

		public void Draw(IGraphicsRenderer graphics, Rectangle clientSourceRect, Rectangle imageDestRect, DicomImage image, int frameNumber)
		{
			this.Draw(graphics, clientSourceRect, imageDestRect, false, image, frameNumber);
		}
		
		public void Draw(IGraphicsRenderer graphics, Rectangle clientSourceRect, Rectangle imageDestRect, bool forceDraw, DicomImage image, int frameNumber)
        {
			_image = image;
			_frameNumber = frameNumber;
            this.DrawAnnotation(graphics, clientSourceRect, imageDestRect, forceDraw);
		}

		/// <summary>
		/// Draws the annotation if it meets the user/date criteria
		/// </summary>
		/// <param name="graphics"></param>
		/// <param name="sourceRect"></param>
		/// <param name="destRect"></param>
		/// <param name="forceDraw"></param>
		private void DrawAnnotation(IGraphicsRenderer graphics, Rectangle sourceRect, Rectangle destRect, bool forceDraw)
        {
            // forceDraw bypasses the static user and date filters shared by all annotations.
            if (!forceDraw && !this.PassesFilter(this))
            {
                return;
            }

			this.DrawAnnotation(graphics, sourceRect, destRect);
        }


        protected virtual void DrawAnnotation(IGraphicsRenderer graphics, Rectangle sourceRect, Rectangle destRect) {
            // destRect and sourceRect are swapped relative to ConvertCoordinates' parameter names.
            // The matrix maps the image rectangle onto the client rectangle.
            Matrix transform = Annotation.ConvertCoordinates(destRect, sourceRect);
            DrawGraphic(graphics, transform);
            DrawText(graphics, transform);
		}

		#endregion

		#region Text Drawing

		[XmlIgnore()]
		public bool HideText {
			set {
				_hideText = value;
			}
			get {
				return this._hideText;
			}
		}

		//default is to return this
		public virtual string GetText() {
			// Only ROI annotations that are complete produce text by default. Everything else
			// gives an empty string.
			return (this is IAnnotationROI && Complete) ? ROICalculation.RoiString : "";
		}
		public virtual PointF GetTextAnchor() {
            return Points.Count > 0 ? Points[0] : PointF.Empty;
		}

		//most annotations only draw one label OR the description
		public virtual System.Collections.Generic.List<AnnotationLabel> GetLabels() {
			System.Collections.Generic.List<AnnotationLabel> labels = new System.Collections.Generic.List<AnnotationLabel>();

			// A named annotation shows the name, then a newline, then the text. Example:
			// "Lesion:\n12.3 mm".
			String text = string.IsNullOrEmpty(Name) ? GetText() : string.Format("{0}:\n{1}", Name, GetText());

			labels.Add(new AnnotationLabel(text, GetTextAnchor()));
			return labels;
		}

		protected virtual void DrawText(IGraphicsRenderer graphics, Matrix imageToClientMatrix)
		{
			if (HideText) {
				return;
			}
			
			foreach (AnnotationLabel label in GetLabels()) {
				label.DrawText(graphics, imageToClientMatrix, Font, Brush);
			}
		}


		#endregion


		#region Regional Calibration

		private RegionalCalibration _calibration;

		protected RegionalCalibration Calibration {
			get {
				if (_calibration == null) {
                    //try getting a regional calibration from the image first
                    if (_image.HasRegionalCalibration && Points.Count > 0) {

                        _calibration = _image.GetRegionalCalibration(Points[0]);
					}
					
					//have to fake one if we don't have one
					if (_calibration == null) {
						// Without regional calibration, pixel spacing is treated as millimetres.
						// With no spacing at all, zero deltas and Unknown units are used.
						if (_image.HasPixelSpacing || _image.HasBeenCalibrated) {
							_calibration = new RegionalCalibration();
							_calibration.UnitDeltaX = _image.PixelSpacingX;
							_calibration.UnitDeltaY = _image.PixelSpacingY;
							_calibration.UnitTypeX = UnitType.Millimeters;
							_calibration.UnitTypeY = UnitType.Millimeters;
						}
						else {
							_calibration = new RegionalCalibration();
							_calibration.UnitDeltaX = 0;
							_calibration.UnitDeltaY = 0;
							_calibration.UnitTypeX = UnitType.Unknown;
							_calibration.UnitTypeY = UnitType.Unknown;
						}
					}
				}
				return _calibration;
			}
		}

		#endregion

		#region ROI Calculation

		protected void InvalidateRoi() { _roiCalculation = null; }

        private ROICalculation _roiCalculation;
        
        [XmlIgnore()]
        public ROICalculation ROICalculation
        {
            get
            {
				// Locks on this, shared with Dispose and Disposed, so ROI computation and disposal
				// do not interleave.
				lock (this) {
					if (_roiCalculation == null) {
						_roiCalculation = new ROICalculation();
						_roiCalculation.Calculated = false;
					}

					if (this is IAnnotationROI && !_roiCalculation.Calculated) {
						ROICalculation calc = GetROICalculation(_image, _frameNumber);
						// A failed calculation is not cached. It is retried on every access until
						// it succeeds. Call InvalidateRoi after point changes so a stale result is
						// recomputed.
						if (calc.Calculated) {
							_roiCalculation = calc;
						}
					}
				}
                return _roiCalculation;
            }
		}

		
		
		#endregion



		#region IDisposable Pattern

        /// <summary>
        /// Already been disposed
        /// </summary>
        private bool _disposed = false;

		[XmlIgnore()]
		public bool Disposed {
			get {
				lock (this) {
					return _disposed;
				}
			}
		}

		public void Dispose() {
			lock (this) {
				// Cleanup runs once at most. Repeated Dispose calls are no-ops.
				if (!_disposed) {
					Cleanup();
					_disposed = true;
					GC.SuppressFinalize(this);
				}
			}
		}

        protected virtual void Cleanup() { }

		#endregion



		#region Invalidate Rectangle

		private RectangleF GetTextContainingRectF(Matrix imageToClientMatrix) {
			RectangleF rect = RectangleF.Empty;
			foreach (AnnotationLabel label in GetLabels()) {
				RectangleF newRect = label.GetBoundingRectF(imageToClientMatrix, Font);
				if (newRect.Size != SizeF.Empty) {
					// Empty label rectangles are skipped so the union does not get stretched
					// toward the origin.
					rect = rect.Size != SizeF.Empty ? RectangleF.Union(rect, newRect) : newRect;
				}
			}
			return rect;
		}
		private RectangleF GetGraphicContainingRectF(Matrix imageToClientMatrix) {
			return TransformRectF(GetContainingRectFImageCoords(), imageToClientMatrix);
		}

		public Rectangle GetInvalidateRect(Matrix imageToClientMatrix) {
			RectangleF rect = GetGraphicContainingRectF(imageToClientMatrix);
			RectangleF textRect = GetTextContainingRectF(imageToClientMatrix);
			if (textRect.Size != SizeF.Empty) {
				rect = rect.Size != SizeF.Empty ? RectFAdd(rect, textRect) : textRect;
			}

			if (rect.Size != SizeF.Empty) {
				// Expand by small amount to account for roundoff and thickness of pen.
				rect.Inflate(3, 3);
			}

			return RectFToRect(rect);
		}

		#endregion



        /// <summary> Indicates whether annotation should be saved or not ( we save only the newly created ones - not from the Annotation Store) </summary>
        private bool _saveAnnotation = true;

        [XmlIgnore()]
        public bool SaveAnnotation
        {
            get { return this._saveAnnotation; }
            set { this._saveAnnotation = value; }
        }

        private bool _complete;	//complete is false when we can't finish it up -> must be protected and set only from this class and derived classes


        [XmlIgnore()]
        public bool Complete
        {
			get {
                return _complete && IsValid();
			}
			set
            {
                _complete = value;
            }
		}

		/// <summary> Have they finished this annotation? Example, polyline might have to have finishing double click - others allow just pressing the Mouse1 button </summary>
		virtual public bool IsFinished() { return IsValid(); }

		// Needed to undo the last point added to a pen.

		virtual public bool CanUndo() { return false; }

		virtual public bool CanRedo() { return false; }

		virtual public bool Undo() { return false; }
		virtual public bool Redo() { return false; }


        #region Points Methods

        //have to put the points in a 'list' methods, because that's the only way of serializing the points without having compiler errors
        protected List<PointF> Points
        {
            get { return this._points; }
            set { this._points = value; }
        }

		[XmlIgnore()]
		public int NumPoints {
			get { return Points.Count; }
		}

		/// <summary>
		/// Adds a point as long as the maximum number of points has not been reached.
		/// </summary>
		/// <param name="newPt"></param>
		public virtual void AddPoint(PointF newPt)
		{
			// Extra points beyond GetMaxPoints() are ignored without error.
			if (Points.Count < GetMaxPoints()) {
				Points.Add(newPt);
			}
		}

		/// <summary>
		/// Used to move a point around. It is called before it is finally added.
		/// </summary>
		/// <param name="newPt"></param>
		public virtual void DragPoint(PointF newPt)
		{
			if(Points.Count == 0) {
				Points.Add(newPt);
				return;
			}

			// Replaces the last point rather than appending, so dragging updates the point in
			// progress. The first call on an empty list seeds it.
			Points[Points.Count-1] = newPt;
		}

		public virtual void LastPoint(PointF newPt)
		{
			if(Points.Count == 0) {
				Points.Add(newPt);
				return;
			}

			Points[Points.Count-1] = newPt;
		}

		[XmlIgnore()]
		public virtual ArrayList TransformablePoints {
			set {
				// Throws if the ArrayList contains anything other than PointF.
				Points = new List<PointF>((PointF[])value.ToArray(typeof(PointF)));
			}
			get {
				// Returns a copy, so changing the ArrayList does not change the annotation until
				// it is assigned back.
				return new ArrayList (Points);
			}
		}


        /// <summary> Point list (in image coordinates) </summary>
        private List<PointF> _points = new List<PointF>();
        #endregion



        #region Subclass Methods

        protected abstract void DrawGraphic(IGraphicsRenderer graphics, Matrix imageToClientMatrix);

        public abstract ROICalculation GetROICalculation(DicomImage image, int frameNumber);

        public abstract RectangleF GetContainingRectFImageCoords();

        public abstract bool IsValid();

        protected abstract int GetMaxPoints();




        #endregion Subclass Methods







		#region Utility Methods

		public static Rectangle RectFToRect(RectangleF rect) {
			// X and Y are floored while width and height are ceiled separately. Example: X 1.5,
			// width 2.2 gives X 1, width 3, so the right edge reaches 4 rather than 3.7.
			return new Rectangle( (int)Math.Floor(rect.X), (int)Math.Floor(rect.Y), (int)Math.Ceiling(rect.Width), (int)Math.Ceiling(rect.Height));
		}

		public static RectangleF RectFFromPoints(PointF a, PointF b) {
			return new RectangleF(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
		}

		public static RectangleF RectFAdd(RectangleF a, RectangleF b) {
			PointF min = new PointF(Math.Min(a.Left, b.Left), Math.Min(a.Top, b.Top));
			PointF max = new PointF(Math.Max(a.Right, b.Right), Math.Max(a.Bottom, b.Bottom));
			return new RectangleF(min.X, min.Y, max.X - min.X, max.Y - min.Y);
		}

		public static RectangleF TransformRectF(RectangleF rect, Matrix imageToClientMatrix) {
			return RectFFromPoints(TransformPoint(rect.Location, imageToClientMatrix),
								   TransformPoint(new PointF(rect.Right, rect.Bottom), imageToClientMatrix));
		}


		public static double CalculateDistancePixels(PointF p, PointF q) {
			double dx = p.X - q.X;
			double dy = p.Y - q.Y;

			return Math.Sqrt(dx * dx + dy * dy);
		}
		public static double CalculateDistance(PointF p, PointF q, float spacingX, float spacingY) {
			double dx = CalculateDX(p, q, spacingX);
			double dy = CalculateDY(p, q, spacingY);

			return Math.Sqrt(dx * dx + dy * dy);
		}
		protected static double CalculateDX(PointF p, PointF q, float spacingX) {
			return (p.X - q.X) * spacingX;
		}
		protected static double CalculateDY(PointF p, PointF q, float spacingY) {
			return (p.Y - q.Y) * spacingY;
		}


		public static string GetDistanceUnits(DicomImage image) {
			if (image != null) {
				if (image.HasPixelSpacing || image.HasBeenCalibrated) {
					return "mm";
				}
			}
            //pixel units 
            return "?";
		}


		public static System.Drawing.Drawing2D.Matrix ConvertCoordinates(Rectangle sourceRect, Rectangle destRect) {
			Point[] pointArray = new Point[] {
                                                 new Point(sourceRect.Left, sourceRect.Top),
                                                 new Point(sourceRect.Right, sourceRect.Top),
                                                 new Point(sourceRect.Left, sourceRect.Bottom)
                                                 };
			return new Matrix(destRect, pointArray);
		}


		public static PointF TransformPoint(PointF clientPt, Matrix transformationMatrix) {
			PointF[] ptArray = new PointF[] {clientPt};
			transformationMatrix.TransformPoints(ptArray);
			return ptArray[0];
		}

		public static PointF Midpoint(PointF start, PointF end, float fraction) {
			return new PointF(start.X * (1 - fraction) + end.X * fraction, start.Y * (1 - fraction) + end.Y * fraction);
		}


		public static PointF Closest(PointF a, PointF b, PointF c) {
			return PDist2(a,c) < PDist2(b,c) ? a : b;
		}

		// Vector math.
		public static PointF PAdd(PointF a, PointF b) {
			return new PointF(a.X+b.X, a.Y+b.Y);
		}

		public static PointF PSub(PointF a, PointF b) {
			return new PointF(a.X-b.X, a.Y-b.Y);
		}
		public static PointF PMul(PointF p, float f) {
			return new PointF(f*p.X, f*p.Y);
		}
		public static float PDot(PointF a, PointF b) {
			return a.X*b.X + a.Y*b.Y;
		}
		public static float PLen(PointF p) {
			return (float)Math.Sqrt(p.X*p.X + p.Y*p.Y);
		}
		public static float PLen2(PointF p) {
			return p.X*p.X + p.Y*p.Y;
		}
		public static float PDist(PointF a, PointF b) {
			return PLen(PSub(a, b));
		}
		public static float PDist2(PointF a, PointF b) {
			return PLen2(PSub(a, b));
		}
		public static PointF PNorm(PointF a) {
			float len = PLen(a);
			// A zero-length vector divides by zero and gives NaN or infinite coordinates.
			return PMul(a, 1.0f / len);
		}

		public static PointF GetCrossing(PointF a, PointF b, PointF c, PointF d) {
			float m1 = GetSlope(a, b);
			float m2 = GetSlope(c, d);
			float div = m1-m2;
			// Near-parallel lines use a tiny divisor instead of zero, which gives a very distant
			// point rather than an exception.
			if (Math.Abs(m1-m2) < 0.0001f) { div = 0.0001f; }
			float x = (c.Y - (m2*c.X) - a.Y + (m1*a.X))/div;
			float y = m1*x + a.Y - m1*a.X;

			return new PointF(x, y);
		}

		public static float GetSlope(PointF a, PointF b) {
			// Vertical segments are given slope 10000 so GetCrossing can treat them as very steep
			// lines.
			if (b.X == a.X) { return 10000; }
			return (b.Y-a.Y)/(b.X-a.X);
		}

		public static float ToDegrees(double radians) {
			return (float)(radians*180/Math.PI);
		}

		public double GetAnglePiMax(PointF a, PointF b, DicomImage image)
		{
			float spacingX = 1;
			float spacingY = 1;

			if (image != null) {
                if (image.HasPixelSpacing || image.HasBeenCalibrated) {
					spacingX = image.PixelSpacingX;
					spacingY = image.PixelSpacingY;
				}
			}
			// Spacing is applied before atan2 so the angle is physical on images with non-square
			// pixels. The result is in radians, in the range -π to π.
			return Math.Atan2((b.Y-a.Y)*spacingY, (b.X-a.X)*spacingX);
		}

        #endregion Utility Methods 

		#region IFinding Interface

		string IFinding.Name {
			get { return this.Name; }
		}

		string IFinding.Type {
			get { return null; }
		}

		FindingMeasurement[] IFinding.Measurements {
			get { return GetMeasurements(); }
		}

		protected virtual FindingMeasurement[] GetMeasurements() { return new FindingMeasurement[0]; }

		#endregion
	}
	
	#endregion
}
