/*
 * Implements a composable undo/redo system for data-bound objects. Property and collection
 * bindings subscribe to change notifications and store each observed change as a new Value in
 * their UndoRedoValue base. UndoRedoBindingManager creates these bindings by reflection and
 * registers them as children of UndoRedoManager. The manager records which child began a
 * transaction, so Undo and Redo can be routed to that child. Committing a manager transaction
 * folds the recorded children into one UndoRedoBroadcast that undoes them together. While history
 * is replayed, bindings write back to the observed object with a _bypass flag set, so their own
 * notifications are not recorded as new changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace Meltavex.PACS.Graphics
{
    public class UndoRedoManager : UndoRedoBase
    {
        /// <summary>
        /// Every registered child; AddChild skips an instance that is already in the list.
        /// </summary>
        Collection<IUndoRedo> _children = new Collection<IUndoRedo>();
        /// <summary>
        /// History of the children that raised BeginTransaction; its Value is the child that Undo
        /// and Redo act on.
        /// </summary>
        readonly UndoRedoValue<IUndoRedo> _current = new UndoRedoValue<IUndoRedo>();

        public void AddChild(IUndoRedo child)
        {
            if (!_children.Contains(child))
                _children.Add(child);

            child.UndoRedoStateChanged += onChildStateChanged;
            CheckCans();
        }

        public void RemoveChild(IUndoRedo child)
        {
            _children.Remove(child);
            child.UndoRedoStateChanged -= onChildStateChanged;
            CheckCans();
        }

        /// <summary>
        /// Re-raises every child state change as the manager's own. A BeginTransaction from a child
        /// also records that child as the next value in _current, so later undo steps know which
        /// child to address.
        /// </summary>
        void onChildStateChanged(object c, UndoRedoArgs d)
        {
            if (d.Action == UndoRedoActionState.BeginTransaction)
                _current.Value = (IUndoRedo)c;
            OnUndoRedoStateChanged(d.Action);
        }

        public override bool CanUndo { get { return _current.CanUndo; } }

        public override bool CanRedo { get { return _current.CanRedo; } }

        public override void Undo()
        {
            if (CanUndo)
            {
                // Order matters: the child recorded as current is undone first, and only then does
                // _current step back to the previous child.
                _current.Value.Undo();
                _current.Undo();
                CheckCans();
            }
        }

        public override void Redo()
        {
            if (CanRedo)
            {
                // Redo mirrors Undo: _current steps forward first, then the newly current child is
                // redone.
                _current.Redo();
                _current.Value.Redo();
                CheckCans();
            }
        }

        public override void BeginTransaction()
        {
            foreach (IUndoRedo item in _children)
                item.BeginTransaction();
            _current.BeginTransaction();
            CheckCans();
        }

        public override void RollbackTransaction()
        {
            foreach (IUndoRedo ch in _children)
                ch.RollbackTransaction();
            _current.RollbackTransaction();
            CheckCans();
        }

        /// <summary>
        /// Folds everything the manager recorded into one step. Each child reached while stepping
        /// _current back is added to a broadcast, the children commit their own transactions,
        /// _current's transaction is rolled back, and the broadcast becomes its value. If the steps
        /// recorded children A, B and A again, the broadcast holds A and B once each, and one later
        /// Undo undoes both.
        /// </summary>
        public override void CommitTransaction()
        {
            UndoRedoBroadcast broadcast = new UndoRedoBroadcast();
            while (_current.CanUndo)
            {
                broadcast.AddChild(_current.Value);
                _current.Undo();
            }

            foreach (IUndoRedo ch in _children)
                ch.CommitTransaction();
            _current.RollbackTransaction();
            _current.Value = broadcast;

            CheckCans();
        }
    }

    /// <summary>
    /// Treats a set of children as one undo step. It can undo or redo if any child can, and each
    /// call is forwarded to the children in insertion order.
    /// </summary>
    public class UndoRedoBroadcast : UndoRedoBase
    {
        Collection<IUndoRedo> _children = new Collection<IUndoRedo>();

        public void AddChild(IUndoRedo child)
        {
            // Nested broadcasts are flattened into their children, so the list only ever holds
            // non-broadcast items, each at most once.
            if (child is UndoRedoBroadcast)
            {
                foreach (IUndoRedo item in (child as UndoRedoBroadcast)._children)
                    AddChild(item);
            }
            else
            {
                if (!_children.Contains(child))
                    _children.Add(child);
            }

            CheckCans();
        }

        public override bool CanUndo
        {
            get { return _children.Any((c) => c.CanUndo); }
        }

        public override bool CanRedo
        {
            get { return _children.Any((c) => c.CanRedo); }
        }

        public override void Undo()
        {
            // Children that cannot undo are skipped, so one exhausted child does not block the
            // rest of the group.
            foreach (IUndoRedo ch in _children)
                if (ch.CanUndo)
                    ch.Undo();
            CheckCans();
        }

        public override void Redo()
        {
            foreach (IUndoRedo ch in _children)
                if (ch.CanRedo)
                    ch.Redo();
            CheckCans();
        }

        public override void BeginTransaction()
        {
            foreach (IUndoRedo ch in _children)
                ch.BeginTransaction();
            CheckCans();
        }

        public override void RollbackTransaction()
        {
            foreach (IUndoRedo ch in _children)
                ch.RollbackTransaction();
            CheckCans();
        }

        public override void CommitTransaction()
        {
            foreach (IUndoRedo ch in _children)
                ch.CommitTransaction();
            CheckCans();
        }
    }

    /// <summary>
    /// ObservableCollection that tracks its own changes through a private binding manager
    /// registered on itself, and exposes IUndoRedo by delegating every member to that manager.
    /// </summary>
    public class UndoRedoObservableCollection<T> : ObservableCollection<T>, IUndoRedo
    {
        UndoRedoBindingManager manager;

        public UndoRedoObservableCollection()
        {
            manager = new UndoRedoBindingManager();
            manager.RegisterObservableCollection(this);

            // Forwarded with this collection as the sender, so an outer UndoRedoManager records
            // the collection, not the internal manager, as the child that began a transaction.
            manager.UndoRedoStateChanged += (c, d) =>
            {
                if (_UndoRedoStateChanged != null)
                    _UndoRedoStateChanged(this, d);
            };
            // Only CanUndo and CanRedo changes are re-raised; the collection's own notifications
            // such as Count and Item[] stay separate.
            manager.PropertyChanged += (json, prop) =>
            {
                if (prop.PropertyName == "CanUndo" || prop.PropertyName == "CanRedo")
                    OnPropertyChanged(prop);
            };
        }

        event EventHandler<UndoRedoArgs> _UndoRedoStateChanged;
        public event EventHandler<UndoRedoArgs> UndoRedoStateChanged
        {
            add { _UndoRedoStateChanged += value; }
            remove { _UndoRedoStateChanged -= value; }
        }

        public bool CanUndo { get { return manager.CanUndo; } }

        public bool CanRedo { get { return manager.CanRedo; } }

        public void Undo()
        {
            manager.Undo();
        }

        public void Redo()
        {
            manager.Redo();
        }

        public void BeginTransaction()
        {
            manager.BeginTransaction();
        }

        public void RollbackTransaction()
        {
            manager.RollbackTransaction();
        }

        public void CommitTransaction()
        {
            manager.CommitTransaction();
        }
    }

    /// <summary>
    /// Value is a (do, undo) delegate pair, so each history entry replays a change rather than
    /// storing a state.
    /// </summary>
    public class UndoRedoAction : UndoRedoValue<Tuple<Action, Action>>
    {
        /// <summary>
        /// With executeAction false the change is treated as already applied and is only recorded;
        /// the collection binding logs changes this way after they are reported.
        /// </summary>
        public void Execute(Action action, Action undo, bool executeAction = true)
        {
            if (executeAction)
                action.Invoke();
            Value = Tuple.Create(action, undo);
        }

        public override void Undo()
        {
            if (CanUndo)
            {
                // The undo delegate of the current entry runs before stepping back. Redo steps
                // forward first and then runs that entry's do delegate, so both act on the entry
                // being crossed.
                Value.Item2.Invoke();
                base.Undo();
            }
        }

        public override void Redo()
        {
            if (CanRedo)
            {
                base.Redo();
                Value.Item1.Invoke();
            }
        }

        /// <summary>
        /// With a transaction open, every recorded entry is undone through Undo, so the undo
        /// delegates actually run before the base discards the transaction state.
        /// </summary>
        public override void RollbackTransaction()
        {
            if (_transactions.Count > 0)
            {
                while (CanUndo)
                    Undo();
            }

            base.RollbackTransaction();
        }

        /// <summary>
        /// Merges the recorded entries into one pair of multicast delegates. Popping yields the
        /// newest entry first. For entries A, B and C, the do list is reversed to A, B, C, while
        /// allRedo collects the Item2 undo delegates as C', B', A'. Redo therefore replays in the
        /// original order and undo reverses it.
        /// </summary>
        public override void CommitTransaction()
        {
            if (_transactions.Count > 0 &&
                CanUndo)
            {
                Action act = null, actRedo = null;

                ClearRedo();
                List<Action> all = new List<Action>();
                List<Action> allRedo = new List<Action>();
                while (CanUndo)
                {
                    all.Add(Value.Item1);
                    allRedo.Add(Value.Item2);
                    _undo.Pop();
                }
                all.Reverse();

                // Adding to a null delegate starts the chain, and the combined delegate invokes
                // its parts in the order they were added.
                all.ForEach((s) => act += s);
                allRedo.ForEach((s) => actRedo += s);
                Value = Tuple.Create(act, actRedo);
            }

            base.CommitTransaction();
        }
    }

    /// <summary>
    /// Mirrors one property of an object. Each PropertyChanged for that property stores the new
    /// value, and Undo, Redo and Rollback write the resulting Value back through reflection.
    /// </summary>
    public class UndoRedoPropertyBinding : UndoRedoValue<object>, IDisposable
    {
        INotifyPropertyChanged _obj;
        PropertyInfo _propertyInfo;
        /// <summary>
        /// Set while writing back, so the PropertyChanged raised by the setter is not recorded as a
        /// new change.
        /// </summary>
        bool _bypass;

        public UndoRedoPropertyBinding(INotifyPropertyChanged obj, PropertyInfo propertyInfo)
        {
            _obj = obj;
            _propertyInfo = propertyInfo;
            _obj.PropertyChanged += onPropertyChanged;

            // Seeds Value with the property's value at construction.
            updateFromObject();
        }

        public void Dispose()
        {
            if (_obj != null)
            {
                _obj.PropertyChanged -= onPropertyChanged;

                _obj = null;
                _propertyInfo = null;
            }
        }

        void onPropertyChanged(object sender, PropertyChangedEventArgs prop)
        {
            // Only notifications naming this exact property count. Other names, and a null or
            // empty name (the convention for all properties changed), are ignored.
            if (!_bypass &&
                prop.PropertyName == _propertyInfo.Name)
                updateFromObject();
        }

        void updateFromObject()
        {
            Value = _propertyInfo.GetValue(_obj, null);
        }

        void updateFromValue()
        {
            // The finally block clears _bypass even if the setter throws; otherwise every later
            // real change would be ignored.
            try
            {
                _bypass = true;
                _propertyInfo.SetValue(_obj, Value, null);
            }
            finally
            {
                _bypass = false;
            }
        }

        public override void Undo()
        {
            // The base moves Value first, and the write-back then pushes that value into the
            // object.
            base.Undo();
            updateFromValue();
        }

        public override void Redo()
        {
            base.Redo();
            updateFromValue();
        }

        public override void RollbackTransaction()
        {
            base.RollbackTransaction();
            updateFromValue();
        }
    }

    /// <summary>
    /// Records each CollectionChanged notification as a do/undo pair that replays the change with
    /// index-based inserts and removes.
    /// </summary>
    public class UndoRedoCollectionBinding<T, U> : UndoRedoAction, IDisposable where T : INotifyCollectionChanged, ICollection<U>, IList<U>
    {
        IList<U> _collection;
        /// <summary>
        /// Snapshot of the contents after the last handled change. A Reset notification carries no
        /// old items, so this snapshot is what a Reset entry restores.
        /// </summary>
        U[] _temp;
        bool _bypass;

        public UndoRedoCollectionBinding(T collection)
        {
            _collection = collection;
            createBackup();
            collection.CollectionChanged += onCollectionChanged;
        }

        public void Dispose()
        {
            if (_collection != null)
            {
                (_collection as INotifyCollectionChanged).CollectionChanged -= onCollectionChanged;
                _collection = null;
            }
        }

        public override void Undo()
        {
            // Replay changes the collection with _bypass set, so the handler does not refresh the
            // snapshot; it is taken again here, and likewise after Redo and Rollback.
            base.Undo();
            createBackup();
        }

        public override void Redo()
        {
            base.Redo();
            createBackup();
        }

        public override void RollbackTransaction()
        {
            base.RollbackTransaction();
            createBackup();
        }

        void onCollectionChanged(object sender, NotifyCollectionChangedEventArgs notif)
        {
            if (!_bypass)
            {
                switch (notif.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        // The change already happened, so only the pair is stored. For an Add of
                        // two items at index 3, redo inserts them at 3 and 4, and undo removes
                        // index 3 twice.
                        Execute(
                            () => fillSub(notif.NewStartingIndex, notif.NewItems),
                            () => emptySub(notif.NewStartingIndex, notif.NewItems.Count),
                            false);
                        break;

                    case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                        // Undo removes the moved items from their new position and reinserts them
                        // at the old one.
                        Execute(
                            () =>
                            {
                                emptySub(notif.OldStartingIndex, notif.OldItems.Count);
                                fillSub(notif.NewStartingIndex, notif.NewItems);
                            },
                            () =>
                            {
                                emptySub(notif.NewStartingIndex, notif.NewItems.Count);
                                fillSub(notif.OldStartingIndex, notif.OldItems);
                            },
                            false);
                        break;

                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        // Redo removes the same count at the old index, and undo reinserts the
                        // removed items there.
                        Execute(
                            () => emptySub(notif.OldStartingIndex, notif.OldItems.Count),
                            () => fillSub(notif.OldStartingIndex, notif.OldItems),
                            false);
                        break;

                    case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                        Execute(
                            () =>
                            {
                                emptySub(notif.OldStartingIndex, notif.OldItems.Count);
                                fillSub(notif.NewStartingIndex, notif.NewItems);
                            },
                            () =>
                            {
                                emptySub(notif.NewStartingIndex, notif.NewItems.Count);
                                fillSub(notif.OldStartingIndex, notif.OldItems);
                            },
                            false);
                        break;

                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        {
                            // current is read after the reset, and backup is the snapshot from
                            // before it. Both are held in locals, so later snapshots, which build
                            // new arrays, cannot change what this entry restores.
                            U[] current = _collection.ToArray();
                            U[] backup = _temp;
                            Execute(
                                () =>
                                {
                                    _collection.Clear();
                                    fillSub(0, current);
                                },
                                () =>
                                {
                                    _collection.Clear();
                                    fillSub(0, backup);
                                },
                                false);
                        }
                        break;
                }
                // Refreshed after every recorded change, so the next Reset restores the right
                // contents.
                createBackup();
            }
        }

        #region tricks to not create event loop

        /// <summary>
        /// Inserts items at consecutive indices from start, keeping their order; _bypass keeps
        /// these inserts from being recorded.
        /// </summary>
        void fillSub(int start, IList list)
        {
            try
            {
                _bypass = true;

                foreach (U u in list)
                    _collection.Insert(start++, u);
            }
            finally
            {
                _bypass = false;
            }
        }

        /// <summary>
        /// Removes length items starting at start by removing at the same index repeatedly, because
        /// each removal shifts the following items down.
        /// </summary>
        void emptySub(int start, int length)
        {
            try
            {
                _bypass = true;

                for (int i = 0; i < length; ++i)
                    _collection.RemoveAt(start);
            }
            finally
            {
                _bypass = false;
            }
        }

        void createBackup()
        {
            _temp = _collection.ToArray();
        }

        #endregion
    }

    public class UndoRedoBindingManager : UndoRedoManager, IDisposable
    {
        /// <summary>
        /// One entry per registered object, holding its property bindings so they can be removed
        /// and disposed together; the key check makes repeated registration a no-op.
        /// </summary>
        Dictionary<INotifyPropertyChanged, List<UndoRedoPropertyBinding>> _bindings = new Dictionary<INotifyPropertyChanged, List<UndoRedoPropertyBinding>>();
        Dictionary<INotifyCollectionChanged, IDisposable> _collections = new Dictionary<INotifyCollectionChanged, IDisposable>();

        public void RegisterINotifyPropertyChanged(INotifyPropertyChanged obj)
        {
            if (!_bindings.ContainsKey(obj))
            {
                List<UndoRedoPropertyBinding> list = new List<UndoRedoPropertyBinding>();
                // Only public instance properties without index parameters and with a public
                // getter and setter are bound, since each value must be both read and written
                // back.
                foreach (PropertyInfo p in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    MethodInfo pGet = p.GetGetMethod();
                    MethodInfo pSet = p.GetSetMethod();

                    if (p.CanRead && p.CanWrite &&
                        p.GetIndexParameters().Length == 0 &&
                        pGet != null && pGet.IsPublic &&
                        pSet != null && pSet.IsPublic)
                    {
                        var val = new UndoRedoPropertyBinding(obj, p);
                        list.Add(val);
                        AddChild(val);
                    }
                }

                _bindings.Add(obj, list);
            }
        }

        public void RegisterObservableCollection<T, U>(T collection)  where T : INotifyCollectionChanged, ICollection<U>, IList<U>
        {
            INotifyCollectionChanged obj = collection;
            // Each collection gets a single binding; registering the same collection again does
            // nothing.
            if (!_collections.ContainsKey(obj))
            {
                var val = new UndoRedoCollectionBinding<T, U>(collection);
                _collections.Add(obj, val);
                AddChild(val);
            }
        }

        /// <summary>
        /// Convenience overload that supplies ObservableCollection&lt;U&gt; as the collection type.
        /// </summary>
        public void RegisterObservableCollection<U>(ObservableCollection<U> collection)
        {
            RegisterObservableCollection<ObservableCollection<U>, U>(collection);
        }

        protected void UnRegisterINotifyPropertyChanged(INotifyPropertyChanged obj)
        {
            if (_bindings.ContainsKey(obj))
            {
                foreach (UndoRedoPropertyBinding val in _bindings[obj])
                {
                    RemoveChild(val);
                    val.Dispose();
                }

                _bindings.Remove(obj);
            }
        }

        public void Dispose()
        {
            if (_bindings != null)
            {
                // Keys are copied to an array because UnRegisterINotifyPropertyChanged removes
                // entries from the dictionary while it is being walked.
                foreach (INotifyPropertyChanged obj in _bindings.Keys.ToArray())
                    UnRegisterINotifyPropertyChanged(obj);
                _bindings = null;
            }
            if (_collections != null)
            {
                foreach (var val in _collections)
                {
                    // Each collection binding is detached from the manager and then unsubscribed
                    // from its collection.
                    RemoveChild(val.Value as IUndoRedo);
                    val.Value.Dispose();
                }
                _collections = null;
            }
        }
    }

    /// <summary>
    /// Carries the state change a child reports; the setter is private, so the action is fixed once
    /// the object is constructed.
    /// </summary>
    public class UndoRedoArgs : EventArgs
    {
        UndoRedoActionState _action;

        public UndoRedoActionState Action
        {
            get { return _action; }
            private set { _action = value; }
        }

        public UndoRedoArgs(UndoRedoActionState action)
        {
            Action = action;
        }
    }
}
