using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomImaging.Interfaces;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Base of every mark drawn on an image. Points are kept in image coordinates; drawing and hit
    /// testing get an image-to-client matrix. An annotation is stored in an IAnnotationStore, both
    /// as its own serialized XML (custom data) and as plain DICOM graphics (SaveAnnotationToIOD).
    /// </summary>
    public abstract class Annotation : IDisposable, IFinding, IDraggable, INotifyPropertyChanged
    {
        #region Filter

        /// <summary>
        /// Only show annotations by users in the following users list
        /// </summary>
        private static ArrayList _usersToShow = new ArrayList();

        /// <summary>
        /// The start date of range we want to show annotations for
        /// </summary>
        private static DateTime _startDate = DateTime.MinValue;

        /// <summary>
        /// The list of users we want to see annotations for
        /// </summary>
        public static ArrayList UsersToShow
        {
            get { return _usersToShow; }
        }

        /// <summary>
        /// The start date of the time range we wish to show annotations for
        /// </summary>
        public static DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        /// <summary>
        /// Returns true if this annotation fits the user and date criteria
        /// </summary>
        private bool PassesFilter()
        {
            //not one of the right users, don't show it
            if (UsersToShow.Count > 0 && !UsersToShow.Contains(AnnotationUserName))
            {
                return false;
            }
            //has not been created after the start date yet, don't show it
            if (CreationTime < StartDate)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Creation defaults

        /// <summary>
        /// The statistics a new annotation shows; the viewer keeps it in its preferences.
        /// </summary>
        public static RoiStat DefaultDisplayStats = RoiStat.Area | RoiStat.Average | RoiStat.Median | RoiStat.Max;

        /// <summary>
        /// While set, new annotations are marked as exclusion regions (flow measurement).
        /// </summary>
        public static bool IsCreatedForExclusion;

        /// <summary>
        /// While set, new annotations are marked as reference regions (flow measurement).
        /// </summary>
        public static bool IsCreatedForReference;

        private RoiStat _displayStats = DefaultDisplayStats;
        private bool _isExcluded = IsCreatedForExclusion;
        private bool _isReference = IsCreatedForReference;

        /// <summary>
        /// The statistics shown in the text of a region of interest.
        /// </summary>
        [XmlIgnore]
        public RoiStat DisplayStats
        {
            get { return _displayStats; }
            set
            {
                _displayStats = value;
                OnPropertyChanged("DisplayStats");
            }
        }

        [XmlIgnore]
        public bool IsExcluded
        {
            get { return _isExcluded; }
            set { _isExcluded = value; }
        }

        [XmlIgnore]
        public bool IsReference
        {
            get { return _isReference; }
            set { _isReference = value; }
        }

        #endregion

        #region Fields

        private int _colorArgb = Color.Yellow.ToArgb();
        private string _fontName = "Arial";
        private float _fontSize = 12f;
        private FontStyle _fontStyle;
        private GraphicsUnit _fontUnit = GraphicsUnit.Point;
        private byte _fontGdiCharSet;
        private bool _fontGdiVerticalFont;
        private DateTime _creationTime = DateTime.Now;

        private Pen _pen;
        private SolidBrush _brush;
        private Font _font;

        private bool _isMeltavexAnnotation = false;
        private bool _hideText;

        private string _userName;
        private string _name;

        /// <summary>
        /// The attached Annotation store.
        /// </summary>
        private IAnnotationStore _annotationStore;
        private string _layer;
        private DrawingProperties _drawingProperties;

        protected ImageDicomFileDocumentViewModel _image;
        protected int _frameNumber;

        /// <summary>
        /// Set for annotations that belong to a set of instances rather than to one image (3D
        /// annotations); Save then stores them against these instances.
        /// </summary>
        private Uid _seriesInstanceUid;
        private AbstractSyntax _sopClassUid;
        private List<Uid> _sopInstanceUids;

        #endregion

        #region Store

        /// <summary>
        /// Annotation store interface for saving annotations
        /// </summary>
        [XmlIgnore]
        public IAnnotationStore AnnotationStore
        {
            get { return _annotationStore; }
            set { _annotationStore = value; }
        }

        /// <summary>
        /// The current layer we want to save this annotation to
        /// </summary>
        [XmlIgnore]
        public string Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        /// <summary>
        /// The image this annotation belongs to
        /// </summary>
        [XmlIgnore]
        public ImageDicomFileDocumentViewModel Image
        {
            get { return _image; }
            set
            {
                if (_image != value)
                {
                    // Calibration and statistics come from the image, so they are taken again
                    // when the annotation moves to another image. Statistics read with a stored
                    // annotation are kept when it first gets its image.
                    if (_image != null)
                    {
                        InvalidateRoi();
                    }
                    _image = value;
                    _calibration = null;
                }
            }
        }

        /// <summary>
        /// The file of an annotation that has no image view (the server-side anonymizer attaches a
        /// copied annotation to the anonymized file).
        /// </summary>
        [XmlIgnore]
        public Meltavex.Common.DicomData.DicomFile Dicomfile { get; set; }

        /// <summary>
        /// The frame of the image this annotation is drawn on.
        /// </summary>
        [XmlIgnore]
        public int FrameNumber
        {
            get { return _frameNumber; }
        }

        /// <summary>
        /// The series of an annotation that is not tied to one image (3D annotations).
        /// </summary>
        [XmlIgnore]
        public Uid SeriesInstanceUid
        {
            get { return _seriesInstanceUid; }
            set { _seriesInstanceUid = value; }
        }

        /// <summary>
        /// Keeps SeriesInstanceUid in the serialized annotation, so it is known again after
        /// loading.
        /// </summary>
        [XmlElement("seriesInstanceUid", IsNullable = false)]
        public string SeriesInstanceUidText
        {
            get { return _seriesInstanceUid == null ? null : _seriesInstanceUid.ToString(); }
            set { _seriesInstanceUid = string.IsNullOrEmpty(value) ? null : new Uid(value); }
        }

        /// <summary>
        /// Save this annotation: its serialized form as custom data, then its DICOM graphics.
        /// </summary>
        public void Save()
        {
            if (SaveAnnotation)
            {
                //no point in saving it if we are not interfaced to an annotation store
                if (AnnotationStore == null) return;

                if (_image != null)
                {
                    //save it to the annotation store
                    AnnotationStore.StoreCustomData(Serialize(), _image.Model.DicomFile, _image.NumFrames > 1 ? _frameNumber : (int?)null, Layer);
                }
                else if (_sopClassUid != null && _sopInstanceUids != null && _sopInstanceUids.Count > 0)
                {
                    AnnotationStore.StoreCustomData(Serialize(), _sopClassUid, _sopInstanceUids, Layer);
                }
                else
                {
                    return;
                }

                //serialize it to the dicom file for compatibility
                SaveAnnotationToIOD(AnnotationStore);

                // Written once; whoever changes the annotation marks it to be saved again.
                SaveAnnotation = false;
            }
        }

        protected abstract void SaveAnnotationToIOD(IAnnotationStore annotationStore);
        protected abstract Annotation CreateClone();

        #endregion

        #region Create

        public static Annotation CreateAnnotation(AnnotationType type, string userName, Pen pen, SolidBrush brush, Font font)
        {
            return CreateAnnotation(type, null, userName, pen, brush, font, null, 0);
        }

        public static Annotation CreateAnnotation(AnnotationType type, string userName, Pen pen, SolidBrush brush, Font font, ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            return CreateAnnotation(type, null, userName, pen, brush, font, image, frameNumber);
        }

        public static Annotation CreateAnnotation(AnnotationType type, string annotationName, string userName, Pen pen, SolidBrush brush, Font font, ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            Annotation annotation = CreateInstance(type);

            annotation.AnnotationUserName = userName;
            annotation.Name = annotationName;
            annotation.Pen = pen;
            annotation.Brush = brush;
            annotation.Font = font;
            annotation._image = image;
            annotation._frameNumber = frameNumber;
            annotation.IsMeltavexAnnotation = true;

            return annotation;
        }

        /// <summary>
        /// Creates an annotation that belongs to a set of instances of one series instead of one
        /// image (3D annotations).
        /// </summary>
        public static Annotation CreateAnnotation(AnnotationType type, AbstractSyntax sopClassUid, Uid seriesInstanceUid, IEnumerable<Uid> sopInstanceUids)
        {
            Annotation annotation = CreateInstance(type);

            annotation._sopClassUid = sopClassUid;
            annotation._seriesInstanceUid = seriesInstanceUid;
            annotation._sopInstanceUids = sopInstanceUids == null ? null : new List<Uid>(sopInstanceUids);
            annotation.IsMeltavexAnnotation = true;

            return annotation;
        }

        /// <summary>
        /// Requires the mapped type to have a public parameterless constructor. Undefined types
        /// map to the None entry.
        /// </summary>
        private static Annotation CreateInstance(AnnotationType type)
        {
            return (Annotation)Activator.CreateInstance(GetTypeMap(type).Type);
        }

        /// <summary>
        /// Create new annotations (set of all annotations) from the annotation store, don't do it otherwise!!!
        /// </summary>
        public static List<Annotation> CreateAnnotations(IAnnotationStore annotationStore)
        {
            //all the annotations
            List<Annotation> annotations = new List<Annotation>();

            Annotation annotation = null;

            //try getting the Meltavex annotations first
            Stream customDataStream = annotationStore.GetCustomData();

            //did we find a Meltavex annotation?
            if (customDataStream != null)
            {
                // When custom data exists, only that one annotation is returned and the plain
                // store graphics (written by SaveAnnotationToIOD) are ignored.
                annotation = Deserialize(customDataStream, null, 0);

                if (annotation != null)
                {
                    annotation.AnnotationStore = annotationStore;
                    annotation.SaveAnnotation = false; //don't want to save it for the second time
                    annotation.IsMeltavexAnnotation = true;
                    annotations.Add(annotation);
                }
            }
            else
            {
                /*
                 * NON MELTAVEX ANNOTATIONS
                 *
                 * Translate every graphic type to a Meltavex annotation type.
                 */
                foreach (PointF pt in annotationStore.GetPointGraphics())
                {
                    annotation = new AnnotationPoint();
                    annotation.AddPoint(pt);
                    annotations.Add(FromStore(annotation, annotationStore));
                }
                foreach (SimpleCircle circle in annotationStore.GetCircleGraphics())
                {
                    annotation = new AnnotationCircle();

                    // Store circles give a center and a rim point. They become the two ends of a
                    // horizontal diameter.
                    PointF center = circle.Center;
                    float radius = PDist(center, circle.PointOnCircumference);

                    annotation.AddPoint(new PointF(center.X - radius, center.Y));
                    annotation.AddPoint(new PointF(center.X + radius, center.Y));
                    annotations.Add(FromStore(annotation, annotationStore));
                }
                foreach (SimpleEllipse ellipse in annotationStore.GetEllipseGraphics())
                {
                    annotation = new AnnotationGeneralEllipse();
                    // Major-axis ends first, then one minor-axis end.
                    annotation.AddPoint(ellipse.MajorAxisA);
                    annotation.AddPoint(ellipse.MajorAxisB);
                    annotation.AddPoint(ellipse.MinorAxisA);
                    annotations.Add(FromStore(annotation, annotationStore));
                }
                foreach (SimplePolyLine polyLine in annotationStore.GetPolylineGraphics())
                {
                    annotation = new AnnotationPen();
                    foreach (PointF pt in polyLine.Points)
                    {
                        annotation.AddPoint(pt);
                    }
                    annotations.Add(FromStore(annotation, annotationStore));
                }
                foreach (SimpleText text in annotationStore.GetTexts())
                {
                    AnnotationText textAnnotation = new AnnotationText();
                    textAnnotation.Text = text.Text;
                    textAnnotation.AddPoint(text.AnchorPoint);
                    annotations.Add(FromStore(textAnnotation, annotationStore));
                }
            }

            return annotations;
        }

        /// <summary>
        /// Marks an annotation translated from plain store graphics: not to be saved again, and
        /// not a Meltavex annotation (so it is locked for editing).
        /// </summary>
        private static Annotation FromStore(Annotation annotation, IAnnotationStore annotationStore)
        {
            annotation.AnnotationStore = annotationStore;
            annotation.SaveAnnotation = false; //don't want to save it for the second time
            annotation.IsMeltavexAnnotation = false;
            return annotation;
        }

        #endregion

        #region Appearance

        [XmlElement("annotationColorARGB")]
        public int ColorARGB
        {
            set
            {
                _colorArgb = value;
                // Color is the single stored source of truth. Cached pen and brush are rebuilt
                // lazily from it on the next access.
                _pen = null;
                _brush = null;
                OnPropertyChanged("ColorARGB");
            }
            get
            {
                return _colorArgb;
            }
        }

        [XmlIgnore]
        public Pen Pen
        {
            set
            {
                // Only the color of the given pen is kept.
                ColorARGB = value.Color.ToArgb();
            }
            get
            {
                return _pen ?? (_pen = new Pen(Color.FromArgb(_colorArgb)));
            }
        }

        [XmlIgnore]
        public SolidBrush Brush
        {
            set
            {
                // Only the color of the given brush is kept. Pen and brush always share one color.
                ColorARGB = value.Color.ToArgb();
            }
            get
            {
                return _brush ?? (_brush = new SolidBrush(Color.FromArgb(_colorArgb)));
            }
        }

        [XmlElement("annotationFontName")]
        public string FontName
        {
            set
            {
                _fontName = value;
                _font = null;
            }
            get
            {
                return Font.Name;
            }
        }

        [XmlElement("annotationFontSize")]
        public float FontSize
        {
            set
            {
                _fontSize = value;
                _font = null;
            }
            get
            {
                return Font.Size;
            }
        }

        [XmlElement("annotationFontStyle")]
        public FontStyle FontStyle
        {
            set
            {
                _fontStyle = value;
                _font = null;
            }
            get
            {
                return Font.Style;
            }
        }

        [XmlElement("annotationFontGraphicsUnit")]
        public GraphicsUnit FontGraphicsUnit
        {
            set
            {
                _fontUnit = value;
                _font = null;
            }
            get
            {
                return Font.Unit;
            }
        }

        [XmlElement("annotationFontGdiCharSet")]
        public byte FontGdiCharSet
        {
            set
            {
                _fontGdiCharSet = value;
                _font = null;
            }
            get
            {
                return Font.GdiCharSet;
            }
        }

        [XmlElement("annotationFontGdiVerticalFont")]
        public bool FontGdiVerticalFont
        {
            set
            {
                _fontGdiVerticalFont = value;
                _font = null;
            }
            get
            {
                return Font.GdiVerticalFont;
            }
        }

        [XmlIgnore]
        public DrawingProperties DrawingProperties
        {
            get { return _drawingProperties; }
            set { _drawingProperties = value; }
        }

        [XmlIgnore]
        public Font Font
        {
            get
            {
                if (_font != null) return _font;

                // The font is rebuilt from the six stored fields whenever a setter has cleared the
                // cache.
                _font = new Font(_fontName, _fontSize, _fontStyle, _fontUnit, _fontGdiCharSet, _fontGdiVerticalFont);
                return _font;
            }
            set
            {
                _fontName = value.Name;
                _fontSize = value.Size;
                _fontStyle = value.Style;
                _fontUnit = value.Unit;
                _fontGdiCharSet = value.GdiCharSet;
                _fontGdiVerticalFont = value.GdiVerticalFont;
                _font = null;
                OnPropertyChanged("Font");
            }
        }

        #endregion

        #region Identity

        [XmlElement("creationTime")]
        public DateTime CreationTime
        {
            get { return _creationTime; }
            set { _creationTime = value; }
        }

        [XmlElement("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [XmlElement("userName")]
        public string AnnotationUserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        /// <summary>
        /// Is this a Meltavex annotation (vs Osirix or other local IOD annotation)
        /// </summary>
        [XmlIgnore]
        public bool IsMeltavexAnnotation
        {
            get { return _isMeltavexAnnotation; }
            private set { _isMeltavexAnnotation = value; }
        }

        /// <summary>
        /// Reads the map attribute attached to the given annotation type, falling back to the None
        /// type.
        /// </summary>
        private static AnnotationMapAttribute GetTypeMap(AnnotationType type)
        {
            if (!Enum.IsDefined(typeof(AnnotationType), type))
            {
                type = AnnotationType.None;
            }
            AnnotationMapAttribute[] attributes = (AnnotationMapAttribute[])typeof(AnnotationType).GetField(type.ToString()).GetCustomAttributes(typeof(AnnotationMapAttribute), false);
            if (attributes.Length != 0) return attributes[0];

            return new AnnotationMapAttribute(typeof(AnnotationUnknown), "");
        }

        /// <summary>
        /// The type value mapped to this annotation's class; None when no value maps to it. If
        /// several values map to the same class, the first in enum order wins.
        /// </summary>
        [XmlIgnore]
        public AnnotationType AnnotationType
        {
            get
            {
                foreach (AnnotationType type in Enum.GetValues(typeof(AnnotationType)))
                {
                    if (GetTypeMap(type).Type == GetType()) return type;
                }
                return AnnotationType.None;
            }
        }

        #endregion

        #region XMLMethods

        public virtual MemoryStream Serialize()
        {
            MemoryStream ms = new MemoryStream(512);
            BinaryWriter bw = new BinaryWriter(ms);
            //we are saving this so we can lookup the right type
            bw.Write((int)AnnotationType);

            // store the position and skip the length parameter; the real length is patched in
            // once the XML size is known
            long fpos1 = ms.Position;
            bw.Write((long)0);

            // serialize the data
            XmlSerializer serializer = new XmlSerializer(GetType());
            serializer.Serialize(ms, this);

            // serialize the length of the XML body
            long fpos2 = ms.Position;
            ms.Position = fpos1;
            bw.Write((long)(fpos2 - (fpos1 + 8L)));

            //finish up
            ms.Position = fpos2;
            return ms;
        }

        /// <summary>
        /// Only call from the Annotation store, deserializes an XML annotation stream
        /// </summary>
        public static Annotation Deserialize(Stream stream, ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            Annotation annotation = null;

            //no stream, no annotation
            if (stream == null) return null;

            //work from the start please
            stream.Position = 0;
            BinaryReader br = new BinaryReader(stream);

            // Header written by Serialize: an Int32 type, then an Int64 XML length.
            AnnotationType type = (AnnotationType)br.ReadInt32();
            long annotationLength = br.ReadInt64();

            //some erroneous annotation we have to discard
            if (annotationLength <= 0) return null;

            Type t = GetTypeMap(type).Type;
            if (t == typeof(AnnotationUnknown))
            {
                //cannot handle this annotation, it is kept as its raw XML
                annotation = AnnotationUnknown.Deserialize(stream, type);
            }
            else
            {
                //this is a type we know, create this annotation
                long xmlStreamPosition = stream.Position;
                try
                {
                    XmlSerializer serializer = new XmlSerializer(t);
                    annotation = (Annotation)serializer.Deserialize(stream);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("Error deserializing annotation. Error: {0}", e.Message));
                    stream.Position = xmlStreamPosition;
                    annotation = DeserializeByXmlTypeReflection(stream);
                }
            }

            //this means no annotation
            if (annotation == null) return null;

            if (!annotation.Complete) return null; //don't want to draw incomplete annotations

            annotation._image = image;
            annotation._frameNumber = frameNumber;

            annotation.SaveAnnotation = false;  //we don't want to save these
            annotation.IsMeltavexAnnotation = true;
            return annotation;
        }

        /// <summary>
        /// Deserialize by reading the XML root name first and finding the annotation class whose
        /// XmlType carries that name.
        /// </summary>
        public static Annotation DeserializeByXmlTypeReflection(Stream stream)
        {
            Annotation annotation = null;

            long xmlStreamPosition = stream.Position;
            System.Xml.XmlReader reader = System.Xml.XmlReader.Create(stream);
            reader.MoveToContent();
            string rootName = reader.Name;
            reader.Close();
            stream.Position = xmlStreamPosition;

            XmlRootAttribute root = new XmlRootAttribute();
            root.ElementName = rootName;

            foreach (AnnotationType type in Enum.GetValues(typeof(AnnotationType)))
            {
                Type annotatedType = GetTypeMap(type).Type;
                XmlTypeAttribute[] xmlTypes = (XmlTypeAttribute[])annotatedType.GetCustomAttributes(typeof(XmlTypeAttribute), false);

                //not all types have xml type attributes
                if (xmlTypes.Length == 0) continue;

                if (xmlTypes[0].TypeName != rootName) continue;

                XmlSerializer serializer = new XmlSerializer(annotatedType, root);
                annotation = (Annotation)serializer.Deserialize(stream);
                break;
            }
            return annotation;
        }

        /// <summary>
        /// CreateClone copies what a subclass adds; the common state and the points are copied
        /// here.
        /// </summary>
        public Annotation Clone()
        {
            Annotation newAnn = CreateClone();
            newAnn.IsMeltavexAnnotation = true;

            newAnn._colorArgb = _colorArgb;
            newAnn._fontName = _fontName;
            newAnn._fontSize = _fontSize;
            newAnn._fontStyle = _fontStyle;
            newAnn._fontUnit = _fontUnit;
            newAnn._fontGdiCharSet = _fontGdiCharSet;
            newAnn._fontGdiVerticalFont = _fontGdiVerticalFont;
            newAnn._creationTime = _creationTime;
            newAnn._displayStats = _displayStats;
            newAnn._isExcluded = _isExcluded;
            newAnn._isReference = _isReference;
            newAnn._drawingProperties = _drawingProperties;
            newAnn._seriesInstanceUid = _seriesInstanceUid;
            newAnn._sopClassUid = _sopClassUid;
            newAnn._sopInstanceUids = _sopInstanceUids;

            newAnn._frameNumber = _frameNumber;
            newAnn._image = _image;
            newAnn.Name = Name;
            newAnn.AnnotationUserName = AnnotationUserName;

            // Points are copied directly, so the clone's point limit and its AddPoint logic do
            // not change them.
            foreach (PointF pt in Points)
            {
                newAnn.Points.Add(pt);
            }
            newAnn._complete = _complete;
            return newAnn;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws the annotation onto the given renderer if it meets the user/date criteria (or
        /// forceDraw is set). sourceRect is the shown part of the image in image pixels, destRect
        /// the client rectangle it is drawn into, and imageToClientMatrix maps image points to
        /// client points.
        /// </summary>
        public void Draw(IGraphicsRenderer graphics, Matrix imageToClientMatrix, Rectangle sourceRect, Rectangle destRect, ImageDicomFileDocumentViewModel image, int frameNumber, bool forceDraw = false)
        {
            if (frameNumber != _frameNumber)
            {
                _frameNumber = frameNumber;
                InvalidateRoi();
            }
            Image = image;

            // forceDraw bypasses the static user and date filters shared by all annotations.
            if (!forceDraw && !PassesFilter())
            {
                return;
            }

            DrawAnnotation(graphics, imageToClientMatrix, sourceRect, destRect);
        }

        protected virtual void DrawAnnotation(IGraphicsRenderer graphics, Matrix imageToClientMatrix, Rectangle sourceRect, Rectangle destRect)
        {
            DrawGraphic(graphics, imageToClientMatrix);
            DrawText(graphics, imageToClientMatrix);
        }

        #endregion

        #region Text Drawing

        private List<AnnotationLabel> _labels;

        [XmlIgnore]
        public bool HideText
        {
            set { _hideText = value; }
            get { return _hideText; }
        }

        /// <summary>
        /// Only complete regions of interest produce text by default: the chosen statistics.
        /// </summary>
        public virtual string GetText()
        {
            return (this is IAnnotationROI && Complete) ? ROICalculation.GetRoiString(DisplayStats) : "";
        }

        public virtual PointF GetTextAnchor()
        {
            return Points.Count > 0 ? Points[0] : PointF.Empty;
        }

        /// <summary>
        /// Most annotations draw one label: the text, after the name when there is one.
        /// </summary>
        protected virtual List<AnnotationLabel> CreateLabels()
        {
            List<AnnotationLabel> labels = new List<AnnotationLabel>();

            // A named annotation shows the name, then a newline, then the text.
            string text = string.IsNullOrEmpty(Name) ? GetText() : string.Format("{0}:\n{1}", Name, GetText());

            labels.Add(new AnnotationLabel(text, GetTextAnchor()));
            return labels;
        }

        /// <summary>
        /// The labels are built again on every call, so text and position follow the points. As
        /// long as the number of labels stays the same, the same label objects are returned
        /// (a label being dragged stays the one shown), and a label the user has moved keeps its
        /// position.
        /// </summary>
        public List<AnnotationLabel> GetLabels()
        {
            List<AnnotationLabel> labels = CreateLabels();
            if (_labels != null && _labels.Count == labels.Count)
            {
                for (int i = 0; i < labels.Count; i++)
                {
                    AnnotationLabel kept = _labels[i];
                    AnnotationLabel fresh = labels[i];
                    kept.Text = fresh.Text;
                    kept.Pad = fresh.Pad;
                    if (!kept.PositionOverride)
                    {
                        kept.Position = fresh.Position;
                        kept.TextAnchorH = fresh.TextAnchorH;
                        kept.TextAnchorV = fresh.TextAnchorV;
                    }
                }
                return _labels;
            }
            _labels = labels;
            return labels;
        }

        /// <summary>
        /// Forgets the label positions the user chose, so the labels go back to their anchors.
        /// </summary>
        protected void ResetLabels()
        {
            _labels = null;
        }

        protected virtual void DrawText(IGraphicsRenderer graphics, Matrix imageToClientMatrix)
        {
            if (HideText)
            {
                return;
            }

            foreach (AnnotationLabel label in GetLabels())
            {
                label.DrawText(graphics, imageToClientMatrix, Font, Brush);
                if (label.PositionOverride && !string.IsNullOrEmpty(label.Text))
                {
                    // A label moved away from its anchor is tied to the graphic by a line.
                    RectangleF graphicBounds = TransformRectF(GetContainingRectFImageCoords(), imageToClientMatrix);
                    RectangleF textBounds = label.GetBoundingRectF(imageToClientMatrix, Font);
                    DrawTextToGraphicLink(graphicBounds, textBounds, graphics);
                }
            }
        }

        /// <summary>
        /// Draws a line from the edge of the text box to the centre of the graphic, unless the two
        /// overlap. Both rectangles are in client coordinates.
        /// </summary>
        protected virtual void DrawTextToGraphicLink(RectangleF graphicBounds, RectangleF textBounds, IGraphicsRenderer graphics)
        {
            if (graphicBounds.IntersectsWith(textBounds))
            {
                return;
            }

            PointF graphicCenter = new PointF(graphicBounds.X + graphicBounds.Width / 2, graphicBounds.Y + graphicBounds.Height / 2);
            PointF textCenter = new PointF(textBounds.X + textBounds.Width / 2, textBounds.Y + textBounds.Height / 2);

            bool found;
            PointF pointText = GetPointOfIntersection(textCenter, graphicCenter, textBounds, out found);
            if (found)
            {
                graphics.DrawLine(Pen, new PointF[] { pointText, graphicCenter });
            }
        }

        /// <summary>
        /// The point where the segment from 'from' to 'to' leaves the rectangle 'bounds' ('from'
        /// is expected inside it). found is false when the segment does not cross its border.
        /// </summary>
        protected static PointF GetPointOfIntersection(PointF from, PointF to, RectangleF bounds, out bool found)
        {
            float dx = to.X - from.X;
            float dy = to.Y - from.Y;
            float best = float.MaxValue;

            // Parameter t along the segment (0 at 'from', 1 at 'to') where it meets each edge line.
            if (dx != 0)
            {
                foreach (float edgeX in new float[] { bounds.Left, bounds.Right })
                {
                    float t = (edgeX - from.X) / dx;
                    float y = from.Y + t * dy;
                    if (t >= 0 && t <= 1 && y >= bounds.Top && y <= bounds.Bottom && t < best) best = t;
                }
            }
            if (dy != 0)
            {
                foreach (float edgeY in new float[] { bounds.Top, bounds.Bottom })
                {
                    float t = (edgeY - from.Y) / dy;
                    float x = from.X + t * dx;
                    if (t >= 0 && t <= 1 && x >= bounds.Left && x <= bounds.Right && t < best) best = t;
                }
            }

            found = best != float.MaxValue;
            return found ? new PointF(from.X + best * dx, from.Y + best * dy) : PointF.Empty;
        }

        #endregion

        #region Regional Calibration

        private RegionalCalibration _calibration;

        /// <summary>
        /// The units of the image region the annotation starts in. Without regional calibration
        /// pixel spacing is taken as millimetres; without spacing, zero deltas and Unknown units.
        /// Null while the annotation has no image.
        /// </summary>
        protected RegionalCalibration Calibration
        {
            get
            {
                if (_calibration == null && _image != null)
                {
                    //try getting a regional calibration from the image first
                    if (_image.HasRegionalCalibration && Points.Count > 0)
                    {
                        _calibration = _image.GetRegionalCalibration(Points[0]);
                    }

                    //have to fake one if we don't have one
                    if (_calibration == null)
                    {
                        _calibration = new RegionalCalibration();
                        if (_image.HasPixelSpacing || _image.HasBeenCalibrated)
                        {
                            _calibration.UnitDeltaX = _image.PixelSpacingX;
                            _calibration.UnitDeltaY = _image.PixelSpacingY;
                            _calibration.UnitTypeX = UnitType.Millimeters;
                            _calibration.UnitTypeY = UnitType.Millimeters;
                        }
                        else
                        {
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

        private ROICalculation _roiCalculation;

        /// <summary>
        /// Drops the statistics (and whatever a subclass derives from the points), so they are
        /// computed again on the next use.
        /// </summary>
        internal virtual void InvalidateRoi()
        {
            lock (this)
            {
                _roiCalculation = null;
            }
        }

        [XmlIgnore]
        public ROICalculation ROICalculation
        {
            get
            {
                // Locks on this, shared with Dispose, so ROI computation and disposal do not
                // interleave.
                lock (this)
                {
                    if (_roiCalculation == null)
                    {
                        _roiCalculation = new ROICalculation();
                        _roiCalculation.Calculated = false;
                    }

                    if (this is IAnnotationROI && !_roiCalculation.Calculated && _image != null)
                    {
                        ROICalculation calc = GetROICalculation(_image, _frameNumber);
                        // A failed calculation is not cached; it is tried again on the next
                        // access.
                        if (calc != null && calc.Calculated)
                        {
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

        [XmlIgnore]
        public bool Disposed
        {
            get
            {
                lock (this)
                {
                    return _disposed;
                }
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                // Cleanup runs once at most.
                if (!_disposed)
                {
                    Cleanup();
                    _disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        protected virtual void Cleanup() { }

        #endregion

        #region Invalidate Rectangle

        private RectangleF GetTextContainingRectF(Matrix imageToClientMatrix)
        {
            RectangleF rect = RectangleF.Empty;
            if (HideText)
            {
                return rect;
            }
            foreach (AnnotationLabel label in GetLabels())
            {
                RectangleF newRect = label.GetBoundingRectF(imageToClientMatrix, Font);
                if (newRect.Size != SizeF.Empty)
                {
                    // Empty label rectangles are skipped so the union is not stretched toward the
                    // origin.
                    rect = rect.Size != SizeF.Empty ? RectangleF.Union(rect, newRect) : newRect;
                }
            }
            return rect;
        }

        private RectangleF GetGraphicContainingRectF(Matrix imageToClientMatrix)
        {
            return TransformRectF(GetContainingRectFImageCoords(), imageToClientMatrix);
        }

        /// <summary>
        /// The client rectangle covering the graphic and its text.
        /// </summary>
        public Rectangle GetInvalidateRect(Matrix imageToClientMatrix)
        {
            RectangleF rect = GetGraphicContainingRectF(imageToClientMatrix);
            RectangleF textRect = GetTextContainingRectF(imageToClientMatrix);
            if (textRect.Size != SizeF.Empty)
            {
                rect = rect.Size != SizeF.Empty ? RectFAdd(rect, textRect) : textRect;
            }

            if (rect.Size != SizeF.Empty)
            {
                // Expand by small amount to account for roundoff and thickness of pen.
                rect.Inflate(3, 3);
            }

            return RectFToRect(rect);
        }

        #endregion

        #region State

        /// <summary> Indicates whether annotation should be saved or not ( we save only the newly created ones - not from the Annotation Store) </summary>
        private bool _saveAnnotation = true;

        [XmlIgnore]
        public bool SaveAnnotation
        {
            get { return _saveAnnotation; }
            set { _saveAnnotation = value; }
        }

        private bool _complete;

        /// <summary>
        /// Set when drawing is finished; reads true only while the points are also valid.
        /// </summary>
        [XmlIgnore]
        public bool Complete
        {
            get
            {
                return _complete && IsValid();
            }
            set
            {
                if (_complete != value)
                {
                    _complete = value;
                    // Some shapes are drawn differently once complete (e.g. a closed polygon).
                    OnPropertyChanged("Complete");
                }
            }
        }

        /// <summary> Have they finished this annotation? Example, polyline might have to have finishing double click - others allow just pressing the Mouse1 button </summary>
        public virtual bool IsFinished() { return IsValid(); }

        public virtual bool CanUndo() { return false; }

        public virtual bool CanRedo() { return false; }

        public virtual bool Undo() { return false; }

        public virtual bool Redo() { return false; }

        /// <summary>
        /// Extra commands offered in the annotation's context menu; null when there are none.
        /// </summary>
        public virtual IEnumerable<AnnotationCommand> GetCommands()
        {
            return null;
        }

        #endregion

        #region Points Methods

        /// <summary> Point list (in image coordinates) </summary>
        private ObservableCollection<PointF> _points = CreatePointList(null);

        private static ObservableCollection<PointF> CreatePointList(IEnumerable<PointF> points)
        {
            return points == null ? new ObservableCollection<PointF>() : new ObservableCollection<PointF>(points);
        }

        /// <summary>
        /// The points in image coordinates. Any change to the list (also through an index) counts
        /// as a change of the annotation. Setting copies the given points.
        /// </summary>
        protected IList<PointF> Points
        {
            get
            {
                return _points;
            }
            set
            {
                _points.CollectionChanged -= Points_CollectionChanged;
                _points = CreatePointList(value);
                _points.CollectionChanged += Points_CollectionChanged;
                Points_CollectionChanged(_points, null);
            }
        }

        protected Annotation()
        {
            _points.CollectionChanged += Points_CollectionChanged;
        }

        private void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Points");
        }

        [XmlIgnore]
        public int NumPoints
        {
            get { return Points.Count; }
        }

        /// <summary>
        /// Adds a point as long as the maximum number of points has not been reached.
        /// </summary>
        public virtual void AddPoint(PointF newPt)
        {
            // Extra points beyond GetMaxPoints() are ignored without error.
            if (Points.Count < GetMaxPoints())
            {
                Points.Add(newPt);
            }
        }

        /// <summary>
        /// Used to move a point around. It is called before it is finally added.
        /// </summary>
        public virtual void DragPoint(PointF newPt)
        {
            if (Points.Count == 0)
            {
                Points.Add(newPt);
                return;
            }

            // Replaces the last point rather than appending, so dragging updates the point in
            // progress.
            Points[Points.Count - 1] = newPt;
        }

        public virtual void LastPoint(PointF newPt)
        {
            if (Points.Count == 0)
            {
                Points.Add(newPt);
                return;
            }

            Points[Points.Count - 1] = newPt;
        }

        /// <summary>
        /// The points as an ArrayList of PointF, for rotating and flipping. The getter returns a
        /// copy; changes take effect when it is assigned back.
        /// </summary>
        [XmlIgnore]
        public virtual ArrayList TransformablePoints
        {
            set
            {
                Points = (PointF[])value.ToArray(typeof(PointF));
                InvalidateRoi();
                InvalidateControlPoints();
            }
            get
            {
                return new ArrayList(Points.ToArray());
            }
        }

        #endregion

        #region Editing

        private List<AnnotationControlPoint> _controlPoints;

        /// <summary>
        /// The handles by which single points of a finished annotation can be moved. None by
        /// default.
        /// </summary>
        protected virtual IEnumerable<AnnotationControlPoint> CreateControlPoints()
        {
            yield break;
        }

        /// <summary>
        /// Built once and kept until InvalidateControlPoints.
        /// </summary>
        protected List<AnnotationControlPoint> GetControlPoints()
        {
            if (_controlPoints == null)
            {
                _controlPoints = CreateControlPoints().ToList();
            }
            return _controlPoints;
        }

        protected void InvalidateControlPoints()
        {
            _controlPoints = null;
        }

        /// <summary>
        /// Finds what lies under the point (x, y), in image coordinates, within radius image
        /// pixels: a handle of a finished annotation first, then a label, then the graphic.
        /// </summary>
        public virtual bool HitTest(float x, float y, float radius, Matrix imageToClientMatrix, out IDraggable annotationHit)
        {
            PointF point = new PointF(x, y);
            if (Complete)
            {
                foreach (AnnotationControlPoint controlPoint in GetControlPoints())
                {
                    if (CalculateDistancePixels(controlPoint.Point, point) <= radius)
                    {
                        annotationHit = controlPoint;
                        return true;
                    }
                }
            }

            if (!HideText)
            {
                foreach (AnnotationLabel label in GetLabels())
                {
                    if (label.HitTest(x, y, Font, imageToClientMatrix, out annotationHit))
                    {
                        return true;
                    }
                }
            }

            return HitTestGraphic(x, y, radius, out annotationHit);
        }

        protected abstract bool HitTestGraphic(float x, float y, float radius, out IDraggable annotationHit);

        /// <summary>
        /// Moves the whole annotation by (dx, dy) image pixels. The text is hidden while dragging
        /// and shown again by DragEnd.
        /// </summary>
        public virtual void DragEdit(float dx, float dy)
        {
            for (int i = 0; i < Points.Count; i++)
            {
                PointF p = Points[i];
                Points[i] = new PointF(p.X + dx, p.Y + dy);
            }
            // Labels the user has placed move along with the graphic.
            if (_labels != null)
            {
                foreach (AnnotationLabel label in _labels)
                {
                    if (label.PositionOverride)
                    {
                        label.DragEdit(dx, dy);
                    }
                }
            }
            HideText = true;
            InvalidateRoi();
        }

        public virtual void DragEnd()
        {
            InvalidateRoi();
            HideText = false;
        }

        [XmlIgnore]
        public virtual AnnotationCursor Cursor
        {
            get { return AnnotationCursor.MoveAll; }
        }

        #endregion

        #region Property changes

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region Subclass Methods

        protected abstract void DrawGraphic(IGraphicsRenderer graphics, Matrix imageToClientMatrix);

        public abstract ROICalculation GetROICalculation(ImageDicomFileDocumentViewModel image, int frameNumber);

        public abstract ROICalculation GetROICalculationForFlow(ImageDicomFileDocumentViewModel image, int frameNumber);

        public abstract RectangleF GetContainingRectFImageCoords();

        public abstract bool IsValid();

        protected abstract int GetMaxPoints();

        #endregion Subclass Methods

        #region Utility Methods

        public static Rectangle RectFToRect(RectangleF rect)
        {
            return new Rectangle((int)Math.Floor(rect.X), (int)Math.Floor(rect.Y), (int)Math.Ceiling(rect.Width), (int)Math.Ceiling(rect.Height));
        }

        public static RectangleF RectFFromPoints(PointF a, PointF b)
        {
            return new RectangleF(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
        }

        public static RectangleF RectFAdd(RectangleF a, RectangleF b)
        {
            PointF min = new PointF(Math.Min(a.Left, b.Left), Math.Min(a.Top, b.Top));
            PointF max = new PointF(Math.Max(a.Right, b.Right), Math.Max(a.Bottom, b.Bottom));
            return new RectangleF(min.X, min.Y, max.X - min.X, max.Y - min.Y);
        }

        public static RectangleF TransformRectF(RectangleF rect, Matrix imageToClientMatrix)
        {
            return RectFFromPoints(TransformPoint(rect.Location, imageToClientMatrix),
                                   TransformPoint(new PointF(rect.Right, rect.Bottom), imageToClientMatrix));
        }

        public static double CalculateDistancePixels(PointF p, PointF q)
        {
            double dx = p.X - q.X;
            double dy = p.Y - q.Y;

            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static double CalculateDistance(PointF p, PointF q, float spacingX, float spacingY)
        {
            double dx = CalculateDX(p, q, spacingX);
            double dy = CalculateDY(p, q, spacingY);

            return Math.Sqrt(dx * dx + dy * dy);
        }

        protected static double CalculateDX(PointF p, PointF q, float spacingX)
        {
            return (p.X - q.X) * spacingX;
        }

        protected static double CalculateDY(PointF p, PointF q, float spacingY)
        {
            return (p.Y - q.Y) * spacingY;
        }

        /// <summary>
        /// The matrix that maps destRect (the client rectangle an image is shown in) back onto
        /// sourceRect (the shown part of the image in image pixels), for an image shown mirrored
        /// left to right when flip is set and then turned clockwise by rotationDegrees (0, 90, 180
        /// or 270).
        /// </summary>
        public static Matrix ConvertCoordinates(Rectangle sourceRect, Rectangle destRect, bool flip, int rotationDegrees)
        {
            // The corners of destRect that the top-left, top-right and bottom-left corners of the
            // shown image land on.
            PointF topLeft = new PointF(destRect.Left, destRect.Top);
            PointF topRight = new PointF(destRect.Right, destRect.Top);
            PointF bottomLeft = new PointF(destRect.Left, destRect.Bottom);
            PointF bottomRight = new PointF(destRect.Right, destRect.Bottom);

            PointF[] corners;
            switch (((rotationDegrees % 360) + 360) % 360)
            {
                case 90:
                    corners = new PointF[] { topRight, bottomRight, topLeft, bottomLeft };
                    break;
                case 180:
                    corners = new PointF[] { bottomRight, bottomLeft, topRight, topLeft };
                    break;
                case 270:
                    corners = new PointF[] { bottomLeft, topLeft, bottomRight, topRight };
                    break;
                default:
                    corners = new PointF[] { topLeft, topRight, bottomLeft, bottomRight };
                    break;
            }
            // corners holds where the image's top-left, top-right, bottom-left and bottom-right
            // go; a mirror swaps left and right.
            if (flip)
            {
                corners = new PointF[] { corners[1], corners[0], corners[3], corners[2] };
            }
            // Built from image to client, then inverted to map client points into the image.
            Matrix matrix = new Matrix(sourceRect, new PointF[] { corners[0], corners[1], corners[2] });
            matrix.Invert();
            return matrix;
        }

        public static PointF TransformPoint(PointF clientPt, Matrix transformationMatrix)
        {
            PointF[] ptArray = new PointF[] { clientPt };
            transformationMatrix.TransformPoints(ptArray);
            return ptArray[0];
        }

        public static PointF Midpoint(PointF start, PointF end, float fraction)
        {
            return new PointF(start.X * (1 - fraction) + end.X * fraction, start.Y * (1 - fraction) + end.Y * fraction);
        }

        public static PointF Midpoint(PointF start, PointF end)
        {
            return Midpoint(start, end, 0.5f);
        }

        // Vector math.
        public static PointF PAdd(PointF a, PointF b)
        {
            return new PointF(a.X + b.X, a.Y + b.Y);
        }

        public static PointF PSub(PointF a, PointF b)
        {
            return new PointF(a.X - b.X, a.Y - b.Y);
        }

        public static PointF PMul(PointF p, float f)
        {
            return new PointF(f * p.X, f * p.Y);
        }

        public static float PLen(PointF p)
        {
            return (float)Math.Sqrt(p.X * p.X + p.Y * p.Y);
        }

        public static float PLen2(PointF p)
        {
            return p.X * p.X + p.Y * p.Y;
        }

        public static float PDist(PointF a, PointF b)
        {
            return PLen(PSub(a, b));
        }

        public static float PDist2(PointF a, PointF b)
        {
            return PLen2(PSub(a, b));
        }

        public static PointF PNorm(PointF a)
        {
            // A zero-length vector gives NaN coordinates.
            return PMul(a, 1.0f / PLen(a));
        }

        public static PointF GetCrossing(PointF a, PointF b, PointF c, PointF d)
        {
            float m1 = GetSlope(a, b);
            float m2 = GetSlope(c, d);
            float div = m1 - m2;
            // Near-parallel lines use a tiny divisor instead of zero, which gives a very distant
            // point rather than an exception.
            if (Math.Abs(m1 - m2) < 0.0001f) { div = 0.0001f; }
            float x = (c.Y - (m2 * c.X) - a.Y + (m1 * a.X)) / div;
            float y = m1 * x + a.Y - m1 * a.X;

            return new PointF(x, y);
        }

        public static float GetSlope(PointF a, PointF b)
        {
            // Vertical segments are given slope 10000, a very steep line.
            if (b.X == a.X) { return 10000; }
            return (b.Y - a.Y) / (b.X - a.X);
        }

        public static float ToDegrees(double radians)
        {
            return (float)(radians * 180 / Math.PI);
        }

        public static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }

        /// <summary>
        /// The angle of the vector a to b, in radians from -π to π. With an image, pixel spacing
        /// is applied first, so the angle is physical on images with non-square pixels.
        /// </summary>
        public double GetAnglePiMax(PointF a, PointF b, ImageDicomFileDocumentViewModel image)
        {
            float spacingX = 1;
            float spacingY = 1;

            if (image != null)
            {
                if (image.HasPixelSpacing || image.HasBeenCalibrated)
                {
                    spacingX = image.PixelSpacingX;
                    spacingY = image.PixelSpacingY;
                }
            }
            return Math.Atan2((b.Y - a.Y) * spacingY, (b.X - a.X) * spacingX);
        }

        #endregion Utility Methods

        #region IFinding Interface

        string IFinding.Name
        {
            get { return Name; }
        }

        string IFinding.Type
        {
            get { return null; }
        }

        FindingMeasurement[] IFinding.Measurements
        {
            get { return GetMeasurements(); }
        }

        protected virtual FindingMeasurement[] GetMeasurements()
        {
            return new FindingMeasurement[0];
        }

        #endregion
    }
}
