/*
 * Represents one tagged element that holds either a list of typed values or, when its VR is SQ,
 * child Elements grouped by sequence item index. Unload moves the values or children into a shared
 * Stream: values are written with a BinaryWriter and one EIndex (position, length) is kept per
 * value, while children unload themselves into the same stream. Reload reads the values back and
 * drops the cache. While the element is unloaded, Add, GetValue and SetValue work directly against
 * that stream. All stream work locks on the buffer object, and changes are reported through the
 * three events and OnPropertyChanged.
 */
#region using
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

using Meltavex.Common.ComponentModel;

#endregion using

namespace Meltavex.Common.DicomData
{   
    /// <summary>
    /// IComparable lets Sort order children with ArrayList.Sort, and ICloneable exposes the deep
    /// Clone.
    /// </summary>
    public sealed class Element : Unloadable, IComparable, ICloneable
    {
        #region Non Public
        /// <summary>
        /// Only the VM setter writes this field; the VM getter computes its result from the value
        /// count instead of reading it.
        /// </summary>
        int attributeValueMultiplicity;
        VrDictionary.Tags tag;
        /// <summary>
        /// For non-SQ elements this holds the values, with null placeholders while unloaded. For SQ
        /// elements it holds every child Element of every item, and the same children also appear
        /// in sequenceItems.
        /// </summary>
        ArrayList valuesInternalList;
        /// <summary>
        /// Number of the item this element belongs to within its parent sequence; CompareTo orders
        /// by it before the tag.
        /// </summary>
        int sequenceItemIndex;
        /// <summary>
        /// Maps an item index to that item's child elements. Remove keeps the keys consecutive from
        /// 0, which WriteSequenceItems and ReloadSequenceItems rely on.
        /// </summary>
        Dictionary<int, ElementList> sequenceItems;

        /// <summary>
        /// Set by Unload and cleared by Reload or by a failed Unload, so it is non-null only while
        /// IsUnloaded is true.
        /// </summary>
        private ValueCache InternalCache { get; set; }

        /// <summary>
        /// Where one value's bytes, or one sequence item's children, start in the cache stream and
        /// how many bytes they take.
        /// </summary>
        private struct EIndex
        {
            private long position;
            private uint length;

            public long Position
            {
                get { return position; }
                set { position = value; }
            }

            public uint Length
            {
                get { return length; }
                set { length = value; }
            }
        }

        /// <summary>
        /// The shared stream plus one EIndex per value (non-SQ) or per sequence item (SQ), in the
        /// same order as ValuesLocal or the item numbers.
        /// </summary>
        private class ValueCache
        {
            private Stream buffer;
            private List<EIndex> indices;

            internal ValueCache(Stream buffer)
            {
                if (buffer == null)
                    throw new ArgumentNullException("buffer");

                Buffer = buffer;
                Indices = new List<EIndex>();
            }

            internal Stream Buffer
            {
                get { return buffer; }
                private set { buffer = value; }
            }

            internal List<EIndex> Indices
            {
                get { return indices; }
                private set { indices = value; }
            }
        }

        /// <summary>
        /// Wraps an item's enumerator and yields only the elements whose SequenceItemIndex matches
        /// the requested item.
        /// </summary>
        private sealed class SequenceItemEnumerator : IEnumerator
        {
            int itemIndex;
            IEnumerator innerEnumerator;

            internal SequenceItemEnumerator(IEnumerator itor, int miIndex)
            {
                this.innerEnumerator = itor;
                this.itemIndex = miIndex;
            }

            public void Reset() { innerEnumerator.Reset(); }
            public bool MoveNext()
            {
                while (innerEnumerator.MoveNext())
                {
                    if ((innerEnumerator.Current as Element).SequenceItemIndex == itemIndex)
                        return true;
                }

                return false;
            }

            public object Current
            {
                get { return (innerEnumerator.Current as Element); }
            }
        }

        /// <summary>
        /// Steps through positions 0 to VM-1 and reads each one through GetValue, so values come
        /// from the buffer while unloaded. For example, with VM 3 MoveNext returns true three times
        /// and false on the fourth call.
        /// </summary>
        private sealed class ValueEnumerator : IEnumerator
        {
            private Element element;
            int position = -1;

            internal ValueEnumerator(Element e)
            {
                this.element = e;
            }

            public void Reset() { position = -1; }

            public bool MoveNext()
            {
                bool isMoveValid = false;

                if (position + 1 < this.element.VM)
                {
                    position++;
                    isMoveValid = true;
                }

                return isMoveValid;
            }

