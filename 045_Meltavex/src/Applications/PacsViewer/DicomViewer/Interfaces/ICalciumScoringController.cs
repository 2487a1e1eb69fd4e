/*
 * Contract for a calcium scoring session: annotations, an active artery, deletion per artery,
 * undo, and a report built from artery scores.
 */
using System;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Interfaces
{
    public interface ICalciumScoringController
    {
        string ScoringSessionName { get; }
        /// <summary>
        /// Raised when scores change, so listeners know to read the annotations again.
        /// </summary>
        event EventHandler ScoresChanged;
        AnnotationCalciumScore[] CalciumScoringAnnotations { get;}
        void DeleteAnnotations( CoronaryArtery artery );
        void UndoAnnotation();
        CoronaryArtery ActiveScoringArtery { get; set; }
        void GenerateReport(ArteryCalciumScore[] scores);
    }
}
