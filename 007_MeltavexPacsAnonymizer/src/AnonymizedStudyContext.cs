/*
 * Binds the context base to the main connection string and to the mapping embedded in this
 * assembly, and adds a read-only variant that turns off object tracking.
 */
namespace Meltavex.Pacs.Anonymizer
{
    public class AnonymizedStudyContext : AnonymizedStudyContextBase
    {
        public AnonymizedStudyContext()
            : this(true)
        {
        }

        public AnonymizedStudyContext(bool allowWrites)
            : base(Meltavex.Data.PostgreSQL.ConnectionStringManager.GetMainConnectionString(allowWrites), (Devart.Data.Linq.Mapping.MappingSource)Mappings.GetMapping(System.Reflection.Assembly.GetExecutingAssembly()))
        {
            // With tracking off, loaded entities are not watched for changes, so edits to them are
            // not submitted.
            ObjectTrackingEnabled = allowWrites;
        }

        /// <summary>
        /// Static initializers run in textual order, so this name must stay above Mappings, which
        /// reads it.
        /// </summary>
        static string _resourceName = "Meltavex.Pacs.Anonymizer.Data.AnonymizedStudyModel.xml";
        static Meltavex.Data.Linq.Mappings Mappings = new Meltavex.Data.Linq.Mappings(_resourceName);

    }

    public class AnonymizedStudyReadOnlyContext : AnonymizedStudyContext
    {
        public AnonymizedStudyReadOnlyContext()
            : base(false)
        {
        }
    }
}
