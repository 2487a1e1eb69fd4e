/*
 * Carries the index of the changed value and the tag of its element to ValueChanged handlers; both
 * are set once in the constructor.
 */
namespace Meltavex.Common.DicomData {
    using System;

    /// <summary>
    /// This class provides parameters passed with ValueChanged events.
    /// </summary>
    public sealed class ElementValueChangedEventArgs : EventArgs {
        private int m_valueIndex;
        private VrDictionary.Tags m_elementTag;

        /// <summary>
        /// The arguments are stored through private setters, so handlers can read them but cannot
        /// change them.
        /// </summary>
        public ElementValueChangedEventArgs(int valueIndex, VrDictionary.Tags elementTag) {
            ValueIndex = valueIndex;
            ElementTag = elementTag;
        }

        public int ValueIndex {
            get { return m_valueIndex; }
            private set { m_valueIndex = value; }
        }

        public VrDictionary.Tags ElementTag {
            get { return m_elementTag; }
            private set { m_elementTag = value; }
        }
    }
}
