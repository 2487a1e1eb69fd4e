/*
 * Keeps annotations per SOP instance UID and frame. It holds an active annotation, undo and redo
 * history and saved state. Annotations are placed either on one instance and frame or across a set
 * of instances with no frame. Save persists them, and AnnotationsChanged signals changes.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.ViewerDicomImaging {
    public interface IAnnotationManager {
        bool AnnotationsModified { get; set; }
        bool HasActiveAnnotations { get; }

        Annotation GetActiveAnnotation(Uid instanceUid, int frame);
        void SetActiveAnnotation(Uid instanceUid, int frame, Annotation annotation);
        bool UndoAnnotation(Uid instanceUid, int frame, Annotation annotation);
        bool CanUndo(Uid instanceUid, int frame);
        bool IsAnnotationSaved(Annotation annotation);
        /// <summary>
        /// Takes the same class UID, frame and multiFrame arguments as AddAnnotation, with the
        /// annotation first, while UndoAnnotation takes it last.
        /// </summary>
        bool RedoAnnotation(Annotation annotation, Uid instanceUid, AbstractSyntax classUid, int frame, bool multiFrame);
        IEnumerable<Annotation> GetUndoneAnntations(Uid instanceUid, int frame);
        void EraseUnsavedAnnotations(Uid instanceUid, int frame);

        IEnumerable<Annotation> GetAnnotations(ImageDicomFileDocumentViewModel image, int frameNumber);
        IEnumerable<Annotation> Get3DAnnotations(Uid seriesInstanceUID, IEnumerable<Uid> sopInstanceUids);

        void AddAnnotation(Annotation annotation, Uid instanceUid, AbstractSyntax classUid, int frameNumber, bool multiFrame);
        void AddAnnotations(IEnumerable<Annotation> annotations, Uid instanceUid, AbstractSyntax classUid, int frameNumber,
            bool multiFrame);
        void RemoveAnnotation(Uid instanceUid, int frameNumber, Annotation annotation);
        /// <summary>
        /// These two overloads address a list of instance UIDs instead of a single frame, matching
        /// the inputs of Get3DAnnotations.
        /// </summary>
        void AddAnnotation(Annotation annotation, AbstractSyntax sopClassUid, IEnumerable<Uid> sopInstanceUids);
        void RemoveAnnotation(Annotation annotation, IEnumerable<Uid> sopInstanceUids);

        void Save();

        event EventHandler AnnotationsChanged;
    }
}
