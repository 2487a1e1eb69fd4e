/*
 * Returns a list of TResults together with a Guid query ID and a flag saying whether results are
 * still pending.
 */
namespace Meltavex.PACS.Services
{ 
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    [Serializable]
    public class PartialQueryResults<TResults>
    {
        /// <summary>
        /// Same check as in PartialQueryParams: a non-serializable TResults fails on first use of
        /// that closed type with TypeInitializationException.
        /// </summary>
        static PartialQueryResults()
        { 
            ConstrainType(typeof(TResults));
        }

        [DataMember]
        public List<TResults> Data { get; set; }

        [DataMember]
        public Guid QueryID { get; set; }

        [DataMember]
        public bool ResultsStillPending { get; set; }

        private static void ConstrainType(Type type)
        {
            if (!type.IsSerializable)
            {
                throw new InvalidOperationException("The type " + type + " is not serializable");
            }
        }
    }
}
