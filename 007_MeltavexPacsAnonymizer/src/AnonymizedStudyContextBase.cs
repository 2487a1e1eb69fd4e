/*
 * Exposes the anonymization map tables through a Devart LINQ data context. Constructor overloads
 * choose the connection, given as a string, as an IDbConnection or as a built-in default, and the
 * mapping source, either passed in or loaded from an embedded XML resource through
 * GetMappingSource. The table properties call GetTable for each of the four entity types, and a
 * compiled-query cache is registered once for the context type.
 */
using System;
using System.Data;

namespace Meltavex.Pacs.Anonymizer
{
    public class AnonymizedStudyContextBase : Devart.Data.Linq.DataContext
    {
        /// <summary>
        /// The parameterless and mapping-only constructors fall back to the fixed connection string
        /// written here instead of taking one from a caller.
        /// </summary>
        public AnonymizedStudyContextBase()
            : base("User Id=appuser;Host=localhost;Database=meltavex;Integrated Security=True;Initial Schema=pacs", GetMappingSource())
        {
        }

        public AnonymizedStudyContextBase(Devart.Data.Linq.Mapping.MappingSource mappingSource)
            : base("User Id=appuser;Host=localhost;Database=meltavex;Integrated Security=True;Initial Schema=pacs", mappingSource)
        {
        }
        
        public AnonymizedStudyContextBase(string connection)
            : base(connection, GetMappingSource())
        {
        }

        public AnonymizedStudyContextBase(IDbConnection connection)
            : base(connection, GetMappingSource())
        {
        }

        public AnonymizedStudyContextBase(string connection, Devart.Data.Linq.Mapping.MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }

        public AnonymizedStudyContextBase(IDbConnection connection, Devart.Data.Linq.Mapping.MappingSource mappingSource)
            : base(connection, mappingSource)
        {
        }

        public Devart.Data.Linq.Table<AnonymizedPatientMapEntity> AnonymizedPatientMapEntities
        {
            get
            {
                return this.GetTable<AnonymizedPatientMapEntity>();
            }
        }

        public Devart.Data.Linq.Table<AnonymizedStudyMapEntity> AnonymizedStudyMapEntities
        {
            get
            {
                return this.GetTable<AnonymizedStudyMapEntity>();
            }
        }

        public Devart.Data.Linq.Table<AnonymizedSeriesMapEntity> AnonymizedSeriesMapEntities
        {
            get
            {
                return this.GetTable<AnonymizedSeriesMapEntity>();
            }
        }

        public Devart.Data.Linq.Table<AnonymizedImageMapEntity> AnonymizedImageMapEntities
        {
            get
            {
                return this.GetTable<AnonymizedImageMapEntity>();
            }
        }

        /// <summary>
        /// Registered when this class's static fields initialize, so all instances share the one
        /// cache registered for this type.
        /// </summary>
        public static Devart.Data.Linq.CompiledQueryCache compiledQueryCache = Devart.Data.Linq.CompiledQueryCache.RegisterDataContext(typeof(AnonymizedStudyContextBase));

        class DefaultXmlMappingProvider
        {
            private static Devart.Data.Linq.Mapping.MappingSource defaultSource;
            
            /// <summary>
            /// An explicit static constructor makes this class initialize at the first access to
            /// DefaultSource, so the resource is loaded only when a constructor without a mapping
            /// source is used.
            /// </summary>
            static DefaultXmlMappingProvider()
            {
                defaultSource = Devart.Data.Linq.Mapping.XmlMappingSource.FromResource("Data.AnonymizedStudyModel.xml");
            }
            
            internal static Devart.Data.Linq.Mapping.MappingSource DefaultSource
            {
                get
                {
                    return defaultSource;
                }
            }
        }

        private static Devart.Data.Linq.Mapping.MappingSource GetMappingSource()
        {
            // Only constructors without a mapping source reach this method; a null default becomes
            // an InvalidOperationException instead of a context with no mapping.
            if (DefaultXmlMappingProvider.DefaultSource == null)
            {
                throw new InvalidOperationException("You should use the constructor with XmlMappingSource parameter");
            }

            return DefaultXmlMappingProvider.DefaultSource;
        }
    }
}
