/*
 * Holds a read-write format string for study document parameters.
 */
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
    public interface IDocumentData
    {
        string StudyDocumentsParameterFormat { get;set; }
    }
}
