/*
 * Keeps annotation references grouped by annotation type. Lookups, AddOrUpdateReferences and the
 * removal methods that take references lock on the instance. A reference is identified by its
 * annotation and image view together: adding one replaces any entry with the same pair, and
 * removals match on that pair. Readers get newly built lists, so changing a returned list leaves
 * the stored ones untouched.
 */
using System.Collections.Generic;

namespace Meltavex.Libraries.Dicom {
    public class AnnotationReferencesProvider: IAnnotationReferencesProvider {
        /// <summary>
        /// Maps each type to its references. After removals, a type's list may be left empty rather
        /// than dropped from the map.
        /// </summary>
        private Dictionary<AnnotationType, List<AnnotationReference>> _annotationReferences;

        public AnnotationReferencesProvider() {
            _annotationReferences = new Dictionary<AnnotationType, List<AnnotationReference>>();
        }

        #region IAnnotationReferencesProvider Members
        /// <summary>
        /// Returns a new list holding the type's references, or an empty list when the type has
        /// none.
        /// </summary>
        public List<AnnotationReference> GetAnnotationReferencesByType(AnnotationType type) {
            lock(this) {
                var references = new List<AnnotationReference>();
                var returnReferences = new List<AnnotationReference>();
                if (_annotationReferences.TryGetValue(type, out references)) {
                    returnReferences.AddRange(references);
                }
                return returnReferences;
            }
        }

        public List<AnnotationReference> GetAllAnnotationReferences() {
            var allAnnotations = new List<AnnotationReference>();
            lock(this) {
                foreach (var annotationReferenceList in _annotationReferences) {
                    allAnnotations.AddRange(annotationReferenceList.Value);
                }
            }
            return allAnnotations;
        }

        /// <summary>
        /// For each reference, the type's list is taken out of the map, cleared of entries with the
        /// same annotation and image view, given the new reference and put back. A type seen for
        /// the first time gets a new list. When the input holds the same pair twice, only the last
        /// one is kept.
        /// </summary>
        public void AddOrUpdateReferences(List<AnnotationReference> references) {
            lock(this) {
                foreach (var reference in references) {
                    List<AnnotationReference> existingReferences;
                    if (_annotationReferences.TryGetValue(reference.Annotation.AnnotationType, out existingReferences)) {
                        _annotationReferences.Remove(reference.Annotation.AnnotationType);
                        existingReferences.RemoveAll(delegate(AnnotationReference s) {
                            return (s.Annotation == reference.Annotation && s.ImageView == reference.ImageView);
                        });
                    } else {
                        existingReferences = new List<AnnotationReference>();
                    }
                    existingReferences.Add(reference);
                    _annotationReferences.Add(reference.Annotation.AnnotationType, existingReferences);
                }
            }
        }

        /// <summary>
        /// Types missing from the map are skipped, and a list emptied by the removal stays in the
        /// map.
        /// </summary>
        public void RemoveReferences(List<AnnotationReference> references) {
            lock(this) {
                foreach (var reference in references) {
                    List<AnnotationReference> existingReferences;
                    if (_annotationReferences.TryGetValue(reference.Annotation.AnnotationType, out existingReferences)) {
                        _annotationReferences.Remove(reference.Annotation.AnnotationType);
                        existingReferences.RemoveAll(delegate(AnnotationReference s) {
                            return (s.Annotation == reference.Annotation && s.ImageView == reference.ImageView);
                        });
                        _annotationReferences.Add(reference.Annotation.AnnotationType, existingReferences);
                    }
                }
            }
        }

        /// <summary>
        /// A null Annotation or ImageView in the pattern acts as a wildcard; for example, a pattern
        /// with only ImageView set removes that view's references of every type. Matches are
        /// collected first because a dictionary cannot be changed while it is being enumerated.
        /// </summary>
        public void RemoveReferencesMatching(AnnotationReference matchingReference) {
            lock(this) {
                var deletionReferences = new List<AnnotationReference>();
                foreach (var annotationReferenceList in _annotationReferences) {
                    deletionReferences.AddRange(annotationReferenceList.Value.FindAll(delegate(AnnotationReference s) {
                        return ((matchingReference.Annotation == null || s.Annotation == matchingReference.Annotation) &&
                            (matchingReference.ImageView == null || s.ImageView == matchingReference.ImageView));
                    }));
                }
                foreach (var deletionReference in deletionReferences) {
                    List<AnnotationReference> existingReferences;
                    if (_annotationReferences.TryGetValue(deletionReference.Annotation.AnnotationType, out existingReferences)) {
                        _annotationReferences.Remove(deletionReference.Annotation.AnnotationType);
                        existingReferences.RemoveAll(delegate(AnnotationReference s) {
                            return (s.Annotation == deletionReference.Annotation && s.ImageView == deletionReference.ImageView);
                        });
                        _annotationReferences.Add(deletionReference.Annotation.AnnotationType, existingReferences);
                    }
                }
            }
        }

        public void RemoveAll() {
            _annotationReferences.Clear();
        }
        #endregion
    }
}
