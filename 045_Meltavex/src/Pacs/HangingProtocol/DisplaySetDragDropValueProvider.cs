/*
 * Wraps a display set document view model and its patient as drag-and-drop data; both are
 * required. The patient is exposed as the hint, and the document is returned through a generic
 * cast.
 */
using System;
using Meltavex.Common;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.Documents.Models;
namespace Meltavex.Pacs.HangingProtocol
{
    internal sealed class DisplaySetDragDropValueProvider : IDragDropValueProvider
    {
        public DisplaySetDragDropValueProvider(Meltavex.Applications.PacsViewer.DicomViewer.DisplaySetDocumentViewModel value, Patient valueHint)
        {
            if (value.IsNull()) { throw new ArgumentNullException("value"); }
            _value = value;

            if (valueHint == null) { throw new ArgumentNullException("valueHint"); }
            _valueHint = valueHint;
        }

        public object ValueHint
        {
            get { return _valueHint; }
        }

        /// <summary>
        /// The double cast through object compiles for any T, but throws InvalidCastException at
        /// run time when T is not a type the view model can be cast to.
        /// </summary>
        public T GetValue<T>()
        {
            return (T)(object)_value;
        }

        /// <summary>
        /// Compares exact runtime types, so base classes and interfaces return false.
        /// </summary>
        public bool IsValueOfType(Type t)
        {
            return _value.GetType() == t;
        }

        private Meltavex.Applications.PacsViewer.DicomViewer.DisplaySetDocumentViewModel _value;
        private Patient _valueHint;
    }
}
