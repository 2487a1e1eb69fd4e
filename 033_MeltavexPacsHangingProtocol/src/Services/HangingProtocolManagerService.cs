/*
 * Keeps hanging protocol definitions in a dictionary keyed by instance UID. It lets callers add,
 * remove, replace and test entries, and raises a change event on replacement. Add rejects
 * duplicate UIDs, Update requires an existing UID, and Remove ignores unknown ones. Adding and
 * removing call overridable hooks that do nothing here; only a successful update raises
 * HangingProtocolDefinitionChanged.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.Configuration;
using Meltavex.Libraries.Configuration;

namespace Meltavex.Pacs.HangingProtocol.Services
{
    public class HangingProtocolManagerService : Model, IHangingProtocolManagerService
    {
        #region Public Properties
        /// <summary>
        /// Exposes the dictionary's values directly, so the enumeration reflects later adds and
        /// removes.
        /// </summary>
        public IEnumerable<HangingProtocolDefinition> HangingProtocols
        {
            get { return HangingProtocolSet.Values; }
        }
        #endregion
        #region Public Interface
        public void AddHangingProtocol(HangingProtocolDefinition hp)
        {
            if (hp == null)
                throw new ArgumentNullException("hp");

            if (Exists(hp.InstanceUid))
                throw new InvalidOperationException(
                    String.Format("A hanging-protocol with the same Uid already exists: {0}.", hp.InstanceUid));

            // Stores the caller's instance itself, unlike Update, which stores a clone.
            HangingProtocolSet.Add(hp.InstanceUid, hp);

            OnHangingProtocolAdded(hp);
        }

        public void RemoveHangingProtocol(HangingProtocolDefinition hp)
        {
            if (hp == null)
                throw new ArgumentNullException("hp");

            // Removal is keyed by InstanceUid, so any object with the same UID removes the stored
            // entry. An unknown UID does nothing and calls no hook.
            if (Exists(hp.InstanceUid))
            {
                HangingProtocolSet.Remove(hp.InstanceUid);

                OnHangingProtocolRemoved(hp);
            }
        }

        public bool UpdateHangingProtocol(HangingProtocolDefinition hp)
        {
            if (hp == null)
                throw new ArgumentNullException("hp");

            if (!Exists(hp.InstanceUid))
                throw new InvalidOperationException("No registered hanging-protocol found.");

            var updated = false;
            // When the stored object equals hp by !=, nothing changes and false is returned.
            // Otherwise hp.Clone() replaces the entry and the change event fires.
            if (HangingProtocolSet[hp.InstanceUid] != hp)
            {
                updated = true;

                HangingProtocolSet[hp.InstanceUid] = hp.Clone();

                OnHangingProtocolDefinitionChanged(hp.InstanceUid);
            }
            return updated;
        }

        public bool Exists(Uid instanceUid)
        {
            return HangingProtocolSet.ContainsKey(instanceUid);
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Created on first access so every member sees the same dictionary.
        /// </summary>
        private IDictionary<Uid, HangingProtocolDefinition>
            HangingProtocolSet
        {
            get
            {
                if (_HangingProtocolSet == null)
                    _HangingProtocolSet = new Dictionary<Uid, HangingProtocolDefinition>();
                return _HangingProtocolSet;
            }
        }
        #endregion

        #region Protected Interface & Events
        /// <summary>
        /// Forwards subscriptions to a private delegate field, which
        /// OnHangingProtocolDefinitionChanged passes to DispatchEvent.
        /// </summary>
        public event EventHandler<GenericValueEventArgs<Uid>> HangingProtocolDefinitionChanged
        {
            add { hangingProtocolDefinitionChanged += value; }
            remove { hangingProtocolDefinitionChanged -= value; }
        }

        protected virtual void OnHangingProtocolAdded(HangingProtocolDefinition hpd)
        {
        }

        protected virtual void OnHangingProtocolRemoved(HangingProtocolDefinition hpd)
        {
        }

        protected virtual void OnHangingProtocolDefinitionChanged(Uid instanceUid)
        {
            DispatchEvent(hangingProtocolDefinitionChanged, new GenericValueEventArgs<Uid>(instanceUid));
        }

        #endregion

        #region Private Data Members
        private IDictionary<Uid, HangingProtocolDefinition> _HangingProtocolSet;
        private EventHandler<GenericValueEventArgs<Uid>> hangingProtocolDefinitionChanged;
        #endregion
    }
}
