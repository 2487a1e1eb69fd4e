/*
 * Defines storage for annotations keyed by an instance Uid and a frame number. It covers listing,
 * adding and removing them, tracking one active annotation, undo and redo, discarding unsaved work
 * and saving. Callers hear about edits and saves through two events.
 */
using System.Collections.Generic;

namespace Meltavex.Libraries.Dicom
{
    using System;
    using Meltavex.Common.DicomData;

    #region Annotation Manager

    public interface IAnnotationManager
    {
        Annotation GetActiveAnnotation(Uid instanceUid, int frame);

        void SetActiveAnnotation(Uid instanceUid, int frame, Annotation annotation);

        bool UndoAnnotation(Uid instanceUid, int frame, Annotation annotation);

        /// <summary>
        /// Unlike UndoAnnotation, this takes the class syntax and multi-frame flag, the same extra
        /// arguments as AddAnnotation.
        /// </summary>
        bool RedoAnnotation(Annotation annotation, Uid instanceUid, AbstractSyntax classUid, int frame, bool multiFrame);

        IEnumerable<Annotation> GetUndoneAnntations(Uid instanceUid, int frame);

        void EraseUnsavedAnnotations(Uid instanceUid, int frame);

        IEnumerable<Annotation> GetAnnotations(Uid uid, int frameNumber);

        void AddAnnotation(Annotation annotation, Uid instanceUid, AbstractSyntax classUid, int frameNumber, bool multiFrame);

        void AddAnnotations(IEnumerable<Annotation> annotations, Uid instanceUid, AbstractSyntax classUid, int frameNumber, bool multiFrame);

        void RemoveAnnotation(Uid instanceUid, int frameNumber, Annotation annotation);

        void Save();

        event EventHandler AnnotationsSaved;

        event EventHandler AnnotationsChanged;
    }

    #endregion
}
