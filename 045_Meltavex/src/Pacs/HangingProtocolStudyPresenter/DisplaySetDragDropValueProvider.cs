/*
 * Carries a display-set view model and its patient through drag and drop. Nulls are rejected up
 * front, ValueHint yields the patient, and GetValue and IsValueOfType act on the view model.
 */
using System;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Pacs.HangingProtocolStudyPresenter
{
    internal sealed class DisplaySetDragDropValueProvider : IDragDropValueProvider
    {
        private DisplaySetDocumentViewModel _value;
        private Patient _valueHint;

        public DisplaySetDragDropValueProvider(DisplaySetDocumentViewModel value, Patient valueHint)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            _value = value;

            if (valueHint == null)
            {
                throw new ArgumentNullException("valueHint");
            }
            _valueHint = valueHint;
        }

        public object ValueHint
        {
            get { return _valueHint; }
        }

        public T GetValue<T>()
        {
            // Casting through object throws InvalidCastException when T does not fit the view
            // model.
            return (T)(object)_value;
        }

        public bool IsValueOfType(Type t)
        {
            // Exact type match only, so base types and interfaces give false.
            return _value.GetType() == t;
        }
    }
}
