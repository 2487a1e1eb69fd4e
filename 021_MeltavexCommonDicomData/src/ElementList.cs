using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.ComponentModel;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// This class represents a collection of DICOM elements. It allows
    /// insertion, removal, lookup by tag and checking the number of
    /// elements in the collection, and raises change notifications.
    /// </summary>
    public sealed class ElementList : IEnumerable<Element>, System.Collections.Specialized.INotifyCollectionChanged, ICloneable, INotifyPropertyChanged, IObservableEnumerable<Element>, IDisposable, IUnloadable
    {
        #region Member Variables
        /// <summary>
        /// Boolean to indicate whether we should sort whenever elements are
        /// added to the collection.
        /// </summary>
        private Boolean auto_sort = false;

        private Boolean is_unloaded = false;

        /// <summary>
        /// List of elements that this object "has".
        /// </summary>
        private List<Element> elements;

        /// <summary>
        /// A dictionary holding the first element found for each tag.
        /// </summary>
        private Dictionary<UInt32, Element> elements_by_tag;
        #endregion Member Variables

        #region Constructor
        public ElementList()
        {
        }
        #endregion Constructor

        #region Public Properties
        /// <summary>
        /// Sets or Gets the auto_sort member variable.
        /// </summary>
        public Boolean AutoSort
        {
            get
            {
                return this.auto_sort;
            }
            set
            {
                if (value != this.auto_sort)
                {
                    this.auto_sort = value;
                    OnPropertyChanged("AutoSort");
                }
            }
        }
        /// <summary>
        /// Returns the count  of this collection.
        /// </summary>
        public Int32 Count
        {
            get
            {
                // Reading Count creates an empty list if none exists yet, so it is zero rather
                // than failing after Dispose.
                return this.Elements.Count;
            }
        }

        Boolean elements_owned = true;
        public Boolean ElementsOwned
        {
            get { return elements_owned; }
            set
            {
                if (value != elements_owned)
                {
                    elements_owned = value;
                    OnPropertyChanged("ElementsOwned");
                }
            }
        }

        public Boolean IsUnloaded
        {
            get
            {
                return this.is_unloaded;
            }
            private set
            {
                if (value != is_unloaded)
                {
                    is_unloaded = value;
                    OnPropertyChanged ("IsUnloaded");
                }
            }
        }
        #endregion Public Properties

        #region Private Properties
        /// <summary>
        /// Accessor for the list of elements.
        /// </summary>
        private List<Element> Elements
        {
            get
            {
                if (elements == null)
                {
                    elements = new List<Element>();
                }
                return elements;
            }
        }

        /// <summary>
        /// Accessor for the dictionary of elements by tag.
        /// </summary>
        private Dictionary<UInt32, Element> ElementsByTag
        {
            get
            {
                if (elements_by_tag == null)
                {
                    elements_by_tag = new Dictionary<UInt32, Element>();
                }
                return elements_by_tag;
            }
        }


        Stream backing_stream = null;
        Stream BackingStream
        {
            get { return backing_stream; }
            set { backing_stream = value; }
        }

        string temp_file_name = null;
        string TempFileName
        {
            get { return temp_file_name; }
            set { temp_file_name = value; }
        }
        #endregion Private Properties

        #region Public Functions
        /// <summary>
        /// Add a new Element object to the collection.
        /// </summary>
        public void Add(Element e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // forward value changes of the element to the listeners of this collection.
            e.ElementValueChanged += this.HandleElementValueChanged;

            this.Elements.Add(e);
            // Only the first element added for a tag goes into the lookup, so Get and Exists
            // return the earliest one while later duplicates stay reachable only by enumeration.
            if (!this.ElementsByTag.ContainsKey((UInt32)e.Tag))
            {
                this.ElementsByTag.Add((UInt32)e.Tag, e);
            }
            // Without auto sort the new element sits at the end, so its index is Count - 1; after
            // a sort its position must be found again before the Add notification reports it.
            Int32 index = this.Elements.Count - 1;
            if (this.AutoSort == true)
            {
                this.Sort();
                index = this.Elements.IndexOf(e);
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, e, index));
            OnPropertyChanged("Count");

        }
        /// <summary>
        /// Add a list of elements to the collection.
        /// </summary>
        public void AddRange(ElementList el)
        {
            if (el == null)
            {
                throw new ArgumentNullException("el");
            }
            foreach (Element e in el)
                this.Add(e);
        }

        /// <summary>
        /// Clear the collection.
        /// </summary>
        public void Clear()
        {
            // Elements are disposed only when this list owns them; a list built by GetRange shares
            // them with its source and leaves them alone.
            if (ElementsOwned)
            {
                foreach (Element e in Elements)
                    e.Dispose();
            }
            this.Elements.Clear();
            this.ElementsByTag.Clear();
            // A Reset notification is raised because many items go at once and no single index
            // describes the change.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged("Count");
        }
        /// <summary>
        /// Creates a deep clone of this collection (also a deep clone of the
        /// elements within the collection)
        /// </summary>
        public ElementList Clone()
        {
            // The copy starts with AutoSort off, so the cloned elements keep this list's order.
            ElementList sl = new ElementList();
            foreach (Element e in this)
                sl.Add(e.Clone());
            return sl;
        }

        /// <summary>
        /// Explicit interface implementation for the Clone function.
        /// </summary>
        Object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Releases resources. Subsequent use may have undefined results.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Returns whether or not a particular Tags enumeration tag currently
        /// exists in the collection.
        /// </summary>
        public Boolean Exists(VrDictionary.Tags tag)
        {
            return this.ElementsByTag.ContainsKey((UInt32)tag);
        }

        public Boolean Exists(UInt32 tag)
        {
            // The number is treated as a tag value; the lookup itself always works on the UInt32
            // key.
            return Exists ((VrDictionary.Tags)tag);
        }

        /// <summary>
        /// Returns the element with the given tag, or null if there is none.
        /// </summary>
        public Element Get(VrDictionary.Tags tag)
        {
            Element element = null;
            if (this.ElementsByTag.ContainsKey((UInt32)tag) == true)
            {
                element = this.ElementsByTag[(UInt32)tag];
            }
            return element;
        }

        public Element Get(UInt32 tag)
        {
            return Get ((VrDictionary.Tags) tag);
        }

        /// <summary>
        /// Returns an enumeration through the element collection.
        /// </summary>
        public IEnumerator<Element> GetEnumerator()
        {
            return this.Elements.GetEnumerator();
        }
        /// <summary>
        /// Returns an enumeration through the element collection
        /// (explicit interface implementation)
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Elements.GetEnumerator();
        }

        /// <summary>
        /// Retrieves a subset of the elements in the collection whose tag
        /// values lie within the given range.
        /// </summary>
        public ElementList GetRange(UInt32 start, UInt32 end)
        {
            return GetRange((VrDictionary.Tags)start, (VrDictionary.Tags)end);

        }
        /// <summary>
        /// Retrieves a subset of the elements in the collection whose tags
        /// lie within the given range.
        /// </summary>
        public ElementList GetRange(VrDictionary.Tags start, VrDictionary.Tags end)
        {
            ElementList el = new ElementList();
            // The subset shares its elements with this collection, so clearing or disposing it
            // must not dispose them.
            el.ElementsOwned = false;
            foreach (Element e in this.Elements)
            {
                // Both ends of the range are inclusive, so start 0x00080000 and end 0x0008FFFF
                // take every tag from the first value through the last.
                if ((UInt32)e.Tag >= (UInt32)start && (UInt32)e.Tag <= (UInt32)end)
                {
                    el.Add(e);
                }
            }
            return el;
        }

        /// <summary>
        /// Must be unloaded first. This piece puts the Object back into
        /// the state before unloading, where all the methods can be called
        /// again. Throws if the object has not been unloaded.
        /// </summary>
        public void Reload()
        {
            // Reload is valid only after an unload; calling it twice in a row throws.
            if (IsUnloaded != true)
            {
                throw new InvalidOperationException ("ElementList has not been unloaded.");
            }

            foreach (Element element in this.Elements)
            {
                element.Reload();
            }

            IsUnloaded = false;
        }


        /// <summary>
        /// Removes an element from the collection.
        /// </summary>
        public void Remove(VrDictionary.Tags tag)
        {
            foreach (Element e in this.Elements)
            {
                if (e.Tag == tag)
                {
                    // The index is taken before removal so the Remove notification reports the
                    // position the element held.
                    Int32 index = this.Elements.IndexOf(e);
                    this.Elements.Remove(e);
                    this.ElementsByTag.Remove((UInt32)e.Tag);
                    // add the next tagged element from the list into the cache.
                    foreach (Element e2 in this.Elements)
                    {
                        if (e2.Tag == e.Tag)
                        {
                            // Removing the cached element would leave the tag absent from the
                            // lookup even though a duplicate remains, so the next element with the
                            // same tag takes its place.
                            this.ElementsByTag.Add((UInt32)e.Tag, e2);
                            break;
                        }
                    }
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, e, index));
                    OnPropertyChanged("Count");
                    // Returning right away is required, because the list was changed during the
                    // enumeration and the next MoveNext would throw; it also means only the first
                    // match is removed.
                    return;
                }
            }
        }

        public void Remove(UInt32 tag)
        {
            Remove ((VrDictionary.Tags)tag);
        }

        /// <summary>
        /// Sorts the elements in the collection
        /// </summary>
        public void Sort()
        {
            // No notification is raised here, so listeners holding indexes are not told the order
            // changed.
            this.Elements.Sort();
            // Sequence elements hold their own nested items, which are sorted as well so the whole
            // tree ends up ordered.
            foreach (Element e in this.Elements)
            {
                if (e.IsSequenceElement == true)
                {
                    Element.Sort(e);
                }
            }
        }



        internal void Unload_Core ()
        {
            // Unloading twice would create a second temporary file and replace the first stream,
            // so a repeated call throws instead.
            if (IsUnloaded == true)
            {
                throw new InvalidOperationException ("ElementList has already been unloaded.");
            }

            // The contents are written to a new temporary file whose name is kept so disposal can
            // delete it.
            TempFileName = DicomData.GetTempFileName ();

            (this as IUnloadable).Unload (File.Create (TempFileName));
        }

        UInt32 IUnloadable.Unload (Stream buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException ("buffer");
            }

            // The stream is kept after unloading, because elements reload from it and disposal
            // closes it.
            BackingStream = buffer;

            UInt32 offset = 0;

            // The element list is locked while each element writes itself, so any other code that
            // locks the same list waits until the whole contents are flushed.
            lock (this.Elements)
            {
                foreach (Element element in this.Elements)
                {
                    // The return value is the total number of bytes the elements report writing;
                    // with an empty list it is zero.
                    offset += element.Unload (this.BackingStream);
                }

                this.BackingStream.Flush();
            }

            // The flag is set only after every element has written and the stream was flushed, so
            // a failure part way leaves the list marked as loaded.
            IsUnloaded = true;

            return offset;
        }
        #endregion Public Functions

        #region Events
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This event is raised whenever the value of an element in the
        /// collection changes.
        /// </summary>
        public event EventHandler<ElementValueChangedEventArgs> ElementValueChanged;
        #endregion Events



        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }

        private void OnPropertyChanged(String propertyname)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }

        private void HandleElementValueChanged(Object sender, ElementValueChangedEventArgs e)
        {
            // raise the event.
            if (this.ElementValueChanged != null)
            {
                this.ElementValueChanged(this, e);
            }
        }




        private void DisposeFileStream ()
        {
            if (BackingStream != null)
            {
                // The stream is closed before the file is deleted, since an open stream may hold
                // the file and make the delete fail.
                BackingStream.Close ();
                BackingStream = null;

                // A stream handed straight to Unload has no temporary file name, so only the
                // stream is closed.
                if (!String.IsNullOrEmpty (TempFileName))
                {
                    File.Delete (TempFileName);
                    TempFileName = null;
                }
            }
        }

        void Dispose(Boolean disposing)
        {
            if (disposing == true)
            {
                // Clear disposes owned elements and raises Reset and Count notifications before
                // the storage is dropped.
                this.Clear ();
                this.elements = null;
                this.elements_by_tag = null;
            }
            // The backing stream is released even when not called from Dispose, so the temporary
            // file is removed on every path through here.
            DisposeFileStream ();
        }
    }

}
