/*
 * Declares StreamDicomFileFromDataSourceRequestProcessor, a public class with no fields,
 * properties or methods of its own.
 */
using System.Linq.Expressions;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomData.VrDictionary;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.PACS.Data;
using Meltavex.Common.DicomData.Iod;
using static Meltavex.Instrumentation.Logging;

namespace Meltavex.Pacs.Documents.Requests.Processors
{
    public class StreamDicomFileFromDataSourceRequestProcessor
    {
    }
}