            public object Current
            {
                get { return this.element.GetValue(position); }
            }
        }
        #endregion Non Public

        #region Constructors

        /// <summary>
        /// Constructors without a value leave the element empty, and sequenceItemIndex stays 0
        /// unless miIndex is given.
        /// </summary>
        public Element(uint tag, VR vr)
        {
            this.tag = (VrDictionary.Tags)tag;
            attributeValueRepresentation = vr;
        }

        /// <summary>
        /// miIndex is the item index within the parent sequence under which Add(Element) files this
        /// element.
        /// </summary>
        public Element(uint tag, int miIndex, VR vr)
        {
            this.sequenceItemIndex = miIndex;
            this.tag = (VrDictionary.Tags)tag;
            attributeValueRepresentation = vr;
        }

        public Element(VrDictionary.Tags tag, VR vr)
        {
            this.tag = tag;
            attributeValueRepresentation = vr;
        }

        public Element(VrDictionary.Tags tag, int miIndex, VR vr)
        {
            this.sequenceItemIndex = miIndex;
            this.tag = tag;
            attributeValueRepresentation = vr;
        }

        /// <summary>
        /// The value is checked against vr before any state is set, so an incompatible value throws
        /// IncompatibleTypeException. It then goes straight into ValuesLocal, with no events and no
        /// entry in the item map, even for SQ.
        /// </summary>
        public Element(uint tag, VR vr, object val)
        {
            attributeValueRepresentation = VR.UN;
            CheckTypeCompatibility(vr, val);

            this.tag = (VrDictionary.Tags)tag;
            attributeValueRepresentation = vr;
            this.ValuesLocal.Add(val);
        }

        public Element(uint tag, int miIndex, VR vr, object val)
        {
            attributeValueRepresentation = VR.UN;
            CheckTypeCompatibility(vr, val);

            this.sequenceItemIndex = miIndex;
            this.tag = (VrDictionary.Tags)tag;
            attributeValueRepresentation = vr;
            this.ValuesLocal.Add(val);
        }

        public Element(VrDictionary.Tags tag, VR vr, object val)
        {
            attributeValueRepresentation = VR.UN;
            CheckTypeCompatibility(vr, val);

            this.tag = tag;
            attributeValueRepresentation = vr;
            ValuesLocal.Add(val);
        }

        public Element(VrDictionary.Tags tag, int miIndex, VR vr, object val)
        {
            attributeValueRepresentation = VR.UN;
            CheckTypeCompatibility(vr, val);

            this.sequenceItemIndex = miIndex;
            this.tag = tag;
            attributeValueRepresentation = vr;
            this.ValuesLocal.Add(val);
        }

        #endregion Constructors

        #region Properties

        public bool IsSequenceElement { get { return VR == VR.SQ; } }

        public int VM
        {
            get 
            { 
                // SQ elements always report 1. Otherwise the count includes the null placeholders
                // kept while unloaded, so VM stays correct after Unload.
                return (IsSequenceElement == true) ? 1 : ValuesLocal.Count; 
            }
            // Raises "VM" only when the stored field actually changes.
            private set
            {
                if (value != attributeValueMultiplicity)
                {
                    attributeValueMultiplicity = value;
                    OnPropertyChanged("VM");
                }
            }
        }

        VR attributeValueRepresentation = VR.UN;
        public VR VR {
            get { return attributeValueRepresentation; }
            // Existing values are not converted or rechecked. WriteValue, ReadValue and the guards
            // all switch on whatever VR is current when they run.
            set
            {
                if( value != attributeValueRepresentation )
                {
                    attributeValueRepresentation = value;
                    OnPropertyChanged("VR");
                }
            }
        }

        public VrDictionary.Tags Tag
        {
            get { return tag; }
            
            private set
            {
                if (value != tag)
                {
                    tag = value;
                    OnPropertyChanged("Tag");
                }
            }
        }

        public int SequenceItemCount
        {
            get
            { 
                // Counts the item keys of the map, and returns 0 for non-SQ elements.
                return (IsSequenceElement == true) ? SequenceItemsLocal.Keys.Count : 0; 
            }
        }   //  public int SequenceItemCount
   
        public Dictionary<int, ElementList> SequenceItems
        {
            get 
            {
                // Returns the backing dictionary itself, created if needed, so changes a caller
                // makes through it raise no events.
                return (IsSequenceElement == true) ? SequenceItemsLocal : null; 
            }
        }   //  public Dictionary<int, ElementList> SequenceItems

