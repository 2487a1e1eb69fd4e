/*
 * Declares the annotation kinds as numbered enum members. An AnnotationMap attribute on each
 * member ties it to an implementing class and a display label. A separate enum lists the
 * annotation cursor values.
 */
namespace Meltavex.Pacs.ViewerDicomImaging {
    /// <summary>
    /// Each member has an explicit value, from 0 to 31 with no gaps, so adding or reordering
    /// members leaves existing numbers unchanged.
    /// </summary>
    public enum AnnotationType {
        /// <summary>
        /// None is the zero default and maps to AnnotationUnknown with the label "Unrecognized", so
        /// an unset value resolves to that class.
        /// </summary>
        [AnnotationMap(typeof(AnnotationUnknown), "Unrecognized")] None = 0,
        [AnnotationMap(typeof(AnnotationPoint), "Point")] Point = 1,
        [AnnotationMap(typeof(AnnotationCircle), "Circle")] Circle = 2,
        [AnnotationMap(typeof(AnnotationEllipse), "Ellipse")] Ellipse = 3,
        [AnnotationMap(typeof(AnnotationRect), "Rectangle")] Rectangle = 4,
        [AnnotationMap(typeof(AnnotationPen), "Freehand Drawing")] Pen = 5,
        [AnnotationMap(typeof(AnnotationArrow), "Arrow")] Arrow = 6,
        [AnnotationMap(typeof(AnnotationMeasureAngle), "Angle Measurement")] MeasureAngle = 7,
        [AnnotationMap(typeof(AnnotationMeasureLength), "Length Measurement")] MeasureLength = 8,
        [AnnotationMap(typeof(AnnotationText), "Text")] Text = 9,
        [AnnotationMap(typeof(AnnotationVoice), "Dictation")] Voice = 10,
        [AnnotationMap(typeof(AnnotationROI), "Polygonal Region of Interest")] ROIPolygon = 11,
        [AnnotationMap(typeof(AnnotationROIRect), "Rectangular Region of Interest")] ROIRectangle = 12,
        [AnnotationMap(typeof(AnnotationROICircle), "Circular Region of Interest")] ROICircle = 13,
        [AnnotationMap(typeof(AnnotationROIEllipse), "Elliptical Region of Interest")] ROIEllipse = 14,
        [AnnotationMap(typeof(AnnotationROIPoint), "Point Density")] ROIPoint = 15,
        [AnnotationMap(typeof(AnnotationPolygon), "Polygon")] Polygon = 16,
        [AnnotationMap(typeof(AnnotationCoordinates), "Coordinates")] Coordinates = 17,
        /// <summary>
        /// Labels repeat. GeneralEllipse shares "Ellipse" with Ellipse, ROIGeneralEllipse shares
        /// its label with ROIEllipse, and GeneralAngle shares "Angle Measurement" with
        /// MeasureAngle. A label alone therefore does not identify one member.
        /// </summary>
        [AnnotationMap(typeof(AnnotationGeneralEllipse), "Ellipse")] GeneralEllipse = 18,
        [AnnotationMap(typeof(AnnotationROIGeneralEllipse), "Elliptical Region of Interest")] ROIGeneralEllipse = 19,
        [AnnotationMap(typeof(AnnotationCalciumScore), "Circular Calcium Score")] CalciumScore = 20,
        [AnnotationMap(typeof(AnnotationCobbAngle), "Cobb Angle")] CobbAngle = 21,
        [AnnotationMap(typeof(AnnotationGeneralAngle), "Angle Measurement")] GeneralAngle = 22,
        [AnnotationMap(typeof(AnnotationSpineLabel), "Spine Label")] SpineLabeling = 23,
        [AnnotationMap(typeof(AnnotationMeasurePath), "Path Measurement")] MeasurePath = 24,
        [AnnotationMap(typeof(AnnotationMeasureGraph), "Graph Measurement")] MeasureGraph = 25,
        [AnnotationMap(typeof(AnnotationMeasureArea), "Area Measurement")] MeasureArea = 26,
        [AnnotationMap(typeof(AnnotationMeasurePoint), "Point Measurement")] MeasurePoint = 27,
        [AnnotationMap(typeof(AnnotationMeasureVolume), "Volume Measurement")] MeasureVolume = 28,
        [AnnotationMap(typeof(ScaleOverlay), "Scale Overlay")] ScaleOverlay = 29,
        [AnnotationMap(typeof(AnnotationEjectionFraction), "Ejection Fraction")] EjectionFraction = 30,
        [AnnotationMap(typeof(ThreeDAnnotations), "3D Annotations")] ThreeDAnnotation = 31
    }

    /// <summary>
    /// No explicit values are set, so the members are 0 to 3 in declaration order, and reordering
    /// them changes their numbers.
    /// </summary>
    public enum AnnotationCursor {
        MoveAll,
        MoveText,
        MovePoint,
        MoveRestricted
    }
}
