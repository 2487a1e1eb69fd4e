/*
 * Wraps a private List of StudyTypeDefinition behind IList so the sequence can offer cloning.
 * Every list member forwards straight to the inner list. Clone walks the list in order and asks
 * each element for its own copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Pacs.HangingProtocol
{
    public class DefinitionSequence : IList<StudyTypeDefinition>, ICloneable
    {
        /// <summary>
        /// Created in the constructor and never replaced, so the forwarding members never meet a
        /// null list. Add forwards anything, so elements may still be null.
        /// </summary>
        private List<StudyTypeDefinition> _studyTypes;

        public DefinitionSequence()
        {
            _studyTypes = new List<StudyTypeDefinition>();
        }
        #region IList Implementation
        public int Count
        {
            get { return _studyTypes.Count; }
        }

        public bool IsReadOnly
        {
            // The inner List reports false here, so the sequence is writable.
            get { return ((ICollection<StudyTypeDefinition>)_studyTypes).IsReadOnly; }
        }

        public void Add(StudyTypeDefinition item)
        {
            _studyTypes.Add(item);
        }

        public void Clear()
        {
            _studyTypes.Clear();
        }

        /// <summary>
        /// Contains, IndexOf and Remove match by whatever equality StudyTypeDefinition defines.
        /// </summary>
        public bool Contains(StudyTypeDefinition item)
        {
            return _studyTypes.Contains(item);
        }

        public void CopyTo(StudyTypeDefinition[] array, int arrayIndex)
        {
            _studyTypes.CopyTo(array, arrayIndex);
        }

        public int IndexOf(StudyTypeDefinition item)
        {
            return _studyTypes.IndexOf(item);
        }

        public void Insert(int index, StudyTypeDefinition item)
        {
            _studyTypes.Insert(index, item);
        }

        public bool Remove(StudyTypeDefinition item)
        {
            return _studyTypes.Remove(item);
        }

        public void RemoveAt(int index)
        {
            _studyTypes.RemoveAt(index);
        }

        public IEnumerator<StudyTypeDefinition> GetEnumerator()
        {
            return _studyTypes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public StudyTypeDefinition this[int index]
        {
            // An out-of-range index throws ArgumentOutOfRangeException from the inner list.
            get { return _studyTypes[index]; }
            set { _studyTypes[index] = value; }
        }

        /// <summary>
        /// Returns a new sequence of per-element clones in the same order. How deep each copy goes
        /// depends on StudyTypeDefinition.Clone.
        /// </summary>
        public DefinitionSequence Clone()
        {
            DefinitionSequence definitions = new DefinitionSequence();
            foreach (StudyTypeDefinition studyType in this)
            {
                definitions.Add(studyType.Clone());
            }
            return definitions;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }
}
