/*
 * Stores AnnotationReference entries that can be listed by AnnotationType or all at once, added or
 * updated in batches, and removed by list, by match or entirely.
 */
using System.Collections.Generic;

namespace Meltavex.Libraries.Dicom
{
    public interface IAnnotationReferencesProvider
    {
        List<AnnotationReference> GetAnnotationReferencesByType(AnnotationType type);

        List<AnnotationReference> GetAllAnnotationReferences();

        void AddOrUpdateReferences(List<AnnotationReference> references);

        void RemoveReferences(List<AnnotationReference> references);

        void RemoveReferencesMatching(AnnotationReference reference);

        void RemoveAll();
    }
}
