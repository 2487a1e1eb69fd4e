/*
 * Declares a sealed service class whose only member is an empty constructor.
 */
namespace Meltavex.Pacs.Documents.Services
{
    public sealed class DatasourceQueryService
    {
        public DatasourceQueryService()
        {
        }
    }
}
