/*
 * Holds a collection of annotation references: read all or by type, add or update in bulk, remove
 * a given list, remove those matching one reference, or clear everything.
 */
using System.Collections.Generic;
using System;

namespace Meltavex.Pacs.ViewerDicomImaging {
    public interface IAnnotationReferencesProvider {
		List<AnnotationReference> GetAnnotationReferencesByType(Type type);
		List<AnnotationReference> GetAllAnnotationReferences();
		void AddOrUpdateReferences(List<AnnotationReference> references);
		void RemoveReferences(List< AnnotationReference> references);
		void RemoveReferencesMatching(AnnotationReference reference);
		void RemoveAll();
    }
}
