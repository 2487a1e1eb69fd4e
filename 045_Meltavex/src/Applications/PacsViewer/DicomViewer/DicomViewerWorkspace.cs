/*
 * Declares workspace types: a callback that supplies a context menu, the three hanging protocol
 * editor modes, and the set of radiologist tools.
 */
namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Returns the menu to show; the delegate has no parameters, so any state it needs must come
    /// from its target.
    /// </summary>
    public delegate System.Windows.Forms.ContextMenuStrip GetWorkspaceMenuCallback();

    public enum HangingProtocolEditorMode
    {
        None,
        Simple,
        Edit
    }

    /// <summary>
    /// None is the first member, so it is the zero value an unassigned RadiologistTool field holds.
    /// </summary>
    public enum RadiologistTool
    {
        None,
        AnnotateArrow,
        AnnotateCircle,
        AnnotateCoordinates,
        AnnotateEllipse,
        AnnotateMeasure,
        AnnotateMeasureAngle,
        AnnotatePen,
        AnnotatePoint,
        AnnotatePolygon,
        AnnotateRectangle,
        AnnotateROICircle,
        AnnotateROIEllipse,
        AnnotateROIPoint,
        AnnotateROIPolygon,
        AnnotateROIRectangle,
        AnnotateText,
        AnnotateVoice,
        MoveImages,
        ReverseCrossLocalize,
        SpineLabeling,
        CalciumScoring,
        AnnotateCobbAngle,
        AnnotateEjectionFraction,
        AnnotateMeasurePath,
        AnnotateMeasureArea,
        AnnotateMeasureGraph,
        AnnotateMeasurePoint,
        AnnotateMeasureVolume
    }
}
