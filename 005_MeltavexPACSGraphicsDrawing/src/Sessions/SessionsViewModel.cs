/*
 * A view model over a LayoutPanel's session collection. On construction it removes every session
 * flagged IsNew and adds one fresh new session for the panel's user, so the list starts with
 * exactly one new-session entry. Activating a read-only session swaps in an editable clone linked
 * by ParentSession, and activating any session clears its IsNew flag. Deleting the active session
 * first moves activation to a neighbour, and each removal is written to the audit. StartupBehavior
 * reads and writes the scene's annotation settings.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Wpf;

namespace Meltavex.PACS.Graphics.Drawing.Sessions
{
    public class SessionsViewModel : INotifyPropertyChanged
    {
        private LayoutPanel _layoutPanel;

        public SessionsViewModel(LayoutPanel layoutPanel)
        {
            _layoutPanel = layoutPanel;
            CreateNewSessionIfNeeded();
        }

        public LayoutPanel LayoutPanel
        {
            get { return _layoutPanel; }
        }

        private void RemoveNewSessions()
        {
            // ToList copies the matches before the loop, so the collection is not changed while it
            // is being enumerated.
            foreach (var s in _layoutPanel.Sessions.Where(s => s.IsNew).ToList())
            {
                _layoutPanel.Sessions.Remove(s);

            }
        }

        private void CreateNewSessionIfNeeded()
        {
            RemoveNewSessions();

            var newSession = new Session()
            {
                User = _layoutPanel.User,
                IsNew = true
            };
            _layoutPanel.Sessions.Add(newSession);
        }

        /// <summary>
        /// Default handler for property changes
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The sessions in this scene
        /// </summary>
        public ObservableCollection<Session> Sessions
        {
            get { return _layoutPanel.Sessions; }
        }

        /// <summary>
        /// The startup behavior for sessions
        /// </summary>
        public SessionStartup StartupBehavior
        {
            // The value lives in the scene's annotation settings, so change events are raised only
            // when it is set through this property.
            get { return _layoutPanel.Scene.AnnotationSettings.SessionStartupBehavior; }
            set
            {
                if (_layoutPanel.Scene.AnnotationSettings.SessionStartupBehavior != value)
                {
                    _layoutPanel.Scene.AnnotationSettings.SessionStartupBehavior = value;
                    OnPropertyChanged("StartupBehavior");
                    // The description is derived from StartupBehavior, so it is notified along
                    // with it.
                    OnPropertyChanged("StartupBehaviorDescription");
                }
            }
        }

        public string StartupBehaviorDescription
        {
            get { return GetStartupDescription(this.StartupBehavior); }
        }

        private static string GetStartupDescription(SessionStartup startup)
        {
            switch (startup)
            {
                case SessionStartup.AlwaysPrompt:
                    return "Always prompt with this window";
                case SessionStartup.AlwaysNew:
                    return "Always start a new session";
                case SessionStartup.AlwaysLast:
                    return "Always resume the last session";
                case SessionStartup.PromptIfMultiple:
                    return "Resume the last session, unless there are multiple";

                default:
                    // A value with no case here is shown by its enum name.
                    return startup.ToString();
            }
        }

        /// <summary>
        /// Yields one pair of value and description for each SessionStartup value, in the order
        /// Enum.GetValues returns them. The pairs are produced again on every enumeration.
        /// </summary>
        public IEnumerable<Tuple<SessionStartup, string>> StartupOptions
        {
            get
            {
                foreach (var enumVal in Enum.GetValues(typeof(SessionStartup)))
                {
                    var s = (SessionStartup)enumVal;
                    yield return Tuple.Create(s, GetStartupDescription(s));
                }
            }
        }

        public void ActivateSession(Session s)
        {
            if (s != null)
            {
                // The clone takes the current user and records the original's Id as its
                // ParentSession. It is added to the list and activated in place of the original.
                if (s.Readonly) //saved sessions can't be changed, so we clone and modify this session
                {
                    var clone = s.Clone(true);
                    clone.User = _layoutPanel.User;
                    clone.ParentSession = s.Id;
                    _layoutPanel.Sessions.Add(clone);
                    s = clone;
                }
                // Clearing IsNew keeps the activated session from being deleted by
                // RemoveNewSessions the next time a view model is built.
                if (s.IsNew)
                {
                    s.IsNew = false;
                }
                _layoutPanel.ActiveSession = s;

            }
        }

        public void DeleteSession(Session s)
        {
            // When the active session is deleted, the next session becomes active, or the previous
            // one if it was last. Example: with three sessions, deleting the active one at index 2
            // activates index 1. If it is the only session, the method returns without removing it
            // or writing an audit.
            if (s == _layoutPanel.ActiveSession)
            {
                int index = _layoutPanel.Sessions.IndexOf(s);
                if (index + 1 < _layoutPanel.Sessions.Count)
                {
                    _layoutPanel.ActiveSession = _layoutPanel.Sessions[index + 1];
                }
                else if (index > 0)
                {
                    _layoutPanel.ActiveSession = _layoutPanel.Sessions[index - 1];
                }
                else
                {
                    return;
                }
            }
            _layoutPanel.Sessions.Remove(s);

            // The audit note names the session's creator, its creation time and the user who
            // removed it.
            string note = String.Format("3D annotation session created by {0} on {1} removed by {2}", s.User, s.Created, _layoutPanel.User);
            _layoutPanel.CreateAudit("Remove Annotation", note);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
