/*
 * Holds a machine name for a query; reading MachineName turns '*' into '%' while the inherited
 * IsDBQuery is true.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    [Serializable]
    public class ClientRequestedDatasetsFilter : FilterBase
    {
        private string _machineName;

        [DataMember]
        public string MachineName
        {
            get { return PrepStringForDBQuery(_machineName); }
            set { _machineName = value; }
        }
    }
}
