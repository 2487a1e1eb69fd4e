/*
 * Wraps a list of StateInfo entries. The backing field has no initializer, so AllStates is null
 * until assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Meltavex.Integration.Shared
{
    [Serializable]
    [DataContract]
    public class PhysicianDataReference
    {
        private List<StateInfo> _allStates;
        [DataMember]
        public List<StateInfo> AllStates
        {
            get { return _allStates; }
            set { _allStates = value; }
        }
    }
}
