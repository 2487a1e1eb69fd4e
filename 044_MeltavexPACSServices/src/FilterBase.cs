using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// This is the base for every filter. Each string property's getter goes through
    /// PrepStringForDBQuery before it is used.
    /// </summary>
    [Serializable]
    [DataContract]
    public class FilterBase
    {
        public const char DBWildCard = '%';
        public const char PACSWildCard = '*';

        /// <summary>
        /// Replaces the PACS wild card with the Database wild card to make a query possible in SQL. 
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        protected string PrepStringForDBQuery(string str)
        {
            // Only the single character * is replaced, and every occurrence of it. Other SQL
            // wildcards such as _ pass through unchanged.
            if (IsDBQuery && str != null)
                return str.Replace(PACSWildCard, DBWildCard);
            return str;
        }

        /// <summary>
        /// The default is true, so conversion happens unless the caller turns it off. Set it to
        /// false before reading the properties when the raw * values are needed.
        /// </summary>
        [DataMember]
        public bool IsDBQuery = true;
    }
}