        public int SequenceItemIndex
        {
            get
            { 
                return sequenceItemIndex;
            }
            
            // Remove renumbers children through the field directly, so that path raises no
            // "SequenceItemIndex" notification.
            internal set
            {
                if ( sequenceItemIndex != value )
                {
                    sequenceItemIndex = value;
                    OnPropertyChanged("SequenceItemIndex");
                }
            }
        }   //  public int SequenceItemIndex

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Created lazily. Clear and Dispose set it to null, and the next access starts a new empty
        /// list.
        /// </summary>
        internal ArrayList ValuesLocal
        {
            get 
            {
                if (this.valuesInternalList == null)
                    this.valuesInternalList = new ArrayList();

                return this.valuesInternalList; 
            }
        }

        private Dictionary<int, ElementList> SequenceItemsLocal
        {
            get
            {
                if (this.sequenceItems == null)
                    this.sequenceItems = new Dictionary<int, ElementList>();

                return this.sequenceItems;
            }
        }

        /// <summary>
        /// Files the child under its own SequenceItemIndex in the item map and also appends it to
        /// ValuesLocal; the return value is its position there. A new item key raises an Add on
        /// SequenceItemsCollectionChanged carrying the new item list and its index.
        /// </summary>
        public int Add(Element e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            CheckTypeSequence();

            CheckTypeCompatibility(this.VR, e);

            if (!SequenceItemsLocal.ContainsKey(e.SequenceItemIndex))
            {
                SequenceItemsLocal.Add(e.SequenceItemIndex, new ElementList() { ElementsOwned = false });
                FireSequenceItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, SequenceItemsLocal[e.SequenceItemIndex], e.SequenceItemIndex));
            }
            this.SequenceItemsLocal[e.SequenceItemIndex].Add(e);
            // If this sequence is unloaded, the child is unloaded into the same buffer at once;
            // this throws InvalidOperationException if the child is already unloaded.
            if (IsUnloaded == true)
                e.Unload(InternalCache.Buffer);

