/*
 * Keeps a registry of plug-in factories in a ThreadSafeObservableCollection created on first use
 * and exposed as an observable enumerable through PlugIns. Registration rejects null and any
 * factory whose UID is already present, while lookup scans the list for the first matching UID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Pacs.ViewerDependencies
{
    public class PlugInFactoryService<PLUGIN_FACTORY_TYPE> : PacsComponent, IPlugInFactoryService<PLUGIN_FACTORY_TYPE>
        where PLUGIN_FACTORY_TYPE : IPlugInFactory
    {
        #region Properties
        private IObservableList<PLUGIN_FACTORY_TYPE> m_plugIns;

        public IObservableEnumerable<PLUGIN_FACTORY_TYPE> PlugIns
        {
            get { return this.PlugInList; }
        }

        private IObservableList<PLUGIN_FACTORY_TYPE> PlugInList
        {
            get
            {
                // Created on first access from any member, so PlugIns, registration and lookup all
                // work on the same list.
                if (m_plugIns == null)
                {
                    m_plugIns = new ThreadSafeObservableCollection<PLUGIN_FACTORY_TYPE>();
                }
                return m_plugIns;
            }
        }
        #endregion

        public virtual void RegisterPlugInFactory(PLUGIN_FACTORY_TYPE plugIn)
        {
            if (plugIn == null)
            {
                throw new ArgumentNullException("plugIn");
            }

            // Uniqueness is by UID rather than reference, so a second factory object with the same
            // UID is refused; the lookup and the Add are separate steps.
            if (this.GetPlugInFactory(plugIn.UID) != null)
            {
                throw new InvalidOperationException(string.Format("A plug-in already exists with the specified UID: {0}", plugIn.UID));
            }

            this.PlugInList.Add(plugIn);
        }

        public virtual void UnregisterPlugInFactory(PLUGIN_FACTORY_TYPE plugIn)
        {
            if (plugIn == null)
            {
                throw new ArgumentNullException("plugIn");
            }

            // Removal goes by the list's own equality rather than by UID, and no check is made
            // that the factory was registered.
            this.PlugInList.Remove(plugIn);
        }

        public virtual PLUGIN_FACTORY_TYPE GetPlugInFactory(Guid id)
        {
            // Yields default(PLUGIN_FACTORY_TYPE), which is null for reference types, when no UID
            // matches; the scan is linear in the number of registered factories.
            return this.PlugInList.FirstOrDefault(item => item.UID == id);
        }
    }
}
