/*
 * Keeps a list of typed T wrappers in step with the items of one SQ Element. Constructing from an
 * existing element builds one T per sequence item through downloadElements. Add, the indexer
 * setter and uploadElements copy each wrapper's elements into the SQ element, stamping them with
 * the item's SequenceItemIndex. Each wrapper's element list is subscribed to
 * collectionChangedHandler, so elements later added, removed or replaced in a wrapper are mirrored
 * into the SQ element. Dispose ends that link and disposes the SQ element only when this instance
 * owns it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// For DICOM sequences of any T
    /// T must be IODLegacy
    /// </summary>
    public class SequenceIOD<T> : IEnumerable<T>, IDisposable where T : IODLegacy, new()
    {
        protected Element _element;
        protected bool _owned;
        private List<T> _sequence = new List<T>();
        /// <summary>
        /// Maximum number of items Add accepts; 0 means no limit.
        /// </summary>
        private uint _limit;

        public SequenceIOD(VrDictionary.Tags tag, uint limit = 0)
        {
            // The tag must be an SQ tag in the public dictionary. The new element starts empty and
            // is not owned.
            if (StreamReader.PublicDictionary.Vr(tag) != VR.SQ)
                throw new ApplicationException("Sequence Tag required");

            _element = new Element(tag, VR.SQ);
            _limit = limit;
        }

        /// <summary>
        /// SequenceIOD.Dispose will be called to dispose of tracked disposable items if owned is true
        /// </summary>
        /// <param name="e"></param>
        public SequenceIOD(Element e, uint limit = 0)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            if (e.VR != VR.SQ)
                throw new ApplicationException("Sequence DicomElement required");

            _element = e;
            _limit = limit;
            downloadElements(_element, _sequence);
        }

        /// <summary>
        /// if owned is false, the destructor will not call the base elements dispose, otherwise, it will
        /// the items will no longer be tracked if the base element is disposed.
        /// </summary>
        /// <param name="e"></param>
        public SequenceIOD(Element e, bool owned, uint limit = 0)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            if (e.VR != VR.SQ)
                throw new ApplicationException("Sequence DicomElement required");

            _element = e;
            _owned = owned;
            _limit = limit;
            downloadElements(_element, _sequence);
        }

        public void Add(T item)
        {
            // With a limit of 2 and two items already held, a third Add throws ArgumentException.
            // With a limit of 0 this check is skipped.
            if (_limit != 0 && _sequence.Count >= _limit)
                throw new ArgumentException(string.Format("Unable to add item to sequence.  Sequence item limit reached. Count={0} Limit={1}", _sequence.Count, _limit));
            // An item already in the list, by List.Contains equality, is ignored rather than added
            // twice.
            if (!_sequence.Contains(item))
            {
                _sequence.Add(item);
                item.BaseElementList.CollectionChanged += collectionChangedHandler;
                // The item index is the SQ element's current item count, so with three items
                // stored the new one is written as item 3.
                uploadElements(item, _element.SequenceItemCount);
            }
        }

        public void Remove(T item)
        {
            if (_sequence.Contains(item))
            {
                _sequence.Remove(item);
                item.BaseElementList.CollectionChanged -= collectionChangedHandler;
                // The item is located in the SQ element by the SequenceItemIndex of its first
                // element, so First() throws InvalidOperationException for an item whose element
                // list is empty.
                _element.Remove(item.BaseElementList.First().SequenceItemIndex);
            }
        }

        public int Count
        {
            get { return _sequence.Count; }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= _sequence.Count)
                    throw new System.IndexOutOfRangeException();

                return _sequence[index];
            }
            set
            {
                if (index < 0 || index >= _sequence.Count)
                    throw new System.IndexOutOfRangeException();

                if (value == null)
                    throw new ArgumentNullException();


                // The old wrapper is unsubscribed and its elements are removed from the SQ element
                // by tag and item index. Only then does the new wrapper take the slot and get
                // uploaded at the same index.
                _sequence[index].BaseElementList.CollectionChanged -= collectionChangedHandler;
                foreach (Element el in _sequence[index].BaseElementList)
                    _element.RemoveSequenceItemElement(el.Tag, el.SequenceItemIndex);

                _sequence[index] = value;
                _sequence[index].BaseElementList.CollectionChanged += collectionChangedHandler;
                uploadElements(value, index);
            }
        }

        public Element BaseElement
        {
            get { return _element; }
            set
            {
                // The previous element is disposed only when owned, and the wrappers are then
                // rebuilt from the new element.
                if (_owned == true)
                    _element.Dispose();

                _element = value;
                downloadElements(_element, _sequence);
            }
        }

        public bool Owned
        {
            get { return _owned; }
            set { _owned = value; }
        }

        private void downloadElements(Element e, List<T> list)
        {
            list.Clear();
            for (int i = 0; i < e.SequenceItemCount; ++i)
            {
                T element = new T();
                // The handler is attached after AddRange, so loading an item's existing elements
                // does not echo them back into the SQ element as new additions.
                element.BaseElementList.AddRange(e.GetSequenceItem(i));
                element.BaseElementList.CollectionChanged += collectionChangedHandler;
                list.Add(element);
            }
        }

        void collectionChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The changed list is matched to its wrapper by Equals; a list that no wrapper in this
            // sequence holds throws ArgumentException.
            int itemIndex = _sequence.FindIndex(item => item.BaseElementList.Equals(sender));
            if (itemIndex < 0)
                throw new ArgumentException("sender not part of the collection");
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (Element el in e.NewItems)
                    {
                        el.SequenceItemIndex = itemIndex;
                        _element.Add(el);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (Element el in e.OldItems)
                    {
                        _element.RemoveSequenceItemElement(el.Tag, el.SequenceItemIndex);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (Element el in e.OldItems)
                    {
                        _element.RemoveSequenceItemElement(el.Tag, el.SequenceItemIndex);
                    }
                    foreach (Element el in e.NewItems)
                    {
                        el.SequenceItemIndex = itemIndex;
                        _element.Add(el);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset drops the whole item: its wrapper leaves the list and its sequence
                    // item is removed from the SQ element.
                    _sequence.RemoveAt(itemIndex);
                    _element.Remove(itemIndex);
                    break;
            } // switch
        } // collectionChangedHandler

        private void uploadElements(T item, int index)
        {
            foreach (Element el in item.BaseElementList)
            {
                // The index is set on each element before it is added, so the element lands in
                // item index of the SQ element.
                el.SequenceItemIndex = index;
                _element.Add(el);
            }
        }

        public void Clear()
        {
            foreach (T element in _sequence)
            {
                element.BaseElementList.CollectionChanged -= collectionChangedHandler;
                // Each item is removed from the SQ element through its first element's index
                // before the wrapper list is cleared.
                _element.Remove(element.BaseElementList.First().SequenceItemIndex);
            }
            _sequence.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _sequence.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _sequence.GetEnumerator();
        }

        /// <summary>
        /// destructor will call base elements dispose only if owned is true
        /// during that call, stream elements, etc. within the base element will be disposed.
        /// </summary>
        public void Dispose()
        {
            foreach (T element in _sequence)
            {
                element.BaseElementList.CollectionChanged -= collectionChangedHandler;
            }
            _sequence.Clear();
            if (_owned == true)
                _element.Dispose();

            // After Dispose, _element is null, so members that touch it throw
            // NullReferenceException.
            _element = null;
        }
    }
}
