/*
 * Keeps an ObservableCollection of T mirrored in a directory of XML files, one file per item. The
 * first read of Collection creates the directory if needed, loads every *.xml file in it, and only
 * then subscribes to change events. After that, each added item gets a new file, each removed item
 * has its file deleted, and _map links items to their file names. Changes to an item's own
 * properties reach disk only through SaveItem or SaveAll.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    /// <summary>
    /// This class manages collections which are saved to a local directory
    /// This class does not update the stored values when they are modified,
    /// only when the collection changes
    /// </summary>
    public class DirectoryCollectionProvider<T> : ICollectionProvider<T> where T : class
    {
        public DirectoryCollectionProvider(string basePath)
        {
            this.BasePath = basePath;
        }

        public string BasePath { get; private set; }

        /// <summary>
        /// Stays null until Collection is first read, and that getter fills it.
        /// </summary>
        private ObservableCollection<T> _store = null;
        /// <summary>
        /// Holds each item's file name relative to BasePath, not the full path; lookups use T's
        /// equality, and an item that was never loaded or added through the collection has no
        /// entry.
        /// </summary>
        private Dictionary<T, string> _map = new Dictionary<T, string>();

        public ObservableCollection<T> Collection
        {
            get
            {
                if (_store == null)
                {
                    _store = new ObservableCollection<T>();

                    var dir = Directory.CreateDirectory(BasePath);
                    // A file that cannot be read or deserialized is skipped by the empty catch and
                    // stays out of both the store and the map.
                    foreach (var file in dir.EnumerateFiles("*.xml"))
                    {
                        try
                        {
                            string text = File.ReadAllText(file.FullName);
                            var item = SerializingBase.DeserializeFromString<T>(text);
                            _store.Add(item);
                            _map.Add(item, file.Name);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Subscribing only after the loop keeps the loaded items from being written
                    // out again as new files.
                    _store.CollectionChanged += _store_CollectionChanged;
                }
                return _store;
            }
        }

        void _store_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Move is not handled, so reordering the collection touches no files.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var x in e.NewItems.Cast<T>())
                        AddItem(x);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var x in e.OldItems.Cast<T>())
                        RemoveItem(x);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // A replaced slot deletes the old item's file and writes the new item under a
                    // fresh name.
                    foreach (var x in e.OldItems.Cast<T>())
                        RemoveItem(x);
                    foreach (var x in e.NewItems.Cast<T>())
                        AddItem(x);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Every file recorded in the map is deleted, then whatever the store still
                    // holds is written to new files; after Clear the store is empty, so nothing is
                    // rewritten.
                    foreach (var path in _map.Values)
                        File.Delete(Path.Combine(BasePath, path));
                    foreach (var x in _store)
                        AddItem(x);
                    break;
            }
        }

        public void SaveAll()
        {
            foreach (var x in Collection)
                SaveItem(x);
        }
        /// <summary>
        /// Throws KeyNotFoundException for an item with no map entry.
        /// </summary>
        public void SaveItem(T item)
        {
            SaveItem(item, _map[item]);
        }

        void AddItem(T item)
        {
            // A fresh GUID name on every add means an item added again is written to a new file
            // and its map entry is overwritten.
            string filename = Guid.NewGuid().ToString() + ".xml";
            _map[item] = filename;
            SaveItem(item, filename);
        }
        void SaveItem(T item, string filename)
        {
            var txt = SerializingBase.SerializeToString(item);
            var path = Path.Combine(BasePath, filename);
            File.WriteAllText(path, txt);
        }

        void RemoveItem(T item)
        {
            var filename = _map[item];
            File.Delete(Path.Combine(BasePath, filename));
            _map.Remove(item);
        }
    }
}
