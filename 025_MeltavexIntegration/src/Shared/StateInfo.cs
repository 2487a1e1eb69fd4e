/*
 * Pairs a state's short and long names. Only StateShort has [DataMember], so data contract
 * serialization writes StateShort alone, while [Serializable] keeps both fields.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.Integration.Shared
{
    [Serializable]
    [DataContract]
    public class StateInfo
    {
        private string _stateShort;
        [DataMember]
        public string StateShort
        {
            get { return _stateShort; }
            set { _stateShort = value; }
        }

        private string _stateLong;
        public string StateLong
        {
            get { return _stateLong; }
            set { _stateLong = value; }
        }
    }
}
