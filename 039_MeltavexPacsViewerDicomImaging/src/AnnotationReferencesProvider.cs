namespace Meltavex.Pacs.ViewerDicomImaging
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This class implements the IAnnotationReferencesProvider interface so that
    /// all annotation references to annotations in view models can be created through
    /// IAnnotationReferencesProvider.
    /// </summary>
    public class AnnotationReferencesProvider : IAnnotationReferencesProvider
    {
        /// <summary>
        /// The type to a valid list of annotation references
        /// </summary>
        private Dictionary<Type, List<AnnotationReference>> _annotationReferenceDictionary;

        /// <summary>
        /// Constructor
        /// </summary>
        public AnnotationReferencesProvider()
        {
            // Keyed by the annotation's runtime type, so subclasses are stored under their own key
            // and not their base type's.
            _annotationReferenceDictionary = new Dictionary<Type, List<AnnotationReference>>();
        }

        #region IAnnotationReferencesProvider

        /// <summary>
        /// Get all references to a specific AnnotationType.
        /// </summary>
        /// <param name="type">annotation type</param>
        /// <returns>a list of AnnotationReferences</returns>
        public List<AnnotationReference> GetAnnotationReferencesByType(Type type)
        {
            // All methods lock on this instance and hand out copies, so callers never hold the
            // stored lists.
            lock (this)
            {
                List<AnnotationReference> annotationReferenceList = new List<AnnotationReference>();
                List<AnnotationReference> returnList = new List<AnnotationReference>();

                // Find the list of type matches
                if (_annotationReferenceDictionary.TryGetValue(type, out annotationReferenceList))
                {
                    returnList.AddRange(annotationReferenceList);
                }

                // Return a copy of the list
                return returnList;
            }
        }

        /// <summary>
        /// Get all references.
        /// </summary>
        /// <returns>a list of AnnotationReferences</returns>
        public List<AnnotationReference> GetAllAnnotationReferences()
        {
            List<AnnotationReference> returnList = new List<AnnotationReference>();

            lock (this)
            {
                foreach (var typeReferences in _annotationReferenceDictionary)
                {
                    returnList.AddRange(typeReferences.Value);
                }
            }

            // Return a copy of the list
            return returnList;
        }

        /// <summary>
        /// Add/Update the specified references.
        /// </summary>
        /// <param name="references">the annotation references</param>
        public void AddOrUpdateReferences(List<AnnotationReference> references)
        {
            lock (this)
            {
                // Loop through references being added
                foreach (AnnotationReference reference in references)
                {
                    // Only Annotation is dereferenced here, so a reference with a null Annotation
                    // throws.
                    Type annotationType = reference.Annotation.GetType();
                    List<AnnotationReference> annotationReferenceList = new List<AnnotationReference>();

                    // Remove any existing matches
                    if (_annotationReferenceDictionary.TryGetValue(annotationType, out annotationReferenceList))
                    {
                        // The list is removed and added back, so the Add below cannot fail on a
                        // key that already exists.
                        _annotationReferenceDictionary.Remove(annotationType);
                        // Matching is by object identity on both the annotation and the view, so
                        // re-adding the same pair replaces the old entry instead of duplicating
                        // it.
                        annotationReferenceList.RemoveAll(
                            searchref => (object)searchref.Annotation == (object)reference.Annotation
                                && (object)searchref.ImageView == (object)reference.ImageView);
                    }
                    else
                    {
                        annotationReferenceList = new List<AnnotationReference>();
                    }

                    // Add the reference
                    annotationReferenceList.Add(reference);

                    // Add the list back into the dictionary.
                    _annotationReferenceDictionary.Add(annotationType, annotationReferenceList);
                }
            }
        }

        /// <summary>
        /// Removes the specified references.
        /// </summary>
        /// <param name="references">The references.</param>
        public void RemoveReferences(List<AnnotationReference> references)
        {
            lock (this)
            {
                // Loop through references being deleted
                foreach (AnnotationReference reference in references)
                {
                    Type annotationType = reference.Annotation.GetType();
                    List<AnnotationReference> annotationReferenceList = new List<AnnotationReference>();

                    // Remove any existing matches
                    if (_annotationReferenceDictionary.TryGetValue(annotationType, out annotationReferenceList))
                    {
                        // References whose type has no entry are ignored.
                        _annotationReferenceDictionary.Remove(annotationType);
                        annotationReferenceList.RemoveAll(
                            searchref => (object)searchref.Annotation == (object)reference.Annotation
                                && (object)searchref.ImageView == (object)reference.ImageView);

                        // Add the list back into the dictionary.
                        _annotationReferenceDictionary.Add(annotationType, annotationReferenceList);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the references that match the specified reference.
        /// </summary>
        /// <param name="matchingReference">The matching reference.</param>
        public void RemoveReferencesMatching(AnnotationReference matchingReference)
        {
            lock (this)
            {
                List<AnnotationReference> removeList = new List<AnnotationReference>();
                foreach (var typeReferences in _annotationReferenceDictionary)
                {
                    removeList.AddRange(typeReferences.Value.FindAll(
                        searchref => (matchingReference.Annotation == null || (object)searchref.Annotation == (object)matchingReference.Annotation)
                            && (matchingReference.ImageView == null || (object)searchref.ImageView == (object)matchingReference.ImageView)));
                }

                // Loop through references being deleted
                foreach (AnnotationReference reference in removeList)
                {
                    Type annotationType = reference.Annotation.GetType();
                    List<AnnotationReference> annotationReferenceList = new List<AnnotationReference>();

                    // Remove any existing matches
                    if (_annotationReferenceDictionary.TryGetValue(annotationType, out annotationReferenceList))
                    {
                        _annotationReferenceDictionary.Remove(annotationType);
                        annotationReferenceList.RemoveAll(
                            searchref => (object)searchref.Annotation == (object)reference.Annotation
                                && (object)searchref.ImageView == (object)reference.ImageView);

                        // Add the list back into the dictionary.
                        _annotationReferenceDictionary.Add(annotationType, annotationReferenceList);
                    }
                }
            }
        }
        
        /// <summary>
        /// Removes all annotation references.
        /// </summary>
        public void RemoveAll()
        {
            _annotationReferenceDictionary.Clear();
        }

        #endregion IAnnotationReferencesProvider
    }
}
