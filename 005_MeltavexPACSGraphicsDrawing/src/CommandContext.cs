/*
 * Tracks the active controls of a Windows Forms application and answers command queries: active
 * objects by type, licences, permissions and code quality. Each instance registers itself, weakly
 * held, in a static list. A static idle handler and message filter refresh every live instance
 * after user input, or at most once per second while idle. A refresh clears the per-type cache and
 * raises ContextChanged, so the next query searches the controls again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Stores the current state of the application.
    /// </summary>
    public class CommandContext : ICommandContext
    {
        /// <summary>
        /// Runs once, on first use of the class, so the hooks are installed a single time for all
        /// instances.
        /// </summary>
        static CommandContext()
        {
            Application.Idle += ApplicationIdle;
            Application.AddMessageFilter(new CommandRefreshMessageFilter());
        }

        private static void ApplicationIdle(object sender, EventArgs e)
        {
            // _lastRefresh starts at DateTime.MinValue, so the first idle event always refreshes;
            // later idle events within 1000 ms of the last refresh do nothing.
            if ((DateTime.UtcNow - _lastRefresh).TotalMilliseconds > _refreshIntervalMS)
            {
                _lastRefresh = DateTime.UtcNow;
                RefreshAllCommandContexts();
            }
        }

        private class CommandRefreshMessageFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == 0x0202 || //wm left button up
                    m.Msg == 0x0205 || //wm right button up
                    m.Msg == 0x020a || //wm mousewheel
                    m.Msg == 0x0101    //wm key up
                    )
                {
                    RefreshAllCommandContexts();
                }

                // Returning false lets every message continue to its normal handler; the filter
                // only observes.
                return false;
            }
        }

        /// <summary>
        /// Cache of found active objects keyed by the requested type; replaced with an empty one on
        /// each context change.
        /// </summary>
        private DictionaryByType _activeObjects = new DictionaryByType();


        public CommandContext()
        { 
            AddContextForWeakTracking(this);
        }

        #region Track command contexts we've made

        /// <summary>
        /// Weak references let contexts be garbage-collected while still listed; dead entries are
        /// pruned only when a new context is added.
        /// </summary>
        private static List<WeakReference> _trackedContexts = new List<WeakReference>();
        private static DateTime _lastRefresh;
        private static double _refreshIntervalMS = 1000.0f;

        private static void AddContextForWeakTracking(CommandContext newContext)
        {
            List<WeakReference> toRemove = new List<WeakReference>();

            lock (_trackedContexts)
            {
                foreach (WeakReference wr in _trackedContexts)
                {
                    if (((CommandContext)wr.Target) == null)
                    {
                        toRemove.Add(wr);
                    }
                }

                foreach (WeakReference wr in toRemove)
                {
                    _trackedContexts.Remove(wr);
                }

                _trackedContexts.Add(new WeakReference(newContext));
            }
        }

        private static void RefreshAllCommandContexts()
        {
            // Live contexts are copied under the lock and notified outside it, so a handler that
            // creates a context doesn't change the list mid-enumeration.
            List<CommandContext> tracked = new List<CommandContext>();

            lock (_trackedContexts)
            {
                foreach (WeakReference wr in _trackedContexts)
                {
                    CommandContext cc = (CommandContext)wr.Target;
                    if (cc != null)
                    {
                        tracked.Add(cc);
                    }
                }
            }

            foreach (CommandContext cc in tracked)
            {
                cc.OnContextChanged();
            }
        }

        #endregion

        #region ICommandContext Implementation

        public event EventHandler ContextChanged;

        /// <summary>
        /// Results, even an empty collection, are cached per T until the next context change, so
        /// repeat queries skip the control walk.
        /// </summary>
        public IEnumerable<T> GetActiveObjects<T>() where T : class
        {
            ICollection<T> objects;
            if (!TryGetActiveObjects(out objects))
            {
                objects = FindActiveObjects<T>();
                SetActiveObjects<T>(objects);
            }

            return objects;
        }

        #endregion

        #region HasLicense

        public bool HasLicense(string name)
        {
            LicensedFeature feature;
            // Enum.TryParse without ignoreCase needs an exact member name or a numeric string;
            // anything else counts as unlicensed. HasFlag requires all bits of the feature.
            if (Enum.TryParse(name, out feature))
            {
                return Licensing.LicensedFeatures.HasFlag(feature);
            }

            return false;
        }

        #endregion

        #region HasPermission

        public bool HasPermission(string name)
        {
            return true;
        }

        #endregion

        #region IsQualityOK

        public bool IsQualityOK(CodeQuality quality)
        {
            return quality >= Licensing.AllowedQuality;
        }

        #endregion


        #region Root

        /// <summary>
        /// The control to search for active objects. Normally this is set to the <see cref="Form.ActiveForm"/>.
        /// </summary>
        public Control Root
        {
            get
            {
                return _root;
            }
            set
            {
                // Only a different control triggers a refresh; assigning the same Root keeps the
                // cached objects.
                if (_root != value)
                {
                    _root = value;
                    OnContextChanged();
                }
            }
        }
        private Control _root;

        #endregion

        #region OnContextChanged

        public void OnContextChanged()
        {
            // The cache is dropped before the event is raised, so handlers that query active
            // objects get a fresh search.
            _activeObjects = new DictionaryByType();
            if (ContextChanged != null)
            {
                ContextChanged(this, new EventArgs());
            }
        }

        #endregion

        #region GetActiveObjects

        #region FindActiveObjects

        public ICollection<T> FindActiveObjects<T>() where T : class
        {
            List<T> objects = new List<T>();
            
            // With Root set, Root's active chain is searched, then the chain of its containing
            // form when that form is a different control.
            if (_root != null)
            {
                objects.AddRange(FindActiveObjects<T>(_root));
                Form form = _root.FindForm();
                if (form != null && form != _root)
                {
                    objects.AddRange(FindActiveObjects<T>(form));
                }
            }
            else
            {
                // Without Root, the active form is searched first so its objects lead the list,
                // followed by every other open form.
                Form activeForm = Form.ActiveForm;
                if (activeForm != null)
                {
                    objects.AddRange(FindActiveObjects<T>(activeForm));
                }
                
                // also search all other forms
                foreach(Form f in Application.OpenForms)
                {
                    if (f != activeForm)
                    {
                        objects.AddRange(FindActiveObjects<T>(f));
                    }
                }
            }

            return objects;
        }

        public static Control ActiveControl()
        {
            Control activeObject = Form.ActiveForm;
            // Descends through nested containers' ActiveControl to the innermost one; returns null
            // when no form is active.
            while (activeObject != null)
            {
                IContainerControl container = activeObject as IContainerControl;
                if (container != null && container.ActiveControl != null)
                {
                    activeObject = container.ActiveControl;
                }
                else
                {
                    break;
                }
            }

            return activeObject;
        }

        /// <summary>
        /// Lazy iterator yielding root and each control down its ActiveControl chain that is a T,
        /// outermost first; stops at a non-container or empty container.
        /// </summary>
        public static IEnumerable<T> FindActiveObjects<T>(Control root) where T : class
        {
            Control activeObject = root;
            while (activeObject != null)
            {
                if (activeObject is T)
                {
                    yield return activeObject as T;
                }

                IContainerControl container = activeObject as IContainerControl;
                if (container != null)
                {
                    activeObject = container.ActiveControl;
                }
                else
                {
                    activeObject = null;
                }
            }
        }

        #endregion

        private bool TryGetActiveObjects<T>(out ICollection<T> objects)
        {
            object value;
            bool found = _activeObjects.TryGet<T>(out value);
            // SetActiveObjects stored this value under the same T, so the cast matches; on a miss
            // the null value casts to null.
            objects = (ICollection<T>)value;
            return found;
        }

        private void SetActiveObjects<T>(ICollection<T> objects)
        {
            _activeObjects.Set<T>(objects);
        }
        
        #endregion

        class DictionaryByType
        {
            private readonly Dictionary<Type, object> _data = new Dictionary<Type, object>();

            public void Set<T>(object value)
            {
                Type key = typeof(T);
                _data[key] = value;
            }

            static long _hits = 0;
            static long _misses = 0;
            public bool TryGet<T>(out object value)
            {
                Type key = typeof(T);
                object found;
                if (_data.TryGetValue(key, out found))
                {
                    value = found;

                    _hits++;
                    return true;
                }

                _misses++;
                value = null;
                return false;
            }
        }


    }
}