            return this.ValuesLocal.Add(e);
        }   //  public int Add( Element e )

        /// <summary>
        /// Non-SQ only. Returns the new index and raises ValuesCollectionChanged with the original
        /// value, even when only a placeholder is stored.
        /// </summary>
        public int Add(object value)
        {
            CheckTypeNotSequence();

            CheckTypeCompatibility(this.VR, value);

            object returnValue = value;
            if (IsUnloaded == true)
            {
                // A null placeholder keeps ValuesLocal the same length as Indices, so VM and index
                // i still match Indices[i].
                returnValue = null;

                // need to make sure that the buffer won't be unloaded before we are done:
                lock (this.InternalCache.Buffer)
                {
                    // Writing at the end keeps the bytes already indexed by other values intact.
                    SetStreamToEnd();
                    this.InternalCache.Indices.Add
                        (new EIndex
                        {
                            Position = this.InternalCache.Buffer.Position,
                            Length = WriteValue(this.InternalCache.Buffer, value)
                        });
                }
            }
            var position = ValuesLocal.Add(returnValue);

            // Needs to be after the Add because the FireValuesChanged reads the current value:
            this.VM = this.ValuesLocal.Count;
            FireValuesCollectionChanged(new NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, value, position));

            return position;
        }   //  public int Add( object value )

        public void Clear()
        {
            if (this.valuesInternalList != null )
            {
                if (IsSequenceElement)
                {
                    // Only SQ children are disposed here; plain values are dropped without
                    // Dispose.
                    foreach (Element el in valuesInternalList)
                        el.Dispose();
                }

                this.valuesInternalList.Clear();
                // Setting the field to null makes the next ValuesLocal access create an empty
                // list.
                this.valuesInternalList = null;
                FireValuesCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            if (this.sequenceItems != null)
            {
                this.sequenceItems.Clear();
                this.sequenceItems = null;
                FireSequenceItemsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }   //  public void Clear()

        public Element Clone()
        {
            // The clone is a new, loaded element even when this one is unloaded, because the
            // values below are read through GetValue.
            var returnElement = new Element(Tag, SequenceItemIndex, VR);

            if (!returnElement.IsSequenceElement)
                returnElement.VM = VM;

            if (IsSequenceElement)
            {
                // Each child is cloned recursively and added through Add(Element), so it keeps its
                // SequenceItemIndex and is regrouped into matching items.
                foreach (var subElement in ValuesLocal)
                    returnElement.Add(((Element)subElement).Clone());
            }
            else if ((VR == VR.OB) || (VR == VR.OW) || (VR == VR.UN) || (VR == VR.OF))
            {
                // Binary VRs are copied byte for byte into a new MemoryStream, and the source
                // position is restored afterwards. The copies go straight into ValuesLocal, so no
                // events or compatibility checks run on the clone.
                for (int i = 0; i < VM; ++i)
                {
                    var sf = GetValue(i) as Stream;
                    var cacheSeek = sf.Position;
                    sf.Position = 0;
                    byte[] data = new byte[sf.Length];

                    sf.Read(data, 0, (int)sf.Length);
                    // publiclyVisible is true, so GetBuffer works on the copy, and the stream is
                    // writable.
                    var ms = new MemoryStream(data, 0, (int)sf.Length, true, true);
                    ms.SetLength(sf.Length);
                    returnElement.ValuesLocal.Add(ms);
                    sf.Position = cacheSeek;
                }
            }
            else
            {
                // Other VRs go through Add, which checks each value against the VR and raises
                // ValuesCollectionChanged on the clone.
                for (int i = 0; i < VM; ++i)
                    returnElement.Add(GetValue(i));
            }

            return returnElement;
        }   //  public Element Clone()

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Orders by item index, then by tag. For example (item 0, tag 0x30) sorts after (item 0,
        /// tag 0x20) and before (item 1, tag 0x10). A null argument returns 1, and a non-Element
        /// argument throws ArgumentException.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            int ret = 0;

            if (obj == null)
                ret = 1;
            else
            {
                var castObject = obj as Element;

                if (castObject == null)
                    throw new ArgumentException("Invalid Element Comparison");

                if (SequenceItemIndex != castObject.SequenceItemIndex)
                    ret = SequenceItemIndex.CompareTo(castObject.SequenceItemIndex);
                else
                    ret = ((uint)this.tag).CompareTo((uint)castObject.tag);
            }

            return ret;
        }

        /// <summary>
        /// Searches the children of every item and stops at the first match; non-SQ elements throw
        /// InvalidOperationException.
        /// </summary>
        public bool Exists(VrDictionary.Tags tag)
        {
            CheckTypeSequence();

            bool ret = false;

            foreach (var el in this.ValuesLocal)
            {
                if (((Element)el).Tag == tag)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }   //  public bool Exists( VrDictionary.Tags tag )

        /// <summary>
        /// A missing item returns false rather than throwing; only that item's children are
        /// searched.
        /// </summary>
        public bool Exists(VrDictionary.Tags tag, int itemIndex)
        {
            CheckTypeSequence();

            bool ret = false;

            if (SequenceItemsLocal.ContainsKey(itemIndex))
            {
                foreach (Element el in SequenceItemsLocal[itemIndex])
                {
                    if (el.Tag == tag && el.SequenceItemIndex == itemIndex)
                    {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }   //  public bool Exists( VrDictionary.Tags tag, int itemIndex )

        /// <summary>
        /// Returns the first match in ValuesLocal order regardless of item, or null when nothing
        /// matches.
        /// </summary>
        public Element GetSequenceElement(VrDictionary.Tags tag)
        {
            CheckTypeSequence();

            Element ret = null;

            foreach (Element el in this.ValuesLocal)
            {
                if (el.Tag == tag)
                {
                    ret = el;
                    break;
                }
            }

            return ret;
        }   //  public Element GetSequenceElement( VrDictionary.Tags tag )

        public ElementList GetSequenceItem(int index)
        {
            CheckTypeSequence();

            // A missing index throws KeyNotFoundException from the dictionary indexer.
            return this.SequenceItemsLocal[index];
        }   //  public ElementList GetSequenceItem( int index )

        /// <summary>
        /// A missing itemIndex throws KeyNotFoundException, while a tag absent from an existing
        /// item returns null.
        /// </summary>
        public Element GetSequenceItemElement(VrDictionary.Tags tag, int itemIndex)
        {
            CheckTypeSequence();

            Element ret = null;

            foreach (Element el in this.SequenceItemsLocal[itemIndex])
            {
                if (el.Tag == tag && el.SequenceItemIndex == itemIndex)
                {
                    ret = el;
                    break;
                }
            }

            return ret;
        }   //  public Element GetSequenceItemElement( VrDictionary.Tags tag, int itemIndex )

        public object GetValue(int index)
        {
            CheckTypeNotSequence();

            object ret = null;

            // While unloaded, each call decodes the bytes afresh, so binary VRs get a new
            // MemoryStream each time. An index beyond Indices throws ArgumentOutOfRangeException.
            if (IsUnloaded == true)
                ret = ReadValue(InternalCache.Buffer, InternalCache.Indices[index]);
            else
            {
                // While loaded, an index at or past the count returns null instead of throwing.
                if (index < ValuesLocal.Count)
                    ret = ValuesLocal[index];
            }

            return ret;
        }   //  public object GetValue( int index )

        public void Remove(int index)
        {
            object value = null;

            if (IsSequenceElement == true)
            {
                // For SQ elements the index is an item key; a missing key throws
                // KeyNotFoundException.
                value = SequenceItemsLocal[index];

                SequenceItemsLocal.Remove(index);

                // The remaining items are reinserted in ascending key order under consecutive keys
                // from 0. For example, with keys 0,1,2,3 and index 1 removed, old 2 becomes 1 and
                // old 3 becomes 2. Each child's sequenceItemIndex is rewritten to match.
                Dictionary<int, ElementList> tempList = new Dictionary<int, ElementList>();

                foreach (int elemListIndex in SequenceItemsLocal.Keys)
                    tempList[elemListIndex] = SequenceItemsLocal[elemListIndex];

                SequenceItemsLocal.Clear();

                var sortedKeys = tempList.Keys.OrderBy(a => a);
                int key = 0;

                foreach (int sKey in sortedKeys)
                {
                    foreach (Element el in tempList[sKey])
                        el.sequenceItemIndex = key;

                    SequenceItemsLocal[key++] = tempList[sKey];
                }
            }
            else
            {
                value = ValuesLocal[index];

                // Removes the value, updates VM, then raises Remove with the old value and its
                // index.
                ValuesLocal.RemoveAt(index);

                VM = ValuesLocal.Count;
                FireValuesCollectionChanged(new NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, value, index));
            }

            // The removed item's elements are disposed only after renumbering, through the
            // ElementList saved in value.
            if (IsSequenceElement)
            {
                foreach (Element el in (value as ElementList))
                    el.Dispose();
            }
        }   //  public void Remove( int index )

        /// <summary>
        /// Removes the first child with this tag, in ValuesLocal order, from both its item list and
        /// ValuesLocal, then disposes it.
        /// </summary>
        public void RemoveSequenceElement(VrDictionary.Tags tag)
        {
            CheckTypeSequence();

            foreach (var el in ValuesLocal)
            {
                if (((Element)el).Tag == tag)
                {
                    if ( SequenceItemsLocal.ContainsKey(((Element)el).SequenceItemIndex) )
                        this.SequenceItemsLocal[((Element)el).SequenceItemIndex].Remove(tag);

                    ValuesLocal.Remove(el);
                    ((Element)el).Dispose();

                    // Returning right after ArrayList.Remove is needed because continuing the
                    // foreach would throw InvalidOperationException on the next MoveNext.
                    return;
                }
            }
        }   //  public void RemoveSequenceElement( VrDictionary.Tags tag )

        /// <summary>
        /// Same pattern as RemoveSequenceElement but limited to one item; a missing itemIndex
        /// throws KeyNotFoundException.
        /// </summary>
        public void RemoveSequenceItemElement(VrDictionary.Tags tag, int itemIndex)
        {
            CheckTypeSequence();

            foreach (Element el in SequenceItemsLocal[itemIndex])
            {
                if (el.Tag == tag && el.SequenceItemIndex == itemIndex)
                {
                    this.SequenceItemsLocal[itemIndex].Remove(tag);
                    ValuesLocal.Remove(el);
                    el.Dispose();

                    return;
                }
            }
        }   //  public void RemoveSequenceItemElement( VrDictionary.Tags tag, int itemIndex )

        public void SetValue(int index, object value)
        {
            CheckTypeNotSequence();

            CheckTypeCompatibility(this.VR, value);

            if (IsUnloaded == true )
                ReplaceValue(index, value);
            else
                ValuesLocal[index] = value;

            // Needs to be after the replace because it reads the current value on the changed event
            FireValueChanged(index);
        }   //  public void SetValue( int index, object value )

        /// <summary>
        /// Sorts children by CompareTo, recursing into nested sequences, and sorts each item list.
        /// Non-SQ elements are left as they are.
        /// </summary>
        public static void Sort(Element e)
        {
            if (e == null)
                throw new ArgumentNullException("e");

            if (e.IsSequenceElement)
            {
                e.ValuesLocal.Sort();

                foreach (Element el in e.ValuesLocal)
                {
                    if (el.IsSequenceElement)
                        Element.Sort(el);
                }

                foreach (var elemListValue in e.SequenceItemsLocal.Values)
                    ((ElementList)elemListValue).Sort();
            }
        }   //  public static void Sort( Element e )

        /// <summary>
        /// Returns the number of bytes written, including those written by children for SQ. Throws
        /// if the element is already unloaded.
        /// </summary>
        public override uint Unload(Stream buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            if (IsUnloaded == true)
                throw new InvalidOperationException("Element already unloaded.");
            uint ret = 0;

            InternalCache = new ValueCache(buffer);

            try
            {
                // Several elements can share one stream, and Add, ReadValue, ReplaceValue and
                // Reload lock this same object, so positions are not moved in the middle of a
                // write.
                lock (buffer)
                {
                    SetStreamToEnd();
                    if (IsSequenceElement)
                        ret = WriteSequenceItems(InternalCache);
                    else
                    {
                        ret = WriteValues(InternalCache);

                        // Values are nulled only after every write has succeeded, and the list
                        // length is kept so VM is unchanged.
                        for (int i = 0; i < ValuesLocal.Count; ++i)
                            ValuesLocal[i] = null;
                    }
                }

                // Set only after the writes finish, so a failure leaves the element loaded.
                IsUnloaded = true;
            }
            catch (Exception)
            {
                //cleanup
                ret = 0;

                InternalCache = null;
            }

            return ret;
        }   //  public override uint Unload( Stream buffer )

        public override void Reload()
        {
            if (IsUnloaded == false)
                throw new InvalidOperationException("Element is not currently unloaded.");

            // Throws InvalidOperationException when not unloaded. For SQ, each child reloads from
            // its own cache.
            lock (this.InternalCache.Buffer)
            {
                if (IsSequenceElement)
                    ReloadSequenceItems(InternalCache);
                else
                    ReadValues(InternalCache);
            }

            // Dropping the cache forgets the indices but does not close the stream.
            InternalCache = null;

            IsUnloaded = false;
        }   //  public override void Reload()

        /// <summary>
        /// Returns null when no item has this index.
        /// </summary>
        public IEnumerator GetSequenceItemEnumerator(int itemIndex)
        {
            return (SequenceItemsLocal.ContainsKey(itemIndex)) 
                ? new SequenceItemEnumerator(SequenceItemsLocal[itemIndex].GetEnumerator(), itemIndex) 
                : null;
        }

        public IEnumerator GetValueEnumerator()
        {
            return new ValueEnumerator(this);
        }

        #endregion Public Methods

        #region Events

        public event EventHandler<ElementValueChangedEventArgs> ElementValueChanged;
        public event EventHandler<NotifyCollectionChangedEventArgs> SequenceItemsCollectionChanged;
        public event EventHandler<NotifyCollectionChangedEventArgs> ValuesCollectionChanged;

        #endregion Events

        #region Private Methods

        /// <summary>
        /// Each Fire helper raises its event only when it has subscribers. ElementValueChanged
        /// carries the index and tag, so a handler can read the new value.
        /// </summary>
        private void FireValueChanged(int index)
        {
            if (ElementValueChanged != null)
                ElementValueChanged(this, new ElementValueChangedEventArgs(index, Tag));
        }   //  private void FireValueChanged( int index )

        private void FireSequenceItemsChanged(NotifyCollectionChangedEventArgs args)
        {
            if (SequenceItemsCollectionChanged != null)
                SequenceItemsCollectionChanged(this, args);
        }   //  private void FireSequenceItemsChanged( NotifyCollectionChangedEventArgs args )

        private void FireValuesCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (ValuesCollectionChanged != null)
                ValuesCollectionChanged(this, args);
        }   //  private void FireValuesCollectionChanged( NotifyCollectionChangedEventArgs args )

        /// <summary>
        /// Values are appended one after another, so the positions are consecutive. For example, US
        /// values 1 and 2 at start p give (p,2) and (p+2,2), and the method returns 4.
        /// </summary>
        private uint WriteValues(ValueCache destBuff)
        {
            uint ret = 0;
            long destBuffInitialPosition = destBuff.Buffer.Position;

            for (int i = 0; i < VM; ++i)
            {
                EIndex idx = new EIndex
                {
                    Position = destBuff.Buffer.Position,
                    Length = WriteValue(destBuff.Buffer, ValuesLocal[i])
                };

                ret += idx.Length;

                destBuff.Indices.Add(idx);
            }

            return ret;
        }   //  private uint WriteValues( ValueCache destBuff )

        /// <summary>
        /// Loops over items 0 to SequenceItemCount-1, so the keys must be consecutive, or
        /// GetSequenceItem throws. Each child's Unload seeks to the end itself; the item's EIndex
        /// takes its start position before the children write and sums their byte counts.
        /// </summary>
        private uint WriteSequenceItems(ValueCache destBuff)
        {
            uint ret = 0;

            for (int sequenceItem = 0; sequenceItem < SequenceItemCount; ++sequenceItem)
            {
                var writtenBytes = new EIndex { Position = destBuff.Buffer.Position };

                foreach (Element e in GetSequenceItem(sequenceItem))
                    writtenBytes.Length = writtenBytes.Length + e.Unload(destBuff.Buffer);

                ret += writtenBytes.Length;

                destBuff.Indices.Add(writtenBytes);
            }

            return ret;
        }   //  private uint WriteSequenceItems( ValueCache destBuff )

        private uint WriteValue(Stream destBuff, object value)
        {
            long destBuffInitialPosition = destBuff.Position;
            // The writer is not disposed; disposing a BinaryWriter would close the shared stream.
            BinaryWriter bw = new BinaryWriter(destBuff);

            switch (this.VR)
            {
                case VR.AE:
                case VR.AS:
                case VR.CS:
                case VR.DA:
                case VR.DS:
                case VR.DT:
                case VR.IS:
                case VR.LO:
                case VR.LT:
                case VR.PN:
                case VR.SH:
                case VR.ST:
                case VR.TM:
                case VR.UI:
                case VR.UT:
                    // BinaryWriter writes a length-prefixed UTF-8 string; for example "ABC" takes
                    // 4 bytes, which ReadString reverses.
                    bw.Write(value.ToString());
                    break;

                case VR.OB:
                case VR.OF:
                case VR.OW:
                case VR.UN:
                    {
                        // Copies the whole source stream from position 0 and leaves that stream's
                        // position at its end.
                        Stream sf = value as Stream;
                        byte[] data = new byte[sf.Length];
                        sf.Position = 0;
                        sf.Read(data, 0, data.Length);

                        bw.Write(data);
                        break;
                    }

                case VR.SL:
                    // These casts unbox, so the boxed type must match exactly; for example, a
                    // boxed int stored under US throws InvalidCastException.
                    bw.Write((Int32)value);
                    break;
                case VR.SS:
                    bw.Write((Int16)value);
                    break;
                case VR.AT:
                case VR.UL:
                    bw.Write((UInt32)value);
                    break;
                case VR.US:
                    bw.Write((UInt16)value);
                    break;
                case VR.FL:
                    bw.Write((float)value);
                    break;
                case VR.FD:
                    bw.Write(Convert.ToDouble(value));
                    break;
                case VR.SQ:
                    throw new InvalidOperationException("Sequences do not contain values to cache.");
            }

            // A VR with no case writes nothing, and 0 is returned.
            return (uint)(destBuff.Position - destBuffInitialPosition);
        }   //  private uint WriteValue( Stream destBuff, object value )

        /// <summary>
        /// Throws IncompatibleTypeException when value does not fit vr. It is static and reads only
        /// its arguments.
        /// </summary>
        static void CheckTypeCompatibility(VR vr, object value)
        {
            var formatIsCompatible = true;

            switch (vr)
            {
                case VR.AE:
                case VR.AS:
                case VR.CS:
                case VR.DA:
                case VR.DS:
                case VR.DT:
                case VR.IS:
                case VR.LO:
                case VR.LT:
                case VR.PN:
                case VR.SH:
                case VR.ST:
                case VR.TM:
                case VR.UI:
                case VR.UT:
                    {
                        if (value.ToString() == null)
                            throw new IncompatibleTypeException();

                        break;
                    }

                case VR.OB:
                case VR.OF:
                case VR.OW:
                case VR.UN:
                    {
                        formatIsCompatible = value is Stream;

                        if (!formatIsCompatible)
                            throw new IncompatibleTypeException();
                        break;
                    }
                case VR.SQ:
                    {
                        var val = value as Element;

                        if (val == null)
                            throw new IncompatibleTypeException();
                        break;
                    }

                default:
                    {
                        // Every other VR rejects only strings. A wrong numeric type passes here
                        // and fails later at WriteValue's cast when the element is unloaded.
                        if (value is string)
                            throw new IncompatibleTypeException();
                        break;
                    }
            }
        }   //  static private void CheckTypeCompatibility( VR vr, object value )

        private object ReadValue(Stream sourceBuff, EIndex idx)
        {
            object ret = null;

            lock (sourceBuff)
            {
                // Positioning and reading happen under the lock, because other elements move the
                // same stream's position.
                sourceBuff.Position = idx.Position;
                BinaryReader br = new BinaryReader(sourceBuff);

                switch (this.VR)
                {
                    case VR.AE:
                    case VR.AS:
                    case VR.CS:
                    case VR.DA:
                    case VR.DS:
                    case VR.DT:
                    case VR.IS:
                    case VR.LO:
                    case VR.LT:
                    case VR.PN:
                    case VR.SH:
                    case VR.ST:
                    case VR.TM:
                    case VR.UI:
                    case VR.UT:
                        ret = br.ReadString();
                        break;

                    case VR.OB:
                    case VR.OF:
                    case VR.OW:
                    case VR.UN:
                        // Binary values have no length prefix, so the stored EIndex Length decides
                        // how many bytes are read.
                        byte[] data = new byte[idx.Length];
                        br.Read(data, 0, data.Length);
                        ret = new MemoryStream(data, 0, data.Length, true, true);
                        break;

                    case VR.SL:
                        ret = br.ReadInt32();
                        break;
                    case VR.SS:
                        ret = br.ReadInt16();
                        break;
                    case VR.AT:
                    case VR.UL:
                        ret = br.ReadUInt32();
                        break;
                    case VR.US:
                        ret = br.ReadUInt16();
                        break;
                    case VR.FL:
                        ret = br.ReadSingle();
                        break;
                    case VR.FD:
                        ret = br.ReadDouble();
                        break;
                    case VR.SQ:
                        throw new InvalidOperationException("Sequences do not contain values to retrieve.");
                }
            }

            return ret;
        }   //  private object ReadValue( Stream sourceBuff, EIndex idx )

        private void SetStreamToEnd()
        {
            // A non-seekable stream is written at its current position instead.
            if( InternalCache.Buffer.CanSeek )
                InternalCache.Buffer.Seek( 0, SeekOrigin.End );
        }   //  private void SetStreamToEnd()

        private void ReadValues(ValueCache sourceBuff)
        {
            // Replaces each null placeholder, in order, with the value decoded from its EIndex.
            for (int i = 0; i < VM; ++i)
                ValuesLocal[i] = ReadValue( sourceBuff.Buffer, sourceBuff.Indices[i] );
        }   //  private void ReadValues( ValueCache sourceBuff )

        private void ReloadSequenceItems(ValueCache sourceBuff)
        {
            for (int sequenceItem = 0; sequenceItem < SequenceItemCount; ++sequenceItem)
            {
                // Each child reloads from its own cache, which points into the same stream.
                foreach (Element element in GetSequenceItem(sequenceItem))
                    element.Reload();
            }
        }   //  private void ReloadSequenceItems( ValueCache sourceBuff )

        /// <summary>
        /// Used by SetValue only while unloaded.
        /// </summary>
        private void ReplaceValue(int index, object value)
        {
            lock (this.InternalCache.Buffer)
            {
                SetStreamToEnd();
                EIndex idx = new EIndex {Position = InternalCache.Buffer.Position, Length = WriteValue(InternalCache.Buffer, value)};
                this.InternalCache.Indices[index] = idx;
            }
        }   //  private void ReplaceValue(int index, object value)

        /// <summary>
        /// Guards for the SQ-only and non-SQ-only methods; both throw InvalidOperationException.
        /// </summary>
        private void CheckTypeSequence()
        {
            if (VR != VR.SQ)
                throw new InvalidOperationException("Only supported for sequence elements.");
        }   //  private void CheckTypeSequence()

        private void CheckTypeNotSequence()
        {
            if (VR == VR.SQ)
                throw new InvalidOperationException("Not supported for sequence elements.");
        }   //  private void CheckTypeNotSequence()

        protected override void Dispose(bool disposing)
        {
            // Values are disposed only while loaded, because unloaded slots hold null. For SQ the
            // values are the child elements, so the children are disposed too.
            if (IsUnloaded == false)
            {
                foreach (object value in ValuesLocal)
                {
                    var disposableValue = value as IDisposable;

                    if (disposableValue != null)
                        disposableValue.Dispose();
                }
            }
            if( valuesInternalList != null )
            {
                valuesInternalList.Clear();
                valuesInternalList = null;
            }

            if (sequenceItems != null)
            {
                sequenceItems.Clear();
                sequenceItems = null;
            }
        }   //  protected override void Dispose( bool disposing )

        #endregion Private Methods
    }   //  public sealed class Element: Unloadable, IComparable, ICloneable
}   //  namespace Meltavex.Common.DicomData
