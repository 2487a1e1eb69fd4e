/*
 * Bundles an opened study view model with its display-set documents, and gives a cancellable
 * event-args type that also carries a target object. The study is required, but the documents list
 * is stored as given, so null is accepted and the caller's list is shared by reference.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;



namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    public class OpenStudyInfo
    {
        private StudyDocumentViewModel _study;
        private List<DisplaySetDocumentViewModel> _documents;

        public OpenStudyInfo(StudyDocumentViewModel study, List<DisplaySetDocumentViewModel> documents)
        {

            // A null study throws at construction, so Study is never null on a built instance; the
            // exception text comes from a resource string.
            if (study == null)
            {
                throw new ArgumentNullException(Strings.R_TypeDefs0001);
            }

            _study = study;
            _documents = documents;
        }

        public StudyDocumentViewModel Study
        {
            get
            {
                return _study;
            }
        }

        public List<DisplaySetDocumentViewModel> Documents
        {
            get
            {
                return _documents;
            }
        }

    }

    /// <summary>
    /// This class is used to make events cancellable while also returning data
    /// since normal c# events do not allow both
    /// </summary>
    public class CancelEventArgs<T> : System.ComponentModel.CancelEventArgs
    {

        private T _targetObject;

        #region Constructor

        /// <summary>
        /// Cancel starts false through the base CancelEventArgs, so a handler sets it to veto while
        /// the raiser reads TargetObject.
        /// </summary>
        public CancelEventArgs(T targetObject)
        {
            _targetObject = targetObject;
        }

        #endregion

        #region Accessors

        public T TargetObject
        {
            get 
            {
                return _targetObject; 
            }
        }

        #endregion
    }
}
