/*
 * Wraps query parameters of type TParams with a Guid query ID and a flag for returning all results
 * at once.
 */
namespace Meltavex.PACS.Services
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    [Serializable]
    public class PartialQueryParams<TParams>
    {
        /// <summary>
        /// Runs once for each closed type, for example PartialQueryParams&lt;string&gt;, before its
        /// first use. If TParams is not serializable, the throw surfaces as
        /// TypeInitializationException and that closed type stays unusable.
        /// </summary>
        static PartialQueryParams()
        {
            ConstrainType(typeof(TParams));
        }

        [DataMember]
        public TParams QueryParams { get; set; }

        [DataMember]
        public Guid QueryID { get; set; }

        [DataMember]
        public bool ReturnAllResultsImmediately { get; set; }

        private static void ConstrainType(Type type)
        {
            if (!type.IsSerializable)
            {
                throw new InvalidOperationException("The type " + type + " is not serializable");
            }
        }
    }
}
