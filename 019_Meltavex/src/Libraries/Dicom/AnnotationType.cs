using System.Drawing;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// The annotation type, describes the underlying type of an annotation
    /// </summary>
    public enum AnnotationType
    {
        /// <summary>
        /// Unrecognized
        /// </summary>
        [TypeDescription(typeof(AnnotationUnknown), "Unrecognized")]
        None,
        /// <summary>
        /// Point annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationPoint), "Point")]
        Point,
        /// <summary>
        /// Circle/arc annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationCircle), "Circle")]
        Circle,
        /// <summary>
        /// Elliptical annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationEllipse), "Ellipse")]
        Ellipse,
        /// <summary>
        /// Rectangular annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationRect), "Rectangle")]
        Rectangle,
        /// <summary>
        /// Freehand line annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationPen), "Freehand Drawing")]
        Pen,
        /// <summary>
        /// Arrow annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationArrow), "Arrow")]
        Arrow,
        /// <summary>
        /// Angle measurement annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationMeasureAngle), "Angle Measurement")]
        MeasureAngle,
        /// <summary>
        /// Length measurement annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationMeasureLength), "Length Measurement")]
        MeasureLength,
        /// <summary>
        /// Text annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationText), "Text")]
        Text,
        /// <summary>
        /// Voice annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationVoice), "Dictation")]
        Voice,
        /// <summary>
        /// Polygonal region of interest annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationROI), "Polygonal Region of Interest")]
        ROIPolygon,
        /// <summary>
        /// Rectangular region of interest annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationROIRect), "Rectangular Region of Interest")]
        ROIRectangle,
        /// <summary>
        /// Circlular region of interest annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationROICircle), "Circular Region of Interest")]
        ROICircle,
        /// <summary>
        /// Elliptical region of interest annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationROIEllipse), "Elliptical Region of Interest")]
        ROIEllipse,
        /// <summary>
        /// Point region of interest annotation
        /// </summary>
        [TypeDescription(typeof (AnnotationROIPoint), "Point Density")]
        ROIPoint,
        /// <summary>
        /// Polygon annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationPolygon), "Polygon")]
        Polygon,
        /// <summary>
        /// Coordinate annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationCoordinates), "Coordinates")]
        Coordinates,
        /// <summary>
        /// General elliptical annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationGeneralEllipse), "Ellipse")]
        GeneralEllipse,
        /// <summary>
        /// General elliptical region of interest
        /// </summary>
        [TypeDescription(typeof(AnnotationROIGeneralEllipse), "Elliptical Region of Interest")]
        ROIGeneralEllipse,
        /// <summary>
        /// Circular region of interest for Calcium Score Findings
        /// </summary>
        [TypeDescription(typeof(AnnotationCalciumScore), "Circular Calcium Score")]
        CalciumScore,
        /// <summary>
        /// Cobb Angle (5-point) Annotation
        /// </summary>
        [TypeDescription(typeof (AnnotationCobbAngle), "Cobb Angle")]
        CobbAngle,
        /// <summary>
        /// General Angle (variable point) Annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationGeneralAngle), "Angle Measurement")]
        GeneralAngle,
        /// <summary>
        /// Spine Label Annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationSpineLabel), "Spine Label")] 
        SpineLabeling,
        /// <summary>
        /// Path measurement annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationMeasurePath), "Path Measurement")]
        MeasurePath,
        /// <summary>
        /// Graph measurement annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationMeasureGraph), "Graph Measurement")]
        MeasureGraph,
        /// <summary>
        /// Area measurement annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationMeasureArea), "Area Measurement")]
        MeasureArea,
        /// <summary>
        /// Point measurement annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationMeasurePoint), "Point Measurement")]
        MeasurePoint,
        /// <summary>
        /// Volume measurement annotation
        /// </summary>
        [TypeDescription(typeof(AnnotationMeasureVolume), "Volume Measurement")]
        MeasureVolume,
        /// <summary>
        /// Scale overlay annotation
        /// </summary>
        [TypeDescription(typeof(ScaleOverlay), "Scale Overlay")]
        ScaleOverlay
    }
}
